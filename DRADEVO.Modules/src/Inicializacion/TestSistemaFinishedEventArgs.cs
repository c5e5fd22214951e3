using System;

namespace DRADEVO.Modules.Inicializacion
{
    /// <summary>
    /// Resultado del test de sistema que se envía al finalizar.
    /// </summary>
    public class TestSistemaFinishedEventArgs : EventArgs
    {
        public TestSistemaFinishedEventArgs(ResultTestSistema result)
        {
            Result = result;
        }

        public ResultTestSistema Result { get; private set; }
    }
}
