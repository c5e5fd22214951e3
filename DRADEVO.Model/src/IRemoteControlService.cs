/*
 * Defines a WCF service contract for remote control between scales, with every member an
 * OperationContract. It covers status queries, server change, disconnection, client registration,
 * numbering, new-server detection, client data setup, stopping replication and deleting sales by
 * date. ChangeServidorBalanza and InicializarDatosCliente take a Guid operation id, which
 * IsOperacionFinalizada also takes.
 */
using DRADEVO.Entities;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace DRADEVO.Model
{
    /// <summary>
    /// Any signature change alters the contract both ends share; Terminal, Balanza and
    /// ResultRegistroCliente cross the wire, so WCF must be able to serialize them.
    /// </summary>
    [ServiceContract]
	public interface IRemoteControlService
	{
        [OperationContract]
        bool IsOnLine();

        [OperationContract]
        bool IsServidorRed();

        [OperationContract]
        Terminal GetInfoTerminal();

        [OperationContract]
        bool ChangeServidorBalanza(Balanza nuevoServidor, Guid idOperacion);
		
		[OperationContract]
		bool IsOperacionFinalizada(Guid idOperacion);

        [OperationContract]
        bool DesconectarBalanzaRed();

        [OperationContract]
        ResultRegistroCliente RegistrarCliente(Balanza balanza);

        [OperationContract]
        ResultRegistroCliente DeRegistrarCliente(Guid idBalanza);

        [OperationContract]
        IList<Balanza> GetBalanzasRegistradas();

        [OperationContract]
        bool CambiarNumeroBalanza(Guid idBalanza, int numero);

        [OperationContract]
        bool ComprobarSiHayNuevoServidorRed(string ipOldServidor);
		
		[OperationContract]
		bool InicializarDatosCliente(Guid idOperacion);

        [OperationContract]
        void DetenerReplicacionCliente();

        [OperationContract]
        void BorrarVentas(DateTime fecha);
    }
}
