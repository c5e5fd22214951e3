/*
 * Holds a country record whose properties call SendPropertyChanged, inherited from
 * EntidadSeleccionable, only when the new value differs from the stored one. The region list is
 * created once in the constructor and cannot be replaced from outside.
 */
using System.Collections.ObjectModel;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class Pais : EntidadSeleccionable
    {
        /// <summary>
        /// These constants are long while Id is int, so comparing Id with one of them promotes Id
        /// to long.
        /// </summary>
        public const long ID_ESPANA = 1;
        public const long ID_ALEMANIA = 2;
        public const long ID_FRANCIA = 11;
        public const long ID_INGLATERRA = 110;

        private int id;
        private byte[] imagen;
        private string nombre;
        private string iniciales;
        private int idMonedaOficial;
        private int idIdiomaOficial;
        private int zona;
        /// <summary>
        /// Starts true, so a new country is visible until set otherwise; the int fields start at 0
        /// and the strings at null.
        /// </summary>
        private bool isVisible = true;

        public Pais()
        {
            // The setter is private, so callers add and remove items on this single instance
            // instead of assigning a new list.
            Regiones = new ObservableCollection<Region>();
        }

        public int Id
        {
            get { return id; }
            set
            {
                // The guard sends one notification per real change: setting Id to 5 twice notifies
                // once.
                if (id != value)
                {
                    id = value;
                    SendPropertyChanged("Id");
                }
            }
        }
        public string Nombre
        {
            get { return nombre; }
            set
            {
                // C# compares strings by value here, so assigning an equal string held in a
                // different object does not notify.
                if (nombre != value)
                {
                    nombre = value;
                    SendPropertyChanged("Nombre");
                }
            }
        }
        public string Iniciales
        {
            get { return iniciales; }
            set
            {
                if (iniciales != value)
                {
                    iniciales = value;
                    SendPropertyChanged("Iniciales");
                }
            }
        }
        public int IdMonedaOficial
        {
            get { return idMonedaOficial; }
            set
            {
                if (idMonedaOficial != value)
                {
                    idMonedaOficial = value;
                    SendPropertyChanged("IdMonedaOficial");
                }
            }
        }
        public int IdIdiomaOficial
        {
            get { return idIdiomaOficial; }
            set
            {
                if (idIdiomaOficial != value)
                {
                    idIdiomaOficial = value;
                    SendPropertyChanged("IdIdiomaOficial");
                }
            }
        }
        public int Zona
        {
            get { return zona; }
            set
            {
                if (zona != value)
                {
                    zona = value;
                    SendPropertyChanged("Zona");
                }
            }
        }
        public byte[] Imagen
        {
            get { return imagen; }
            set
            {
                // Arrays compare by reference: a new array with the same bytes still notifies,
                // while editing bytes inside the current array notifies nothing.
                if (imagen != value)
                {
                    imagen = value;
                    SendPropertyChanged("Imagen");
                }
            }
        }
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    SendPropertyChanged("IsVisible");
                }
            }
        }

        public ObservableCollection<Region> Regiones { get; private set; }
    }
}
