/*
 * Code-behind for the shop-details region. Clicking close on the title bar validates the
 * controller's shop model; only a valid model is saved, and then OnClosed is raised, while an
 * invalid one sends focus back to the name box. The controller comes from DataContext, which the
 * explicit IRegion.DataContext reads and writes. Until an IControllerBackOffice is bound, closing
 * does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.BackOffice
{
    public partial class RegionTienda : UserControl, IRegionTienda
    {
        private EventHandler<EventArgs> onClosedHandler;

        public RegionTienda()
        {
            InitializeComponent();

            this.BarraTitulo.OnClose += new EventHandler(BarraTitulo_OnClose);

            this.Loaded += new RoutedEventHandler(RegionTienda_Loaded);
        }

        private void RegionTienda_Loaded(object sender, RoutedEventArgs e)
        {
            // Captions are filled from the localized string table on Loaded.
            this.BarraTitulo.Titulo = Strings.Get("sTienda");            
            this.tbNombreTienda.Text = Strings.Get("sNombre");

        }
        
        private IControllerBackOffice Controller
        {
            get
            {
                // This is null whenever DataContext is not an IControllerBackOffice, and the close
                // handler checks for that.
                return this.DataContext as IControllerBackOffice;
            }
        }

        public IModelSeleccionPais ModelSeleccionPais { get; private set; }

        public void Initialize()
        {
            HelperView.SetFocus(this.tBoxNombre, true);
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // With no controller or no model bound, the close click is ignored and the region
            // stays open.
            if (this.Controller != null && this.Controller.Model != null)
            {
                if (this.Controller.Model.Validar())
                {
                    this.Controller.Model.Guardar();
                    this.SendOnClosed();
                }
                else
                {
                    HelperView.SetFocus(this.tBoxNombre);
                }
            }
        }

        /// <summary>
        /// Subscribers are kept in a private delegate, so the event is raised only through
        /// SendOnClosed after a successful save.
        /// </summary>
        public event EventHandler<EventArgs> OnClosed
        {
            add
            {
                this.onClosedHandler += value;
            }
            remove
            {
                this.onClosedHandler -= value;
            }
        }

        private void SendOnClosed()
        {
            if (this.onClosedHandler != null)
            {
                this.onClosedHandler(this, new EventArgs());
            }
        }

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
    }
}
