/*
 * Sales-screen toolbar region that fills its toolbar with a ComandosMenuTecladoBalanza set. Each
 * picked command becomes an action on the controller taken from DataContext: scale tare and zero,
 * numeric tare, KSeleccionada, article search, the printers popup, the drawer, or price-button
 * changes. The pick is then re-raised through this region's own ComandoSelected event. Scale
 * StateChanged events flow the other way, marking commands 3 and 5 selected or not to match the
 * display flags. The subtotal and total buttons open the controller's frames, and price-button
 * state and permission checks go through the same comandos object.
 */
namespace DRADEVO.Modules.Venta
{
    using DRADEVO.Base;
    using DRADEVO.Controls;
    using DRADEVO.Entities;
    using DRADEVO.Recursos;
    using EPELSA;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Runtime.CompilerServices;

    public partial class RegionToolBarVenta : UserControl, IRegionToolBarVenta
    {
        /// <summary>
        /// This flag starts false while the other two visibility flags start true. The setters act
        /// only on a change, so an initial assignment equal to these starting values leaves the
        /// visibility set in XAML untouched.
        /// </summary>
        private bool areBotonesVentaYTotalVisibles;
        private bool isRegionVisible = true;
        private bool isToolBarVisible = true;
        private ComandosMenuTecladoBalanza comandos;
        /// <summary>
        /// These hold the last seen scale flags. scale_StateChanged compares against them so that a
        /// command's IsSelected is written only when its flag actually changes.
        /// </summary>
        private bool isNumericTareOn;
        private bool isKCommandOn;
        private ComandoSelectedEventHandler comandoSelectedHandler;

        public RegionToolBarVenta()
        {
            this.InitializeComponent();

            this.comandos = new ComandosMenuTecladoBalanza();

            this.toolBar.ItemsSource = this.comandos;
            this.toolBar.ComandoSelected += new ComandoSelectedEventHandler(this.toolBar_ComandoSelected);

            // The scale is taken from Container.Instance at construction, so its StateChanged
            // events reach this region from then on, even before a controller is placed in
            // DataContext.
            IScale scale = Container.Instance.Get<IScale>();
            scale.StateChanged += new EventHandler<RefreshEventArgs>(this.scale_StateChanged);

            // The btSubTotal click goes to btVenta_Click, which opens the subtotal frame.
            this.btSubTotal.Click += new RoutedEventHandler(this.btVenta_Click);
            this.btTotal.Click += new RoutedEventHandler(this.btTotal_Click);

            // Button captions are looked up by key in Strings once, at construction.
            this.btSubTotal.Content = Strings.Get("sSubTotal");
            this.btTotal.Content = Strings.Get("sTotal");
        }

        private void scale_StateChanged(object sender, RefreshEventArgs e)
        {
            // For example, when IsTaraNumerica turns true, command 3 is marked selected; later
            // events with the flag still true change nothing until it turns false.
            if (e.DisplayInfo.Flags.IsTaraNumerica != this.isNumericTareOn)
            {
                this.isNumericTareOn = e.DisplayInfo.Flags.IsTaraNumerica;
                this.comandos.GetComandoByID(3).IsSelected = this.isNumericTareOn;
            }
            if (e.DisplayInfo.Flags.IsProductoNoPesado != this.isKCommandOn)
            {
                this.isKCommandOn = e.DisplayInfo.Flags.IsProductoNoPesado;
                this.comandos.GetComandoByID(5).IsSelected = this.isKCommandOn;
            }
        }

