/*
 * Contract for asynchronous database creation, either plain or back office with a Region. It
 * reports through OnProgressChanged and OnCreacionCompleted and exposes IsCreatingDatabase. It
 * also saves connection strings, switches the shared connection and marks the database as
 * initialized.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelCreacionBD
    {
        void CrearAsync();
        void CrearBackOfficeAsync( Region region );
        void SetBasedatosInicializada();
        void SaveConnectionString(string connectionName, string serverName, string databaseName);
        /// <summary>
        /// Both connection switches return a bool, while SaveConnectionString returns nothing.
        /// </summary>
        bool ChangeSharedConnection(string newServer);
        bool SetSharedConnectionAsLocalConnection();
        IScriptLoader ScriptLoader { get; set; }
        event EventHandler<CreacionBDCompletedEventArgs> OnCreacionCompleted;
        bool IsCreatingDatabase { get; }
        IGestorData GestorData { get; }
        event EventHandler<ProgressEventArgs> OnProgressChanged;
    
    }
}
