/*
 * Drives the installation wizard as a state machine over StepInstalacion. Execute takes the view
 * from the container, makes this controller its DataContext so the regions can reach it, shows the
 * view and starts at SeleccionIdioma. NextStep and PreviousStep move CurrentStep one step and then
 * call ShowStep, which shows the region for that step and, for some steps, starts its work
 * straight away. Arguments given to NextStep or PreviousStep are passed on to ShowStep. The
 * Finalizar step records the database as initialized and closes with true, while CloseInstallation
 * asks for confirmation and closes with false.
 */
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using DRADEVO.Recursos;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Container = DRADEVO.Base.Container;

namespace DRADEVO.Modules.Instalacion
{
    public class ControllerInstalacion : Controller, IControllerInstalacion
    {
        #region Propiedades y Atributos
        /// <summary>
        /// Changed only by Execute, NextStep, PreviousStep and Restart, and always followed by
        /// ShowStep for the new value.
        /// </summary>
        public StepInstalacion CurrentStep { get; private set; }
        public IViewInstalacion ViewInstalacion { get; set; }
        #endregion



        #region IController
        public void Execute()
        {
            this.ViewInstalacion = Container.Instance.Get<IViewInstalacion>();
            this.ViewInstalacion.DataContext = this;
            this.ViewManager.ShowView(this.ViewInstalacion);

            CurrentStep = StepInstalacion.SeleccionIdioma;
            ShowStep(CurrentStep, null);
        }
        #endregion

        #region IControllerInstalacion
        /// <summary>
        /// Moves one step forward. For example, from SeleccionPais with a Region argument,
        /// CurrentStep becomes InicializacionRegional and ShowStep reads that Region as
        /// parametros[0]. Finalizar has no case here, so calling this at Finalizar leaves the step
        /// unchanged and runs the Finalizar case of ShowStep again.
        /// </summary>
        public void NextStep(params object[] parametros)
        {
            switch (CurrentStep)
            {
                case StepInstalacion.SeleccionIdioma:
                    CurrentStep = StepInstalacion.CreacionBasedatos;
                    break;

                case StepInstalacion.CreacionBasedatos:
                    CurrentStep = StepInstalacion.ConfiguracionRed;
                    break;


                // After the network step, the database state decides the path. If it is already
                // initialized, every system, regional and demo-data step is skipped and the wizard
                // jumps straight to Finalizar.
                case StepInstalacion.ConfiguracionRed:
                    {
                        // comprobamos si la base de datos está o no inicializada 
                        ModelCreacionBD model = new ModelCreacionBD();
                        bool inicializada = model.IsBasedatosInicializada();
                        if (inicializada)
                        {
                            // saltamos al final
                            CurrentStep = StepInstalacion.Finalizar;
                        }
                        else
                        {
                            // saltamos a InicializacionSistema
                            CurrentStep = StepInstalacion.InicializacionSistema;
                        }
                    }
                    break;

                case StepInstalacion.InicializacionSistema:
                    CurrentStep = StepInstalacion.SeleccionPais;
                    break;


                case StepInstalacion.SeleccionPais:
                    CurrentStep = StepInstalacion.InicializacionRegional;
                    break;


                case StepInstalacion.InicializacionRegional:
                    CurrentStep = StepInstalacion.SeleccionDatosDemo;
                    break;

                case StepInstalacion.SeleccionDatosDemo:
                    CurrentStep = StepInstalacion.InicializacionDatosDemo;
                    break;

                case StepInstalacion.InicializacionDatosDemo:
                    CurrentStep = StepInstalacion.Finalizar;
                    break;
            }
            
            // Mostramos la vista   
            List<object> listaParametros = parametros != null ? parametros.ToList() : new List<object>();
            // A null argument array becomes an empty list. The steps that read parametros[0] then
            // throw, because an empty list has no first element.
            ShowStep(CurrentStep, listaParametros);
        }

        /// <summary>
        /// Moves one step back. SeleccionIdioma has no case, so it stays and is shown again. Going
        /// back from Finalizar always lands on InicializacionDatosDemo, even when that step was
        /// skipped. Landing on InicializacionRegional or InicializacionDatosDemo needs the caller
        /// to pass the Region or Familia list again, because ShowStep reads it from parametros[0].
        /// Going back onto CreacionBasedatos or InicializacionSistema starts that step's work
        /// again.
        /// </summary>
        public void PreviousStep(params object[] parametros)
        {
            switch (CurrentStep)
            {
                case StepInstalacion.CreacionBasedatos:
                    CurrentStep = StepInstalacion.SeleccionIdioma;
                    break;

                case StepInstalacion.ConfiguracionRed:
                    CurrentStep = StepInstalacion.CreacionBasedatos;
                    break;

                case StepInstalacion.InicializacionSistema:
                    CurrentStep = StepInstalacion.ConfiguracionRed;
                    break;


                case StepInstalacion.SeleccionPais:
                    CurrentStep = StepInstalacion.InicializacionSistema;
                    break;


                case StepInstalacion.InicializacionRegional:
                    CurrentStep = StepInstalacion.SeleccionPais;
                    break;


                case StepInstalacion.SeleccionDatosDemo:
                    CurrentStep = StepInstalacion.InicializacionRegional;
                    break;

                case StepInstalacion.InicializacionDatosDemo:
                    CurrentStep = StepInstalacion.SeleccionDatosDemo;
                    break;

                case StepInstalacion.Finalizar:
                    CurrentStep = StepInstalacion.InicializacionDatosDemo;
                    break;
            }

            // Mostramos la vista
            List<object> listaParametros = parametros != null ? parametros.ToList() : new List<object>();
            ShowStep(CurrentStep, listaParametros);
        }

