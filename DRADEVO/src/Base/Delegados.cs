/*
 * Event handler signatures used by the Base namespace. Each one takes the sender and its own
 * event-argument type for loading, closing, command selection, data errors, finished tasks and
 * enabled changes.
 */
namespace DRADEVO.Base
{
    public delegate void BloqueDatosLoadedEventHandler(object sender, BloqueDatosLoadedEventArgs e);
    public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);
    public delegate void ComandoSelectedEventHandler(object sender, ComandoSelectedEventArgs e);
    public delegate void DataServiceExceptionEventHandler(object sender, DataServiceExceptionEventArgs e);
    public delegate void CompletedTaskEventHanler(object sender, CompletedTaskEventArgs e);
    public delegate void EnabledChangedEventHandler(object sender, EnabledChangedEventArgs e);

}
