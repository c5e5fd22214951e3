/*
 * Runs the configuration menu. It holds three trees: system, article and regional. Each tree is
 * fed by its own tree source, and picking an enabled node opens a configuration region through the
 * controller taken from the DataContext. The id of the last picked node is kept in
 * ultimaOpcionSeleccionada. On every Loaded that field decides between a full model Load that
 * fills every summary label and a refresh of only the labels that option can have changed. Closing
 * from the title bar sends the controller a result whose cancelled flag depends on whether any
 * option was ever picked. One button runs an external program and waits for it to exit, and the
 * replication panel opens the replication log.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionEsquemaConfiguracion : IRegionEsquemaConfiguracion
    {
        /// <summary>
        /// The three tree sources are created, given InitializePermisos and only then assigned as
        /// ItemsSource, each in the same order in the constructor.
        /// </summary>
        private TreeSourceConfigSistema sourceSistema;
        private TreeSourceConfigArticulo sourceArticulo;
        private TreeSourceConfigRegional sourceConfigRegional;
        /// <summary>
        /// Supplies the texts of the summary labels; Load or one of the Refresh methods runs before
        /// its label properties are read in the Loaded handler.
        /// </summary>
        private IModelEsquemaConfiguracion modelEsquemaConfiguracion;
        /// <summary>
        /// Null until an enabled node in any tree is picked. It then holds that node's Id, taken
        /// from one of three enums and stored as a plain int, so Loaded can test members of
        /// different enums in one switch and the close handler can tell whether anything was
        /// picked.
        /// </summary>
        private int? ultimaOpcionSeleccionada = null;

        public RegionEsquemaConfiguracion()
        {
            InitializeComponent();
            this.BarraTitulo.OnClose += BarraTitulo_OnClose;

            sourceSistema = new TreeSourceConfigSistema();
            this.sourceSistema.InitializePermisos();
            // The handler is attached before ItemsSource is set on the next line, so that first
            // assignment can already expand the tree.
            this.arbolSistema.InternalTreeControl.ItemsSourceChanged += this.Sistema_ItemsSourceChanged;
            this.arbolSistema.ItemsSource = this.sourceSistema;
            this.arbolSistema.NodeSelected += this.arbolSistema_NodeSelected;

            sourceArticulo = new TreeSourceConfigArticulo();
            this.sourceArticulo.InitializePermisos();
            this.arbolArticulo.InternalTreeControl.ItemsSourceChanged += this.Articulo_ItemsSourceChanged;
            this.arbolArticulo.ItemsSource = this.sourceArticulo;
            this.arbolArticulo.NodeSelected += this.arbolArticulo_NodeSelected;

            sourceConfigRegional = new TreeSourceConfigRegional();
            this.sourceConfigRegional.InitializePermisos();
            this.arbolConfigRegional.InternalTreeControl.ItemsSourceChanged += this.ConfigRegional_ItemsSourceChanged;
            this.arbolConfigRegional.ItemsSource = this.sourceConfigRegional;
            this.arbolConfigRegional.NodeSelected += this.arbolConfigRegional_NodeSelected;

            // The model is only created here; nothing is read from it until the region is loaded.
            this.modelEsquemaConfiguracion = new ModelEsquemaConfiguracion();

            // WPF raises Loaded each time the element enters the visual tree, so returning to this
            // menu from a sub-region runs the handler again and refreshes the labels.
            this.Loaded += RegionEsquemaConfiguracion_Loaded;

            this.btExterno.Click += btExterno_Click;

            this.panelReplicacion.MouseUp += panelReplicacion_MouseUp;

            this.BarraTitulo.Titulo = Strings.Get("sConfiguracion");
            this.tbLabelTipoVenta.Text = Strings.Get("sTipoVenta");
            this.tbBalanza.Text = Strings.Get("sBalanza");
            this.tbTituloPerfil.Text = Strings.Get("sPerfil");
            this.tbReplicacionON.Text = Strings.Get("sReplicacionON");
            this.tbReplicacionOFF.Text = Strings.Get("sReplicacionOFF");
        }

        void RegionEsquemaConfiguracion_Loaded(object sender, RoutedEventArgs e)
        {
            // Replication state is read again on every Loaded, so the ON/OFF texts follow changes
            // made while a sub-region was open.
            bool isReplicacionOn = DRADEVO.Replicacion.Replication.Instance.IsEnabled;
            this.tbReplicacionON.Visibility = isReplicacionOn ? Visibility.Visible : Visibility.Collapsed;
            this.tbReplicacionOFF.Visibility = isReplicacionOn ? Visibility.Collapsed : Visibility.Visible;
            // After an option has been picked, only the labels tied to that option are refreshed.
            // Before any pick, the full load fills every label.
            if (this.ultimaOpcionSeleccionada.HasValue)
            {
                switch (this.ultimaOpcionSeleccionada.Value)
                {
                    // Sale types change no label shown on this menu, so nothing is refreshed.
                    case (int)EnumTipoConfigSistema.opTiposVentas:
                        break;
                    case (int)EnumTipoConfigSistema.opEmpresa:
                        this.modelEsquemaConfiguracion.RefreshEmpresa();
                        this.tbNombreEmpresa.Text = this.modelEsquemaConfiguracion.LabelNombreEmpresa;
                        this.tbDireccion.Text = this.modelEsquemaConfiguracion.LabelDireccion;
                        break;
                    // Three options, one of them from the article enum, share the balance label
                    // refresh; the (int) casts let them sit in one switch, and C# rejects
                    // duplicate case values, so these members have distinct numbers.
                    case (int)EnumTipoConfigSistema.opBalanzaSeccionDefecto:
                    case (int)EnumTipoConfigSistema.opConfiguracionVenta:
                    case (int)EnumTipoConfigArticulo.opEdicionMostradores:
                        this.modelEsquemaConfiguracion.RefreshSeccionDefecto();
                        this.tbNumeroBalanzaSeccion.Text = this.modelEsquemaConfiguracion.LabelBalanza;
                        break;
                    case (int)EnumTipoConfigSistema.opPerfil:
                        this.modelEsquemaConfiguracion.RefreshPerfilUsuario();
                        this.tbPerfil.Text = this.modelEsquemaConfiguracion.LabelPerfilUsuario;
                        break;
                    // Any other option refreshes nothing, so its labels keep their previous text.
                    default:
                        break;
                }
            }
            else
            {
                // Only this first-load path sets tbVersion; later Loaded events never touch it.
                this.modelEsquemaConfiguracion.Load();
                this.tbNombreEmpresa.Text = modelEsquemaConfiguracion.LabelNombreEmpresa;
                this.tbDireccion.Text = modelEsquemaConfiguracion.LabelDireccion;
                this.tbNumeroBalanzaSeccion.Text = modelEsquemaConfiguracion.LabelBalanza;
                this.tbVersion.Text = modelEsquemaConfiguracion.LabelVersion;
                this.tbPerfil.Text = modelEsquemaConfiguracion.LabelPerfilUsuario;
            }
        }
        /// <summary>
        /// Handles the system tree: maps an enabled node's Id, read as EnumTipoConfigSistema, to
        /// one controller region. An Id with no case is still recorded but opens nothing.
        /// </summary>
        void arbolSistema_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            ItemConfiguracion item = e.Value as ItemConfiguracion;

            // Disabled nodes return before ultimaOpcionSeleccionada is set, so they neither
            // trigger a refresh on Loaded nor count as a change on close.
            if (!item.IsEnabled) return;

            // Recorded before the switch, so the blocked back-office branch below still marks an
            // option as picked.
            this.ultimaOpcionSeleccionada = item.Id;
            switch ((EnumTipoConfigSistema)item.Id)
            {
                case EnumTipoConfigSistema.opConfiguracionVenta:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionConfiguracionVenta, null);
                    break;

                case EnumTipoConfigSistema.opBalanzaSeccionDefecto:
                    // In back office the balance/section option shows a warning popup instead of
                    // opening the system region.
                    if (!HelperConfigManager.IsBackOffice)
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionConfiguracionSistema, null);
                    else
                    {
                        ShowPopupNoPermitido();
                    }
                    break;

                case EnumTipoConfigSistema.opTiposVentas:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionTiposVenta, null);
                    break; 

                case EnumTipoConfigSistema.opPerfil:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionSeguridad, null);
                    break;

                case EnumTipoConfigSistema.opEmpresa:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionEmpresa, null);
                    break;

                case EnumTipoConfigSistema.opDispositivos:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionDispositivos, null);
                    break;

                case EnumTipoConfigSistema.opCopiaSeguridad:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionCopiaSeguridad, null);
                    break;

                case EnumTipoConfigSistema.opUsuario:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBusquedaUsuario, null);
                    break;

                case EnumTipoConfigSistema.opMediosPago:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBusquedaMedioPago, null);
                    break;

                case EnumTipoConfigSistema.opCobroElectronico:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionCobroElectronico, null);
                    break;
                    
                case EnumTipoConfigSistema.opBusquedaCliente:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBusquedaCliente, null);
                    break;

                case EnumTipoConfigSistema.opBorradoVenta:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBorradoVentas, null);
                    break;

                case EnumTipoConfigSistema.opGestionPresentaciones:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBusquedaPresentacion, null);
                    break;
            }
        }

        /// <summary>
        /// Same pattern as the system tree, with Ids read as EnumTipoConfigArticulo; the last pick
        /// from any tree overwrites the shared field.
        /// </summary>
        void arbolArticulo_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            ItemConfiguracion item = e.Value as ItemConfiguracion;

            if (!item.IsEnabled) return;

            this.ultimaOpcionSeleccionada = item.Id;
            switch ((EnumTipoConfigArticulo)item.Id)
            {
                case EnumTipoConfigArticulo.opEdicionMostradores:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionEdicionMostradores, null);
                    break;

                case EnumTipoConfigArticulo.opConfiguracionTecladoVenta:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionEdicionPantallaVenta, null);
                    break;

                case EnumTipoConfigArticulo.opMantenimientoFamilias:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBusquedaFamilias, null);
                    break;

                case EnumTipoConfigArticulo.opBusquedaArticulo:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBusquedaArticulos, null);
                    break;

                case EnumTipoConfigArticulo.opBusquedaTrazabilidad:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionTrazabilidad, null);
                    break;

                case EnumTipoConfigArticulo.opBusquedaTarifa:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBusquedaTarifa, null);
                    break;

                case EnumTipoConfigArticulo.opCodigosBarraEspeciales:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionCodigosBarra, null);
                    break;

                case EnumTipoConfigArticulo.opTiquets:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionTiquets, null);
                    break;

                case EnumTipoConfigArticulo.opFormatosEtiqueta:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionEtiquetas, null);
                    break;

                case EnumTipoConfigArticulo.opInventario:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionInventario, null);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Same pattern for the regional tree, with Ids read as EnumTipoConfigRegional.
        /// </summary>
        void arbolConfigRegional_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            ItemConfiguracion item = e.Value as ItemConfiguracion;
            if (!item.IsEnabled) return;

            this.ultimaOpcionSeleccionada = item.Id;
            switch ((EnumTipoConfigRegional)item.Id)
            {
                case EnumTipoConfigRegional.opMonedasSistema:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionBusquedaMoneda, null);
                    break;

                case EnumTipoConfigRegional.opCotizacion:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionEdicionCotizacion, null);
                    break;

                case EnumTipoConfigRegional.opConfiguracionIVA:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionImpuesto, null);
                    break;

                case EnumTipoConfigRegional.opConfiguracionRegional:
                    this.Controller.ShowRegion(TipoRegionConfiguracion.RegionConfiguracionRegional, null);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Each of these three handlers expands its whole tree every time its items source changes,
        /// so no node starts collapsed.
        /// </summary>
        void Sistema_ItemsSourceChanged(object sender, EventArgs e)
        {
            this.arbolSistema.InternalTreeControl.ExpandAll();
        }

        void Articulo_ItemsSourceChanged(object sender, EventArgs e)
        {
            this.arbolArticulo.InternalTreeControl.ExpandAll();
        }

        void ConfigRegional_ItemsSourceChanged(object sender, EventArgs e)
        {
            this.arbolConfigRegional.InternalTreeControl.ExpandAll();
        }

        /// <summary>
        /// Null when the DataContext does not implement IControllerConfiguracion. The handlers in
        /// this class dereference it without a check, so the DataContext has to be set before the
        /// user can interact.
        /// </summary>
        public IControllerConfiguracion Controller
        {
            get
            {
                return this.DataContext as IControllerConfiguracion;
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Any mouse button released over the replication panel opens the replication log region.
        /// </summary>
        private void panelReplicacion_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Controller.ShowRegion(TipoRegionConfiguracion.RegionLogReplicacion, null);
        }

        private void ShowPopupNoPermitido()
        {
            // The view manager is resolved from the container on each call rather than kept in a
            // field.
            IViewManager viewManager = DRADEVO.Base.Container.Instance.Get<DRADEVO.Base.IViewManager>();

            viewManager.ShowMessagePopup(Strings.Get("sAccionNoAutorizada"), MessagePopupType.Warning);
        }

        void btExterno_Click(object sender, RoutedEventArgs e)
        {
            // Externo.exe is looked up in the directory of the executing assembly; if the file is
            // not there the click does nothing.
            string commonDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string externoPath = commonDir + "\\Externo.exe";

            if (File.Exists(externoPath))
            {
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo.FileName = externoPath;
                process.Start();
                // The handler does not return until the external process exits, so this window
                // does not respond to input meanwhile.
                process.WaitForExit();
            }
        }
        #region Propiedades y eventos declarados en la actualización de la interfaz IRegionEsquemaConfiguracion

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Builds the close result from this menu's state and passes it to the controller's
            // Close.
            ResultConfiguracion resultado = new ResultConfiguracion();
            // This path never reports a restored backup.
            resultado.CopiaSeguridadRestaurada = false;
            resultado.ConfiguracionCancelada = !this.ultimaOpcionSeleccionada.HasValue; //Se canceló si no se realizaron cambios.
            this.Controller.Close(resultado);
        }

        public event EventHandler OnClosed;
        private void SendOnClosed()
        {
            // The null check lets the event be raised with no subscribers without throwing.
            if (this.OnClosed != null)
            {
                this.OnClosed(this, new EventArgs());
            }
        }

        #endregion
    }
}
