/*
 * Wraps a DispatcherTimer as a one-shot delay. Start sets the interval and starts or restarts the
 * timer; on the tick, OnTimer is raised and the timer is stopped, so each Start yields at most one
 * OnTimer. Ticks run on the dispatcher of the thread that created the instance.
 */
using System;
using System.Windows.Threading;

namespace DRADEVO.Base
{
    public class TimerEspera
    {
        public TimerEspera()
        {
            timer = new DispatcherTimer();
            timer.IsEnabled = false;
            timer.Tick += new EventHandler(timer_Finalizacion);
        }

        public void Dispose()
        {
            try
            {
                if (timer != null)
                {
                    // A new delegate for the same method and target still removes the handler
                    // added in the constructor. Once timer is set to null, Start, Stop and
                    // IsEnabled throw NullReferenceException.
                    timer.Tick -= new EventHandler(timer_Finalizacion);
                    timer.IsEnabled = false;
                    timer.Stop();
                    timer = null;
                }
            }
            catch
            {
            }
        }

        public void Start(int seconds)
        {
            if (timer.IsEnabled)
                timer.Stop();

            // Whole seconds only: Start(5) sets a 5-second interval.
            timer.Interval = new TimeSpan(0, 0, 0, seconds, 0);
            timer.Start();
        }

        public bool IsEnabled
        {
            get
            {
                return this.timer.IsEnabled;
            }
        }

        public void Stop()
        {
            timer.Stop();
        }

        private DispatcherTimer timer;

        public event EventHandler OnTimer;
        private void timer_Finalizacion(object sender, EventArgs e)
        {
            if (this.OnTimer != null)
                this.OnTimer(this, new EventArgs());

            // The null check covers an OnTimer handler that called Dispose.
            if (timer != null)
                timer.Stop();
        }
    }
}
