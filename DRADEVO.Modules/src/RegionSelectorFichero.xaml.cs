using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DRADEVO.Modules
{
    public partial class RegionSelectorFichero : System.Windows.Controls.UserControl, IRegionSelectorFichero
    {
        #region Constructores

        /// <summary>
        /// Initialise must run before use, because the constructor leaves the extension filter
        /// empty, and an empty filter shows every file.
        /// </summary>
        public RegionSelectorFichero()
        {
            InitializeComponent();

            ListBoxFicheros.ItemSelected += ListBoxFicheros_ItemSelected;

            // Nos suscribimos al evento de selección del subcomponente Selección de Directorio
            FrameSelectorDirectorio.OnDirectorioSeleccionado += FrameSelectorDirectorio_OnDirectorioSeleccionado;

            ExtensionesFicheros = new List<string>();

            BarraTitulo.OnClose += BarraTitulo_OnClose;
            BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sSelectorFichero");
        }

        #endregion Constructor

        #region Propiedades

        /// <summary>
        /// Obtiene el componente de Selección de Directorio
        /// </summary>
        public IRegionSelectorDirectorio FrameSelectorDirectorio
        {
            get
            {
                return frameSelectorDirectorio;
            }
        }

        private List<string> ExtensionesFicheros
        {
            get;
            set;
        }

        #endregion Propiedades

        #region Métodos

        /// <summary>
        /// Inicializa el visualizador de Ficheros sin filtrar por extensión.
        /// </summary>
        public void Inicializar()
        {
            // The cast picks the params overload with a null array, which leaves the filter empty
            // so all files are listed.
            Inicializar((string[])null);
        }

        /// <summary>
        /// Inicializa el visualizador de Ficheros.
        /// Extensiones de los ficheros que se visualizan
        /// </summary>
        /// <param name="extensionesFicheros">Extensiones de los ficheros que se visualizan</param>
        public void Inicializar(params string[] extensionesFicheros)
        {
            // Clears the previous listing before the directory selector is reset, so files from
            // the last directory are not shown.
            ListBoxFicheros.ItemsSource = null;
            frameSelectorDirectorio.Inicializar();

            #region Extensiones

            // Extensions are stored as given. The comparison below uses lowercase with no leading
            // dot, so "txt" matches while ".txt" or "TXT" never match.
            ExtensionesFicheros = new List<string>();
            if ((extensionesFicheros != null) && (extensionesFicheros.Length > 0))
            {
                for (int i = 0; i < extensionesFicheros.Length; i++)
                {
                    ExtensionesFicheros.Add(extensionesFicheros[i]);
                }
            }
            #endregion Extensiones
        }

        /// <summary>
        /// Liberar recursos
        /// </summary>
        public void Dispose()
        {
            // After this ExtensionesFicheros is null, so selecting another directory throws inside
            // the catch below and leaves the list empty.
            FrameSelectorDirectorio.Dispose();
            this.DataContext = null;
            if (ExtensionesFicheros != null)
            {
                ExtensionesFicheros.Clear();
                ExtensionesFicheros = null;
            }
        }

        /// <summary>
        /// En cuanto se selecciona un directorio, se buscan los ficheros que se encuentran en ese directorio
        /// y se visualizan
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Directorio Seleccionado</param>
        private void FrameSelectorDirectorio_OnDirectorioSeleccionado(object sender, DirectorioSeleccionadoEventArgs e)
        {
            try
            {
                // Only the top level of the directory is listed, sorted by full path.
                FileInfo[] archivos = e.DirectoryInfo.GetFiles();

                List<FileInfo> ficheros = archivos.OrderBy(f => f.FullName).ToList();

                // Si existen extensiones de filtrado, se eliminan los ficheros con extensiones que no se corresponden con los parámetros
                if (ExtensionesFicheros.Count > 0)
                {
                    // Walks backwards so RemoveAt does not shift the indexes still to be visited.
                    for (int i = ficheros.Count - 1; i >= 0; i--)
                    {
                        string extension = ficheros[i].Extension.ToLower();

                        // Si las extensiones tienen el punto, se le quita para que se puedan comparar
                        if (extension.StartsWith("."))
                        {
                            // Example: ".CSV" becomes "csv" after ToLower and this trim.
                            extension = extension.Substring(1, extension.Length - 1);
                        }

                        if (!ExtensionesFicheros.Contains(extension))
                        {
                            ficheros.RemoveAt(i);
                        }
                    }
                }

                ListBoxFicheros.ItemsSource = ficheros;
            }
            catch
            {
                ListBoxFicheros.ItemsSource = null;
            }
        }

        #endregion Métodos

        #region Eventos - Captura

        /// <summary>
        /// Cerrar la Región
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Closing reports a cancelled selection with no file.
            SendOnFicheroSeleccionado(true, null);
        }

        /// <summary>
        /// En cuanto se selecciona un elemento, se lanza el evento
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxFicheros_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            FileInfo selectedFileInfo = e.Value as FileInfo;
            if (selectedFileInfo != null)
            {
                SendOnFicheroSeleccionado(false, selectedFileInfo);
            }
        }

        #endregion

        #region Eventos - Lanzamiento

        /// <summary>
        /// Evento que informa que ha finalizado la ventana 
        /// </summary>
        public event EventHandler<FicheroSeleccionadoEventArgs> OnFicheroSeleccionado;

        private void SendOnFicheroSeleccionado(Boolean isCancelled, FileInfo fileInfo)
        {
            if (OnFicheroSeleccionado != null)
            {
                OnFicheroSeleccionado(this, new FicheroSeleccionadoEventArgs(isCancelled, fileInfo));
            }
        }

        #endregion Eventos
    }
}
