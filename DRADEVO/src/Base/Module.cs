/*
 * Lets a module report that it is closing: Close raises OnClosed with its argument wrapped in
 * ClosedEventArgs, or does nothing if no handler is attached.
 */
namespace DRADEVO.Base
{
    public class Module
    {
        public void Close(object args)
        {
            SendClosed(args);
        }

        private void SendClosed(object args)
        {
            if (OnClosed != null)
            {
                OnClosed(this, new ClosedEventArgs(args));
            }
        }

        public event ClosedEventHandler OnClosed;
    }
}
