/*
 * Contract for reading the next order number of a lot and setting it.
 */
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceLote
    {
        int GetNextOrden(string lote, bool isOnLine);

        void SetOrden(string lote, int orden, bool isOnLine);
    }
}
