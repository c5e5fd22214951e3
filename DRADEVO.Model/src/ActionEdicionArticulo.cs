/*
 * Lists the notices raised while sections, families and items are edited, with second names for
 * several of them and a separate block of screen-side values. Each alias is the same number as the
 * notice it names, so code testing for DeleteSeccion also matches SeccionBorrada, and a switch
 * cannot list both as separate cases.
 */
namespace DRADEVO.Model
{
    public enum ActionEdicionArticulo
    {
        SeccionCreada,
        SeccionBorrada,
        FamiliaCreada,
        FamiliaBorrada,
        EdicionFamiliaFinalizada,
        EdicionArticulosIniciada,
        EdicionArticulosFinalizada,
        SeccionMovedToNext,
        SeccionMovedToPrevious,
        FamiliaCopiadaOtraSeccion,
        FamiliaMovidaOtraSeccion,
        EdicionPantallaVentaIniciada,
        ArticuloBorrado,
        ArticuloCreado,
        DuplicidadCodigoArticuloEncontrada,
        DuplicidadCodigoBarrasEncontrada,
        DuplicidadReferenciaEncontrada,
        EstiloCurrentFamiliaChanged,
        DescripcionArticuloVacia,
        CodigoSeccionDuplicado,
        CodigoFamiliaDuplicado,
        CodigoFamiliaVacio,
        TaraEnvasadoSobrepasada,
        TaraVentaSobrepesada,
        // Names the editing screens read for the notices above.
        DeleteSeccion = SeccionBorrada,
        DeleteFamilia = FamiliaBorrada,
        UpdateFamilia = EdicionFamiliaFinalizada,
        /// <summary>
        /// CerrarPanel and UpdateFamilia both equal EdicionFamiliaFinalizada, so raising any one of
        /// the three is raising all of them.
        /// </summary>
        CerrarPanel = EdicionFamiliaFinalizada,
        MoveFamilia = FamiliaMovidaOtraSeccion,
        CopyFamilia = FamiliaCopiadaOtraSeccion,
        DoDatosNuevoArticulo = ArticuloCreado,
        FocusCampoDescripcionArticulo = DescripcionArticuloVacia,
        FocusCampoTaraEnvasado = TaraEnvasadoSobrepasada,
        FocusCampoTaraVenta = TaraVentaSobrepesada,
        Finalizar = EdicionArticulosFinalizada,
        ActualizarEstiloFamilias = EstiloCurrentFamiliaChanged,
        // Read by the configuration screens; the model raises UpdateSeccion once a section is saved, none of the others.
        UpdateSeccion = 100,
        InitializeRegion,
        ClickOnGruposTreeView,
        EditandoSeccion,
        EditandoFamilia,
        FocusCampoFechaIniOferta,
        FocusCampoFechaFinOferta,
        FocusToControlEnPaginaEscaneoDeProductos,
        FocusDescripcionEnNuevoArticuloEnPaginaEscaneoDeProductos,
        FocusCodigoBarrasEnNuevoArticuloEnPaginaEscaneoDeProductos
    }
}
