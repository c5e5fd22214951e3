/*
 * Tracks a network operation as NetworkStep entries. StartStep takes the same title, scale number
 * and address as the NetworkStep constructor. EndStep takes an ok flag, an error message and
 * whether the whole process ends.
 */
using System.Collections.ObjectModel;

namespace DRADEVO.Model
{
    public interface IModelNetworkProgress
    {
        ObservableCollection<NetworkStep> Steps { get; }
        NetworkStep CurrentStep { get; }

        void StartStep(string titulo, string numeroBalanza, string direccionIP);
        void EndStep(bool ok, string errorMessage, bool endProcess);

        event DRADEVO.Base.IsOkEventHandler OnFinished;
    }

}
