using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using DRADEVO.Entities;

namespace DRADEVO.Replicacion
{
    /// <summary>
    /// Interfaz para los métodos que obtienen los cambios y aplica los mismos en una base de datos
    /// </summary>
    [ServiceContract]
    public interface IReplicationService
    {
        /// <summary>
        /// Verifica si el Core está On-line
        /// </summary>
        /// <returns>TRUE cuando está On-line, FALSE cuando no</returns>
        [OperationContract]
        bool IsOnLine();

        /// <summary>
        /// Obtiene una lista de nombres de conexiones disponibles en el app.config o web.config del servidor
        /// </summary>
        /// <returns>Lista de nombre de conexiones</returns>
        [OperationContract]
        List<string> GetTargetDatabases();
        
        /// <summary>
        /// Every operation takes a connection name from the server's config file rather than a
        /// connection string, so only the configured names from GetTargetDatabases are valid.
        /// </summary>
        [OperationContract]
        Guid GetIdBalanza(string targetConnection);
        
        /// <summary>
        /// InfoTerminal is sent over WCF, so its type must stay serializable as a data contract.
        /// </summary>
        [OperationContract]
        InfoTerminal GetInfoTerminal(string targetConnection);

        /// <summary>
        /// Obtiene el valor del registro "Last Sync" en la base de datos indicada en e parámetro targetConnection
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <returns>Fecha del último registro procesado</returns>
        [OperationContract]
        long GetOldAnchorServer(string targetConnection);

        /// <summary>
        /// Establece el valor del registro "Last Sync" en la base de dato indicada en el parámetro targetConnection con la fecha indicada en el parámetro newAnchor
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="newAnchor">Fecha de filtrado del último registro procesado</param>
        [OperationContract]
        void SetNewAnchorServer(string targetConnection, long newAnchor);

        /// <summary>
        /// Obtiene el valor del registro "Last Sync" en el cliente indicado en el parámetro targetConnection
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <returns>Fecha del último registro procesado</returns>
        [OperationContract]
        long GetOldAnchorClient(string targetConnection);

        /// <summary>
        /// Establece el valor del registro "Last Sync" en el cliente indicado en el parámetro targetConnection con la fecha indicada en el parámetro newAnchor
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="newAnchor">Fecha de filtrado del último registro procesado</param>
        [OperationContract]
        void SetNewAnchorClient(string targetConnection, long newAnchor);

        /// <summary>
        /// Obtiene el valor del registro "Last Sync" hasta el momento desde la base de datos indicada en el parámetro targetConnection
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <returns>Fecha del último registro procesado</returns>
        [OperationContract]
        long GetNewAnchor(string targetConnection);

        /// <summary>
        /// Obtiene la cantidad de Inserts, Updates y Deletes existentes en la base de datos indicada en el parámetro targetConnection
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="callerId">Identificador único de la base de datos que realiza la petición</param>
        /// <param name="includeDocuments">Indica si nada mas obtiene la información de la replicación de configuración o toda la información</param>
        /// <returns>Clase con la información de la cantidad de Inserts, Updates y Deletes existentes</returns>
        [OperationContract]
        ChangesSummary GetChangesSummary(string targetConnection, Guid callerId, long oldAnchor, bool includeDocuments);

        /// <summary>
        /// Obtiene una tabla que contiene todos los inserts que existen en la tabla indicada en el parámetro tableName desde la base de datos indicada en el parámetro targetConnection
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="callerId">Identificador único de la base de datos que realiza la petición</param>
        /// <param name="oldAnchor">Identificador desde donde filtar la tabla de cambios</param>
        /// <param name="newAnchor">Identificador hasta donde filtar la tabla de cambios</param>
        /// <param name="tableName">Nombre de la tabla a partir de la cual se obtienen los inserts</param>
        /// <returns>Tabla con los Inserts</returns>
        [OperationContract]
        DataTable GetInserts(string targetConnection, Guid callerId, long oldAnchor, long newAnchor, string tableName, SyncPage page);

