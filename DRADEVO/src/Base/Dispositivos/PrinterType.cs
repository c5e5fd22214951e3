/*
 * Two printer kinds: Receipt is 0, the default value, and Label is 1.
 */
namespace DRADEVO.Base.Dispositivos
{
    public enum PrinterType
    {
        Receipt,
        Label
    }
}
