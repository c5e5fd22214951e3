using System;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// Interfaz para la sincronización de tablas en bases de datos
    /// </summary>
    public interface IReplication
    {
        #region Propiedades

        /// <summary>
        /// Objecto para invoar los métodos en la base de datos local
        /// </summary>
        IReplicationService LocalService
        {
            // Read-only. The implementation supplies the service, so callers must not assume they
            // can swap it between replication runs.
            get;
        }

        /// <summary>
        /// Objecto para invoar los métodos en la base de datos remota
        /// </summary>
        IReplicationService ServerService
        {
            // May be a remote WCF proxy. Calls can fail on the network, and the caller is expected
            // to handle a lost connection during a replication run.
            get;
        }

        /// <summary>
        /// Identificador único de la base de datos local
        /// </summary>
        Guid LocalId
        {
            // Sent as callerId to the change queries, so it must stay stable across restarts for
            // the change filtering to stay correct.
            get;
        }

        /// <summary>
        /// Identificador único de la base de datos remota
        /// </summary>
        Guid ServerId
        {
            get;
        }

        /// <summary>
        /// Nombre de la conexión configurada en el app.config o web.config de la base de datos local.
        /// </summary>
        string LocalConnectionName
        {
            get;
        }

        /// <summary>
        /// Nombre de la conexión configurada en el app.config o web.config de la base de datos remota.
        /// </summary>
        string ServerConnectionName
        {
            get;
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Carga desde el archivo app.config la configuración de las tablas que se van a sincronizar
        /// </summary>
        void Configure();

        /// <summary>
        /// Método que se ejecuta al arrancar el proceso de replicación
        /// </summary>
        void Start();

        /// <summary>
        /// Método que se ejecuta al terminar el proceso de replicación
        /// </summary>
        void Stop();

        /// <summary>
        /// Proceso que realiza la sincronización. Debe llamarse periodicamente
        /// </summary>
        /// <param name="state">Parámetros adicionales no utilizados</param>
        void Replicate(object state);

        /// <summary>
        /// Verifica si existen cambios en las tablas de la base de datos local y remota. De existir, los aplica todos a ambos
        /// </summary>
        void Initialize();
        /// <summary>
        /// Builds the local database from the central one at the given address and database name.
        /// Returns an int count or status that callers should check before continuing.
        /// </summary>
        int InitializeLocalFromCentral(string ipCentral, string databaseCentral);
        /// <summary>
        /// Reverse direction of the previous method: the central database is filled from the local
        /// one, so the argument order stays address then database name.
        /// </summary>
        int InitializeCentralFromLocal(string ipCentral, string databaseCentral);

        #endregion
    }
}
