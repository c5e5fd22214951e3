using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    /// <summary>
    /// Stand-in: applies a change of network role to this terminal's own data (connection type,
    /// server IP and the list of network scales) and asks the other scales through their remote
    /// control service; it does not move data between machines. The work runs on a pool thread
    /// and every step is reported back on the dispatcher of the thread that created it.
    /// </summary>
    public class ModelNetworkUpdater : IModelNetworkUpdater
    {
        private Dispatcher dispatcher;

        public ModelNetworkUpdater()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            Progress = new ModelNetworkProgress();
            Progress.OnFinished += new IsOkEventHandler(Progress_OnFinished);
        }

        public IModelNetworkProgress Progress { get; private set; }

        private IDataServiceSistema Service
        {
            get { return Container.Instance.Get<IDataServiceSistema>(); }
        }

        public void ChangeTipoConexionToServer(TipoConexionRed tipoConexionAnterior, Terminal terminal)
        {
            Ejecutar(Strings.Get("sServidorRed"), terminal, () =>
            {
                if (tipoConexionAnterior == TipoConexionRed.ClienteRed)
                    DeRegistrarEnServidor(terminal);
                Service.UpdateTipoConexionTerminal((short)TipoConexionRed.ServidorRed, null);
                if (Service.GetBalanza(terminal.IdBalanza) == null)
                {
                    Balanza balanza = new Balanza();
                    balanza.AssignFromTerminal(terminal);
                    balanza.TipoConexion = (short)TipoConexionRed.ServidorRed;
                    balanza.IsNew = true;
                    Service.InsertBalanza(balanza);
                }
            });
        }

        public void ChangeTipoConexionToClient(TipoConexionRed tipoConexionAnterior, Terminal terminal, Terminal oldTerminal)
        {
            Ejecutar(Strings.Get("sClienteRed"), terminal, () =>
            {
                if (tipoConexionAnterior == TipoConexionRed.ClienteRed && oldTerminal != null)
                    DeRegistrarEnServidor(oldTerminal);
                if (tipoConexionAnterior == TipoConexionRed.ServidorRed)
                    Service.DeleteBalanzas();

                RemoteControlClient client = new RemoteControlClient(terminal.DireccionIPServidor);
                try
                {
                    Balanza balanza = new Balanza();
                    balanza.AssignFromTerminal(terminal);
                    balanza.TipoConexion = (short)TipoConexionRed.ClienteRed;
                    ResultRegistroCliente result = client.Service.RegistrarCliente(balanza);
                    if (!result.IsOk)
                        throw new Exception(result.ErrorMessage);
                    if (result.IsNumeroBalanzaChanged)
                    {
                        Service.UpdateNumeroBalanza(terminal.IdBalanza, result.NuevoNumeroBalanza, true);
                        terminal.Numero = result.NuevoNumeroBalanza;
                    }
                }
                finally
                {
                    client.CloseService();
                }
                Service.UpdateTipoConexionTerminal((short)TipoConexionRed.ClienteRed, terminal.DireccionIPServidor);
            });
        }

        public void ChangeTipoConexionToNotConnected(TipoConexionRed tipoConexionAnterior, Terminal terminal, bool hayCambioDeServidor)
        {
            Ejecutar(Strings.Get("sDesconectada"), terminal, () =>
            {
                if (tipoConexionAnterior == TipoConexionRed.ClienteRed)
                    DeRegistrarEnServidor(terminal);
                if (tipoConexionAnterior == TipoConexionRed.ServidorRed)
                {
                    // Con un nuevo servidor en la red los clientes ya no dependen de este.
                    if (!hayCambioDeServidor)
                        foreach (Balanza balanza in GetOtrasBalanzas(terminal))
                            DesconectarCliente(balanza);
                    Service.DeleteBalanzas();
                }
                Service.UpdateTipoConexionTerminal((short)TipoConexionRed.NoConectado, null);
            });
        }

        /// <summary>
        /// True si alguna de las otras balanzas registradas ya tiene otro servidor.
        /// </summary>
        public bool HayNuevoServidor(Terminal terminal)
        {
            Balanza propia = Service.GetBalanza(terminal.IdBalanza);
            string ipServidor = propia != null ? propia.DireccionIP : null;
            foreach (Balanza balanza in GetOtrasBalanzas(terminal))
            {
                RemoteControlClient client = new RemoteControlClient(balanza.DireccionIP);
                try
                {
                    if (client.Service != null && client.Service.ComprobarSiHayNuevoServidorRed(ipServidor))
                        return true;
                }
                catch
                {
                    // Una balanza que no responde no informa de nuevo servidor.
                }
                finally
                {
                    client.CloseService();
                }
            }
            return false;
        }

        private List<Balanza> GetOtrasBalanzas(Terminal terminal)
        {
            List<Balanza> otras = new List<Balanza>();
            IList<Balanza> balanzas = Service.GetBalanzasRed();
            if (balanzas != null)
                foreach (Balanza balanza in balanzas)
                    if (balanza.IdBalanza != terminal.IdBalanza)
                        otras.Add(balanza);
            return otras;
        }

        private void DeRegistrarEnServidor(Terminal terminal)
        {
            RemoteControlClient client = new RemoteControlClient(terminal.DireccionIPServidor);
            try
            {
                if (client.Service != null)
                    client.Service.DeRegistrarCliente(terminal.IdBalanza);
            }
            catch
            {
                // Sin conexion con el servidor antiguo el cambio sigue en esta balanza.
            }
            finally
            {
                client.CloseService();
            }
        }

        private void DesconectarCliente(Balanza balanza)
        {
            Paso(() => Progress.StartStep(Strings.Get("sBalanza"), balanza.Numero.ToString(), balanza.DireccionIP));
            RemoteControlClient client = new RemoteControlClient(balanza.DireccionIP);
            bool ok = false;
            string error = null;
            try
            {
                ok = client.Service != null && client.Service.DesconectarBalanzaRed();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finally
            {
                client.CloseService();
            }
            Paso(() => Progress.EndStep(ok, error, false));
        }

        private void Ejecutar(string titulo, Terminal terminal, Action accion)
        {
            Progress.Steps.Clear();
            Progress.StartStep(titulo, terminal.Numero.ToString(), terminal.DireccionIPServidor);
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    accion();
                    Paso(() => SendOnProgress(NetworkMessageType.finProceso, titulo, true));
                    Paso(() => Progress.EndStep(true, null, true));
                }
                catch (Exception ex)
                {
                    Paso(() => SendOnProgress(NetworkMessageType.Error, ex.Message, false));
                    Paso(() => Progress.EndStep(false, ex.Message, true));
                }
            });
            SendOnProgress(NetworkMessageType.inicioProceso, titulo, true);
        }

        private void Paso(Action paso)
        {
            dispatcher.BeginInvoke(DispatcherPriority.Normal, paso);
        }

        private int idMensaje;

        private void SendOnProgress(NetworkMessageType tipo, string message, bool isOk)
        {
            if (OnProgress != null)
                OnProgress(this, new NetworkProgressEventArgs(++idMensaje, tipo, message, isOk));
        }

        private void Progress_OnFinished(object sender, IsOkEventArgs e)
        {
            if (OnFinished != null)
                OnFinished(this, e);
        }

        public event EventHandler<NetworkProgressEventArgs> OnProgress;
        public event IsOkEventHandler OnFinished;
    }
}
