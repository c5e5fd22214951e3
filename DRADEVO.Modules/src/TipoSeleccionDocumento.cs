/*
 * Three document kinds to choose from: line label, total label, or ticket.
 */
namespace DRADEVO.Modules
{
    public enum TipoSeleccionDocumento
    {
        EtiquetaLinea,
        EtiquetaTotal,
        Tiquet
    }
}
