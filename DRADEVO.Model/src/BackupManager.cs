/*
 * Runs SQL Server backups and restores on thread-pool threads and reports each outcome through
 * events raised on the dispatcher captured at construction. A backup writes a .bak into a Backup
 * folder under the application directory, compresses it through ZipManager, copies the archive to
 * the chosen directory and then removes the temporary files. A restore unpacks the archive into
 * that same folder, forces other sessions off the database, restores it into the server's data
 * directory, and sets up a login, user and ownership for the given account. One flag shared by
 * both operations lets only one of them run at a time.
 */
using DRADEVO.Base;
using System;
using System.Data.SqlClient;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public class BackupManager : IBackupManager
    {
        /// <summary>
        /// Set when BackupAsync or RestoreAsync queues work, and cleared just before the completion
        /// event is posted, on success or failure. While it is set, a further call to either method
        /// returns without queuing anything or raising any event.
        /// </summary>
        private bool isExecutingFunction;

        /// <summary>
        /// Taken from the constructing thread, so completion events run on that thread. Build the
        /// manager on the UI thread if handlers touch UI.
        /// </summary>
        private Dispatcher dispatcher;

        public BackupManager()
        {
            ZipManager = new ZipManager();
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public IZipManager ZipManager { get; private set; }

        public void BackupAsync(string connectionString, string directory)
        {
            if (isExecutingFunction)
                return;
            isExecutingFunction = true;
            // Returns at once; the result arrives only through OnBackupCompleted.
            ThreadPool.QueueUserWorkItem(param => Backup(connectionString, directory));
        }
        private static string QuoteName(string name)
        {
            // Builds a bracket-delimited identifier and doubles any ']', so a]b becomes [a]]b].
            // Null gives [].
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }
        private static string QuoteText(string text)
        {
            // Doubles single quotes so the value can sit inside a '...' literal, e.g. O'Neil
            // becomes O''Neil. It adds no surrounding quotes.
            return (text ?? string.Empty).Replace("'", "''");
        }
        private void Backup(string connectionString, string directory)
        {
            try
            {
                // Temporary work folder shared with Restore. It is created on demand and left in
                // place.
                string tempDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Backup";
                if (!Directory.Exists(tempDirectory))
                    Directory.CreateDirectory(tempDirectory);
                string pathBackupBak = GetBackupFileName(tempDirectory, "bak");
                string pathBackupZip = GetBackupFileName(tempDirectory, "zip");
                // The destination name gets the same yyMMdd_HHmm stamp, so a backup taken in the
                // same minute as an earlier one overwrites it through File.Copy below.
                string pathDestinoBackupZip = GetBackupFileName(directory, "zip");
                using (SqlConnection cnn = new SqlConnection(connectionString))
                {
                    cnn.Open();
                    StringBuilder sb = new StringBuilder();
                    // FORMAT makes the backup overwrite any existing media at the .bak path
                    // instead of appending a new backup set.
                    sb.AppendFormat("BACKUP DATABASE {0} TO DISK='{1}'", QuoteName(cnn.Database), QuoteText(pathBackupBak));
                    sb.AppendLine("WITH FORMAT");
                    SqlCommand cmd = new SqlCommand(sb.ToString(), cnn);
                    cmd.ExecuteNonQuery();
                }
                ZipManager.Comprimir(pathBackupBak, pathBackupZip);
                File.Copy(pathBackupZip, pathDestinoBackupZip, true);
                // The temporary copies are removed on a best-effort basis. A locked file stays
                // behind without failing the backup.
                try { File.Delete(pathBackupBak); }
                catch { }
                try { File.Delete(pathBackupZip); }
                catch { }
                // The flag is cleared before the event is posted, so a handler may start the next
                // operation.
                isExecutingFunction = false;
                SendOnBackupCompleted(true, null, pathDestinoBackupZip);
            }
            catch (Exception ex)
            {
                // Any failure, from connecting through copying, ends here. Temporary files are not
                // removed on this path.
                isExecutingFunction = false;
                SendOnBackupCompleted(false, ex, null);
            }
        }
        private string GetBackupFileName(string directory, string extension)
        {
            // Two-digit year and zero-padded month, day, hour and minute give names of the form
            // yyMMdd_HHmm.ext. For example, month 3 is written 03 and hour 9 is written 09, so the
            // file part of a zip name always has 15 characters, the shape IsBackupFile accepts.
            DateTime date = DateTime.Now;
            string year = date.Year.ToString().Substring(2, 2);
            string month = date.Month >= 10 ? date.Month.ToString() : "0" + date.Month;
            string dia = date.Day >= 10 ? date.Day.ToString() : "0" + date.Day;
            string hora = date.Hour >= 10 ? date.Hour.ToString() : "0" + date.Hour;
            string minuto = date.Minute >= 10 ? date.Minute.ToString() : "0" + date.Minute;
            return string.Format("{0}\\{1}{2}{3}_{4}{5}.{6}", directory, year ,month,dia, hora, minuto, extension);
        }
        public bool IsBackupFile(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                // Expects a bare file name, not a path. After lower-casing and trimming, it must
                // have exactly 15 characters, end in .zip and have its first underscore at index
                // 6.
                fileName = fileName.ToLower().Trim();
                if (fileName.EndsWith(".zip") && fileName.Length == 15 && fileName.IndexOf("_") == 6)
                {
                    // Checks indexes 0 to 5 and 7 to 10, the date and time digits on either side
                    // of the underscore. The .zip suffix occupies indexes 11 to 14.
                    for (int i = 0; i <= 10; i++)
                    {
                        if (i != 6)
                        {
                            if (!char.IsDigit(fileName[i]))
                                return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public void RestoreAsync(string connectionString, string backupFilePath, string databaseName, string defaultUser, string defaultPassword)
        {
            if (isExecutingFunction)
                return;
            isExecutingFunction = true;
            // Returns at once; the outcome arrives only through OnDatabaseRestored.
            ThreadPool.QueueUserWorkItem(param => Restore(connectionString, backupFilePath, databaseName, defaultUser, defaultPassword));

        }
        private void Restore(string connectionString, string backupFilePath, string databaseName, string defaultUser, string defaultPassword)
        {
            try
            {
                string tempDirectory = AppDomain.CurrentDomain.BaseDirectory + @"Backup";
                if (!Directory.Exists(tempDirectory))
                    Directory.CreateDirectory(tempDirectory);
                FileInfo finfo = new FileInfo(backupFilePath);
                // The .bak name comes from the archive name by replacing every "zip" in it with
                // "bak". This expects the archive to unpack a .bak named like itself into the
                // temporary folder.
                string restoreFilePath = tempDirectory + "\\" + finfo.Name.Replace("zip", "bak");
                ZipManager.Descomprimir(backupFilePath, tempDirectory);
                using (SqlConnection cnn = new SqlConnection(connectionString))
                {
                    cnn.Open();
                    // Data and log files are placed in the folder that holds master.mdf.
                    string dataDirectory = GetDirectorioSQLServer(cnn);
                    string dbName = QuoteName(databaseName);
                    string dbText = QuoteText(databaseName);
                    string userName = QuoteName(defaultUser);
                    string userText = QuoteText(defaultUser);
                    string passwordText = QuoteText(defaultPassword);
                    string dataDirectoryText = QuoteText(dataDirectory);
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("USE MASTER;");
                    // Taking the database offline WITH ROLLBACK IMMEDIATE ends other sessions, and
                    // bringing it back online leaves it free for the exclusive access that RESTORE
                    // needs.
                    sb.AppendLine(string.Format("ALTER DATABASE {0} SET OFFLINE WITH ROLLBACK IMMEDIATE", dbName));
                    sb.AppendLine(string.Format("ALTER DATABASE {0} SET ONLINE", dbName));
                    SqlCommand cmd = new SqlCommand(sb.ToString(), cnn);
                    cmd.ExecuteNonQuery();
                    // Drops pooled connections that may still point at the database. Any failure
                    // here is ignored.
                    try { SqlConnection.ClearAllPools(); }
                    catch { }
                    sb = new StringBuilder();
                    sb.AppendLine(string.Format("RESTORE DATABASE {0}", dbName));
                    sb.AppendLine(string.Format("FROM DISK = '{0}'", QuoteText(restoreFilePath)));
                    // Expects the backup's logical data and log files to be named databaseName and
                    // databaseName_log. REPLACE lets the restore overwrite an existing database of
                    // that name.
                    sb.AppendLine(string.Format("WITH MOVE '{0}' TO '{1}{0}.mdf',", dbText, dataDirectoryText));
                    sb.AppendLine(string.Format("MOVE '{0}_log' TO '{1}{0}_log.ldf',", dbText, dataDirectoryText));
                    sb.AppendLine("REPLACE");
                    cmd = new SqlCommand(sb.ToString(), cnn);
                    cmd.ExecuteNonQuery();
                    // The extracted .bak is deleted only after a successful restore. If the
                    // restore throws, the file stays in the temporary folder.
                    if (!string.IsNullOrEmpty(restoreFilePath))
                    {
                        try
                        {
                            File.Delete(restoreFilePath);
                        }
                        catch { }
                    }
                    sb = new StringBuilder();
                    sb.AppendLine("USE Master;");
                    // Creates the login or resets its password, adds a matching user in master if
                    // it is absent, grants the dbcreator server role, and then makes the login
                    // owner of the restored database.
                    sb.AppendLine(string.Format("IF NOT EXISTS (SELECT * FROM syslogins WHERE name='{0}')", userText));
                    sb.AppendLine(string.Format("CREATE LOGIN {0} WITH PASSWORD = '{1}'", userName, passwordText));
                    sb.AppendLine(string.Format("ELSE ALTER LOGIN {0} WITH Password= '{1}'", userName, passwordText));
                    sb.AppendLine(string.Format("IF NOT EXISTS (SELECT * FROM sysusers WHERE name='{0}')", userText));
                    sb.AppendLine("BEGIN");
                    sb.AppendLine(string.Format("CREATE USER {0} FOR LOGIN {0};", userName));
                    sb.AppendLine("END");
                    sb.AppendLine(string.Format("EXEC sp_addsrvrolemember '{0}', dbcreator", userText));
                    sb.AppendLine(string.Format("USE {0};", dbName));
                    sb.AppendLine(string.Format("EXEC sp_changedbowner '{0}'", userText));
                    cmd = new SqlCommand(sb.ToString(), cnn);
                    cmd.ExecuteNonQuery();
                    try { SqlConnection.ClearAllPools(); }
                    catch { }
                }
                isExecutingFunction = false;
                SendOnDatabaseRestored(true, null);
            }
            catch(Exception ex)
            {
                isExecutingFunction = false;
                SendOnDatabaseRestored(false, ex);
            }
        }
        private string GetDirectorioSQLServer(SqlConnection conexion)
        {
            string dir = "";
            try
            {
                // Scans the primary file path of every database and keeps the part before
                // master.mdf, including the trailing separator, for use as a directory prefix.
                SqlCommand cmd = new SqlCommand("USE MASTER; SELECT filename FROM SYSDATABASES", conexion);
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader != null && reader.Read())
                    {
                        string filename = DataReaderHelper.GetString(reader, 0);
                        if (filename.ToLower().EndsWith("master.mdf"))
                        {
                            dir = filename.Substring(0, filename.Length - "master.mdf".Length);
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            if (string.IsNullOrEmpty(dir))
            {
                // Reached when the query failed or found no master.mdf path. It uses a fixed data
                // folder under Program Files.
                dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFiles) + "\\Microsoft SQL Server\\MSSQL.1\\MSSQL\\DATA\\";
            }
            return dir;
        }

        private EventHandler<BackupCompletedEventArgs> backupCompleted;
        public event EventHandler<BackupCompletedEventArgs> OnBackupCompleted
        {
            // Synchronized accessors lock on the instance, so handlers can be added or removed
            // from any thread.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                backupCompleted += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                backupCompleted -= value;
            }
        }
        private EventHandler<DatabaseRestoredEventArgs> databaseRestored;
        public event EventHandler<DatabaseRestoredEventArgs> OnDatabaseRestored
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                databaseRestored += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                databaseRestored -= value;
            }
        }
        private void SendOnBackupCompleted(bool ok, Exception ex, string pathFicheroBackup)
        {
            // BeginInvoke queues the raise on the captured dispatcher and returns without waiting.
            // The handler field is read only when the queued delegate runs.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
            {
                if (backupCompleted != null)
                    backupCompleted(this, new BackupCompletedEventArgs(ok, ex, pathFicheroBackup));
            }));
        }
        private void SendOnDatabaseRestored(bool ok, Exception ex)
        {
            // Posts the same queued raise as a backup, but without a file path.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(() =>
               {
                   if (databaseRestored != null)
                       databaseRestored(this, new DatabaseRestoredEventArgs (ok, ex));
               }));
        }
    }
}
