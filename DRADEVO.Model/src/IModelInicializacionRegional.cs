/*
 * Adds region setup to the base contract, with async and synchronous entry points. Separate steps
 * set the terminal country, insert currency, taxes and payment methods, and set the defaults. The
 * Insert methods return int.
 */
namespace DRADEVO.Model
{
    public interface IModelInicializacionRegional : IModelInicializacionBase
    {
        void InicializarAsync(Entities.Region region);

        void Inicializar(Entities.Region region);

        void SetIdPaisTerminal(long idPais);

        int InsertMonedaOficial(int idPais);

        int InsertImpuestosRegion(int idRegion);

        int InsertMediosPago();

        void SetImupestoDefecto(int idImpuestoDefecto);
        void SetMonedaDefecto(int idMonedaDefecto);
    }
}
