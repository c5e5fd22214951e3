/*
 * Request data: hardware ids, an order string, and language, program and version numbers;
 * IdHardware is get-only.
 */
namespace DRADEVO.Utils
{
    public interface IPeticion
    {
        string SerialHardware { get; set; }
        string IdHardware { get; }
        string Orden { get; set; }
        int IdIdioma { get; set; }
        int IdPrograma { get; set; }
        int Version { get; set; }
    }
}
