/*
 * Reads and saves the Terminal through the system data service resolved from the container.
 * GetTerminal returns null when no service is registered. SetTerminal inserts a new entity,
 * updates a modified one, and does nothing for an unchanged one or when the service is missing.
 */
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
	public class ModelTerminal : NotifyPropertyClass, IModelTerminal
	{
        public Terminal GetTerminal()
		{
            IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
			if (dataServiceSistema != null)
                return dataServiceSistema.GetTerminal();
			return null;
		}

        public void SetTerminal(Terminal terminal)
        {
            IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
            if (dataServiceSistema != null)
            {
                if (terminal.IsNew)
                {
                    dataServiceSistema.InsertTerminal(terminal);
                }
                else if(terminal.IsModified)
                {
                    dataServiceSistema.UpdateTerminal(terminal);
                }
            }
        }
	}
}
