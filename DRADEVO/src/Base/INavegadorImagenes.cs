using System.Collections.ObjectModel;
using System.Windows;

namespace DRADEVO.Base
{
	/// <summary>
	/// Image browser over drives and folders, with preview loading.
	/// </summary>
	public interface INavegadorImagenes
    {
        /// <summary>
        /// Obtiene el directorio actual que se esta visualizando.
        /// </summary>
        string CurrentDirectorio { get; }
        /// <summary>
        /// Obtiene la unidad seleccionada actualmente.
        /// </summary>
        Fichero UnidadSelected { get; }
        /// <summary>
        /// Obtiene el VirtualSourceImagenes para gestionar con el navegador.
        /// </summary>
        VirtualSourceImagenes VirtualSourceImagenes { get; }
        /// <summary>
        /// Obtiene el DriveConnectionManager para usar con el navegador.
        /// </summary>
        DriveConnectionManager DriveConnectionManager { get; }

        /// <summary>
        /// Obtiene las unidades de disco disponibles.
        /// </summary>
        ObservableCollection<Fichero> Unidades { get; }
        /// <summary>
        /// Obtiene los directorios del path actual.
        /// </summary>
        ObservableCollection<Fichero> Directorios { get; }
        /// <summary>
        /// Obtiene el Historial del path actual.
        /// </summary>
        ObservableCollection<Fichero> Historial { get; }

        /// <summary>
        /// Inicializa el navegador de imágenes con un tamaño de los previews determinado.
        /// </summary>
        /// <param name="sizePreview">Tamaño de los previews del navegador.</param>
        void Inicializar(Size sizePreview);
	    /// <summary>
        /// Pausa la carga de los previews.
        /// </summary>
        void PausarPreviews();
	    /// <summary>
	    /// Reinicia la carga de los previews.
	    /// </summary>
        void ReiniciarPreviews();
	    /// <summary>
        /// Limpia los datos del navegador.
        /// </summary>
        void Dispose();
	    /// <summary>
        /// Carga los directorios e imágenes de una unidad determinada.
        /// </summary>
        /// <param name="unidad">Fichero con la unidad a cargar.</param>
        void CargarUnidad(Fichero unidad);
	    /// <summary>
	    /// Carga los directorios e imágenes de un directorio determinado.
	    /// </summary>
	    /// <param name="directorio">Directorio a cargar.</param>
        void CargarInformacionDirectorio(string directorio);
    }
}
