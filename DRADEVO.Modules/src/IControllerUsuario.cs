namespace DRADEVO.Modules
{
    /// <summary>
    /// Controller contract whose only member is the read-only user model.
    /// </summary>
    public interface IControllerUsuario
    {
        Model.IModelUsuario ModelUsuario { get; }
    }
}
