/*
 * A two-part command toolbar whose left side shows ComandosIzquierda, refilled each time
 * OnComandosChanged is raised. Picks on that side are re-raised through SendComandoSelected. The
 * commands panel is kept as wide as the whole control on every size change.
 */
namespace DRADEVO.Modules
{
    using DRADEVO.Base;
    using DRADEVO.Controls;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ToolBarFicha : ToolBarDouble, IToolBarFicha
    {
        public ToolBarFicha()
            : base()
        {
            InitializeComponent();

            this.OnComandosChanged += new EventHandler<EventArgs>(ToolBar_OnComandosChanged);
            this.ToolBarIzquierda.ComandoSelected += new ComandoSelectedEventHandler(this.Toolbar_ComandoSelected);

            this.SizeChanged += new SizeChangedEventHandler(ToolBarFicha_SizeChanged);
        }

        private void ToolBarFicha_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.PanelComandos.Width = e.NewSize.Width;
        }

        private void ToolBar_OnComandosChanged(object sender, EventArgs e)
        {
            this.ToolBarIzquierda.ItemsSource = this.ComandosIzquierda;
        }

        private void Toolbar_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            this.SendComandoSelected(e.Comando);
        }

        public void SetComandoEnabled(int idComando, bool enabled)
        {
            if (Comandos != null)
            {
                // Every Comando whose Id matches is changed, not only the first; when Comandos is
                // null nothing happens.
                foreach (Comando com in Comandos)
                {
                    if (idComando == com.Id)
                    {
                        com.IsEnabled = enabled;
                    }
                }
            }
        }
    }
}
