/*
 * Sale modes stored as short and numbered from 1, so default(enumTipoVenta) is 0 and matches no
 * named mode.
 */
namespace DRADEVO.Entities
{
    public enum enumTipoVenta : short 
    { 
        ModoVenta = 1,              // 1
        ModoSuper = 2,              // 2
        ModoEnvasadoManual = 3,     // 3
        ModoEnvasadoAuto = 4,       // 4
        ModoAutoServicio = 5,       // 5
        ModoCaja = 6                // 6
    }
}
