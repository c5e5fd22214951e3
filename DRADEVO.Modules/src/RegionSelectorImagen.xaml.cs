using DRADEVO.Base;
using System;
using System.Windows;

namespace DRADEVO.Modules
{
    /// <summary>
    /// Selector de imágenes: unidades y directorios del navegador de imágenes a la izquierda y las
    /// imágenes del directorio actual; al pulsar una imagen se lanza OnImagenSeleccionada, al
    /// cerrar la barra de título se lanza cancelado.
    /// </summary>
    public partial class RegionSelectorImagen : System.Windows.Controls.UserControl, IRegionSelectorImagen
    {
        #region Constructores

        public RegionSelectorImagen()
        {
            InitializeComponent();

            NavegadorImagenes = new NavegadorImagenes();

            ListBoxUnidades.ItemsSource = NavegadorImagenes.Unidades;
            ListBoxDirectorios.ItemsSource = NavegadorImagenes.Directorios;

            ListBoxUnidades.ItemSelected += ListBoxUnidades_ItemSelected;
            ListBoxDirectorios.ItemSelected += ListBoxDirectorios_ItemSelected;
            ListBoxImagenes.ItemSelelected += ListBoxImagenes_ItemSelelected;

            BarraTitulo.OnClose += BarraTitulo_OnClose;
        }

        #endregion Constructores

        #region Propiedades

        /// <summary>
        /// Obtiene el navegador de imágenes de la región.
        /// </summary>
        public INavegadorImagenes NavegadorImagenes
        {
            get;
            private set;
        }

        #endregion Propiedades

        #region Métodos

        /// <summary>
        /// Muestra la región; la primera vez inicializa el navegador (Mis imágenes).
        /// </summary>
        public void Show()
        {
            NavegadorImagenes.Inicializar(new Size(100, 100));
            ListBoxImagenes.ItemsSource = NavegadorImagenes.VirtualSourceImagenes;
            NavegadorImagenes.ReiniciarPreviews();
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Oculta la región y pausa la carga de previews.
        /// </summary>
        public void Hide()
        {
            NavegadorImagenes.PausarPreviews();
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Liberar recursos
        /// </summary>
        public void Dispose()
        {
            ListBoxImagenes.ItemsSource = null;
            ListBoxUnidades.ItemsSource = null;
            ListBoxDirectorios.ItemsSource = null;
            NavegadorImagenes.Dispose();
            this.DataContext = null;
        }

        #endregion Métodos

        #region Eventos - Captura

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnImagenSeleccionada(true, null);
        }

        private void ListBoxUnidades_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            NavegadorImagenes.CargarUnidad(e.Value as Fichero);
        }

        private void ListBoxDirectorios_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            Fichero directorio = e.Value as Fichero;
            if (directorio != null)
            {
                NavegadorImagenes.CargarInformacionDirectorio(directorio.FullName);
            }
        }

        private void ListBoxImagenes_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            FicheroImagen imagen = e.Value as FicheroImagen;
            if (imagen != null)
            {
                SendOnImagenSeleccionada(false, imagen);
            }
        }

        #endregion Eventos - Captura

        #region Eventos - Lanzamiento

        /// <summary>
        /// Evento que informa de la imagen elegida o de que se cerró sin elegir.
        /// </summary>
        public event EventHandler<ImagenSelectedEventArgs> OnImagenSeleccionada;

        private void SendOnImagenSeleccionada(bool isCancelled, FicheroImagen imagen)
        {
            if (OnImagenSeleccionada != null)
            {
                OnImagenSeleccionada(this, new ImagenSelectedEventArgs(isCancelled, imagen));
            }
        }

        #endregion Eventos - Lanzamiento
    }
}
