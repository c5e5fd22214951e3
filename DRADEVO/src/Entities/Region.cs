/*
 * Selectable entity with Id, IdPais and Nombre. Id and Nombre notify only when the assigned value
 * differs, while IdPais is a plain auto-property with no notification.
 */
using System.Xml.Serialization;
using DRADEVO.Base;
using System.Windows;

namespace DRADEVO.Entities
{
	public class Region : EntidadSeleccionable
	{
		#region Propiedades

		private int id;
		public int Id
		{
			get { return id; }
			set { if (id != value) { id = value; SendPropertyChanged("Id"); } }
		}
        public int IdPais { get; set; }
		private string nombre;
		public string Nombre
		{
			get { return nombre; }
			set { if (nombre != value) { nombre = value; SendPropertyChanged("Nombre"); } }
		}

		#endregion

		public Region()
		{

		}
	}
}
