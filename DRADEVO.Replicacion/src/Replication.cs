using System;
using System.Collections.Generic;
using System.Threading;
using DRADEVO.Entities;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// Replicación periódica entre la base de datos local (LocalConnection) y la del servidor: la
    /// del servidor de la red (SharedConnection) cuando la balanza es cliente, o la de central por
    /// WCF cuando la balanza es el servidor conectado a central.
    /// </summary>
    public class Replication : IReplication
    {
        public static readonly Replication Instance = new Replication(new ReplicationService(), new ServiceFactoryRemote());

        // Milisegundos entre dos replicaciones
        private const int PERIODO = 60000;

        private readonly IReplicationServiceFactory serviceFactory;
        private readonly object syncLock = new object();
        private Timer timer;
        private InfoTerminal infoTerminal;
        private volatile bool cancelar;
        private bool reconectar;

        public Replication(IReplicationService localService, IReplicationServiceFactory serviceFactory)
        {
            this.LocalService = localService;
            this.serviceFactory = serviceFactory;
            this.LocalConnectionName = "LocalConnection";
        }

        #region Propiedades

        public IReplicationService LocalService { get; private set; }
        public IReplicationService ServerService { get; private set; }
        public Guid LocalId { get; private set; }
        public Guid ServerId { get; private set; }
        public string LocalConnectionName { get; private set; }
        public string ServerConnectionName { get; private set; }

        /// <summary>
        /// TRUE entre Start y Stop
        /// </summary>
        public bool IsEnabled { get; private set; }

        #endregion

        #region Métodos

        public void Configure()
        {
            lock (syncLock)
            {
                this.CloseServerService();
                try
                {
                    this.LocalId = LocalService.GetIdBalanza(LocalConnectionName);
                    this.infoTerminal = LocalService.GetInfoTerminal(LocalConnectionName);
                    if (infoTerminal.IsClientConnectedToServer)
                    {
                        this.ServerConnectionName = "SharedConnection";
                        this.ServerService = LocalService;
                    }
                    else if (infoTerminal.IsServerConnectedToCentral)
                    {
                        this.ServerConnectionName = infoTerminal.DatabaseCentral;
                        this.ServerService = serviceFactory.GetService(infoTerminal.IPCentral);
                    }
                }
                catch (Exception ex)
                {
                    SendMessage(ex.Message);
                }
            }
        }

        public void Start()
        {
            lock (syncLock)
            {
                if (this.ServerService == null || this.IsEnabled)
                {
                    return;
                }
                this.cancelar = false;
                this.IsEnabled = true;
                this.timer = new Timer(Replicate, null, PERIODO, PERIODO);
                SendMessage("Replicación iniciada");
            }
        }

        public void Stop()
        {
            // La replicación en curso termina al acabar la página que está aplicando
            this.cancelar = true;
            this.IsEnabled = false;
            lock (syncLock)
            {
                if (this.timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                    SendMessage("Replicación detenida");
                }
            }
        }

        public void Replicate(object state)
        {
            // Una replicación que llega mientras otra está en curso no se ejecuta
            if (!this.IsEnabled || !Monitor.TryEnter(syncLock))
            {
                return;
            }
            try
            {
                if (this.IsEnabled)
                {
                    this.Sincronizar();
                }
            }
            finally
            {
                Monitor.Exit(syncLock);
            }
        }

        public void Initialize()
        {
            lock (syncLock)
            {
                this.cancelar = false;
                this.Sincronizar();
            }
        }

        public int InitializeLocalFromCentral(string ipCentral, string databaseCentral)
        {
            lock (syncLock)
            {
                this.cancelar = false;
                this.CloseServerService();
                try
                {
                    IReplicationService central = serviceFactory.GetService(ipCentral);
                    this.LocalId = LocalService.GetIdBalanza(LocalConnectionName);
                    Guid idCentral = central.GetIdBalanza(databaseCentral);

                    // Se vacían de la última a la primera por las claves foráneas
                    List<string> tablas = TableMappings.Instance.MasterTables;
                    for (int i = tablas.Count - 1; i >= 0; i--)
                    {
                        LocalService.TruncateTable(LocalConnectionName, tablas[i]);
                    }

                    ChangesSummary summary = central.GetChangesSummary(databaseCentral, LocalId, 0, false);
                    ApplyChanges(central, databaseCentral, LocalId, LocalService, LocalConnectionName, idCentral, summary, true);
                    LocalService.SetNewAnchorServer(LocalConnectionName, summary.NewAnchor);
                    LocalService.SetNewAnchorClient(LocalConnectionName, LocalService.GetNewAnchor(LocalConnectionName));
                    // Las ventas anteriores de la balanza no se envían a la central
                    LocalService.MarcarDocumentosComoSincronizados(LocalConnectionName);
                    return 0;
                }
                catch (Exception ex)
                {
                    SendMessage(ex.Message);
                    return -1;
                }
                finally
                {
                    serviceFactory.CloseService();
                }
            }
        }

        public int InitializeCentralFromLocal(string ipCentral, string databaseCentral)
        {
            lock (syncLock)
            {
                this.cancelar = false;
                this.CloseServerService();
                try
                {
                    IReplicationService central = serviceFactory.GetService(ipCentral);
                    // -1: la base de datos central ya pertenece a otro sistema
                    int result = central.RegistrarRed(databaseCentral, LocalService.GetInfoRegistroCentral(LocalConnectionName));
                    if (result != 0)
                    {
                        SendMessage("La base de datos central pertenece a otro sistema");
                        return result;
                    }
                    this.LocalId = LocalService.GetIdBalanza(LocalConnectionName);
                    Guid idCentral = central.GetIdBalanza(databaseCentral);

                    List<string> tablas = TableMappings.Instance.MasterTables;
                    for (int i = tablas.Count - 1; i >= 0; i--)
                    {
                        central.TruncateTable(databaseCentral, tablas[i]);
                    }

                    ChangesSummary summary = LocalService.GetChangesSummary(LocalConnectionName, idCentral, 0, false);
                    ApplyChanges(LocalService, LocalConnectionName, idCentral, central, databaseCentral, LocalId, summary, true);
                    LocalService.SetNewAnchorClient(LocalConnectionName, summary.NewAnchor);
                    LocalService.SetNewAnchorServer(LocalConnectionName, central.GetNewAnchor(databaseCentral));
                    return 0;
                }
                catch (Exception ex)
                {
                    SendMessage(ex.Message);
                    return -1;
                }
                finally
                {
                    serviceFactory.CloseService();
                }
            }
        }

        #endregion

        #region Sincronización

        /// <summary>
        /// Aplica en local los cambios del servidor desde la última ancla, después en el servidor los
        /// cambios locales, y por último envía las ventas. Si el servidor no responde, las anclas no
        /// se mueven y la siguiente replicación lo vuelve a intentar.
        /// </summary>
        private bool Sincronizar()
        {
            if (this.ServerService == null)
            {
                return false;
            }
            try
            {
                if (this.reconectar)
                {
                    this.ServerService = serviceFactory.GetService(infoTerminal.IPCentral);
                    this.reconectar = false;
                }
                this.ServerId = ServerService.GetIdBalanza(ServerConnectionName);

                // servidor -> local
                long oldAnchor = LocalService.GetOldAnchorServer(LocalConnectionName);
                ChangesSummary summary = ServerService.GetChangesSummary(ServerConnectionName, LocalId, oldAnchor, false);
                if (!ApplyChanges(ServerService, ServerConnectionName, LocalId, LocalService, LocalConnectionName, ServerId, summary, false))
                {
                    return false;
                }
                LocalService.SetNewAnchorServer(LocalConnectionName, summary.NewAnchor);

                // local -> servidor
                oldAnchor = LocalService.GetOldAnchorClient(LocalConnectionName);
                summary = LocalService.GetChangesSummary(LocalConnectionName, ServerId, oldAnchor, false);
                if (!ApplyChanges(LocalService, LocalConnectionName, ServerId, ServerService, ServerConnectionName, LocalId, summary, false))
                {
                    return false;
                }
                LocalService.SetNewAnchorClient(LocalConnectionName, summary.NewAnchor);

                if (infoTerminal.IsClientConnectedToServer)
                {
                    EnviarVentasLocales();
                    if (infoTerminal.IsBalanzaBackUp)
                    {
                        CopiarVentasServidor();
                    }
                }
                else
                {
                    EnviarVentasCentral();
                }
                return true;
            }
            catch (Exception ex)
            {
                if (ExceptionHelper.IsWCFException(ex))
                {
                    // El canal se vuelve a crear en la siguiente replicación
                    this.reconectar = true;
                    SendMessage("No se puede conectar con la central: " + ex.Message);
                }
                else if (ExceptionHelper.IsConnectionException(ex))
                {
                    SendMessage("No se puede conectar con el servidor: " + ex.Message);
                }
                else
                {
                    SendMessage(ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Inserts y updates tabla a tabla en el orden de TableMappings (maestros y luego documentos),
        /// los padres antes que los hijos; los deletes en el orden inverso. Las lecturas llevan el id
        /// del destino, para no devolverle sus propios cambios, y las escrituras el id del origen.
        /// </summary>
        private bool ApplyChanges(IReplicationService source, string sourceConnection, Guid targetId,
            IReplicationService target, string targetConnection, Guid sourceId, ChangesSummary summary, bool useBulkInsert)
        {
            List<TableChanges> tablas = new List<TableChanges>();
            List<string> nombres = new List<string>(TableMappings.Instance.MasterTables);
            nombres.AddRange(TableMappings.Instance.DocumentTables);
            foreach (string nombre in nombres)
            {
                TableChanges changes = summary.Changes.Find(c => c.TableName == nombre);
                if (changes != null)
                {
                    tablas.Add(changes);
                }
            }

            foreach (TableChanges changes in tablas)
            {
                SendMessage(string.Format("{0}: {1} inserts, {2} updates, {3} deletes", changes.TableName,
                    changes.InsertCount, changes.UpdateCount, changes.DeleteCount));
                int recordsPerPage = TableMappings.Instance.GetRecordsPerPage(changes.TableName);
                foreach (SyncPage page in GetPages(changes.InsertCount, recordsPerPage))
                {
                    if (cancelar)
                    {
                        return false;
                    }
                    target.ApplyInserts(targetConnection, sourceId, changes.TableName,
                        source.GetInserts(sourceConnection, targetId, summary.OldAnchor, summary.NewAnchor, changes.TableName, page), useBulkInsert);
                }
                foreach (SyncPage page in GetPages(changes.UpdateCount, recordsPerPage))
                {
                    if (cancelar)
                    {
                        return false;
                    }
                    target.ApplyUpdates(targetConnection, sourceId, changes.TableName,
                        source.GetUpdates(sourceConnection, targetId, summary.OldAnchor, summary.NewAnchor, changes.TableName, page));
                }
            }

            for (int i = tablas.Count - 1; i >= 0; i--)
            {
                if (cancelar)
                {
                    return false;
                }
                TableChanges changes = tablas[i];
                if (changes.DeleteCount > 0)
                {
                    target.ApplyDeletes(targetConnection, sourceId, changes.TableName,
                        source.GetDeletes(sourceConnection, targetId, summary.OldAnchor, summary.NewAnchor, changes.TableName));
                }
            }
            return true;
        }

        /// <summary>
        /// Páginas numeradas desde 0 de recordsPerPage registros, la última con el resto.
        /// </summary>
        private static IEnumerable<SyncPage> GetPages(int count, int recordsPerPage)
        {
            int pagesCount = (count + recordsPerPage - 1) / recordsPerPage;
            for (int pageNumber = 0; pageNumber < pagesCount; pageNumber++)
            {
                yield return new SyncPage(pageNumber, pagesCount, recordsPerPage);
            }
        }

        /// <summary>
        /// Ventas hechas en local sin conexión con el servidor: se insertan en el servidor con un id
        /// nuevo y se marcan como sincronizadas en local.
        /// </summary>
        private void EnviarVentasLocales()
        {
            foreach (int idDocumento in LocalService.GetIdsVentasLocalesSinEnviar(LocalConnectionName))
            {
                Documento documento = LocalService.GetDocumento(idDocumento, LocalConnectionName);
                if (documento == null)
                {
                    continue;
                }
                if (!ServerService.ExisteDocumento(documento.IdGlobal, ServerConnectionName))
                {
                    ServerService.InsertDocumento(documento, ServerConnectionName);
                }
                LocalService.MarcarDocumentoSincronizado(idDocumento, LocalConnectionName);
            }
        }

        /// <summary>
        /// La balanza de backup copia en local, con su id, las ventas finalizadas del servidor.
        /// </summary>
        private void CopiarVentasServidor()
        {
            int ultimo = LocalService.GetUltimoDocumentoBackup(LocalConnectionName);
            foreach (int idDocumento in ServerService.GetIdsDocumentosParaBackup(ultimo, ServerConnectionName))
            {
                Documento documento = ServerService.GetDocumento(idDocumento, ServerConnectionName);
                if (documento == null || !LocalService.InsertDocumentoWithId(documento, LocalConnectionName))
                {
                    break;
                }
                LocalService.SetUltimoDocumentoBackup(idDocumento, LocalConnectionName);
            }
        }

        /// <summary>
        /// El servidor envía a central, con su id, las ventas y arqueos finalizados sin sincronizar.
        /// </summary>
        private void EnviarVentasCentral()
        {
            foreach (int idDocumento in LocalService.GetIdsVentasAEnviarACentral(LocalConnectionName))
            {
                Documento documento = LocalService.GetDocumento(idDocumento, LocalConnectionName);
                if (documento != null && ServerService.InsertDocumentoWithId(documento, ServerConnectionName))
                {
                    LocalService.MarcarDocumentoSincronizado(idDocumento, LocalConnectionName);
                }
            }
            foreach (Guid idArqueo in LocalService.GetIdsArqueosAEnviarACentral(LocalConnectionName))
            {
                Arqueo arqueo = LocalService.GetArqueo(idArqueo, LocalConnectionName);
                if (arqueo != null && ServerService.InsertArqueo(arqueo, ServerConnectionName))
                {
                    LocalService.MarcarArqueoSincronizado(idArqueo, LocalConnectionName);
                }
            }
        }

        private void CloseServerService()
        {
            if (this.ServerService != null && this.ServerService != this.LocalService)
            {
                serviceFactory.CloseService();
            }
            this.ServerService = null;
            this.reconectar = false;
        }

        #endregion

        #region Eventos

        public event EventHandler<MessageEventArgs> OnMessage;

        private void SendMessage(string message)
        {
            if (OnMessage != null)
            {
                OnMessage(this, new MessageEventArgs(string.Format("{0:HH:mm:ss} {1}", DateTime.Now, message)));
            }
        }

        #endregion
    }
}