        public bool IsRegionVisible
        {
            get
            {
                return this.isRegionVisible;
            }
            set
            {
                if (this.isRegionVisible != value)
                {
                    this.isRegionVisible = value;
                    if (this.isRegionVisible)
                    {
                        this.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Collapsed, not Hidden, so the region takes no layout space while it is
                        // off.
                        this.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        public bool IsToolBarVisible
        {
            get
            {
                return this.isToolBarVisible;
            }
            set
            {
                if (this.isToolBarVisible != value)
                {
                    this.isToolBarVisible = value;
                    if (this.isToolBarVisible)
                    {
                        this.toolBar.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.toolBar.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        public bool AreBotonesVentaYTotalVisibles
        {
            get
            {
                return this.areBotonesVentaYTotalVisibles;
            }
            set
            {
                if (this.areBotonesVentaYTotalVisibles != value)
                {
                    this.areBotonesVentaYTotalVisibles = value;
                    if (value)
                    {
                        this.panelVentaYTotal.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.panelVentaYTotal.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        public IControllerVenta Controller
        {
            get
            {
                // The as cast returns null when DataContext is not an IControllerVenta, which is
                // why every handler below checks Controller before using it.
                return base.DataContext as IControllerVenta;
            }
        }

        public bool IsPrecioEnabled
        {
            get
            {
                // Each of these five properties compares comandos.EstadoPrecio with one
                // EstadoBotonPrecio member, so they reflect whatever state SetEstadoBotonPrecio or
                // command 7 last left.
                return (this.comandos.EstadoPrecio == ComandosMenuTecladoBalanza.EstadoBotonPrecio.Precio);
            }
        }

        public bool IsPLUEnabled
        {
            get
            {
                return (this.comandos.EstadoPrecio == ComandosMenuTecladoBalanza.EstadoBotonPrecio.PLU);
            }
        }

        public bool IsCodigoEnabled
        {
            get
            {
                return (this.comandos.EstadoPrecio == ComandosMenuTecladoBalanza.EstadoBotonPrecio.Codigo);
            }
        }

        public bool IsUnidadesEnabled
        {
            get
            {
                return (this.comandos.EstadoPrecio == ComandosMenuTecladoBalanza.EstadoBotonPrecio.Unidades);
            }
        }

        public bool IsAllDisabled
        {
            get
            {
                return (this.comandos.EstadoPrecio == ComandosMenuTecladoBalanza.EstadoBotonPrecio.None);
            }
        }

        public void SetEstadoBotonPrecio(ComandosMenuTecladoBalanza.EstadoBotonPrecio estado)
        {
            this.comandos.SetEstadoBotonPrecio(estado);
        }

        public void SetEstadoBotonPrecioDisponibles(ComandosMenuTecladoBalanza.EstadoBotonPrecio estado, bool isDisponible)
        {
            this.comandos.SetEstadoBotonPrecioDisponibles(estado, isDisponible);
        }

        private void toolBar_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            // Commands 1, 2 and 4 go to the scale model, 3 toggles numeric tare, and 7 needs no
            // controller. Ids without a case do nothing here but are still re-raised below.
            switch (e.Comando.Id)
            {
                case 2:
                    if (this.Controller != null)
                    {
                        this.Controller.ModelVenta.ModelScale.TareAsync();
                    }
                    break;

                case 1:
                    if (this.Controller != null)
                    {
                        this.Controller.ModelVenta.ModelScale.ZeroAsync();
                    }
                    break;

                case 4:
                    if (this.Controller != null)
                    {
                        this.Controller.ModelVenta.ModelScale.RemoveTare();
                    }
                    break;

                case 3:
                    if (this.Controller != null)
                    {
                        // For example, with a numeric tare present, command 3 removes it; with
                        // none, the numeric-tare popup region is shown so that one can be entered.
                        if (this.Controller.ModelVenta.ModelScale.HayTaraNumerica)
                        {
                            this.Controller.ModelVenta.ModelScale.RemoveNumericTare();
                        }
                        else
                        {
                            this.Controller.ViewVenta.LayoutVenta.ShowRegion(TipoRegionVenta.RegionPopupTaraNumerica);
                        }
                    }
                    break;

                case 5:
                    if (this.Controller != null)
                    {
                        this.Controller.ModelVenta.KSeleccionada();
                    }
                    break;

                case 6:
                    if (this.Controller != null)
                    {
                        this.Controller.ShowFrameBusquedaArticulo();
                    }
                    break;

                case 7:
                    // Changes the price-button state held by comandos, which is read back through
                    // the Is...Enabled and IsAllDisabled properties.
                    this.comandos.ChangeEstadoBotPrecio();
                    break;

                case 8:
                    if (this.Controller != null)
                    {
                        this.Controller.ViewVenta.LayoutVenta.ShowRegion(TipoRegionVenta.RegionPopupImpresoras);
                    }
                    break;

                case 9:
                    if (this.Controller != null)
                    {
                        this.Controller.ModelVenta.AbrirCajon();
                    }
                    break;
            }
            // This runs for every command, after its action and also when Controller is null, so
            // ComandoSelected listeners see every pick.
            this.SendMenuItemSelected(e.Comando);
        }

        private void btTotal_Click(object sender, RoutedEventArgs e)
        {
            if (this.Controller != null)
            {
                this.Controller.ShowFrameTotal();
            }
        }

        private void btVenta_Click(object sender, RoutedEventArgs e)
        {
            if (this.Controller != null)
            {
                this.Controller.ShowFrameSubTotal();
            }
        }

        public bool IsCambioPrecioArticulosDisponible
        {
            get
            {
                // Permission numbers 3 and 2 are passed as they stand to comandos.ModelPermisos;
                // the result is false when comandos is null.
                return ((this.comandos != null) && this.comandos.ModelPermisos.GetPermiso(3));
            }
        }

        public bool IsCambioPrecioVariosDisponible
        {
            get
            {
                return ((this.comandos != null) && this.comandos.ModelPermisos.GetPermiso(2));
            }
        }

        public void RefreshPermisos()
        {
            this.comandos.Initialize();
        }

        public void SetVisibilityComando(short idComando, bool isVisible)
        {
            if (this.comandos != null)
            {
                // idComando is widened from short to int for comandos, and the null check makes
                // the call a no-op when comandos is absent.
                this.comandos.SetVisibility((int)idComando, isVisible);
            }
        }

        public void SetEnabledComando(short idComando, bool enabled)
        {
            if (this.comandos != null)
            {
                this.comandos.SetEnabled((int)idComando, enabled);
            }
        }

        public event ComandoSelectedEventHandler ComandoSelected
        {
            // Synchronized add and remove lock on this instance, so concurrent subscriptions
            // cannot lose a handler from the combined delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.comandoSelectedHandler = (ComandoSelectedEventHandler)Delegate.Combine(this.comandoSelectedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.comandoSelectedHandler = (ComandoSelectedEventHandler)Delegate.Remove(this.comandoSelectedHandler, value);
            }
        }

        protected void SendMenuItemSelected(IComando command)
        {
            // No event object is created when nobody is subscribed.
            if (this.comandoSelectedHandler != null)
            {
                ComandoSelectedEventArgs e = new ComandoSelectedEventArgs(command);
                this.comandoSelectedHandler(this, e);
            }
        }

        /// <summary>
        /// This explicit IRegion member forwards to the element's own DataContext, so a controller
        /// assigned through IRegion is what Controller reads.
        /// </summary>
        object IRegion.DataContext
        {
            get
            {
                return base.DataContext;
            }
            set
            {
                base.DataContext = value;
            }
        }
    }
}
