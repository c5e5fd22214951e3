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
    /// Applies a change of network role: this terminal's own data (connection type, server IP and
    /// the list of network scales), its shared connection (the server's database while it is a
    /// client, its own otherwise) and the first load of the server's data, and the other scales
    /// through their remote control service. The work runs on a pool thread; each step is reported
    /// with what it returned on the dispatcher of the thread that created it.
    /// </summary>
    public class ModelNetworkUpdater : IModelNetworkUpdater
    {
        private Dispatcher dispatcher;
        private IModelCreacionBD modelCreacionBD;
        private bool isOk;

        public ModelNetworkUpdater()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            modelCreacionBD = new ModelCreacionBD();
            Progress = new ModelNetworkProgress();
            Progress.OnFinished += new IsOkEventHandler(Progress_OnFinished);
        }

        public IModelNetworkProgress Progress { get; private set; }

        private IDataServiceSistema Service
        {
            get { return Container.Instance.Get<IDataServiceSistema>(); }
        }

        /// <summary>
        /// Un cliente que pasa a servidor lleva a él las demás balanzas de la red (las de su tabla
        /// de balanzas, replicada del servidor anterior).
        /// </summary>
        public void ChangeTipoConexionToServer(TipoConexionRed tipoConexionAnterior, Terminal terminal)
        {
            Ejecutar(Strings.Get("sServidorRed"), () =>
            {
                bool eraCliente = tipoConexionAnterior == TipoConexionRed.ClienteRed;
                List<Balanza> otras = eraCliente ? GetOtrasBalanzas(terminal) : new List<Balanza>();
                RemoteControlService local = new RemoteControlService();
                Balanza servidor = null;
                if (!Paso(Strings.Get("sServidorRed"), terminal.Numero, terminal.DireccionIPServidor, () =>
                {
                    if (eraCliente)
                    {
                        DeRegistrarEnServidor(terminal);
                        if (!modelCreacionBD.SetSharedConnectionAsLocalConnection())
                            return false;
                    }
                    Service.UpdateTipoConexionTerminal((short)TipoConexionRed.ServidorRed, null);
                    servidor = Service.GetBalanza(terminal.IdBalanza);
                    if (servidor == null)
                    {
                        servidor = new Balanza();
                        servidor.AssignFromTerminal(terminal);
                        servidor.TipoConexion = (short)TipoConexionRed.ServidorRed;
                        servidor.DireccionIP = local.GetDireccionIP();
                        servidor.IsNew = true;
                        Service.InsertBalanza(servidor);
                    }
                    if (otras.Count > 0)
                        Service.SetNuevoServidorEnBalanzas(terminal.IdBalanza, servidor.DireccionIP);
                    return true;
                }))
                    return;

                servidor.ConexionSQL = local.GetConexionSQL();
                foreach (Balanza balanza in otras)
                    Paso(Strings.Get("sBalanza"), balanza.Numero, balanza.DireccionIP,
                        () => Remoto(balanza.DireccionIP, s => s.ChangeServidorBalanza(servidor, Guid.NewGuid())));
            });
        }

        public void ChangeTipoConexionToClient(TipoConexionRed tipoConexionAnterior, Terminal terminal, Terminal oldTerminal)
        {
            Ejecutar(Strings.Get("sClienteRed"), () => Paso(Strings.Get("sClienteRed"), terminal.Numero, terminal.DireccionIPServidor, () =>
            {
                if (tipoConexionAnterior == TipoConexionRed.ClienteRed && oldTerminal != null)
                    DeRegistrarEnServidor(oldTerminal);
                if (tipoConexionAnterior == TipoConexionRed.ServidorRed)
                    Service.DeleteBalanzas();

                Balanza balanza = new Balanza();
                balanza.AssignFromTerminal(terminal);
                balanza.TipoConexion = (short)TipoConexionRed.ClienteRed;
                ResultRegistroCliente result = Remoto(terminal.DireccionIPServidor, s => s.RegistrarCliente(balanza));
                if (!result.IsOk)
                    throw new Exception(result.ErrorMessage);
                if (result.IsNumeroBalanzaChanged)
                {
                    Service.UpdateNumeroBalanza(terminal.IdBalanza, result.NuevoNumeroBalanza, true);
                    terminal.Numero = result.NuevoNumeroBalanza;
                }
                // La conexión compartida (la venta en línea y la replicación) pasa a la base de
                // datos del servidor.
                if (!modelCreacionBD.ChangeSharedConnection(result.ConexionSQL))
                    return false;
                Service.UpdateTipoConexionTerminal((short)TipoConexionRed.ClienteRed, terminal.DireccionIPServidor);

                // Primera carga de los datos del servidor, por el servicio de control remoto de
                // esta balanza.
                return Remoto("localhost", s => s.InicializarDatosCliente(Guid.NewGuid()));
            }));
        }

        public void ChangeTipoConexionToNotConnected(TipoConexionRed tipoConexionAnterior, Terminal terminal, bool hayCambioDeServidor)
        {
            Ejecutar(Strings.Get("sDesconectada"), () =>
            {
                // Con un nuevo servidor en la red los clientes ya no dependen de este.
                if (tipoConexionAnterior == TipoConexionRed.ServidorRed && !hayCambioDeServidor)
                    foreach (Balanza balanza in GetOtrasBalanzas(terminal))
                        Paso(Strings.Get("sBalanza"), balanza.Numero, balanza.DireccionIP,
                            () => Remoto(balanza.DireccionIP, s => s.DesconectarBalanzaRed()));

                Paso(Strings.Get("sDesconectada"), terminal.Numero, terminal.DireccionIPServidor, () =>
                {
                    if (tipoConexionAnterior == TipoConexionRed.ClienteRed)
                    {
                        DeRegistrarEnServidor(terminal);
                        if (!modelCreacionBD.SetSharedConnectionAsLocalConnection())
                            return false;
                    }
                    if (tipoConexionAnterior == TipoConexionRed.ServidorRed)
                        Service.DeleteBalanzas();
                    Service.UpdateTipoConexionTerminal((short)TipoConexionRed.NoConectado, null);
                    return true;
                });
            });
        }

        /// <summary>
        /// True si alguna de las otras balanzas registradas ya tiene otro servidor: cada una se
        /// compara con la IP del servidor con la que se registró.
        /// </summary>
        public bool HayNuevoServidor(Terminal terminal)
        {
            foreach (Balanza balanza in GetOtrasBalanzas(terminal))
            {
                try
                {
                    if (Remoto(balanza.DireccionIP, s => s.ComprobarSiHayNuevoServidorRed(balanza.DireccionIPServidor)))
                        return true;
                }
                catch
                {
                    // Una balanza que no responde no informa de nuevo servidor.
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
            try
            {
                Remoto(terminal.DireccionIPServidor, s => s.DeRegistrarCliente(terminal.IdBalanza));
            }
            catch
            {
                // Sin conexion con el servidor antiguo el cambio sigue en esta balanza.
            }
        }

        private T Remoto<T>(string direccionIP, Func<IRemoteControlService, T> llamada)
        {
            IRemoteControlClient client = new RemoteControlClient(direccionIP);
            try
            {
                return llamada(client.Service);
            }
            finally
            {
                client.CloseService();
            }
        }

        /// <summary>
        /// Un paso en la lista de progreso, que acaba con lo que devolvió o con el error que lanzó.
        /// </summary>
        private bool Paso(string titulo, int numeroBalanza, string direccionIP, Func<bool> paso)
        {
            EnDispatcher(() => Progress.StartStep(titulo, numeroBalanza.ToString(), direccionIP));
            bool ok = false;
            string error = null;
            try
            {
                ok = paso();
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            EnDispatcher(() => Progress.EndStep(ok, error, false));
            isOk = isOk && ok;
            return ok;
        }

        private void Ejecutar(string titulo, Action accion)
        {
            Progress.Steps.Clear();
            isOk = true;
            SendOnProgress(NetworkMessageType.inicioProceso, titulo, true);
            ThreadPool.QueueUserWorkItem(state =>
            {
                string mensaje = titulo;
                try
                {
                    accion();
                }
                catch (Exception ex)
                {
                    isOk = false;
                    mensaje = ex.Message;
                }
                bool ok = isOk;
                EnDispatcher(() => SendOnProgress(ok ? NetworkMessageType.finProceso : NetworkMessageType.Error, mensaje, ok));
                EnDispatcher(() => Progress.EndStep(ok, null, true));
            });
        }

        private void EnDispatcher(Action paso)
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
