/*
 * Region that hosts the printer devices frame under a title bar. Initialize creates the frame and
 * places it in the host, so it must run before closing can save anything. On close it saves the
 * frame's changes, unhooks itself from the title bar, clears its DataContext and raises OnClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Configuracion
{
    public partial class RegionDispositivos : UserControl, IRegionDispositivos
    {
        private FrameImpresoras frameImpresoras;

        public event EventHandler OnClosed;

        public RegionDispositivos()
        {
            InitializeComponent();
            BarraTitulo.Titulo = Strings.Get("sDispositivos");
            BarraTitulo.OnClose += BarraTitulo_OnClose;
        }

        public void Initialize()
        {
            frameImpresoras = new FrameImpresoras();
            host.Content = frameImpresoras;
        }

        void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            // If Initialize never ran there is no frame and nothing is saved.
            if (frameImpresoras != null) {
                frameImpresoras.GuardarCambios();
            }
            // Unsubscribing first ensures a second close from the title bar does not save or raise
            // OnClosed again.
            BarraTitulo.OnClose -= BarraTitulo_OnClose;
            SendOnClosed();
        }

        private void SendOnClosed()
        {
            DataContext = null;
            if (OnClosed != null) {
                OnClosed(this, new EventArgs());
            }
        }
        

    }
}
