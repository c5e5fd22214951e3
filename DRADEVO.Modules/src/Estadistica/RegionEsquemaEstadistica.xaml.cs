/*
 * Code-behind for a statistics menu with five trees (sistema, fecha/hora, artículo, vendedor and
 * cliente). Each tree is bound to its own source and expands fully when that source is set.
 * Clicking an enabled node maps its numeric Id to a TipoRegionEstadistica, and the controller read
 * from DataContext is asked to show that region. The Loaded handler fills the header text blocks
 * from a configuration model loaded at that moment. Any node click sets a shared flag, and the
 * close button sends the inverse of that flag as ConfiguracionCancelada.
 */
using DRADEVO.Base;
using DRADEVO.Model;
using System;

namespace DRADEVO.Modules.Estadistica
{
    public partial class RegionEsquemaEstadistica : System.Windows.Controls.UserControl, IRegionEstadistica
    {
        /// <summary>
        /// All five NodeSelected handlers set this to true, even for a disabled node or an Id with
        /// no case. Nothing shown here sets it back to false.
        /// </summary>
        private Boolean isOpcionSelected;
        private TreeSourceEstadSistema sourceSistema;
        private TreeSourceEstadFechaHora sourceFechaHora;
        private TreeSourceEstadArticulo sourceArticulo;
        private TreeSourceEstadVendedor sourceVendedor;
        private TreeSourceEstadCliente sourceCliente;

        // Configuración
        private ModelEsquemaConfiguracion modelEsquemaConfiguracion;

        /// <summary>
        /// Each of the five trees gets its permissions initialised before it is bound as an
        /// ItemsSource, and listens for source changes before that so it expands fully.
        /// </summary>
        public RegionEsquemaEstadistica()
        {
            // This must run first because it fills BarraTitulo, the arbol* trees and the tb* text
            // blocks. Without it every line below works on null fields.
            InitializeComponent();

            BarraTitulo.Titulo = DRADEVO.Recursos.Strings.Get("sEstadistica");
            // Closing from the title bar goes to BarraTitulo_OnClose, which reports the result
            // through the controller.
            BarraTitulo.OnClose += BarraTitulo_OnClose;

            // Sistema
            sourceSistema = new TreeSourceEstadSistema();
            sourceSistema.InitializePermisos();

            // The handler is attached before ItemsSource is set, so this first assignment already
            // expands the tree.
            arbolSistema.InternalTreeControl.ItemsSourceChanged += Sistema_ItemsSourceChanged;
            arbolSistema.ItemsSource = sourceSistema; 
            arbolSistema.NodeSelected += arbolSistema_NodeSelected;

            // Fecha/Hora
            sourceFechaHora = new TreeSourceEstadFechaHora();
            sourceFechaHora.InitializePermisos();

            arbolFechaHora.InternalTreeControl.ItemsSourceChanged += FechaHora_ItemsSourceChanged;
            arbolFechaHora.ItemsSource = sourceFechaHora;
            arbolFechaHora.NodeSelected += arbolFechaHora_NodeSelected;

            // Artículo
            sourceArticulo = new TreeSourceEstadArticulo();
            sourceArticulo.InitializePermisos();

            arbolArticulo.InternalTreeControl.ItemsSourceChanged += Articulo_ItemsSourceChanged;
            arbolArticulo.ItemsSource = sourceArticulo;
            arbolArticulo.NodeSelected += arbolArticulo_NodeSelected;

            // Vendedor
            sourceVendedor = new TreeSourceEstadVendedor();
            sourceVendedor.InitializePermisos();

            arbolVendedor.InternalTreeControl.ItemsSourceChanged += Vendedor_ItemsSourceChanged;
            arbolVendedor.ItemsSource = sourceVendedor;
            arbolVendedor.NodeSelected += arbolVendedor_NodeSelected;

            // Cliente
            sourceCliente = new TreeSourceEstadCliente();
            sourceCliente.InitializePermisos();

            arbolCliente.InternalTreeControl.ItemsSourceChanged += Cliente_ItemsSourceChanged;
            arbolCliente.ItemsSource = sourceCliente;
            arbolCliente.NodeSelected += arbolCliente_NodeSelected;
            
            // Configuración
            modelEsquemaConfiguracion = new ModelEsquemaConfiguracion();

            // The configuration is not read in the constructor. It is loaded only once the control
            // raises Loaded.
            this.Loaded += RegionEsquemaEstadistica_Loaded;

            tbBalanza.Text = DRADEVO.Recursos.Strings.Get("sBalanza");
            tbTituloPerfil.Text = DRADEVO.Recursos.Strings.Get("sPerfil");
        }

        /// <summary>
        /// This runs on every Loaded event, so each time the control enters the visual tree the
        /// configuration is loaded again and the five labels are refreshed.
        /// </summary>
        void RegionEsquemaEstadistica_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Al cargarse la vista, se carga la configuración y se muestran sus datos
            modelEsquemaConfiguracion.Load();

            tbNombreEmpresa.Text = modelEsquemaConfiguracion.LabelNombreEmpresa;
            tbDireccion.Text = modelEsquemaConfiguracion.LabelDireccion;
            tbNumeroBalanzaSeccion.Text = modelEsquemaConfiguracion.LabelBalanza;
            tbVersion.Text = modelEsquemaConfiguracion.LabelVersion;
            tbPerfil.Text = modelEsquemaConfiguracion.LabelPerfilUsuario;
        }

        #region IRegion

        /// <summary>
        /// The controller is read from DataContext with "as" on every access. It is null until
        /// DataContext holds an IControllerEstadistica, and the node and close handlers call it
        /// without checking.
        /// </summary>
        public IControllerEstadistica Controller
        {
            get
            {
                return this.DataContext as IControllerEstadistica;
            }
        }