        /// <summary>
        /// Obtiene una tabla que contiene todos los updates que existen en la tabla indicada en el parámetro tableName desde la base de datos indicada en el parámetro targetConnection
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="callerId">Identificador único de la base de datos que realiza la petición</param>
        /// <param name="oldAnchor">Identificador desde donde filtar la tabla de cambios</param>
        /// <param name="newAnchor">Identificador hasta donde filtar la tabla de cambios</param>
        /// <param name="tableName">Nombre de la tabla a partir de la cual se obtienen los updates</param>
        /// <returns>Tabla con los Updates</returns>
        [OperationContract]
        DataTable GetUpdates(string targetConnection, Guid callerId, long oldAnchor, long newAnchor, string tableName, SyncPage page);

        /// <summary>
        /// Obtiene una tabla que contiene todos los deletes que existen en la tabla indicada en el parámetro tableName desde la base de datos indicada en el parámetro targetConnection
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="callerId">Identificador único de la base de datos que realiza la petición</param>
        /// <param name="oldAnchor">Identificador desde donde filtar la tabla de cambios</param>
        /// <param name="newAnchor">Identificador hasta donde filtar la tabla de cambios</param>
        /// <param name="tableName">Nombre de la tabla a partir de la cual se obtienen los deletes</param>
        /// <returns>Tabla con los Deletes</returns>
        [OperationContract]
        DataTable GetDeletes(string targetConnection, Guid callerId, long oldAnchor, long newAnchor, string tableName);

        /// <summary>
        /// Inserta todos los inserts que existen en la tabla indicada en el parámetro tableName con la información obtenida desde la base de datos origen
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="callerId">Identificador único de la base de datos que realiza la petición</param>
        /// <param name="tableName">Nombre de la tabla a actualizar con los inserts</param>
        /// <param name="inserts">Registros a insertar</param>
        [OperationContract]
        void ApplyInserts(string targetConnection, Guid callerId, string tableName, DataTable inserts, bool useBulkInsert);

        /// <summary>
        /// Actualiza todos los updates que existen en la tabla indicada en el parámetro tableName con la información obtenida desde la base de datos origen
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="callerId">Identificador único de la base de datos que realiza la petición</param>
        /// <param name="tableName">Nombre de la tabla a actualizar con los updates</param>
        /// <param name="updates">Registros a actualizar</param>
        [OperationContract]
        void ApplyUpdates(string targetConnection, Guid callerId, string tableName, DataTable updates);

        /// <summary>
        /// Actualiza todos los deletes que existen en la tabla indicada en el parámetro tableName con la información obtenida desde la base de datos origen
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="callerId">Identificador único de la base de datos que realiza la petición</param>
        /// <param name="tableName">Nombre de la tabla a actualizar con los deletes</param>
        /// <param name="deletes">Registros a eliminar</param>
        [OperationContract]
        void ApplyDeletes(string targetConnection, Guid callerId, string tableName, DataTable deletes);

        /// <summary>
        /// Elimina todos los registros de la tabla indicada en el parámetro tableName
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <param name="tableName">Nombre de la tabla a eliminar</param>
        [OperationContract]
        void TruncateTable(string targetConnection, string tableName);

        /// <summary>
        /// Verifica si existen ventas locales que no se hayan enviado a central
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <returns>Si existen ventas locales a enviar</returns>
        [OperationContract]
        bool HayVentasLocalesSinEnviar(string targetConnection);

        /// <summary>
        /// Returns int document ids. An empty list means there is nothing to send, matching a false
        /// result from HayVentasLocalesSinEnviar.
        /// </summary>
        [OperationContract]
        List<int> GetIdsVentasLocalesSinEnviar(string targetConnection);

        /// <summary>
        /// Documents carry a global Guid as well as a local int id. Checking the Guid before
        /// inserting helps avoid duplicates when the same sale is sent twice.
        /// </summary>
        [OperationContract]
        bool ExisteDocumento(Guid idGlobal, string targetConnection);

        /// <summary>
        /// Reads the highest int id in the target database. Callers can use it to choose ids before
        /// InsertDocumentoWithId.
        /// </summary>
        [OperationContract]
        int GetLastIdDocumento(string targetConnection);

