/*
 * Payment method entity holding a description, flags for cash, credit, change allowed and
 * discontinued, an image, and two strings naming an electronic payment device and type. Every
 * property except IdMedioPago sets IsModified and calls SendPropertyChanged with its name, and
 * only when the new value differs.
 */
using System.ServiceModel;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class MedioPago : Entidad
    {
        #region Miembros de la entidad

        private string descripcion;
        private string dispositivoCobroElectronico;
        private string tipoCobroElectronico;
        private bool isMetalico;
        private bool isACredito;
        private bool admiteCambio;
        private bool isDescatalogado;
        private byte[] imagen;

        #endregion Miembros de la entidad

        #region Propiedades de la entidad

        /// <summary>
        /// Plain auto-property: changing the id neither notifies nor marks the entity modified.
        /// </summary>
        public int IdMedioPago { get; set; }

        public string Descripcion
        {
            get { return descripcion; }
            // Strings compare ordinally with !=, so only a real change of text, including a change
            // of case, marks the entity.
            set { if (descripcion != value) { descripcion = value; IsModified = true; SendPropertyChanged("Descripcion"); } }
        }

        public bool IsMetalico
        {
            get { return isMetalico; }
            set { if (isMetalico != value) { isMetalico = value; IsModified = true; SendPropertyChanged("IsMetalico"); } }
        }

        public bool IsACredito
        {
            get { return isACredito; }
            set { if (isACredito != value) { isACredito = value; IsModified = true; SendPropertyChanged("IsACredito"); } }
        }

        public bool AdmiteCambio
        {
            get { return admiteCambio; }
            set { if (admiteCambio != value) { admiteCambio = value; IsModified = true; SendPropertyChanged("AdmiteCambio"); } }
        }

        public byte[] Imagen
        {
            get { return imagen; }
            // Arrays compare by reference: assigning an equal copy still counts as a change, while
            // editing bytes inside the current array raises nothing.
            set { if (imagen != value) { imagen = value; IsModified = true; SendPropertyChanged("Imagen"); } }
        }

        public string DispositivoCobroElectronico
        {
            get { return dispositivoCobroElectronico; }
            set { if (dispositivoCobroElectronico != value) { dispositivoCobroElectronico = value; IsModified = true; SendPropertyChanged("DispositivoCobroElectronico"); } }
        }

        public string TipoCobroElectronico
        {
            get { return tipoCobroElectronico; }
            set { if (tipoCobroElectronico != value) { tipoCobroElectronico = value; IsModified = true; SendPropertyChanged("TipoCobroElectronico"); } }
        }

        public bool IsDescatalogado
        {
            get { return isDescatalogado; }
            set { if (isDescatalogado != value) { isDescatalogado = value; IsModified = true; SendPropertyChanged("IsDescatalogado"); } }
        }

        #endregion Propiedades de la entidad
    }
}
