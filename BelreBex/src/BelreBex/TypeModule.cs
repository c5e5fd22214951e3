/*
 * Numbers the modules the application can switch to; the back office returns None to quit.
 */
namespace BelreBex
{
    public enum TypeModule
    {
        Configuracion = 0,
        ConsultaVentas = 1,
        Inicializacion = 2,
        Instalacion = 3,
        Venta = 4,
        Estadistica = 5,
        ControlPresencia = 6,
        Licencia = 7,
        Arqueo = 8,
        BackOffice = 9,
        None = 10,
    }
}