        /// <summary>
        /// Inserts without an explicit id, so the target assigns its own.
        /// </summary>
        [OperationContract]
        void InsertDocumento(Documento documento, string targetConnection);

        /// <summary>
        /// Keeps the document's id. The bool reports whether the insert succeeded, so callers
        /// should not mark the source document as synced on false.
        /// </summary>
        [OperationContract]
        bool InsertDocumentoWithId(Documento documento, string targetConnection);

        /// <summary>
        /// Id here is the int id local to targetConnection, not the global Guid.
        /// </summary>
        [OperationContract]
        Documento GetDocumento(int idDocumento, string targetConnection);

        /// <summary>
        /// Marks a single document. Call it only after the central insert has succeeded, otherwise
        /// the sale will not be sent again.
        /// </summary>
        [OperationContract]
        void MarcarDocumentoSincronizado(int idDocumento, string targetConnection);

        /// <summary>
        /// Deleting by int id affects only the database named by targetConnection.
        /// </summary>
        [OperationContract]
        void DeleteDocumento(int idDocumento, string targetConnection);

        /// <summary>
        /// Backup progress is tracked as the last int document id already copied, apart from the
        /// sync flag.
        /// </summary>
        [OperationContract]
        int GetUltimoDocumentoBackup(string targetConnection);

        /// <summary>
        /// Set this after the documents up to id have been copied, so a failure part-way leads to a
        /// resend instead of a skip.
        /// </summary>
        [OperationContract]
        void SetUltimoDocumentoBackup(int id, string targetConnection);

        /// <summary>
        /// Returns the ids that still need backup, bounded above by idMaxDocumento.
        /// </summary>
        [OperationContract]
        List<int> GetIdsDocumentosParaBackup(int idMaxDocumento, string targetConnection);
        
        /// <summary>
        /// Registers this store's network with the central office and returns an int result code or
        /// id.
        /// </summary>
        [OperationContract]
        int RegistrarRed(string targetConnection, InfoRegistroCentral info);

        /// <summary>
        /// Returns the registration stored under targetConnection, the counterpart of RegistrarRed.
        /// </summary>
        [OperationContract]
        InfoRegistroCentral GetInfoRegistroCentral(string targetConnection);
        
        /// <summary>
        /// Obtiene el registro de la tabla TerminalMaster con el ID mayor de las ventas que fueron generadas y enviadas a central
        /// </summary>
        /// <param name="targetConnection">Cadena de texto que especifica el nombre de conexión que existe en el app.config o web.config</param>
        /// <returns>Registro de TerminalMaster con el ID mayor de las ventas que fueron generadas y enviadas a central</returns>
        [OperationContract]
        int GetMaxDocumentoEnviadoCentral(string targetConnection);

        /// <summary>
        /// Marks documents as synchronized in bulk. A single document is marked with
        /// MarcarDocumentoSincronizado.
        /// </summary>
        [OperationContract]
        void MarcarDocumentosComoSincronizados(string targetConnection);

        /// <summary>
        /// The list of sales to send to central. This is a separate query from
        /// GetIdsVentasLocalesSinEnviar.
        /// </summary>
        [OperationContract]
        List<int> GetIdsVentasAEnviarACentral(string targetConnection);

        /// <summary>
        /// Cash counts are keyed by Guid, unlike documents, which use int ids.
        /// </summary>
        [OperationContract]
        List<Guid> GetIdsArqueosAEnviarACentral(string targetConnection);

        /// <summary>
        /// Looks up a cash count by its Guid. Arqueo must stay serializable for WCF.
        /// </summary>
        [OperationContract]
        Arqueo GetArqueo(Guid idArqueo, string targetConnection);

        /// <summary>
        /// Marks a single cash count. Call it only after InsertArqueo returns true on the central
        /// side.
        /// </summary>
        [OperationContract]
        void MarcarArqueoSincronizado(Guid idArqueo, string targetConnection);

        /// <summary>
        /// A false return means the cash count was not stored, so keep it pending and do not mark
        /// it as synced.
        /// </summary>
        [OperationContract]
        bool InsertArqueo(Arqueo arqueo, string targetConnection);
    }
}
