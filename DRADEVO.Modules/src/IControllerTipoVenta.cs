namespace DRADEVO.Modules
{
    /// <summary>
    /// Controller contract whose only member is the read-only sale-type model.
    /// </summary>
    public interface IControllerTipoVenta
    {
        Model.IModelTipoVenta ModelTipoVenta { get; }
    }
}
