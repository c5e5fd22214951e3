/*
 * Possible outcomes of the startup system test, with Ok as value 0 and UnknownError as the last
 * member, plus the delegate that reports the test's end.
 */
namespace DRADEVO.Modules.Inicializacion
{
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
        UnknownError
    }

    public delegate void TestSistemaFinishedEventHandler(object sender, TestSistemaFinishedEventArgs e);
}
