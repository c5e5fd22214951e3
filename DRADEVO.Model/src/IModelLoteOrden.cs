/*
 * Holds the current lot and order number with a display label; setting and incrementing take an
 * isOnLine flag, and QuitarLote clears the lot.
 */
namespace DRADEVO.Model
{
    public interface IModelLoteOrden
    {
        string Lote { get; }
        int Orden { get; }

        string LabelLoteOrden { get; }

        void FijarLote(string lote, bool isOnLine);
        void FijarOrden(int orden, bool isOnLine);
        void QuitarLote();

        void IncrementarOrden(bool isOnLine);
    }
}
