namespace DRADEVO.Model
{
    /// <summary>
    /// Network role of a scale; NoConectado is standalone.
    /// </summary>
    public enum TipoConexionRed
    {
        ServidorRed,
        ClienteRed,
        NoConectado,
        // Names the other parts use for the same values.
        Server = ServidorRed,
        Client = ClienteRed,
        NotConnected = NoConectado
    }
}
