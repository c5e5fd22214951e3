/*
 * A WPF user control for editing sale types. A list picks the current record, which the
 * controller's model holds, and a two-tab area shows a sale-settings panel and a screen-settings
 * panel. The sale-settings panel raises requests to pick a family, a ticket or label template, or
 * a printer. For a search, the control swaps its main frame for a search view in an auxiliary
 * frame. For a printer, it positions and shows a popup. Either way, the choice is written back
 * onto the current record. Closing from the title bar saves the record and raises OnClosed.
 */
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Modules.Configuracion;
using DRADEVO.Modules.Etiquetas;
using DRADEVO.Recursos;
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DRADEVO.Modules
{
    public partial class RegionTiposVenta : UserControl, IRegionTiposVenta
    {
        #region Ventana
        /// <summary>
        /// The tab handler is attached before SetCurrentTab(0), so that if selecting a tab raises
        /// OnTabSelected, tab 0's host already receives its panel.
        /// </summary>
        public RegionTiposVenta()
        {
            InitializeComponent();
            BarraTitulo.Titulo = Strings.Get("sTiposVenta");
            BarraTitulo.OnClose += (sender, e) => { SendOnClosed(); };
            listBoxTiposVenta.ItemSelelected += new ItemSelectedEventHandler(listBoxTiposVenta_ItemSelelected);
            
            TabControl.AddTab(0, Strings.Get("sConfiguracionVenta"));
            TabControl.AddTab(1, Strings.Get("sConfiguracionPantalla"));
            TabControl.OnTabSelected += new EventHandler<DRADEVO.Controls.TabSelectedEventArgs>(TabControl_OnTabSelected);
            TabControl.SetCurrentTab(0);
            // Reading TabConfiguracionVenta here creates the panel and hooks its events, so the
            // popup subscription is made exactly once for the control's lifetime.
            TabConfiguracionVenta.PopupSeleccionTipoImpresora.OnImpresoraSelected +=new ComandoSelectedEventHandler(PopupSeleccionTipoImpresora_OnImpresoraSelected);

            Loaded += new RoutedEventHandler(RegionTiposVenta_Loaded);
        }

       
        /// <summary>
        /// The record is loaded here rather than in the constructor because DataContext is normally
        /// assigned after construction. Without a controller the panel is left uninitialised.
        /// </summary>
        void RegionTiposVenta_Loaded(object sender, RoutedEventArgs e)
        {
            if (Controller != null)
            {
                TabConfiguracionVenta.Initialize(Controller.ModelTipoVenta.Ficha.Current);
            }
        }

        #region Interface

        /// <summary>
        /// The 'as' cast gives null when DataContext is unset or of another type. Only Loaded and
        /// SendOnClosed check for that; every other handler dereferences it directly and relies on
        /// it being set.
        /// </summary>
        IControllerTipoVenta Controller
        {
            get { return DataContext as IControllerTipoVenta; }
        }

        /// <summary>
        /// Created lazily, and its four events are subscribed only when the field is still null, so
        /// each handler is attached once.
        /// </summary>
        public PanelConfiguracionVenta TabConfiguracionVenta
        {
            get
            {
                if (tabConfiguracionVenta == null)
                {
                    tabConfiguracionVenta = new PanelConfiguracionVenta();
                    tabConfiguracionVenta.OnSeleccionarFamilia += new EventHandler(tabConfiguracionVenta_OnSeleccionarFamilia);
                    tabConfiguracionVenta.OnSeleccionDocumento += new EventHandler<SeleccionDocumentoEventArgs>(tabConfiguracionVenta_OnSeleccionDocumento);
                    tabConfiguracionVenta.OnSeleccionTipoImpresora += new EventHandler<SeleccionDocumentoEventArgs>(tabConfiguracionVenta_OnSeleccionTipoImpresora);
                    tabConfiguracionVenta.OnBorradoDocumento += new EventHandler<SeleccionDocumentoEventArgs>(tabConfiguracionVenta_OnBorradoDocumento);
                }
                return tabConfiguracionVenta;
            }
        }

        PanelConfiguracionVenta tabConfiguracionVenta;

        public PanelConfiguracionPantalla TabConfiguracionPantalla
        {
            get
            {
                if (tabConfiguracionPantalla == null)
                {
                    tabConfiguracionPantalla = new PanelConfiguracionPantalla();
                }
                return tabConfiguracionPantalla;
            }
        }

        PanelConfiguracionPantalla tabConfiguracionPantalla;

        /// <summary>
        /// Set when a template search opens and read when a label is chosen, so the label result
        /// lands on the line or total property matching the request.
        /// </summary>
        TipoSeleccionDocumento tipoSeleccionDocumento;

        /// <summary>
        /// Set when the printer popup opens and read when a printer is chosen. It stays valid only
        /// while one popup selection is in progress.
        /// </summary>
        TipoSeleccionDocumento tipoSeleccionImpresora;

        /// <summary>
        /// Tab 0 maps to the sale panel and tab 1 to the screen panel. Any other id leaves the
        /// host's content unchanged.
        /// </summary>
        private void TabControl_OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            switch (e.TabId)
            {
                case 0:
                    e.Host.Content = TabConfiguracionVenta;
                    break;
                case 1:
                    e.Host.Content = TabConfiguracionPantalla;
                    break;
            }
        }

        /// <summary>
        /// If the selected value is not a TipoVenta, the 'as' cast passes null to ChangeCurrent.
        /// The panel is then re-initialised so it shows whatever record is now current.
        /// </summary>
        private void listBoxTiposVenta_ItemSelelected(object sender, ItemSelectedEventArgs e)
        {
            Controller.ModelTipoVenta.Ficha.ChangeCurrent(e.Value as TipoVenta);
            TabConfiguracionVenta.Initialize(Controller.ModelTipoVenta.Ficha.Current);
        }

        /// <summary>
        /// Hides the main frame and shows the family search. Both its selection and close events
        /// lead back through ShowFrameTipoVenta.
        /// </summary>
        private void tabConfiguracionVenta_OnSeleccionarFamilia(object sender, EventArgs e)
        {
            // Visualizar busqueda
            FrameTipoVenta.Visibility = Visibility.Collapsed;
            FrameAuxiliar.Content = BusquedaFamilia;
            FrameAuxiliar.Visibility = Visibility.Visible;
        }

        #endregion

        #region BusquedaFamilia

        public RegionBusquedaFamilia BusquedaFamilia
        {
            get
            {
                if (busquedaFamilia == null)
                {
                    busquedaFamilia = new RegionBusquedaFamilia();
                    busquedaFamilia.OnFamiliaSeleccionada += new EventHandler<FamiliaSeleccionadaEventArgs>(busquedaFamilia_OnFamiliaSeleccionada);
                    busquedaFamilia.OnClosed += new EventHandler(busqueda_OnClosed);
                }
                return busquedaFamilia;
            }
        }

        RegionBusquedaFamilia busquedaFamilia;

        /// <summary>
        /// A null family leaves the record untouched but still returns to the main frame, so
        /// cancelling and choosing end the same way.
        /// </summary>
        private void busquedaFamilia_OnFamiliaSeleccionada(object sender, FamiliaSeleccionadaEventArgs e)
        {
            if (e.Familia != null) { Controller.ModelTipoVenta.Ficha.Current.SetFamilia(e.Familia); }
            ShowFrameTipoVenta();
        }
        #endregion

        #region Seleccion Tipo de Impresora

         /// <summary>
         /// The popup's X is fixed at 220. Its Y depends on the document kind and the current
         /// record's IdTipoVenta. For example, Tiquet with id 2 gives 375, and EtiquetaTotal with
         /// id 5 gives 295. Any unmatched pair, such as EtiquetaLinea with id 6, keeps 0. The field
         /// tabConfiguracionVenta is used directly because this event can only come from that
         /// already-created panel.
         /// </summary>
         private void tabConfiguracionVenta_OnSeleccionTipoImpresora(object sender, SeleccionDocumentoEventArgs e)
         {
             tipoSeleccionImpresora = e.TipoSeleccion;
             int posX = 220;
             int posY = 0;
             int TpId = Controller.ModelTipoVenta.Ficha.Current.IdTipoVenta;

             switch (tipoSeleccionImpresora)
             {
                 case TipoSeleccionDocumento.Tiquet:
                 switch (TpId)
                 {
                         
                     case 1:
                     case 4:

                         posY = 315;
                         break;

                     case 2:
                         posY = 375;
                         break;

                     case 3:
                         posY = 60;
                         break;
                 }
                 break;

                 case TipoSeleccionDocumento.EtiquetaLinea:
                 switch (TpId)
                 {
                     case 2:
                     case 5:
                     case 7:
                         posY = 60;
                         break;

                     case 6:
                         break;
                 }
                 break;

                 case TipoSeleccionDocumento.EtiquetaTotal:
                 switch (TpId)
                 {
                     case 3:
                         posY = 130;
                         break;

                     case 5:
                         posY = 295;
                         break;


                     case 2:
                         posY = 390;
                         break;
                 }
                 break;

             }

             tabConfiguracionVenta.PopupSeleccionTipoImpresora.SetPosition(posX,posY);
             tabConfiguracionVenta.PopupSeleccionTipoImpresora.Show();
         }

         /// <summary>
         /// The kind stored when the popup opened decides which of three printer properties
         /// receives the chosen id. Any other kind discards the selection.
         /// </summary>
         private void PopupSeleccionTipoImpresora_OnImpresoraSelected(object sender, ComandoSelectedEventArgs e)
         {
             short IdImp = (short) e.Comando.Id ;
             switch (tipoSeleccionImpresora)
             {
                 case TipoSeleccionDocumento.Tiquet:
                     Controller.ModelTipoVenta.Ficha.Current.Total_ImpresoraTiquet = IdImp;
                     break;
                 case TipoSeleccionDocumento.EtiquetaTotal:
                     Controller.ModelTipoVenta.Ficha.Current.Total_ImpresoraEtiqueta = IdImp;

                     break;
                 case TipoSeleccionDocumento.EtiquetaLinea:
                     Controller.ModelTipoVenta.Ficha.Current.Venta_ImpresoraEtiqueta = IdImp;
                     break;
             }
         }
        #endregion

        #region Seleccion Tipo Documento
        /// <summary>
        /// EtiquetaLinea and EtiquetaTotal open the label search. Every other kind, Tiquet
        /// included, opens the ticket search. The kind is kept so the label result can be routed
        /// later.
        /// </summary>
        private void tabConfiguracionVenta_OnSeleccionDocumento(object sender, SeleccionDocumentoEventArgs e)
        {
            tipoSeleccionDocumento = e.TipoSeleccion;
            // Visualizar busqueda
            FrameTipoVenta.Visibility = Visibility.Collapsed;
            if (tipoSeleccionDocumento == TipoSeleccionDocumento.EtiquetaLinea ||
                tipoSeleccionDocumento == TipoSeleccionDocumento.EtiquetaTotal)
            {
                FrameAuxiliar.Content = BusquedaEtiqueta;
            }
            else
            {
                FrameAuxiliar.Content = BusquedaTiquet;
            }
            
            FrameAuxiliar.Visibility = Visibility.Visible;
        }
        #endregion

        #region Busqueda de Etiquetas

        /// <summary>
        /// Created once with the 'new' option disabled, so it only picks existing labels. Closing
        /// without choosing also returns to the main frame.
        /// </summary>
        public RegionBusquedaEtiqueta BusquedaEtiqueta
        {
            get
            {
                if (busquedaEtiqueta == null)
                {
                    busquedaEtiqueta = new RegionBusquedaEtiqueta();
                    busquedaEtiqueta.IsNuevoEnabled = false;
                    busquedaEtiqueta.OnEtiquetaSeleccionada += new EventHandler<EtiquetaSeleccionadaEventArgs>(busquedaEtiqueta_OnEtiquetaSeleccionada);
                    busquedaEtiqueta.OnClosed += new EventHandler(busqueda_OnClosed);
                }
                return busquedaEtiqueta;
            }
        }

        RegionBusquedaEtiqueta busquedaEtiqueta;

        /// <summary>
        /// A null template changes nothing. Because routing uses tipoSeleccionDocumento, a label
        /// chosen while the kind is Tiquet would also be ignored. The main frame is restored in
        /// every case.
        /// </summary>
        private void busquedaEtiqueta_OnEtiquetaSeleccionada(object sender, EtiquetaSeleccionadaEventArgs e)
        {
            if (e.Plantilla != null) 
            {
                if (tipoSeleccionDocumento == TipoSeleccionDocumento.EtiquetaLinea)
                {
                    Controller.ModelTipoVenta.Ficha.Current.SetEtiquetaArticulo(e.Plantilla);
                }
                else if (tipoSeleccionDocumento == TipoSeleccionDocumento.EtiquetaTotal)
                {
                    Controller.ModelTipoVenta.Ficha.Current.SetEtiquetaTotal(e.Plantilla);
                }
            }
            ShowFrameTipoVenta();
        }
        #endregion

        #region Busqueda de Tiquets

        /// <summary>
        /// Same lazy pattern as the label search: the 'new' option is disabled and the shared close
        /// handler is attached once.
        /// </summary>
        public FrameBusquedaTiquets BusquedaTiquet
        {
            get
            {
                if (busquedaTiquet == null)
                {
                    busquedaTiquet = new FrameBusquedaTiquets();
                    busquedaTiquet.IsNuevoEnabled = false;
                    busquedaTiquet.OnPlantillaTiquetSeleccionada += new EventHandler<PlantillaTiquetSeleccionadaEventArgs>(busquedaTiquet_OnPlantillaTiquetSeleccionada);
                    busquedaTiquet.OnClosed += new EventHandler(busqueda_OnClosed);
                }
                return busquedaTiquet;
            }
        }

        FrameBusquedaTiquets busquedaTiquet;

        /// <summary>
        /// Only a non-null template is stored as the record's ticket. Cancelling simply returns to
        /// the main frame.
        /// </summary>
        private void busquedaTiquet_OnPlantillaTiquetSeleccionada(object sender, PlantillaTiquetSeleccionadaEventArgs e)
        {
            if (e.PlantillaTiquet != null) { Controller.ModelTipoVenta.Ficha.Current.SetTiquetTotal(e.PlantillaTiquet); }
            ShowFrameTipoVenta();
        }
        #endregion

        /// <summary>
        /// Clearing a document passes null to the same setter used for assigning one. No frame
        /// change is needed because no search view was opened.
        /// </summary>
        private void tabConfiguracionVenta_OnBorradoDocumento(object sender, SeleccionDocumentoEventArgs e)
        {
            switch (e.TipoSeleccion)
            {
                case TipoSeleccionDocumento.EtiquetaLinea:
                    Controller.ModelTipoVenta.Ficha.Current.SetEtiquetaArticulo(null);
                    break;
                case TipoSeleccionDocumento.EtiquetaTotal:
                    Controller.ModelTipoVenta.Ficha.Current.SetEtiquetaTotal(null);
                    break;
                case TipoSeleccionDocumento.Tiquet:
                    Controller.ModelTipoVenta.Ficha.Current.SetTiquetTotal(null);
                    break;
            }
        }


        #endregion

        /// <summary>
        /// Shared by the family, label and ticket searches, so closing any of them restores the
        /// main frame.
        /// </summary>
        private void busqueda_OnClosed(object sender, EventArgs e)
        {
            ShowFrameTipoVenta();
        }

        /// <summary>
        /// Clearing Content detaches the search view. The cached instance is reused the next time
        /// that search is opened.
        /// </summary>
        private void ShowFrameTipoVenta()
        {
            FrameAuxiliar.Visibility = Visibility.Collapsed;
            FrameAuxiliar.Content = null;
            FrameTipoVenta.Visibility = Visibility.Visible;
        }
        #region Cierre
        /// <summary>
        /// The save runs before OnClosed is raised, so listeners see the record already persisted.
        /// Without a controller nothing is saved, but the event is still raised.
        /// </summary>
        private void SendOnClosed()
        {
            if (Controller != null)
            {
                Controller.ModelTipoVenta.Ficha.Save();
            }
            if (OnClosed != null) {OnClosed(this, new EventArgs());}
        }

        public event EventHandler OnClosed;
        #endregion
    }

    /// <summary>
    /// Carries which document kind, ticket or line or total label, a panel request refers to. It is
    /// set only through the constructor.
    /// </summary>
    public class SeleccionDocumentoEventArgs : EventArgs
    {
        public SeleccionDocumentoEventArgs(TipoSeleccionDocumento tipoSeleccion) {TipoSeleccion = tipoSeleccion;}
        public TipoSeleccionDocumento TipoSeleccion { get; private set; }
    }
}
