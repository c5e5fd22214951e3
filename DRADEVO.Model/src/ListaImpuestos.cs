using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    /// <summary>
    /// Impuestos con sus tipos, cargados una vez del servicio de datos para el calculo de cuotas.
    /// </summary>
    public class ListaImpuestos : List<Impuesto>
    {
        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        public void Load()
        {
            Clear();
            IList<Impuesto> impuestos = Container.Instance.Get<IDataServiceImpuesto>().GetImpuestos(true);
            if (impuestos != null)
                AddRange(impuestos);
        }

        /// <summary>
        /// El impuesto con ese id, o null si no esta en la lista.
        /// </summary>
        public Impuesto GetImpuestoById(int idImpuesto)
        {
            return Find(i => i.IdImpuesto == idImpuesto);
        }
    }
}
