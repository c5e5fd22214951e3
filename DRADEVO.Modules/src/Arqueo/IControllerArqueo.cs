/*
 * Controller contract that runs through Execute and exposes three read-only cash-count and report
 * models, raising property-change notifications as an INotifyPropertyChanged.
 */
namespace DRADEVO.Modules.Arqueo
{
    public interface IControllerArqueo : Base.IController, System.ComponentModel.INotifyPropertyChanged
    {
        void Execute();
        DRADEVO.Model.ModelArqueo ModelArqueo { get; }
        DRADEVO.Model.ModelInformeArqueo ModelInformeArqueo { get; }
        DRADEVO.Model.ModelInformeVentasSistema ModelInformeVentasSistema { get; }
    }
}
