/*
 * Back-office controller contract with a parameterless Execute and read-only access to its view,
 * store model and back-office configuration model.
 */
namespace DRADEVO.Modules.BackOffice
{
    public interface IControllerBackOffice : Base.IController, System.ComponentModel.INotifyPropertyChanged
    {
        IViewBackOffice View { get; }
        Model.IModelTienda Model { get; }
        Model.IModelConfiguracionBackOffice ModelConfiguracionBackOffice { get; }

        void Execute();
    }
}
