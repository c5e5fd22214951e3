using System;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// This has the same name as the DRADEVO.Base delegate, so code that imports both namespaces
    /// must qualify it.
    /// </summary>
    public delegate void TestFinalizadoEventHandler(Object sender, TestFinalizadoEventArgs e);
}