        /// <summary>
        /// This does nothing. All setup happens in the constructor and in the Loaded handler.
        /// </summary>
        public void Initialize()
        {
        }

        #endregion

        #region Opciones

        #region Opciones Sistema

        /// <summary>
        /// Ids 80 to 87 map, in order, to system, total sales, sales per section, per scale, per
        /// payment method, tax summary, Z count list and ticket list. Any other Id shows nothing.
        /// e.Value is expected to be an ItemConfiguracion, because cfg is used without a null
        /// check.
        /// </summary>
        private void arbolSistema_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            isOpcionSelected = true;

            ItemConfiguracion cfg = e.Value as ItemConfiguracion;

            // The flag is already set at this point, so clicking a disabled node still makes the
            // close report "not cancelled".
            if (!cfg.IsEnabled)
            {
                return;
            }

            switch (cfg.Id)
            {
                case 80:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionSistema, null);
                    break;

                case 81:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasTotales, null);
                    break;

                case 82:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorSeccion, null);
                    break;

                case 83:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorBalanza, null);
                    break;

                case 84:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorMedioPago, null);
                    break;

                case 85:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionResumenImpuestos, null);
                    break;

                case 86:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionListadoArqueoZ, null);
                    break;

                case 87:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionListadoTiquets, null);
                    break;
            }
        }

        /// <summary>
        /// This is raised when ItemsSource is assigned in the constructor, and each later change
        /// expands the whole tree again.
        /// </summary>
        private void Sistema_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbolSistema.InternalTreeControl.ExpandAll();
        }

        #endregion

        #region Opciones Fecha Hora

        /// <summary>
        /// Only Ids 71 (sales by date) and 72 (sales by hour) open a region, and any other Id is
        /// ignored.
        /// </summary>
        private void arbolFechaHora_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            isOpcionSelected = true;

            ItemConfiguracion cfg = e.Value as ItemConfiguracion;

            if (!cfg.IsEnabled)
            {
                return;
            }

            switch (cfg.Id)
            {
                case 71:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorFecha, null);
                    break;

                case 72:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorHora, null);
                    break;
            }
        }

        private void FechaHora_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbolFechaHora.InternalTreeControl.ExpandAll();
        }

        #endregion

        #region Opciones Artículo

        /// <summary>
        /// Ids 50 to 58 map to article statistics, article list, price list, sales per article,
        /// sales per family, traceability, refunds, discounts and inventory list.
        /// </summary>
        private void arbolArticulo_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            isOpcionSelected = true;

            ItemConfiguracion cfg = e.Value as ItemConfiguracion;

            if (!cfg.IsEnabled)
            {
                return;
            }

            switch (cfg.Id)
            {
                case 50:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionEstadisticaArticulo, null);
                    break;

                case 51:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionListadoArticulos, null);
                    break;

                case 52:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionListadoPrecios, null);
                    break;

                case 53:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorArticulo, null);
                    break;

                case 54:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorFamilia, null);
                    break;

                case 55:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionTrazabilidadArticulo, null);
                    break;

                case 56:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionAbonosArticulo, null);
                    break;

                case 57:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionDescuentosArticulo, null);
                    break;
                case 58:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionListadoInventario, null);
                    break;


            }
        }


        private void Articulo_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbolArticulo.InternalTreeControl.ExpandAll();
        }

        #endregion

        #region Opciones Vendedor

        /// <summary>
        /// Here the flag is set after the cast instead of before, which has the same effect. Ids 60
        /// to 63 cover seller statistics, seller list, sales per seller and attendance control.
        /// </summary>
        private void arbolVendedor_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            ItemConfiguracion cfg = e.Value as ItemConfiguracion;
            isOpcionSelected = true;

            if (!cfg.IsEnabled)
            {
                return;
            }

            switch (cfg.Id)
            {
                case 60:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionEstadisticaVendedor, null);
                    break;

                case 61:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionListadoVendedor, null);
                    break;

                case 62:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorVendedor, null);
                    break;

                case 63:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionEstadisticaControlPresencia, null);
                    break;
            }
        }

        private void Vendedor_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbolVendedor.InternalTreeControl.ExpandAll();
        }

        #endregion

        #region Opciones Cliente

        /// <summary>
        /// Ids 90 to 92 open customer statistics, customer list and sales per customer, and any
        /// other Id does nothing.
        /// </summary>
        private void arbolCliente_NodeSelected(object sender, ItemSelectedEventArgs e)
        {
            ItemConfiguracion cfg = e.Value as ItemConfiguracion;
            isOpcionSelected = true;

            if (!cfg.IsEnabled)
            {
                return;
            }

            switch (cfg.Id)
            {
                case 90:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionEstadisticaCliente, null);
                    break;

                case 91:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionListadoCliente, null);
                    break;

                case 92:
                    Controller.ShowRegion(TipoRegionEstadistica.RegionVentasPorCliente, null);
                    break;
            }
        }

        private void Cliente_ItemsSourceChanged(object sender, EventArgs e)
        {
            arbolCliente.InternalTreeControl.ExpandAll();
        }
        #endregion

        #endregion

        #region Barra Titulo

        /// <summary>
        /// For example, if the user closes without clicking any node, isOpcionSelected is still
        /// false and ConfiguracionCancelada is sent as true.
        /// </summary>
        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            ResultEstadistica r = new ResultEstadistica();
            r.ConfiguracionCancelada = !isOpcionSelected;

            Controller.Close(r);
        }

        private void SendOnClosed()
        {
            // The null check skips raising the event when nobody has subscribed to OnClosed.
            if (OnClosed != null)
            {
                OnClosed(this, new EventArgs());
            }
        }

        #endregion

        #region OnClosed

        public event EventHandler OnClosed;

        #endregion
    }

}
