/*
 * Base model that stores the dispatcher of the thread constructing it, so subclasses can later
 * send work back to that thread.
 */
using System.Windows.Threading;
using System.Windows;

namespace DRADEVO.Base
{
    public class ModelBackground : NotifyPropertyClass
    {
        private Dispatcher dispatcher;

        public ModelBackground()
            : base()
        {
            this.dispatcher = Dispatcher.CurrentDispatcher;
        }

        public Dispatcher Dispatcher { get { return this.dispatcher; } }
    }
}
