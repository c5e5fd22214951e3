/*
 * Holds the list of load tests, takes an IModelVenta in Initialize, and has Start, Stop and
 * Dispose; it raises OnPesoRequiered like each ITestCarga.
 */
using System;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface ITestCargaManager
    {
        List<ITestCarga> TestsCarga { get; }


        void Initialize(IModelVenta modelVenta);

        void Start();
        void Stop();

        void Dispose();

        event EventHandler<EventArgs> OnPesoRequiered;
    }
}
