using DRADEVO.Base;
using System;
using DRADEVO.Entities;
using System.Collections.ObjectModel;

namespace DRADEVO.Model
{
	/// <summary>
	/// Database backup and restore to and from files in a directory.
	/// </summary>
	public interface IModelCopiaSeguridad : System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Hace Backup en el directorio indicado
		/// </summary>
		/// <param name="directory" type="string">
		///   <para>directorio en el que guarda el backup</para>
		/// </param>
		/// <exception cref="System.Data.DataException">en caso de que salte cualquier error hay que lanzar una excepción.</exception>
		void DoBackup( string directory );

        /// <summary>
		/// Hace Restore en la base de datos de un fichero indicado
		/// </summary>
		/// <param name="backupFilePath" type="string">
		///   <para>path del fichero .back</para>
		/// </param>
		/// <exception cref="System.Data.DataException">en caso de que salte cualquier error hay que lanzar una excepción.</exception>
		void Restore( string backupFilePath );

		/// <summary>
		/// Backup files of the directory last passed to RefreshBackupFiles.
		/// </summary>
		ObservableCollection<Fichero> BackupFiles { get; }

	    IBackupManager BackupManager { get; }

        IViewManager ViewManager { get; }

        /// <summary>
        /// Reloads BackupFiles from the directory.
        /// </summary>
        void RefreshBackupFiles(string directory);

        /// <summary>
        /// Raised after a restore, so data loaded before it must be reloaded.
        /// </summary>
        event EventHandler<EventArgs> OnDatabaseRestored;
	}
}
