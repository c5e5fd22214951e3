/*
 * Lets only one copy run: the constructor opens a named mutex and shuts the application down when
 * another process already created it.
 */
using System.Windows;
using System.Threading;

namespace BelreBex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        Mutex mutex;
        public App()
        {
            bool createdNew;

            mutex = new Mutex(false, "ScalePos", out createdNew);

            if (createdNew == false)
            {
                Application.Current.Shutdown();
                return;
            }
        }
    }
}
