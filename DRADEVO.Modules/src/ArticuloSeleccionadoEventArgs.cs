/*
 * Carries the id and description of a selected article as event data; both values are set once by
 * the constructor and are read-only afterwards.
 */
using DRADEVO.Utils;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Modules
{
	public class ArticuloSeleccionadoEventArgs : System.EventArgs
	{
		public ArticuloSeleccionadoEventArgs(int idArticulo, string descripcion)
		{
			IdArticulo = idArticulo;
			Descripcion = descripcion;
		}

		public int IdArticulo { get; private set; }
		public string Descripcion { get; private set; }
	}
}
