/*
 * Adds system setup steps whose parameters chain them: InsertMostradorDefecto takes an idTarifa,
 * and InsertVendedoresDefecto and UpdateTerminal take an idMostradorDefecto.
 */
namespace DRADEVO.Model
{
    public interface IModelInicializacionSistema : IModelInicializacionBase
    {
        void InicializarAsync();

        int InsertTarifaDefecto();
        int InsertMostradorDefecto(int idTarifa);
        void InsertVendedoresDefecto(int idMostradorDefecto);
        void InsertarPerfilesSeguridad();

        void UpdateTerminal(int idMostradorDefecto, int idTipoVentaDefecto);
    }
}
