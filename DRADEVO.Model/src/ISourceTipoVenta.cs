/*
 * Loads sale types and exposes Current, typed as object, plus the first type and the terminal's
 * type.
 */
namespace DRADEVO.Model
{
    public interface ISourceTipoVenta
    {
        void Load();

        object Current { get; set; }
        Entities.TipoVenta GetFirst();
        Entities.TipoVenta GetTipoVentaTerminal();
        void Clear();
    }
}
