/*
 * Hosts the installation wizard. Its eight step regions are exposed as lazily built properties
 * that a caller passes to ShowRegion, which places one at a time in HostPanel. Each region is
 * created on first access and then reused, so a step shown again is the same instance. The title
 * bar's close button is forwarded to the controller's CloseInstallation, and the explicit
 * IRegion.DataContext maps onto the control's own DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Instalacion
{
    /// <summary>
    /// Lógica de interacción para ViewInstalacion.xaml
    /// </summary>
    public partial class ViewInstalacion : UserControl, IViewInstalacion
    {
        /// <summary>
        /// Backing fields for the lazy region properties; each stays null until first requested.
        /// </summary>
        IRegionSeleccionIdioma regionSeleccionIdioma;
        IRegionCreacionBD regionCreacionBD;
        IRegionConfiguracionRed regionConfiguracionRed;
        IRegionInicializacionSistema regionInicializacionSistema;
        IRegionSeleccionPais regionSeleccionPais;
        IRegionInicializacionRegional regionInicializacionRegional;
        IRegionSeleccionDatosDemo regionSeleccionDatosDemo;
        IRegionInicializacionDatosDemo regionInicializacionDatosDemo;

        public ViewInstalacion()
        {
            InitializeComponent();
            // Subscribes to the title bar's close event and sets its localized title once, at
            // construction.
            BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);
            BarraTitulo.Titulo = Strings.Get("sInstalacion");
        }

        /// <summary>
        /// Uses a cast rather than as: a DataContext of another type throws InvalidCastException,
        /// while null yields null.
        /// </summary>
        private IControllerInstalacion Controller
        {
            get { return (IControllerInstalacion)DataContext; }
        }

        public IRegionSeleccionIdioma RegionSeleccionIdioma
        {
            get
            {
                // Built on first access and kept, so every later read returns the same instance.
                if (regionSeleccionIdioma == null) 
                    regionSeleccionIdioma = new RegionSeleccionIdioma();
                return regionSeleccionIdioma;
            }
        }

        public IRegionCreacionBD RegionCreacionBD
        {
            get
            {
                if (regionCreacionBD == null) 
                    regionCreacionBD = new RegionCreacionBD();
                return regionCreacionBD;
            }
        }

        public IRegionConfiguracionRed RegionConfiguracionRed
        {
            get
            {
                if (regionConfiguracionRed == null) 
                    regionConfiguracionRed = new RegionConfiguracionRed();
                return regionConfiguracionRed;
            }
        }

        public IRegionSeleccionPais RegionSeleccionPais
        {
            get
            {
                if (regionSeleccionPais == null) 
                    regionSeleccionPais = new RegionSeleccionPais();
                return regionSeleccionPais;
            }
        }

        public IRegionInicializacionSistema RegionInicializacionSistema
        {
            get
            {
                if (regionInicializacionSistema == null) 
                    regionInicializacionSistema = new RegionInicializacionSistema();
                return regionInicializacionSistema;
            }
        }

        public IRegionInicializacionRegional RegionInicializacionRegional
        {
            get
            {
                if (regionInicializacionRegional == null)
                    regionInicializacionRegional = new RegionInicializacionRegional();
                return regionInicializacionRegional;
            }
        }

        public IRegionSeleccionDatosDemo RegionSeleccionDatosDemo
        {
            get
            {
                if (regionSeleccionDatosDemo == null)
                    regionSeleccionDatosDemo = new RegionSeleccionDatosDemo();
                return regionSeleccionDatosDemo;
            }
        }

        public IRegionInicializacionDatosDemo RegionInicializacionDatosDemo
        {
            get
            {
                if (regionInicializacionDatosDemo == null)
                    regionInicializacionDatosDemo = new RegionInicializacionDatosDemo();
                return regionInicializacionDatosDemo;
            }
        }

        public void ShowRegion(DRADEVO.Base.IRegion region) 
        {
            // Only one region is shown at a time; setting Content replaces whichever step was
            // there before.
            HostPanel.Content = region;
        }


        public UIElementCollection Children 
        {
            get
            {
                return root.Children;
            }
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // The close button closes nothing by itself; CloseInstallation on the controller
            // decides what happens.
            Controller.CloseInstallation();
        }

        #region IRegion Members

        /// <summary>
        /// Explicit implementation, so IRegion callers read and write the same WPF DataContext that
        /// the Controller property casts.
        /// </summary>
        object DRADEVO.Base.IRegion.DataContext
        {
            get
            {
                return DataContext;
            }
            set
            {
                DataContext = value;
            }
        }

        #endregion
    }
}
