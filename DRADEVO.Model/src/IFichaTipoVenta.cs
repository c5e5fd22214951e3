/*
 * Contract with a settable current TipoVenta, a ChangeCurrent method that takes the replacement,
 * and Save.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IFichaTipoVenta
    {
        TipoVenta Current { get; set; }
        void ChangeCurrent(TipoVenta newCurrent);
        void Save();
    }
}
