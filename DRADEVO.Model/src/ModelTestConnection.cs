/*
 * Tests a database connection string on a timer from a background thread and reports, on the
 * dispatcher of the thread that created it, whether the database could be opened. Start sets the
 * interval in seconds and runs the timer. Each tick queues one ComprobarConexion unless one is
 * still running, guarded by isTesting. A success stops the timer and raises OnConnectionAvailable,
 * a failure raises OnConnectionNotAvailable, and testing goes on until a success or Stop.
 */
namespace DRADEVO.Model
{
    using DRADEVO.Base;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    public class ModelTestConnection : IModelTestConnection
    {
        DispatcherTimer timer;
        bool isTesting;
        /// <summary>
        /// Dispatcher of the thread that ran the constructor, so the events are raised there and
        /// not on the pool thread.
        /// </summary>
        Dispatcher dispatcher;

        public ModelTestConnection(string connectionString, string ipServidor)
        {
            this.timer = new DispatcherTimer();
            this.timer.Tick += new EventHandler(this.timer_Comprobacion);
            this.dispatcher = Dispatcher.CurrentDispatcher;

            this.ConnectionString = connectionString;
            this.IPServer = ipServidor;
        }

        public string ConnectionString
        {
            get;
            private set;
        }

        public string IPServer
        {
            get;
            set;
        }

        public void Start(int testInterval)
        {
            // A running timer is stopped so the new interval takes effect; Start(5) tests every 5
            // seconds.
            if (this.timer.IsEnabled)
            {
                this.timer.Stop();
            }

            this.timer.Interval = new TimeSpan(0, 0, testInterval);
            this.timer.Start();
        }

        public void Stop()
        {
            if (this.timer.IsEnabled)
            {
                this.timer.Stop();
            }
        }

        private void timer_Comprobacion(object sender, EventArgs e)
        {
            // A tick that arrives while a test is still running is skipped.
            if (!this.isTesting)
            {
                this.isTesting = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.ComprobarConexion), this.ConnectionString);
            }
        }

        protected void ComprobarConexion(object state)
        {
            // Comprueba si el equipo está conectado a una red
            bool isNetworkAvailable = NetworkInterface.GetIsNetworkAvailable();

            // With no network the test ends without raising any event, and isTesting is cleared so
            // the next tick tries again.
            if (!isNetworkAvailable)
            {
                this.isTesting = false;
                return;
            }

            // When IPServer is set it is pinged first. If the ping fails while ControlConexion
            // reports online, the test ends without raising either event; a failed ping while
            // offline still goes on to the database test.
            if (!string.IsNullOrEmpty(this.IPServer))
            {
                bool pingOk;

                try
                {
                    Ping ping = new Ping();
                    PingReply response = ping.Send(this.IPServer);
                    pingOk = response.Status == IPStatus.Success;
                }
                catch (Exception)
                {
                    pingOk = false;
                }

                if (!pingOk && ControlConexion.Instance.IsOnLine)
                {
                    this.isTesting = false;
                    return;
                }
            }

            string connectionString = (string)state;

            try
            {
                bool isAvailable = false;

                // The connection counts as available only if Open succeeds and leaves it in the
                // Open state; an exception from Open reports false.
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    conn.Open();
                    isAvailable = conn.State == ConnectionState.Open;

                    if (isAvailable)
                    {
                        conn.Close();
                    }
                }

                this.SendResultadoConexion(isAvailable);
            }
            catch
            {
                this.SendResultadoConexion(false);
            }
        }

        public void SendResultadoConexion(bool isAvailable)
        {
            // The result is handed to the stored dispatcher. isTesting is cleared there after the
            // event handlers have run, so a new test cannot start before the previous result has
            // been delivered.
            this.dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (isAvailable)
                {
                    this.Stop();
                }

                if (isAvailable && this.OnConnectionAvailable != null)
                {
                    this.OnConnectionAvailable(this, new EventArgs());
                }
                else if (!isAvailable && this.OnConnectionNotAvailable != null)
                {
                    this.OnConnectionNotAvailable(this, new EventArgs());
                }

                this.isTesting = false;
            }));
        }

        public event EventHandler OnConnectionAvailable;

        public event EventHandler OnConnectionNotAvailable;
    }
}
