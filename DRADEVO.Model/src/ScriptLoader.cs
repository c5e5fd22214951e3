/*
 * Reads an SQL script embedded as a manifest resource, fills in its placeholders for database
 * name, database file name, login and password, and splits the text into separate statements at GO
 * batch separators.
 */
using System.IO;
using System.Reflection;

namespace DRADEVO.Model
{
    /// <summary>
    /// Loads queries from script file
    /// </summary>
    public class ScriptLoader:IScriptLoader
    {
        private const string DATABASE_NAME = "$DatabaseName";
        private const string DATABASE_FILE_NAME = "$DatabaseFileName";
        private const string LOGIN = "$LOGIN";
        private const string PASSWORD = "$PASSWORD";

        /// <summary>
        /// Loads the script statements.
        /// </summary>
        /// <returns></returns>
        public string[] LoadScripts(Assembly assemblyScriptFileName,
            string scriptFileName,
            string databaseName,
            string databaseFileName,
            string defaultUser,
            string defaultPassword)
        {
			string[] sqlStatementList = new string[1] { "" };
            // scriptFileName must be the full manifest resource name; when no such resource exists
            // the stream is null and the StreamReader constructor throws.
            using (Stream textStreamReader = assemblyScriptFileName.GetManifestResourceStream(scriptFileName))            
            {
                using (StreamReader sqlStatementFile = new StreamReader(textStreamReader))
                {
                    string sqlStatement = sqlStatementFile.ReadToEnd();

					//We replace strings with data
					sqlStatement = sqlStatement.Replace(DATABASE_NAME, databaseName);
					sqlStatement = sqlStatement.Replace(DATABASE_FILE_NAME, databaseFileName);


					sqlStatement = sqlStatement.Replace(LOGIN, defaultUser);
					sqlStatement = sqlStatement.Replace(PASSWORD , defaultPassword);

					// The split matches only CRLF followed by uppercase GO, so a script with
					// LF-only line endings stays one statement; RemoveEmptyEntries drops empty
					// pieces.
					sqlStatementList = sqlStatement.Trim().Split(new string[] {"\r\nGO"}, System.StringSplitOptions.RemoveEmptyEntries);
                }
            }
            return sqlStatementList;
        }
    }

}
