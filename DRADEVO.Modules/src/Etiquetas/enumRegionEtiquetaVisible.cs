/*
 * The three label screens: templates, editor and preview.
 */
namespace DRADEVO.Modules.Etiquetas
{
    public enum enumRegionEtiquetaVisible
    {
        Plantillas,
        Editor,
        VistaPrevia
    }
}
