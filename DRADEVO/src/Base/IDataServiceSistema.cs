/*
 * Contract for system-wide settings, grouped in regions: the system record and its currency, the
 * local terminal and its defaults, the scales on the network, and the current cash count. A
 * terminal can be read as the current one or by number. Scales can be read by Guid or by number.
 * Permission strings, the taxes-included flag and a dirty check sit outside the regions.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
	public interface IDataServiceSistema
    {
		#region Sistema

		Sistema GetSistema();

		void InsertSistema(Sistema sistema);

		void UpdateSistema(Sistema sistema);

		Moneda GetMonedaSistema();

	    void SetTipoNumeracionTiquets(TipoNumeracionTiquets tipoNumeracion);

		#endregion
		
		#region Terminal

		Terminal GetTerminal();

        Terminal GetTerminal(int numero);

        IList<Terminal> GetTerminales();

		void InsertTerminal(Terminal terminal);

        void UpdateTerminal(Terminal terminal);

		bool ExisteTerminal();

		TipoVenta GetTipoVentaTerminal();

		int GetIdSeccionDefectoTerminal();

	    void SetMostradorDefectoTerminal();

	    void SetIsDataBaseInicializada(bool value);

        /// <summary>
        /// Takes the connection type as an Int16 together with the server IP address as a string.
        /// </summary>
        void UpdateTipoConexionTerminal(Int16 tipoConexion, String direccionIPServidor);

		void SetIsBalanzaBackup(bool value);

	    long GetIdPaisTerminal();

		Tarifa GetTarifaDefectoMostrador();

		string GetNombreMostrador(int idSeccion);

		#endregion
		
		#region Balanza

        IList<Balanza> GetBalanzasRed();

        Balanza GetBalanza(Guid idBalanza);
		
        Balanza GetBalanza(int numeroBalanza);

        void UpdateBalanza(Balanza balanza);

        void InsertBalanza(Balanza balanza);

        void DeleteBalanza(Guid idBalanza);

        void DeleteBalanzas();

        void SetNuevoServidorEnBalanzas(Guid idNuevoServidor, String ipServidor);

		#endregion

		#region Network

		/// <summary>
		/// The Network region holds the getter and setter of the current cash count alongside scale
		/// numbering.
		/// </summary>
		Arqueo GetCurrentArqueo();

		void SetCurrentArqueo(Arqueo arqueo);


		/// <summary>
		/// actualizarTerminal lets a caller change a scale's number with or without also updating
		/// the terminal.
		/// </summary>
		void UpdateNumeroBalanza(Guid idBalanza, int numero, bool actualizarTerminal);

		bool ExisteOtraBalanzaConMismoNumero(Guid idBalanza, int numero);

		/// <summary>
		/// Replaces a scale's Guid, so the call needs both the old id and the new one.
		/// </summary>
		void ActualizarIdBalanza(Guid oldIdBalanza, Guid newIdBalanza);

		#endregion 

		void SetPermisosSubTotal(string permisos);

		void SetPermisosVenta(string permisos);

		bool GetImpuestosIncluidos();

        bool IsSistemaDirty(long oldAnchor);
    }
}
