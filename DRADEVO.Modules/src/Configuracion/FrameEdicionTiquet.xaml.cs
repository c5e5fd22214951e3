/*
 * Edit form for receipt templates, built on EditFrame. The constructor creates one
 * FichaPlantillaTiquet and shares it as the DataContext and with the configuration tab, so both
 * tabs and the base class's toolbar work on the same record. The tab control only announces which
 * tab was picked, and the handler places one of two tab controls, built once, into the host.
 * Initialize loads an existing template or starts a new one, then resets the view to the
 * description tab. The keyboard button hides or shows the on-screen keyboard and resizes the tabs
 * to match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using DRADEVO.Controls;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Interaction logic for FrameEdicionTiquet.xaml
    /// </summary>
    public partial class FrameEdicionTiquet : EditFrame, IFrameEdicionTiquet
    {
        private FichaPlantillaTiquet ficha;
        private TabDescripcionPlantillaTiquet tabDescripcion;
        private TabConfiguracionPlantillaTiquet tabConfiguracion;
        private bool isTecladoVisible = true;

        public FrameEdicionTiquet()
        {
            InitializeComponent();

            this.BarraTitulo.Titulo = Strings.Get("sDisenoTiquets");
            this.btTeclado.Content = Strings.Get("sTeclado");
            this.btTeclado.Click += new RoutedEventHandler(btTeclado_Click);

            // This instance must be the one the Ficha override returns, or the toolbar commands
            // and the tabs would act on different records.
            this.ficha = new FichaPlantillaTiquet();
            this.DataContext = ficha;
            
            this.tabDescripcion = new TabDescripcionPlantillaTiquet();
            this.tabConfiguracion = new TabConfiguracionPlantillaTiquet();
            // The description tab gets no ficha here; it sees the record through the inherited
            // DataContext.
            this.tabConfiguracion.Ficha = ficha;
            
            // The ids 0 and 1 given here are the values TabControl_OnTabSelected switches on.
            this.TabControl.AddTab(0, Strings.Get("sDescripcion"));
            this.TabControl.AddTab(1, Strings.Get("sConfiguracion"));
            this.TabControl.OnTabSelected += new EventHandler<TabSelectedEventArgs>(TabControl_OnTabSelected);
        }

        protected override string GetMensajeBorrar()
        {
            return Strings.Get("sDeseaBorrarTiquet");
        }

        public void Initialize(PlantillaTiquet plantillaTiquet)
        {
            // Null means "create a new template", so the base frame will see Current.IsNew and
            // enable Save on load.
            if (plantillaTiquet == null)
            {
                ficha.Nuevo();
            }
            else
            {
                ficha.Current = plantillaTiquet;
            }

            // Always returns to the first tab so the cursor lands in the description field,
            // whatever tab was open before.
            this.TabControl.SetCurrentTab(0);
            this.TabDescripcion.SetFocusEnDescripcion();
            this.TabConfiguracion.Initialize();

        }        

        private void btTeclado_Click(object sender, RoutedEventArgs e)
        {
            // The flag still holds the old state here: when the keyboard was visible it is about
            // to be hidden, so the tabs grow to 670; otherwise they shrink back to 465 to make
            // room.
            if (isTecladoVisible)
            {
                TabControl.Height = 670;
            }
            else
            {
                TabControl.Height = 465;
            }

            isTecladoVisible = !isTecladoVisible;

            this.Teclado.Visibility = isTecladoVisible ? Visibility.Visible : Visibility.Collapsed;
            // The configuration tab is told the new state so it can adapt its own layout.
            this.TabConfiguracion.ChangeView(isTecladoVisible);
        }

        protected override IFicha Ficha
        {
            get
            {
                // Creates the ficha lazily in case the base class asks for it before the
                // constructor has assigned it.
                if (ficha == null)
                {
                    ficha = new FichaPlantillaTiquet();
                }

                return ficha;
            }
        }


        public TabDescripcionPlantillaTiquet TabDescripcion
        {
            get { return tabDescripcion; }
        }

        public TabConfiguracionPlantillaTiquet TabConfiguracion
        {
            get { return tabConfiguracion; }
        }

        private void TabControl_OnTabSelected(object sender, TabSelectedEventArgs e)
        {
            // Any id other than 0 or 1 leaves the host content unchanged.
            switch (e.TabId)
            {
                case 0:
                    e.Host.Content = TabDescripcion;
                    break;

                case 1:
                    e.Host.Content = TabConfiguracion;
                    break;
            }
        }

        private enum TipoMessageBox
        {
            none,
            mboxBorrar,
            mboxSalir,
            mboxNuevo
        }
    }
}
