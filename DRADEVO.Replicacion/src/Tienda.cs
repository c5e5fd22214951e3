/*
 * Holds a store's id and name and where its database lives.
 */
namespace DRADEVO.Replicacion
{
    public class Tienda
    {
        public int Id { get; set; }
        public string Nombre { get; set; }

        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
    }
}
