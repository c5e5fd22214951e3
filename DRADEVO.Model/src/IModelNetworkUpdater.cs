/*
 * Carries out connection-type changes for a terminal: each Change method receives the previous
 * TipoConexionRed with the terminal. The client case also gets the old terminal, and the
 * not-connected case a server-change flag. Progress holds the steps, and OnProgress and OnFinished
 * report.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelNetworkUpdater
    {
        IModelNetworkProgress Progress { get; }

        void ChangeTipoConexionToServer(TipoConexionRed tipoConexionAnterior, Terminal terminal);
        void ChangeTipoConexionToClient(TipoConexionRed tipoConexionAnterior, Terminal terminal, Terminal oldTerminal);
        void ChangeTipoConexionToNotConnected(TipoConexionRed tipoConexionAnterior, Terminal terminal, bool hayCambioDeServidor);

        bool HayNuevoServidor(Terminal terminal);

        event EventHandler<NetworkProgressEventArgs> OnProgress;
        event IsOkEventHandler OnFinished;
    }

}
