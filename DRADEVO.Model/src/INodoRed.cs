/*
 * Describes one network node: terminal Guid, number, name, IP address, and IsConnected and
 * IsCurrent flags.
 */
namespace DRADEVO.Model
{
    public interface INodoRed
    {
        System.Guid IdTerminal { get; set; }
        int Numero { get; set; }
        string Nombre { get; set; }
        string DireccionIP { get; set; }
        bool IsConnected { get; set; }
        bool IsCurrent { get; set; }
    }
}
