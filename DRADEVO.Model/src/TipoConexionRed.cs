/*
 * Lists the three network roles a terminal can take: server, client or not connected.
 */
namespace DRADEVO.Model
{
    public enum TipoConexionRed
    {
        ServidorRed,
        ClienteRed,
        NoConectado
    }
}
