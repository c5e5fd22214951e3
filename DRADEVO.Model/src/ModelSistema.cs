/*
 * Loads and saves the system settings together with the terminal record. Load and Save both handle
 * the terminal first and the Sistema record second. Any exception is shown in a message box rather
 * than thrown.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class ModelSistema
        : IModelSistema
    {
        private IModelFichaTerminal fichaTerminal = null;
        public IModelFichaTerminal FichaTerminal
        {
            get 
            {
                if (fichaTerminal == null)
                {
                    // The terminal model is created on first access and reused after that.
                    fichaTerminal = new ModelFichaTerminal();
                }
                return fichaTerminal;
            }
        }
        public Sistema Sistema { get; private set; }

        private IViewManager ViewManager
        {
            get
            {
                return Container.Instance.Get<IViewManager>();
            }
        }

        public void Load()
        {
            try
            {
                // If the terminal load throws, GetSistema is skipped and an empty Sistema is used,
                // so Sistema is never left null after Load.
                FichaTerminal.Load();
                IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                Sistema = dataService.GetSistema();
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                Sistema = new Sistema();
            }
        }

        public void Save()
        {
            try
            {
                // Sistema is written only when modified. A terminal save failure skips it, because
                // both share one try.
                FichaTerminal.Save();
                if (Sistema != null && Sistema.IsModified)
                {
                    IDataServiceSistema dataService = Container.Instance.Get<IDataServiceSistema>();
                    dataService.UpdateSistema(Sistema);
                }
            }
            catch (Exception ex)
            {
                ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }
    }
}
