/*
 * WCF contract with a liveness check and a byte-array request answered with a byte array.
 */
using System.ServiceModel;

namespace DRADEVO.Utils
{
    [ServiceContract]
    public interface ILicenciaService
    {
        [OperationContract]
        bool IsListening();

        [OperationContract]
        byte[] GetLicencia(byte[] peticion);
    }
}
