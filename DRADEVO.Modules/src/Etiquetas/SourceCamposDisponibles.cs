/*
 * Builds the lists of fields that can be placed on a label and hands each list to the inherited
 * virtual source through SetValues. The caller sets TipoEtiqueta first, because every loader
 * branches on it, and then calls one of the three Load methods. Each Load method builds a new
 * list. Ticket-line and ticket-header fields come from fixed catalogues of numeric codes with
 * localized captions. Traceability fields are read from the traceability data service for a given
 * ficha type.
 */
using System.Collections.Generic;
 
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Controls;
using DRADEVO.Model;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Etiquetas
{
    public class SourceCamposDisponibles : GenericVirtualSource<CampoDisponible>
    {
        /// <summary>
        /// Selects which catalogue the loaders build and must be set before a Load call. For line
        /// and header fields, a value that the switches do not handle gives an empty list; for
        /// traceability fields, only EtiquetaTotalVenta gives an empty list.
        /// </summary>
        public TipoEtiqueta TipoEtiqueta { get; set; }

        /// <summary>
        /// Passes the ticket-line fields for the current TipoEtiqueta to the source: 28 entries for
        /// EtiquetaArticulo and EtiquetaTotalVenta, 17 for EtiquetaTotalEnvasado, and none for any
        /// other value.
        /// </summary>
        public void LoadCamposLineaTiquet()
        {
            SetValues(GetCamposLineaTiquet());
        }

        /// <summary>
        /// Passes the ticket-header fields to the source: 12 entries in group 2 for
        /// EtiquetaArticulo and EtiquetaTotalVenta, 3 entries in group 4 for EtiquetaTotalEnvasado,
        /// and none otherwise.
        /// </summary>
        public void LoadCamposCabeceraTiquet()
        {
            SetValues(GetCamposCabeceraTiquet());
        }

        /// <summary>
        /// Builds one entry per field defined for the ficha type idTipoFicha, keeping the order in
        /// which the ficha type lists its Campos.
        /// </summary>
        public void LoadCamposTrazabilidad(int idTipoFicha)
        {
            List<CampoDisponible> camposDisponibles = new List<CampoDisponible>();

            // For EtiquetaTotalVenta the data service is not consulted and idTipoFicha is ignored,
            // so an empty list is passed on. Every other TipoEtiqueta value reaches the service,
            // including values that the line and header switches do not handle.
            if (TipoEtiqueta != TipoEtiqueta.EtiquetaTotalVenta)
            {
                // The service is resolved from the shared container on every call instead of being
                // kept in a field.
                IDataServiceTrazabilidad dataService = Container.Instance.Get<IDataServiceTrazabilidad>();
                TipoFichaTrazabilidad tipoFicha = dataService.GetTipoFicha(idTipoFicha);
                foreach (CampoTipoFichaTrazabilidad campo in tipoFicha.Campos)
                {
                    // These entries use group 3, and they put -1 where the catalogue entries put a
                    // fixed code. The field's IdCampoTipoFicha goes in the fourth argument, and
                    // its Descripcion is used as the caption as stored, without going through
                    // Strings.Get.
                    CampoDisponible campoDisponible = new CampoDisponible
                        (3, -1, campo.Descripcion, campo.IdCampoTipoFicha);

                    camposDisponibles.Add(campoDisponible);
                }
            }

            // SetValues is also called when nothing was added, so EtiquetaTotalVenta or a ficha
            // type with no fields hands the source an empty list.
            SetValues(camposDisponibles);
        }

        /// <summary>
        /// Returns the ticket-line catalogue, in which every entry is in group 1. The list keeps
        /// insertion order, not code order; for example, code 102 is added after 154. Reordering
        /// the Add calls therefore changes the list order but not the codes.
        /// </summary>
        private List<CampoDisponible> GetCamposLineaTiquet()
        {
            List<CampoDisponible> camposDisponibles = new List<CampoDisponible>();

            switch (this.TipoEtiqueta)
            {
                // Both label types share the full catalogue of 28 entries, with codes 100-108,
                // 110-120 and 150-157.
                case TipoEtiqueta.EtiquetaArticulo:
                case TipoEtiqueta.EtiquetaTotalVenta:

                    camposDisponibles.Add(new CampoDisponible(1,
                                        100, Strings.Get("sCodigoArticulo")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        101, Strings.Get("sPLU")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        105, Strings.Get("sDescripcionArticulo")));

                    // The caption joins two localized strings with a dash: if sPeso resolves to A
                    // and sUnidades to B, the caption is "A - B".
                    camposDisponibles.Add(new CampoDisponible(1,
                                        150, Strings.Get("sPeso") + " - " + Strings.Get("sUnidades")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        151, Strings.Get("sPrecio")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        152, Strings.Get("sPorcentajeDescuento")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        153, Strings.Get("sImporteLineaConImpuestos")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        154, Strings.Get("sImporteLineaSinImpuestos")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        102, Strings.Get("sTara")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        103, Strings.Get("sConsumoPreferente")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        104, Strings.Get("sFechaCaducidad")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        106, Strings.Get("sFechaEnvasado")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        107, Strings.Get("sLote")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        108, Strings.Get("sOrden")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        155, Strings.Get("sPesoEscurrido")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        156, Strings.Get("sCodigoBarras")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        157, Strings.Get("sImporteEscurrido")));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        110, Strings.Get("sIngredientes")));

                    // The ten auxiliary descriptions share one localized pattern, filled in with
                    // their number n, and their code is 110 + n: n = 1 gives 111 and n = 10 gives
                    // 120. The pattern may only use the {0} placeholder, because string.Format
                    // throws FormatException for a higher index. If the pattern has no placeholder
                    // at all, all ten captions come out identical.
                    camposDisponibles.Add(new CampoDisponible(1,
                                        111, string.Format(Strings.Get("sDescripcionAuxiliar"), 1)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        112, string.Format(Strings.Get("sDescripcionAuxiliar"), 2)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        113, string.Format(Strings.Get("sDescripcionAuxiliar"), 3)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        114, string.Format(Strings.Get("sDescripcionAuxiliar"), 4)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        115, string.Format(Strings.Get("sDescripcionAuxiliar"), 5)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        116, string.Format(Strings.Get("sDescripcionAuxiliar"), 6)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        117, string.Format(Strings.Get("sDescripcionAuxiliar"), 7)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        118, string.Format(Strings.Get("sDescripcionAuxiliar"), 8)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        119, string.Format(Strings.Get("sDescripcionAuxiliar"), 9)));

                    camposDisponibles.Add(new CampoDisponible(1,
                                        120, string.Format(Strings.Get("sDescripcionAuxiliar"), 10)));

                    break;

                // EtiquetaTotalEnvasado gets 17 entries, using the same codes and captions as
                // above but without 101, 107, 108 and the whole 150-157 range.
                case TipoEtiqueta.EtiquetaTotalEnvasado:
                    camposDisponibles.Add(new CampoDisponible(1,
                                        100, Strings.Get("sCodigoArticulo")));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        105, Strings.Get("sDescripcionArticulo")));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        102, Strings.Get("sTara")));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        103, Strings.Get("sConsumoPreferente")));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        104, Strings.Get("sFechaCaducidad")));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        106, Strings.Get("sFechaEnvasado")));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        110, Strings.Get("sIngredientes")));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        111, string.Format(Strings.Get("sDescripcionAuxiliar"), 1)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        112, string.Format(Strings.Get("sDescripcionAuxiliar"), 2)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        113, string.Format(Strings.Get("sDescripcionAuxiliar"), 3)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        114, string.Format(Strings.Get("sDescripcionAuxiliar"), 4)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        115, string.Format(Strings.Get("sDescripcionAuxiliar"), 5)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        116, string.Format(Strings.Get("sDescripcionAuxiliar"), 6)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        117, string.Format(Strings.Get("sDescripcionAuxiliar"), 7)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        118, string.Format(Strings.Get("sDescripcionAuxiliar"), 8)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        119, string.Format(Strings.Get("sDescripcionAuxiliar"), 9)));
                    camposDisponibles.Add(new CampoDisponible(1,
                                        120, string.Format(Strings.Get("sDescripcionAuxiliar"), 10)));

                    break;
            }

            // There is no default branch, so any other TipoEtiqueta returns an empty list.
            return camposDisponibles;
        }

        /// <summary>
        /// Returns the ticket-header catalogue. Unlike the line fields, the group number depends on
        /// the label type: 2 for EtiquetaArticulo and EtiquetaTotalVenta, and 4 for
        /// EtiquetaTotalEnvasado.
        /// </summary>
        private List<CampoDisponible> GetCamposCabeceraTiquet()
        {
            List<CampoDisponible> camposDisponibles = new List<CampoDisponible>();

            switch (this.TipoEtiqueta)
            {
                case TipoEtiqueta.EtiquetaArticulo:
                case TipoEtiqueta.EtiquetaTotalVenta:

                    // The codes fall into three bands: 500-504, 530-534 and 550-551, twelve
                    // entries in all.
                    camposDisponibles.Add(new CampoDisponible(2,
                                        500, Strings.Get("sNumeroBalanza")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        501, Strings.Get("sMostrador")));

                    camposDisponibles.Add(new CampoDisponible(2,
										502, Strings.Get("sNumeroDocumento")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        503, Strings.Get("sFecha")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        504, Strings.Get("sHora")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        530, Strings.Get("sTotalBruto")));

                    // The same caption key also labels line code 152; the group and the code keep
                    // the two entries apart.
                    camposDisponibles.Add(new CampoDisponible(2,
                                        531, Strings.Get("sPorcentajeDescuento")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        532, Strings.Get("sTotalDescuento")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        533, Strings.Get("sTotalImpuestos")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        534, Strings.Get("sTotalNeto")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        550, Strings.Get("sCodigoVendedor")));

                    camposDisponibles.Add(new CampoDisponible(2,
                                        551, Strings.Get("sNombreVendedor")));

                    break;
                // Three totals with codes 560-562, which are distinct from every other code in
                // this file.
                case TipoEtiqueta.EtiquetaTotalEnvasado:

                    camposDisponibles.Add(new CampoDisponible(4,
                                        560, Strings.Get("sImporteTotalEnvasado")));

                    camposDisponibles.Add(new CampoDisponible(4,
                                        561, Strings.Get("sNumeroPaquetesEnvasado")));

                    camposDisponibles.Add(new CampoDisponible(4,
                                        562, Strings.Get("sPesoTotalEnvasado")));

                    break;
            }

            // A TipoEtiqueta not handled by the switch returns an empty list.
            return camposDisponibles;
        }
    }
}
