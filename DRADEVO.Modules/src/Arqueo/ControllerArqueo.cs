/*
 * Opens the arqueo view bound to this controller, but only after some checks pass. A network
 * client must be online and must have no unsynchronised sales, and ModelArqueo must load its data.
 * A failed check or a connection error shows an information message and closes the controller
 * instead, while any other exception propagates. Close detaches the view's DataContext, hides the
 * view and then runs the base close.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Arqueo
{
    public class ControllerArqueo : Controller, IControllerArqueo
    {
        public ControllerArqueo()
        {
            // The three models are created here, so they exist before Execute queries ModelArqueo.
            ModelArqueo = new ModelArqueo();
            ModelInformeArqueo = new ModelInformeArqueo();
            ModelInformeVentasSistema = new ModelInformeVentasSistema();
        }

        public IViewArqueo View { get; set; }
        public ModelArqueo ModelArqueo { get; set; }
        public ModelInformeArqueo ModelInformeArqueo { get; set; }
        public ModelInformeVentasSistema ModelInformeVentasSistema { get; set; }

        public void Execute()
        {
            // Offline network clients stop before any database query is attempted.
            if (ControlConexion.Instance.IsClienteRed && !ControlConexion.Instance.IsOnLine)
            {
                ViewManager.ShowMessageBox(MessageType.Information, Strings.Get("sNoPuedeRealizarseAccionSinConexion"));
                Close(null);
                return;
            }

            try
            {
                if (ControlConexion.Instance.IsClienteRed && ModelArqueo.HayVentasSinSincronizar())
                {
                    ViewManager.ShowMessageBox(MessageType.Information, Strings.Get("sDebeEsperarAQueFinaliceSincronizacion"));
                    Close(null);
                    return;
                }

                ModelArqueo.LoadInfoArqueo();
            }
            catch (Exception ex)
            {
                // A connection failure sets IsOnLine to false, so later Execute calls stop at the
                // first check without querying again.
                if (SqlExceptionHelper.IsConnectionException(ex))
                {
                    ControlConexion.Instance.IsOnLine = false;
                    ViewManager.ShowMessageBox(MessageType.Information, Strings.Get("sNoPuedeRealizarseAccionSinConexion"));
                    Close(null);
                    return;
                }
                throw;
            }

            // The view is resolved and bound only after LoadInfoArqueo succeeded, so it never
            // shows partially loaded data.
            View = Container.Instance.Get<IViewArqueo>();
            View.DataContext = this;
            ViewManager.ShowView(View);
        }

        public override void Close(object args)
        {
            // View is still null when Close runs from one of Execute's early exits.
            if (View != null)
            {
                View.DataContext = null;
            }
            ViewManager.HideView(View);
            base.Close(args);
        }

        #region IControllerArqueo Members

        /// <summary>
        /// The explicit IController members forward to the base Controller's ViewManager and
        /// OnClosed.
        /// </summary>
        IViewManager IController.ViewManager
        {
            get { return base.ViewManager; }
        }

        event ClosedEventHandler IController.OnClosed
        {
            add { base.OnClosed += value; }
            remove { base.OnClosed -= value; }
        }

        #endregion
    }
}
