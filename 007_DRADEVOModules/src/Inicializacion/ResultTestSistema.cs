namespace DRADEVO.Modules.Inicializacion
{
    /// <summary>
    /// Outcome of the startup system self-test; Ok is the only value meaning every check passed.
    /// </summary>
    public enum ResultTestSistema
    {
        Ok,
        LicenseInvalid,
        LocalConnectionInvalid,
        SharedConnectionInvalid,
        ErrorServerConnection,
        DatabaseNotConfigured,
        TerminalNotFound,
        ScaleNotResponding,
        /// <summary>
        /// UnknownError covers failures that match none of the specific results above.
        /// </summary>
        UnknownError,
        Impresora,
        PeticionUsuario,

        // Nombres con los que el ModuleManager de la aplicación enruta el resultado.
        TestCompleto = Ok,
        LicenciaInvalida = LicenseInvalid,
        BaseDatos = DatabaseNotConfigured,
        Cliente = SharedConnectionInvalid
    }

    public delegate void TestSistemaFinishedEventHandler(object sender, TestSistemaFinishedEventArgs e);
}
