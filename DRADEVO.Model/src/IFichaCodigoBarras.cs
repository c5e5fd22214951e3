namespace DRADEVO.Model
{
    /// <summary>
    /// Current exposes a settable barcode configuration. Nuevo receives a type name as text.
    /// </summary>
    public interface IFichaCodigoBarras
    {
        DRADEVO.Entities.ConfigCodigoBarras Current { get; set; }

        void Nuevo(string tipo);

        void Guardar();
    }
}
