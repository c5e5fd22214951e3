using System;

namespace DRADEVO.Base
{
    /// <summary>
    /// A delegate with this same name also exists in DRADEVO.Base.Dispositivos, and the namespace
    /// decides which one code binds to.
    /// </summary>
    public delegate void TestFinalizadoEventHandler(Object sender, TestFinalizadoEventArgs e);
}
