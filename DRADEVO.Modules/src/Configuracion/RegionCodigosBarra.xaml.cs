/*
 * A WPF control that shows either a barcode search frame or an edit frame in one content host and
 * switches between them. Initialize builds the search frame, subscribes to its closed, selected
 * and new-barcode events, and shows it. Selecting a barcode opens the edit frame to update it, and
 * a new barcode opens it to insert one of the given type. Closing the edit frame refreshes the
 * search and brings it back. Closing the search frame clears DataContext and raises OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionCodigosBarra : UserControl, IRegionCodigosBarra, IRegion
    {
        #region Constructor
        public RegionCodigosBarra()
        {
            InitializeComponent();
        }
        #endregion

        #region commands
        public void Initialize()
        {
            // FrameBusqueda stays null until this runs, so Initialize must be called before the
            // control is used; FrameEdicion_OnClosed relies on it.
            frameBusqueda = new RegionBusquedaCodigoBarra();
            frameBusqueda.IsNuevoEnabled = true;

            frameBusqueda.OnClosed += new EventHandler(FrameBusqueda_OnClosed);
            frameBusqueda.OnCodigoBarrasSeleccionado += new EventHandler<CodigoBarrasSeleccionadoEventArgs>(FrameBusqueda_OnCodigoBarrasSeleccionado);
            frameBusqueda.OnNuevoCodigoBarras += new EventHandler<NuevoCodigoBarrasEventArgs>(frameBusqueda_OnNuevoCodigoBarras);
            host.Content = FrameBusqueda;
        }
        #endregion

        #region FrameBusqueda
        RegionBusquedaCodigoBarra frameBusqueda;
        public RegionBusquedaCodigoBarra FrameBusqueda
        {
            get { return this.frameBusqueda; }
        }
        private void FrameBusqueda_OnClosed(object sender, EventArgs e)
        {
            SendOnClosed();
        }
        private void FrameBusqueda_OnCodigoBarrasSeleccionado(object sender, CodigoBarrasSeleccionadoEventArgs e)
        {
            ShowEdicionToUpdate(e.CodigoBarras);
        }
        private void frameBusqueda_OnNuevoCodigoBarras(object sender, NuevoCodigoBarrasEventArgs e)
        {
            ShowEdicionToInsert(e.TipoCodigoBarras);
        }
        #endregion

        #region Edicion de CodigoBarras
        private void ShowEdicionToInsert(string tipoCodigoBarras)
        {
            // The edit frame is created once and reused for every insert and update, so its closed
            // handler is attached on each open and removed when it closes.
            FrameEdicion.OnClosed += new EventHandler(FrameEdicion_OnClosed);
            FrameEdicion.Initialize(tipoCodigoBarras);
            host.Content = FrameEdicion;
        }

        private void ShowEdicionToUpdate(ConfigCodigoBarras codBarras)
        {
            FrameEdicion.OnClosed += new EventHandler(FrameEdicion_OnClosed);
            FrameEdicion.Initialize(codBarras);
            host.Content = FrameEdicion;
        }

        FrameEdicionCodigoBarras frameEdicion;
        public FrameEdicionCodigoBarras FrameEdicion
        {
            get
            {
                if (frameEdicion == null)
                {
                    frameEdicion = new FrameEdicionCodigoBarras();
                }
                return frameEdicion;
            }
        }

        private void FrameEdicion_OnClosed(object sender, EventArgs e)
        {
            // Removing the handler keeps the next open from adding a second one, which would
            // refresh and swap the content twice per close.
            FrameEdicion.OnClosed -= FrameEdicion_OnClosed;
            // Refreshing before showing the search frame again lets its list reflect the changes
            // made in the edit frame.
            FrameBusqueda.Refresh();
            host.Content = FrameBusqueda;
        }
        #endregion

        #region object DataContext
        object IRegion.DataContext
        {
            get
            {
                return this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }
        #endregion

        #region Events
        public event EventHandler OnClosed;
        private void SendOnClosed()
        {
            // DataContext is cleared before OnClosed is raised, so listeners see the control
            // already detached from its data.
            this.DataContext = null;
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }
        #endregion
    }
}
