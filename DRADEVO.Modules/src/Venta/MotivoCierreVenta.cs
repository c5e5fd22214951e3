/*
 * Reasons the sale screen closes: going to another module or exiting the program.
 */
namespace DRADEVO.Modules.Venta
{
    public enum MotivoCierreVenta
    {
        IrConfiguracion,
        IrConsultaVentas,
        IrEstadistica,
        IrControlPresencia,
        IrArqueo,
        SalirPrograma
    }
}
