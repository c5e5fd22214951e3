/*
 * Loads scripts for a database from an Assembly and a script file name, given database name, file
 * name and default credentials, and returns them as a string array.
 */
using System.Reflection;

namespace DRADEVO.Model
{
    public interface IScriptLoader
    {
        string[] LoadScripts(Assembly assemblyScriptFileName, string scriptFileName, string databaseName,
            string databaseFileName, string defaultUser, string defaultPassword);
    }
}
