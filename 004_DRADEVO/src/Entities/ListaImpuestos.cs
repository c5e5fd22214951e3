using System.Collections.Generic;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Impuestos del sistema con sus tipos, cargados una vez del servicio de datos y buscados por id.
    /// </summary>
    public class ListaImpuestos
    {
        Dictionary<int, Impuesto> impuestos = new Dictionary<int, Impuesto>();

        public bool IsEmpty
        {
            get { return impuestos.Count == 0; }
        }

        public void Load()
        {
            impuestos.Clear();
            IDataServiceImpuesto service = Container.Instance.Get<IDataServiceImpuesto>();
            foreach (Impuesto impuesto in service.GetImpuestos(true))
            {
                impuestos[impuesto.IdImpuesto] = impuesto;
            }
        }

        /// <summary>
        /// Devuelve null si el impuesto no está en la lista.
        /// </summary>
        public Impuesto GetImpuestoById(int idImpuesto)
        {
            Impuesto impuesto;
            impuestos.TryGetValue(idImpuesto, out impuesto);
            return impuesto;
        }
    }
}
