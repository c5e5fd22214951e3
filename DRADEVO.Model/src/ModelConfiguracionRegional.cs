/*
 * Manages regional settings for a configuration session: language, keyboard culture, the
 * terminal's country and a live clock. Inicializar must run first. It creates the language and
 * date models, reads the terminal and its keyboard language, records the language active at start,
 * and starts a timer that refreshes the date model every two seconds. Finalizar stops the timer
 * and compares the current language with the recorded one. If the language changed, it shows a
 * restart warning and raises OnConfiguracionFinalizada only after that box closes; otherwise it
 * raises the event at once.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System;
using System.IO;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public class ModelConfiguracionRegional : IModelConfiguracionRegional
    {
        public IModelIdioma ModelIdioma { get; private set; }
        public IModelFechaSistema ModelFechaSistema { get; private set; }

        private Terminal terminal;
        private Idioma idiomaTecladoInicializacion;
        private Idioma idiomaInicializacion;
        /// <summary>
        /// There is at most one timer at a time: StartTimer stops any existing timer first, and
        /// StopTimer sets this field back to null.
        /// </summary>
        private DispatcherTimer timer;

        public IDataServiceSistema Service
        {
            get { return Container.Instance.Get<IDataServiceSistema>(); }
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        /// <summary>
        /// A missing language definition file throws FileNotFoundException. Errors while reading
        /// the terminal are shown in a message box instead, and then the timer is not started.
        /// </summary>
        public void Inicializar()
        {
            this.ModelIdioma = new ModelIdioma();
            this.ModelFechaSistema = new ModelFechaSistema();
            if (this.ModelIdioma.ExisteFicheroIdiomas)
            {
                try
                {
                    this.terminal = Service.GetTerminal();
                    this.idiomaTecladoInicializacion = GetIdiomaTeclado();
                    this.idiomaInicializacion = this.ModelIdioma.GetCurrentIdioma();
                    StartTimer();
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, new string[] { ex.Message });
                }
            }
            else
                throw new FileNotFoundException(Strings.Get("sFicheroDefinicionIdiomasNoEncontrado"));
        }

        public void Finalizar()
        {
            StopTimer();

            // ModelIdioma is assigned only in Inicializar, so calling Finalizar without it first
            // throws a NullReferenceException here.
            bool isIdiomaChanged = idiomaInicializacion != this.ModelIdioma.GetCurrentIdioma();
            if (isIdiomaChanged)
            {
                // The starting culture is restored before Strings.Get builds the warning, so the
                // message is shown in the language the session began with.
                if (idiomaInicializacion != null && !string.IsNullOrEmpty(idiomaInicializacion.Cultura))
                    Strings.SetCultura(idiomaInicializacion.Cultura);
                // The handler is attached before the box is shown so that it catches the box's
                // close.
                ViewManager.OnMessageBoxClosed += new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
                ViewManager.ShowMessageBox(MessageType.Warning, new string[] { Strings.Get("sIdiomaHaCambiado"), Strings.Get("sAplicacionNecesitaReiniciarse") });
            }
            else
                SendOnConfiguracionFinalizada(isIdiomaChanged);
        }

        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            // Detaching with a new delegate works because delegates compare equal on target and
            // method; this keeps the handler to a single run.
            ViewManager.OnMessageBoxClosed -= new EventHandler<MessageBoxClosedEventArgs>(ViewManager_OnMessageBoxClosed);
            Idioma idiomaActual = this.ModelIdioma.GetCurrentIdioma();
            if (idiomaActual != null && !string.IsNullOrEmpty(idiomaActual.Cultura))
                Strings.SetCultura(idiomaActual.Cultura);

            SendOnConfiguracionFinalizada(true);
        }

        /// <summary>
        /// Returns the first available language whose culture matches the terminal's keyboard
        /// culture. It returns null when no terminal was loaded, the language list is null or
        /// nothing matches.
        /// </summary>
        public Idioma GetIdiomaTeclado()
        {
            if (terminal != null)
            {
                Idiomas idiomas = this.ModelIdioma.IdiomasDisponibles;
                if (idiomas != null)
                {
                    foreach (Idioma idioma in idiomas)
                    {
                        if (idioma.IsCulturaEquals(terminal.CulturaTeclado))
                            return idioma;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true even when the culture was already set and IsModified prevented the update
        /// call. It returns false for a null terminal or language, or after showing an error.
        /// </summary>
        public bool SetIdiomaTeclado(Idioma idioma)
        {
            if (terminal != null && idioma != null)
            {
                try
                {
                    terminal.CulturaTeclado = idioma.Cultura;
                    if (terminal.IsModified)
                        Service.UpdateTerminal(terminal);
                    return true;
                }
                catch (Exception ex)
                {
                    ViewManager.ShowMessageBox(MessageType.Error, new string[] { ex.Message });
                }
            }
            return false;
        }

        public string GetCulturaTeclado()
        {
            string culturaTeclado = "";

            try
            {
                // This local reads the terminal afresh rather than using the cached field. A
                // terminal with no keyboard culture falls back to the language model's current
                // culture, and any exception yields "".
                Terminal terminal = Service.GetTerminal();
                if (terminal == null || string.IsNullOrEmpty(terminal.CulturaTeclado))
                {
                    ModelIdioma modelIdioma = new ModelIdioma();
                    return modelIdioma.GetCurrentCulture();
                }
                else
                    return terminal.CulturaTeclado;
            }
            catch { }

            return culturaTeclado;
        }

        /// <summary>
        /// The country is assigned only while the terminal's IdPais is still 0 and the culture is
        /// non-empty, so an existing country is never overwritten.
        /// </summary>
        public void AsignarPaisFromCulturaTeclado(string cultura)
        {
            Terminal terminal = Service.GetTerminal();
            if (terminal == null || terminal.IdPais != 0 || string.IsNullOrEmpty(cultura))
                return;

            // The comparison ignores case: "CA-ES" becomes "ca-es" and sets IdPais to 1, then
            // saves. Cultures not listed leave the terminal unchanged and unsaved.
            switch (cultura.ToLower())
            {
                case "es-es":
                case "ca-es":
                case "gl-es":
                    terminal.IdPais = 1; // España
                    Service.UpdateTerminal(terminal);
                    break;
                case "fr-fr":
                    terminal.IdPais = 11; // Francia
                    Service.UpdateTerminal(terminal);
                    break;
                case "de-de":
                    terminal.IdPais = 2; // Alemania
                    Service.UpdateTerminal(terminal);
                    break;
                case "en-us":
                    terminal.IdPais = 110; // Estados Unidos
                    Service.UpdateTerminal(terminal);
                    break;
            }
        }

        #region Refresco de fecha

        private void StartTimer()
        {
            StopTimer();
            // SystemIdle priority runs ticks only when the dispatcher has no other work; the
            // TimeSpan (days, hours, minutes, seconds) gives a 2-second interval.
            this.timer = new DispatcherTimer(DispatcherPriority.SystemIdle);
            this.timer.Interval = new TimeSpan(0, 0, 0, 2);
            this.timer.Tick += new EventHandler(timer_Tick);
            this.timer.IsEnabled = true;
            this.timer.Start();
        }

        private void StopTimer()
        {
            if (this.timer != null)
            {
                try
                {
                    this.timer.Tick -= new EventHandler(timer_Tick);
                    this.timer.IsEnabled = false;
                    this.timer.Stop();
                }
                catch
                { }
                finally
                {
                    // Clearing the field in finally means a later StartTimer always builds a new
                    // timer, even if stopping the old one threw.
                    this.timer = null;
                }
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Exceptions are swallowed so that a failed refresh does not escape the dispatcher
            // tick.
            try
            {
                if (this.ModelFechaSistema != null)
                    this.ModelFechaSistema.RefreshPropiedadesHoraMinutos();
            }
            catch
            { }
        }

        #endregion

        #region Eventos
        public event EventHandler<ClosedEventArgs> OnConfiguracionFinalizada;
        private void SendOnConfiguracionFinalizada(bool isIdiomaChanged)
        {
            if (this.OnConfiguracionFinalizada != null)
                OnConfiguracionFinalizada(this, new ClosedEventArgs(isIdiomaChanged));
        }
        #endregion
    }
}