        /// <summary>
        /// Only returns to the first step and shows it; it does not reset the regions.
        /// </summary>
        public void Restart()
        {
            CurrentStep = StepInstalacion.SeleccionIdioma;

            // Mostramos la vista   
            ShowStep(CurrentStep, null);
        }
        #endregion


        #region Metodos Privados

        /// <summary>
        /// Shows the region for the given step. CreacionBasedatos, InicializacionSistema,
        /// InicializacionRegional and InicializacionDatosDemo also start their work as soon as they
        /// are shown. The other steps only display their region and wait for user input.
        /// </summary>
        private void ShowStep(StepInstalacion step, List<object> parametros)
        {
            switch (step)
            {
                case StepInstalacion.SeleccionIdioma:
                    {
                        IRegionSeleccionIdioma view = this.ViewInstalacion.RegionSeleccionIdioma;
                        this.ViewInstalacion.ShowRegion(view);
                    }
                    break;
                case StepInstalacion.CreacionBasedatos:
                    { 
                        IRegionCreacionBD view = this.ViewInstalacion.RegionCreacionBD;
                        this.ViewInstalacion.ShowRegion(view);
                        // Database creation starts as soon as the region is visible, with no
                        // further user action.
                        view.CrearDatabase();
                    }
                    break;

                case StepInstalacion.ConfiguracionRed:
                    {
                        IRegionConfiguracionRed view = this.ViewInstalacion.RegionConfiguracionRed;
                        this.ViewInstalacion.ShowRegion(view);
                        // no necesitamos una inicializacion manualmente
                    }
                    break;

                case StepInstalacion.InicializacionSistema:
                    {
                        IRegionInicializacionSistema view = this.ViewInstalacion.RegionInicializacionSistema;
                        this.ViewInstalacion.ShowRegion(view);
                        view.InicializarSistema();
                    }
                    break;


                case StepInstalacion.SeleccionPais:
                    {
                        IRegionSeleccionPais view = this.ViewInstalacion.RegionSeleccionPais;
                        this.ViewInstalacion.ShowRegion(view);
                    }
                    break;

                case StepInstalacion.InicializacionRegional:
                    { 
                        IRegionInicializacionRegional view = this.ViewInstalacion.RegionInicializacionRegional;
                        this.ViewInstalacion.ShowRegion(view);
                        // Needs at least one argument: an empty list throws when indexed, and an
                        // argument that is not a Region arrives here as null. Execute and Restart
                        // pass null only for SeleccionIdioma, which never reads the list.
                        view.InicializarConfiguracionRegional(parametros[0] as Region);
                    }
                    break;

                case StepInstalacion.SeleccionDatosDemo:
                    {
                        IRegionSeleccionDatosDemo view = this.ViewInstalacion.RegionSeleccionDatosDemo;
                        this.ViewInstalacion.ShowRegion(view);
                    }
                    break;

                case StepInstalacion.InicializacionDatosDemo:
                    {
                        IRegionInicializacionDatosDemo view = this.ViewInstalacion.RegionInicializacionDatosDemo;
                        this.ViewInstalacion.ShowRegion(view);
                        // Same precondition as the regional step, with the first argument expected
                        // to be an IList<Familia>.
                        view.InicializarDatosDemo(parametros[0] as IList<Familia>);
                    }
                    break;

                case StepInstalacion.Finalizar:
                    {
                        ModelCreacionBD model = new ModelCreacionBD();
                        // Records the same state that the ConfiguracionRed case of NextStep
                        // checks, and does so before the controller closes.
                        model.SetBasedatosInicializada();

                        // retornamos un true para indicar que el asistente ha finalizado
                        Close(true);
                    }
                    break;
            }
        }

        public void CloseInstallation()
        {
            // Subscribes each time it is called. The handler removes itself on the first answer,
            // so repeated exits do not pile up handlers.
            this.ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxClosed;
            this.ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sSalir"), MessageBoxColorButton.Rojo,
                new string[] { Strings.Get("sAsistenteNoHaFinalizado"), Strings.Get("sProximaEjecucionEmpezaraInstalacion") });
        }

        private void ViewManager_OnMessageBoxClosed(object sender, MessageBoxClosedEventArgs e)
        {
            this.ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxClosed; 
            // A cancelled message box leaves the wizard open on its current step; only a confirmed
            // exit closes it, with false.
            if (!e.IsCancelled)
            {
                Close(false);
            }
        }
        #endregion
    
        public override void Close(object args)
        {
            // The DataContext is cleared before the view is hidden, so regions that read the
            // controller from it get null afterwards. Then the base close receives the result.
            this.ViewInstalacion.DataContext = null;
            this.ViewManager.HideView(this.ViewInstalacion);
            base.Close(args);
        }
    }
}
