/*
 * WCF service contract for staff check-in records: registering entry to a section and exit from
 * it, reading active and past records, and updating and deleting them. Every operation takes an
 * isOnLine flag and carries OperationContract, so all twelve operations are exposed by the
 * service.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    [ServiceContract]
	public interface IDataServiceRegistroEntrada
    {
        /// <summary>
        /// Entry and exit report their outcome as a TipoErrorRegistro value. Entry needs a section
        /// id and exit does not.
        /// </summary>
        [OperationContract]
        TipoErrorRegistro RegistrarEntrada(int idUsuario, int idSeccion, bool isOnLine);

        [OperationContract]
        TipoErrorRegistro RegistrarSalida(int idUsuario, bool isOnLine);

        [OperationContract]
        RegistroEntradaActivo GetRegistroEntradaActivo(int idUsuario, bool isOnLine);

        [OperationContract]
        List<RegistroEntradaActivo> GetRegistroEntradaActivos(bool isOnLine);

        [OperationContract]
        RegistroEntrada GetRegistroEntradaById(Guid idRegistroEntrada, bool isOnLine);

        /// <summary>
        /// maxRegistros caps how many of the user's records are returned.
        /// </summary>
        [OperationContract]
        IList<RegistroEntrada> GetRegistrosEntrada(int idUsuario, int maxRegistros, bool isOnLine);
        
        [OperationContract]
        void UpdateRegistroEntrada(RegistroEntrada registroEntrada, bool isOnLine);
        
        [OperationContract]
        List<int> GetIdsUsuariosRegistrados(int idSeccion, bool isOnLine);

        [OperationContract]
        long GetNewAnchor(bool isOnLine);

        [OperationContract]
        bool IsRegistroEntradaActivosDirty(long oldAnchor, bool isOnLine);

        [OperationContract]
        bool ExistenRegistrosActivos(bool isOnLine);

        [OperationContract]
        void DeleteRegistrosEntrada(bool isOnLine);
	}
}
