/*
 * Disposable load test driven by a sale interval, with start, pause and resume, and an event that
 * asks for weight.
 */
using System;
using System.Windows.Threading;

namespace DRADEVO.Model
{
    public interface ITestCarga : IDisposable
    {
        int IntervaloVentas { get; set; }

        void Start();
        void Pause();
        void Resume();

        event EventHandler<EventArgs> OnPesoRequiered;
    }
}
