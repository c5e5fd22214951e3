namespace DRADEVO.Modules
{
    /// <summary>
    /// Controller contract whose only member is the read-only system model.
    /// </summary>
    public interface IControllerSistema
    {
        Model.IModelSistema ModelSistema { get; }
    }
}
