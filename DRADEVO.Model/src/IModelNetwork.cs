/*
 * Declares network configuration for this terminal through OldTerminal and CurrentTerminal. The
 * Change methods switch connection type, scale number, central link or backup role, and Updater is
 * exposed alongside them. IsConfiguredOkChanged reports validity. IsWorking, OnStartProgress and
 * OnEndProgress bracket a running operation, and StartReplication and StopReplication control
 * replication.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelNetwork
    {
        void Initialize();

        IModelNetworkUpdater Updater { get; }

        Terminal OldTerminal { get; }
        Terminal CurrentTerminal { get; }

        void ChangeNumeroBalanza(int numero);
        void ChangeTipoConexionToNotConnected();
        void ChangeTipoConexionToServer();
        void ChangeTipoConexionToClient();
        void ChangeIsConectadoCentral(bool value, string ipCentral, string targetDatabase);
        bool ChangeIsBalanzaBackUp(bool value);

        event IsOkEventHandler IsConfiguredOkChanged;

        bool IsWorking { get; }

        void StartReplication();
        void StopReplication();

        event EventHandler OnStartProgress;
        event IsOkEventHandler OnEndProgress;
    }

}
