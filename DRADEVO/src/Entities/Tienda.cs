/*
 * Selectable Tienda entity with name, server and database. Each setter marks the entity modified
 * and raises a change only when the value differs. IsConnected checks whether a server and
 * database pair names this Tienda.
 */
using System;

namespace DRADEVO.Entities
{
    public class Tienda : Base.EntidadSeleccionable
    {        
        private string nombre;
        private string databaseName;        
        private string serverName;

        public int Id { get; set; }

        public string Nombre
        {
            get { return nombre; }
            set
            {
                // Assigning an equal value does nothing, so reloading unchanged data leaves
                // IsModified alone.
                if (nombre != value)
                {
                    nombre = value;
                    IsModified = true;
                    SendPropertyChanged("Nombre");
                }
            }
        }

        public string ServerName
        {
            get { return serverName; }
            set
            {
                if (serverName != value)
                {
                    serverName = value;
                    IsModified = true;
                    SendPropertyChanged("ServerName");
                }
            }
        }        

        public string DatabaseName
        {
            get { return databaseName; }
            set
            {
                if (databaseName != value)
                {
                    databaseName = value;
                    IsModified = true;
                    SendPropertyChanged("DatabaseName");
                }
            }
        }

        /// <summary>
        /// Compares both names case-insensitively through ToLower; for example, SRV1 and Ventas
        /// match a Tienda holding srv1 and VENTAS. A null or empty name on either side gives false.
        /// </summary>
        public bool IsConnected(string serverName, string databaseName)
        {
            if (String.IsNullOrEmpty(databaseName) || String.IsNullOrEmpty(serverName))
            {
                return false;
            }
            if (String.IsNullOrEmpty(this.DatabaseName) || String.IsNullOrEmpty(this.ServerName))
            {
                return false;
            }
            if (databaseName.ToLower().Equals(this.DatabaseName.ToLower()) && serverName.ToLower().Equals(this.ServerName.ToLower()))
            {
                return true;
            }
            return false;
        }
    }
}
