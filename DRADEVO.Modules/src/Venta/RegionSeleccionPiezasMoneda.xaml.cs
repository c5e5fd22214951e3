/*
 * Coin-piece picker that keeps a running total of the PiezaMoneda items chosen. It raises
 * OnPiezaSeleccionada with that total after each pick. A one-second DispatcherTimer clears the
 * selection and resets the total after more than three idle seconds. Each event raised here has
 * IsFinished set to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Venta
{
    public class PiezaSeleccionadaEventArgs: EventArgs
    {
        public PiezaSeleccionadaEventArgs(decimal importe, bool isFinished)
        {
            this.Importe = importe;
            this.IsFinished = isFinished;
        }

        public Decimal Importe { get; private set; }
        public bool IsFinished { get; private set; }
    }

    public partial class RegionSeleccionPiezasMoneda: UserControl
    {
        public event EventHandler<PiezaSeleccionadaEventArgs> OnPiezaSeleccionada;

        public RegionSeleccionPiezasMoneda()
        {
            InitializeComponent();

            // The timer ticks each second and starts disabled; the first pick starts it.
            this.timer = new System.Windows.Threading.DispatcherTimer();
            this.timer.Interval = new TimeSpan(0, 0, 1);
            this.timer.IsEnabled = false;
            this.timer.Tick += new EventHandler(OnTimer);

            this.listBox.ItemSelelected += new ItemSelectedEventHandler(PiezaSeleccionada);
        }

        private void PiezaSeleccionada(object sender, ItemSelectedEventArgs e)
        {
            PiezaMoneda pieza = e.Value as PiezaMoneda;
           
            if(pieza != null)
            {
                // Picks of 2 and then 0.5 raise events with totals of 2 and then 2.5.
                this.importeTotal += pieza.Importe;
                this.SendPiezaSeleccionada(false);
                // Each pick restarts the idle window.
                this.inicio = DateTime.Now.Ticks;
                if (!this.timer.IsEnabled)
                {
                    this.timer.Start();
                }
            }
        }

        private void OnTimer(object sender, EventArgs e)
        {
            long actual = DateTime.Now.Ticks;
            // Seconds is the whole-seconds part of the gap, so the reset happens on the first tick
            // after it reaches 4; for example, 4.2 seconds idle gives 4.
            if (TimeSpan.FromTicks(actual - this.inicio).Seconds > 3)
            {
                this.timer.Stop();
                this.listBox.SelectedItem = null;
                // Resetting raises no event, so listeners keep the last total sent.
                this.importeTotal = 0;
            }
        }

        private void SendPiezaSeleccionada(bool isFinished)
        {
            if (this.OnPiezaSeleccionada != null)
            {
                this.OnPiezaSeleccionada(this, new PiezaSeleccionadaEventArgs(this.importeTotal, isFinished));
            }
        
        }

        private System.Windows.Threading.DispatcherTimer timer;
        private long inicio = 0;
        private Decimal importeTotal = 0;
	}
}
