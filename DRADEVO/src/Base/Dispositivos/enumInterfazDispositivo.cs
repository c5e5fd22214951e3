/*
 * Device interface kinds with explicit values 0 to 9; NoAsignado is 0, the default of an unset
 * field.
 */
namespace DRADEVO.Base.Dispositivos
{
    public enum enumInterfazDispositivo
    {
        NoAsignado = 0,
        Serie = 1,
        Paralelo = 2,
        Usb = 3,
        Teclado = 4,
        Telefonico = 5,
        Red = 6,
        WinSpool = 7,
        Memoria = 8,
        Software = 9
    }
}
