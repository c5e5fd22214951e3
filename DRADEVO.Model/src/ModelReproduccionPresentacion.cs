using System;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class ModelReproduccionPresentacion : NotifyPropertyClass, IReproductorPresentacion
    {
        /// <summary>
        /// Presentación que se está reproduciendo
        /// </summary>
        private Presentacion presentacion;
        public Presentacion CurrentPresentacion
        {
            get { return presentacion; }
            private set
            {
                if (presentacion != value)
                {
                    presentacion = value;
                    SendPropertyChanged("CurrentPresentacion");
                }
            }
        }

        /// <summary>
        /// Diapositiva que se está visualizando
        /// </summary>
        private Diapositiva currentDiapositiva;
        public Diapositiva CurrentDiapositiva
        {
            get { return this.currentDiapositiva; }
            private set
            {
                if (currentDiapositiva != value)
                {
                    this.currentDiapositiva = value;
                    SendPropertyChanged("CurrentDiapositiva");
                }
            }
        }

        /// <summary>
        /// Posición de la diapositiva que se está visualizando
        /// </summary>
        private int currentNumeroDiapositiva;

        /// <summary>
        /// Timer que controla el cambio de diapositivas
        /// en base al intervalo entre diapositvas
        /// </summary>
        DispatcherTimer timer;

        /// <summary>
        /// Constructor
        /// </summary>
        public ModelReproduccionPresentacion()
        {
            // A DispatcherTimer raises Tick on the thread that created it, so slides change on
            // that thread.
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
        }

        public void Dispose()
        {
            if (timer != null)
            {
                try
                {
                    // Removing a handler by a new delegate works because delegates with the same
                    // target and method compare equal.
                    timer.Tick -= new EventHandler(timer_Tick);
                    Stop();
                }
                catch { }
                finally { timer = null; }
            }

            presentacion = null;
            currentDiapositiva = null;
        }

        /// <summary>
        /// Iniciamos la reproducción de la presentación.
        /// Si la presentación esta vacía, avisamos de que no hay diapositiva actual.
        /// En caso de que disponga de una sola diapositiva, nos quedamos mostrandola indefinidamente
        /// hasta que se vaya a otra pantalla.
        /// En caso de que disponga de varias diapositivas, mostramos las diapositivas
        /// en base al intervalo de tiempo…
        /// </summary>
        /// <param name="presentacion">Presentacion que se va a reproducir</param>
        public void Start(Presentacion presentacion)
        {
            // Stop resets the position to -1 so the first ChangeToNextDiapositiva shows position
            // 0.
            Stop();
            CurrentPresentacion = presentacion;
            if (presentacion != null && presentacion.Diapositivas.Count > 0)
            {
                ChangeToNextDiapositiva();
                // An interval of 0 or less gives a zero TimeSpan, so the timer ticks as fast as
                // the dispatcher allows.
                timer.Interval = GetTimeSpanIntervaloDiapositivas(presentacion);
                timer.Start();
            }
            else
                SendOnCurrentDiapositivaChanged(null, null);
        }

        /// <summary>
        /// Detenemos la reproducción.
        /// </summary>
        public void Stop()
        {
            // Stop does not raise OnCurrentDiapositivaChanged; listeners only hear about the next
            // Start.
            CurrentDiapositiva = null;
            currentNumeroDiapositiva = -1;
            timer.Stop();
        }

        public Presentacion LoadPresentacionDefecto(bool cargarDiapositivas)
        {
            Presentacion presentacion = null;
            try
            {
                IDataServicePresentacion service = DRADEVO.Base.Container.Instance.Get<IDataServicePresentacion>();
                presentacion = service.GetPresentacionDefecto(cargarDiapositivas);
            }
            catch
            {
                presentacion = null;
            }
            
            return presentacion;
        }

        public Presentacion LoadPresentacion(Guid idPresentacion)
        {
            Presentacion presentacion = null;
            try
            {
                IDataServicePresentacion service = DRADEVO.Base.Container.Instance.Get<IDataServicePresentacion>();
                presentacion = service.GetPresentacion(idPresentacion);
            }
            catch
            {
                presentacion = null;
            }

            return presentacion;
        }

        #region Eventos

        private void timer_Tick(object sender, EventArgs e)
        {
            ChangeToNextDiapositiva();
        }

        private void ChangeToNextDiapositiva()
        {
            Diapositiva oldDiapositiva = this.CurrentDiapositiva;
            //Pasamos a la siguiente diapositiva…
            currentNumeroDiapositiva = (currentNumeroDiapositiva + 1) % presentacion.Diapositivas.Count;
            //La obtenemos de la colección
            this.CurrentDiapositiva = GetDiapositiva(currentNumeroDiapositiva);
            //Avisamos del cambio
            SendOnCurrentDiapositivaChanged(this.CurrentDiapositiva, oldDiapositiva);
        }

        /// <summary>
        /// Slides are found by their Posicion and not by their index in the list; if no slide has
        /// that position the current one becomes null.
        /// </summary>
        private Diapositiva GetDiapositiva(int numeroDiapositiva)
        {
            if (presentacion != null)
            {
                foreach (Diapositiva diapositiva in presentacion.Diapositivas)
                {
                    if (numeroDiapositiva == diapositiva.Posicion)
                        return diapositiva;
                }
            }

            return null;
        }

        #endregion

        #region Funciones del visor de diapositivas

        /// <summary>
        /// Retornamos el TimeSpan equivalente al intervalo entre
        /// diapositivas.
        /// </summary>
        /// <param name="presentacion"></param>
        /// <returns></returns>
        private TimeSpan GetTimeSpanIntervaloDiapositivas(Presentacion presentacion)
        {
            if (presentacion != null && presentacion.IntervaloEntreDiapositivas > 0)
            {
                // Seconds split into hours, minutes and seconds. Example: 3725 gives 1 h, 2 min, 5
                // s.
                int totalSegundos = presentacion.IntervaloEntreDiapositivas;
                int horas = totalSegundos / 3600;
                totalSegundos = totalSegundos % 3600;
                int minutos = totalSegundos / 60;
                totalSegundos = totalSegundos % 60;
                return new TimeSpan(horas, minutos, totalSegundos);
            }

            return new TimeSpan();
        }

        #endregion

        #region IReproductorPresentacion Members

        public event EventHandler<CurrentDiapositivaChangedEventArgs> OnCurrentDiapositivaChanged;

        private void SendOnCurrentDiapositivaChanged(Diapositiva newDiapositiva, Diapositiva oldDiapositiva)
        {
            if (OnCurrentDiapositivaChanged != null)
                OnCurrentDiapositivaChanged(this, new CurrentDiapositivaChangedEventArgs(newDiapositiva, oldDiapositiva));
        }

        #endregion
    }
}
