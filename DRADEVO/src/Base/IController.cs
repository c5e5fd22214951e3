using System.ComponentModel;

namespace DRADEVO.Base
{
    /// <summary>
    /// Controller contract with a view manager, a Close call that takes arguments, and a closed
    /// event.
    /// </summary>
    public interface IController : INotifyPropertyChanged
    {
        IViewManager ViewManager { get; }
        void Close(object args);

        event ClosedEventHandler OnClosed;
    }
}
