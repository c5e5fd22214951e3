/*
 * Lets the user pick a terminal record when none was found for this machine's name. Initialize
 * fills the list from the system data service and creates the terminal model. Initialize must run
 * before any selection, because the selection handler writes to FichaTerminal without a null
 * check. Choosing a terminal assigns it to the model and renames it to the machine name. OnClosed
 * is raised with true after a successful rename, and with false when the title bar is closed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Base;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Inicializacion
{
    public partial class RegionSeleccionTerminal : UserControl, DRADEVO.Modules.Inicializacion.IRegionSeleccionTerminal
    {
        /// <summary>
        /// Handlers receive true only after a selected terminal was renamed successfully, and false
        /// when the user closes from the title bar.
        /// </summary>
        public event EventHandler<ClosedEventArgs> OnClosed;

        public RegionSeleccionTerminal()
        {
            this.InitializeComponent();
            this.listBoxTerminales.ItemSelected += new ItemSelectedEventHandler(this.listBoxTerminales_ItemSelected);
            this.BarraTitulo.OnClose += new EventHandler(this.BarraTitulo_OnClose);

            this.BarraTitulo.Titulo = Strings.Get("sTerminal");

            this.tbTituloDescriptivo.Text = Strings.Get("sNoSeHaEncontradoTerminal") + " (" + System.Environment.MachineName + ")";
            this.tbMotivoTerminalNoEncontrado.Text = Strings.Get("sExplicacionNoSeHaEncontradoTerminal");
        }

        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // Cleared so that FichaTerminal is null after the user closes without choosing.
            this.FichaTerminal = null;
            this.SendOnClosed(false);
        }

        public Model.IModelFichaTerminal FichaTerminal { get; private set; }

        public void Initialize()
        {
            this.FichaTerminal = new Model.ModelFichaTerminal();
            this.listBoxTerminales.ItemsSource = Container.Instance.Get<IDataServiceSistema>().GetTerminales();
        }

        private void listBoxTerminales_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            Entities.Terminal terminal = e.Value as Entities.Terminal;
            if (terminal != null)
            {
                this.FichaTerminal.Terminal = terminal;
                // If ChangeTerminalName returns false, nothing is raised and the control stays
                // open, so the user can pick another terminal.
                var saveChanges = this.FichaTerminal.ChangeTerminalName(System.Environment.MachineName);
                if (saveChanges)
                {
                    this.SendOnClosed(true);
                }
            }
        }

        private void SendOnClosed(Boolean isTerminalSelected)
        {
            // Handlers are invoked only when at least one is attached.
            if (OnClosed != null)
            {
                OnClosed(this, new ClosedEventArgs(isTerminalSelected));
            }
        }
    }
}
