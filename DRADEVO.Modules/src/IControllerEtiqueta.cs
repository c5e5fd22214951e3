/*
 * Label controller contract exposing the label model, settable visibility flags for the keyboard,
 * the search regions and the directory selector, and a full-screen flag.
 */
namespace DRADEVO.Modules
{
    public interface IControllerEtiqueta
    {
        Model.IModelEtiqueta ModelEtiqueta { get; }

        bool IsTecladoVisible { get; set; }
        bool IsRegionBusquedaCamposDisponiblesVisible { get; set; }
        bool IsRegionBusquedaCodigoBarrasVisible { get; set; }
        bool IsRegionSeleccionDirectorioVisible { get; set; }
        bool IsPantallaCompleta { get; set; }

        /// <summary>
        /// Unlike the flags above, these two members use concrete types instead of interfaces, so
        /// implementers must supply those exact classes.
        /// </summary>
        ToolBarFicha ToolBarEdicionEtiquetas { get; set; }
        Etiquetas.RegionEtiquetas RegionEtiquetas { get; set; }
    }
}
