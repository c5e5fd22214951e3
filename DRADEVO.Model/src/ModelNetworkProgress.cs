using System.Collections.ObjectModel;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// Lista de pasos de una operacion de red: cada paso se abre con StartStep y se cierra con
    /// EndStep; el cierre del ultimo paso notifica el resultado de todo el proceso.
    /// </summary>
    public class ModelNetworkProgress : IModelNetworkProgress
    {
        private bool isProcesoOk = true;

        public ModelNetworkProgress()
        {
            Steps = new ObservableCollection<NetworkStep>();
        }

        public ObservableCollection<NetworkStep> Steps { get; private set; }

        public NetworkStep CurrentStep { get; private set; }

        public void StartStep(string titulo, string numeroBalanza, string direccionIP)
        {
            if (CurrentStep == null && Steps.Count == 0)
                isProcesoOk = true;
            CurrentStep = new NetworkStep(titulo, numeroBalanza, direccionIP);
            Steps.Add(CurrentStep);
        }

        public void EndStep(bool ok, string errorMessage, bool endProcess)
        {
            if (CurrentStep != null)
            {
                CurrentStep.ErrorMessage = errorMessage;
                CurrentStep.Status = ok ? NetworkStepStatus.finalizadoOk : NetworkStepStatus.finalizadoError;
                CurrentStep = null;
            }
            isProcesoOk = isProcesoOk && ok;

            if (endProcess)
            {
                bool resultado = isProcesoOk;
                isProcesoOk = true;
                if (OnFinished != null)
                    OnFinished(this, new IsOkEventArgs(resultado));
            }
        }

        public event IsOkEventHandler OnFinished;
    }
}
