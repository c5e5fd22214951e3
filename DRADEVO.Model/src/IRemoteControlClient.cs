/*
 * Holds a remote-control service proxy and closes it.
 */
namespace DRADEVO.Model
{
    public interface IRemoteControlClient
    {
        IRemoteControlService Service { get; }
        void CloseService();
    }
}
