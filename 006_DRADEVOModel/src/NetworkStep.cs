using System.Data.SqlClient;
using System.Diagnostics.Eventing.Reader;

namespace DRADEVO.Model
{
    /// <summary>
    /// Step type, status and message type for the network progress steps.
    /// </summary>
    public enum NetworkStepType
    {
        accionBalanza
    }

    /// <summary>
    /// A step is procesando until it ends as finalizadoOk or finalizadoError.
    /// </summary>
    public enum NetworkStepStatus { procesando, finalizadoOk, finalizadoError };

    public enum NetworkMessageType { inicioProceso, finProceso, Error }

}
