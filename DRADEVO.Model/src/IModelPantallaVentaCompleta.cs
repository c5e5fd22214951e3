/*
 * Exposes the sales-screen item source and moves an item between two positions.
 */
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public interface IModelPantallaVentaCompleta
    {
        IVirtualSource SourceArticulo { get; }

        void ChangePosicionArticulo(int oldPosicion, int newPosicion);
    }
}
