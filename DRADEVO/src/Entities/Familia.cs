/*
 * Holds one article family's data for XML serialization and data binding. Most editable setters
 * share one pattern: assign only when the value differs, set IsModified, then raise a
 * property-changed notification. Posicion, the two Descripcion… lookup fields, IdEstilo and
 * IsSelected notify without setting IsModified. IsSelected also raises SelectedChanged.
 * DescripcionEstilo is computed by looking up IdEstilo in EstiloFamilia.Estilos, and the two
 * Quitar methods reset a linked id to 0 and its description to an empty string.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media;
using DRADEVO.Base;
using DRADEVO.Base.Dispositivos;

namespace DRADEVO.Entities
{
	/// <summary>
	/// Representa una Familia de un Artículo
	/// </summary>
	[Serializable]
    public class Familia : Entidad, IPosicionable, ISeleccionable, ITreeNode
	{
        /// <summary>
        /// Backing fields for the notifying properties. IdFamilia, IdGlobal, IdSeccion,
        /// GrupoFamilias and ParentNode are auto-properties that raise nothing and never touch
        /// IsModified.
        /// </summary>
        private string descripcion;
        private string color;
        private byte[] imagen;
        private int posicion;
        private int idTipoFichaTrazabilidad;
        private int idPlantillaEtiqueta;
        private string codigo;
        private string descripcionTipoFichaTrazabilidad;
        private string descripcionPlantillaEtiqueta;
        private bool isSelected;
        private short idEstilo;

        public Familia()
        {
            // idEstilo already starts at 0, so this assignment fails the setter's change check and
            // raises no notification.
            IdEstilo = 0;
        }

        [XmlElement("IdFamilia")]
		public int IdFamilia { get; set; }
        [XmlElement("Descripcion")]
		public string Descripcion
		{
			get { return descripcion;  }
			set
			{
				// String inequality compares text, so assigning the same text again does not mark
				// the family modified.
				if ( descripcion != value )
				{
					descripcion = value;
					this.IsModified = true;
					SendPropertyChanged("Descripcion");
				}
			}
		}
        [XmlElement("IdGlobal")]
        public Guid IdGlobal
        { get; set; }
        [XmlElement("Imagen")]
		public byte[] Imagen
		{
			get { return imagen;  }
			set
			{
				// For a byte array, != compares references. A different array with identical
				// content still counts as a change, while editing the current array in place is
				// not detected.
				if ( imagen != value )
				{
					imagen = value;
					this.IsModified = true;
					SendPropertyChanged("Imagen");
				}
			}
		}

        [XmlElement("Color")]
        public string Color
        {
            get { return color; }
            set
            {
                if (color != value)
                {
                    color = value;
                    this.IsModified = true;
                    SendPropertyChanged("Color");
                }
            }
        }

        [XmlElement("Posicion")]
        public int Posicion
        {
            get { return posicion; }
            set
            {
                // Unlike most setters, a position change only notifies and never sets IsModified,
                // so reordering alone leaves the entity unmodified.
                if (posicion != value)
                {
                    posicion = value;
                    SendPropertyChanged("Posicion");
                }
            }
        }

        [XmlElement("IdSeccion")]
        public int IdSeccion { get; set; }

		[XmlElement("IdTipoFichaTrazabilidad")]
        public int IdTipoFichaTrazabilidad 
        {
			get { return idTipoFichaTrazabilidad; }
			set
			{
				if (idTipoFichaTrazabilidad != value)
				{
					idTipoFichaTrazabilidad = value;
					this.IsModified = true;
					SendPropertyChanged("IdTipoFichaTrazabilidad");
				}
			}
        }
        /// <summary>
        /// Display text paired with IdTipoFichaTrazabilidad. It is not serialized, and changing it
        /// does not set IsModified.
        /// </summary>
        [XmlIgnore]
        public string DescripcionTipoFichaTrazabilidad
        {
            get { return descripcionTipoFichaTrazabilidad; }
            set
            {
                if (descripcionTipoFichaTrazabilidad != value)
                {
                    descripcionTipoFichaTrazabilidad = value;
                    SendPropertyChanged("DescripcionTipoFichaTrazabilidad");
                }
            }
        }

        [XmlElement("IdPlantillaEtiqueta")]
        public int IdPlantillaEtiqueta
        {
            get { return idPlantillaEtiqueta; }
            set
            {
                if (idPlantillaEtiqueta != value)
                {
                    idPlantillaEtiqueta = value;
                    this.IsModified = true;
                    SendPropertyChanged("IdPlantillaEtiqueta");
                }
            }
        }

        [XmlIgnore]
        public string DescripcionPlantillaEtiqueta
        {
            get { return descripcionPlantillaEtiqueta; }
            set
            {
                if (descripcionPlantillaEtiqueta != value)
                {
                    descripcionPlantillaEtiqueta = value;
                    SendPropertyChanged("DescripcionPlantillaEtiqueta");
                }
            }
        }

        [XmlElement("Codigo")]
        public string Codigo
        {
            get { return codigo; }
            set
            {
                if (codigo != value)
                {
                    codigo = value;
                    this.IsModified = true;
                    SendPropertyChanged("Codigo");
                }
            }
        }
        [XmlElement("Grupo")]
        public string GrupoFamilias { get; set; }

        
        #region Implementacion ISeleccionable
        /// <summary>
        /// Listeners receive the new selection value. With no subscriber the event is skipped, and
        /// PropertyChanged for IsSelected is raised afterwards in either case.
        /// </summary>
        public event EventHandler<SelectedChangedEventArgs> SelectedChanged;
        [XmlIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    if(SelectedChanged!=null)
                        SelectedChanged(this, new SelectedChangedEventArgs(value));
                    this.SendPropertyChanged("IsSelected");
                }
            }
        }
        #endregion

        /// <summary>
        /// Not serialized, so it is null after XML deserialization until assigned.
        /// </summary>
        [XmlIgnore]
        public ITreeNode ParentNode { get; set; }


        [XmlElement("IdEstilo")]
        public Int16 IdEstilo
        {
            get
            {
                return idEstilo;
            }
            set
            {
                if (idEstilo != value)
                {
                    idEstilo = value;

                    // DescripcionEstilo is computed from idEstilo, so it is notified together with
                    // IdEstilo on every change. IsModified is not set.
                    SendPropertyChanged("DescripcionEstilo");
                    SendPropertyChanged("IdEstilo");
                }
            }
        }

        [XmlIgnore]
        public string DescripcionEstilo
        {
            get
            {
                string result = "";

                // Linear search where the first style with a matching Id wins. If no style
                // matches, an empty string is returned.
                foreach (Base.EstiloFamilia estilo in Base.EstiloFamilia.Estilos)
                {
                    if (estilo.Id == idEstilo)
                    {
                        result = estilo.Descripcion;
                        break;
                    }
                }

                return result;
            }
        }
        /// <summary>
        /// Convierte la entidad en una cadena de texto
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
            // Example: IdFamilia 7 with a null Descripcion gives "Id 7 - Descripción: " with
            // nothing appended.
            string result = string.Format("Id {0} - Descripción: ", this.IdFamilia);
            if (this.Descripcion != null)
            {
                result += this.Descripcion;
            }
            return result;
		}

        /// <summary>
        /// Método que asigna una imágen a partir de un fichero
        /// </summary>
        /// <param name="filePath">filePath</param>
        public void AsignarImagenFromFichero(string filePath)
        {
            // Reducimos el taño de la imagen
            Size sizeReduccion = new Size(165, 135);
            // HelperImagen reduces the file to 165×135 as PNG. The result goes through the Imagen
            // setter, which marks the family modified whenever the returned array reference
            // differs from the current one.
            this.Imagen = HelperImagen.ReducirImagen(filePath, sizeReduccion, TipoImagen.png);
        }

        /// <summary>
        /// Establece las propiedades del dato a nulo.
        /// Y fuerza el evento que indica qeu la familia está modificada.
        /// </summary>
        public void QuitarTipoFichaTrazabilidad()
        {
            // The id setter sets IsModified, while the description setter only notifies. If the id
            // is already 0, nothing is marked or raised for it.
            IdTipoFichaTrazabilidad = 0;
            DescripcionTipoFichaTrazabilidad = "";
        }
        /// <summary>
        /// Establece las propiedades del dato a nulo.
        /// Y fuerza el evento que indica qeu la familia está modificada.
        /// </summary>
        public void QuitarPlantillaEtiqueta()
        {
            // Same behaviour as QuitarTipoFichaTrazabilidad, applied to the label template id and
            // its description.
            IdPlantillaEtiqueta = 0;
            DescripcionPlantillaEtiqueta = "";
        }
	}

}
