namespace DRADEVO.Replicacion
{
    /// <summary>
    /// Interface que crea la conexión por WCF a la base de datos remota
    /// </summary>
    public interface IReplicationServiceFactory
    {
        /// <summary>
        /// Se conecta a la IP indicada en el parámetro ipServer
        /// </summary>
        /// <param name="ipServer">IP del servidor remoto</param>
        /// <returns>Objeto que permite enviar los cambios a la base de datos remota</returns>
        IReplicationService GetService(string ipServer);

        /// <summary>
        /// Cierra la conexión anteriormente abierta por WCF hacia la base de datos remota
        /// </summary>
        void CloseService();
    }
}
