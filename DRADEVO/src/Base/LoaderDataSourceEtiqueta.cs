/*
 * Fills in values for the field and barcode elements of the current label template from one of
 * three sources: a document line, a whole document, or a label total. Each overload first gives
 * those elements the current culture's date format, then passes them to the label data service
 * resolved from the container. Plantilla must be assigned before any Cargar call.
 */
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public class LoaderDataSourceEtiqueta: ILoaderDataSourceEtiqueta
    {
        #region Propiedades públicas

        public IPlantillaEtiqueta Plantilla { get; set; }

        #endregion

        #region Métodos públicos

        public LoaderDataSourceEtiqueta()
        {
        }

        public void Cargar(TipoDocumentoEtiqueta tipoDocumento, int idLineaDocumento, bool isOnline)
        {
            // Where is deferred, so each foreach below filters Plantilla.Elementos again. The
            // loops reach the same element objects as long as the template's list does not change
            // between them.
            IEnumerable<ElementoEtiqueta> elementos = Plantilla.Elementos.Where(n => n.Tipo == TipoElementoEtiqueta.Campo || n.Tipo == TipoElementoEtiqueta.CodigoBarras);

            foreach (var elemento in elementos)
            {
                elemento.FormatoFecha = Recursos.Strings.Cultura.DateTimeFormat;
            }

            // The service is resolved from the container on every call rather than kept in a
            // field.
            IDataServiceEtiqueta dataService = DRADEVO.Base.Container.Instance.Get<IDataServiceEtiqueta>();

            dataService.CargarValoresElementos(tipoDocumento, idLineaDocumento, elementos, isOnline);

            // En el caso en el que el campo es el de ArticulosVarios
            // si el artículo nunca se ha realizado la venta
            // no se guardó la descripción en la tabla de LineasDocumento
            // y tendríamos que sustituirlo por el valor de la ENUM de ArticulosVarios de QStart
            foreach (ElementoEtiqueta elemento in elementos)
            {
                // This runs after the service has loaded values, so it replaces only a null or
                // empty value left on field 105 with the localized text. A value the service
                // filled in is kept.
                if (elemento.IdCampoDisponible == 105L)
                {
                    if (string.IsNullOrEmpty(elemento.Valor))
                        elemento.Valor = Recursos.Strings.Get("sArticulosVarios");
                }
            }
        }

        /// <summary>
        /// Unlike the document-line overload, this overload applies no fallback text to field 105.
        /// </summary>
        public void Cargar(Documento documento, bool isDocumentoVistaPrevia, bool isOnline)
        {
            IEnumerable<ElementoEtiqueta> elementos = Plantilla.Elementos.Where(n => n.Tipo == TipoElementoEtiqueta.Campo || n.Tipo == TipoElementoEtiqueta.CodigoBarras);

            foreach (var elemento in elementos)
            {
                elemento.FormatoFecha = Recursos.Strings.Cultura.DateTimeFormat;
            }

            IDataServiceEtiqueta dataService = DRADEVO.Base.Container.Instance.Get<IDataServiceEtiqueta>();

            dataService.CargarValoresElementos(documento, isDocumentoVistaPrevia, elementos, isOnline);
        }

        /// <summary>
        /// Same preparation as the other overloads; only the source passed to the service differs.
        /// </summary>
        public void Cargar(EtiquetaTotal etiquetaTotal, bool isOnline)
        {
            IEnumerable<ElementoEtiqueta> elementos = Plantilla.Elementos.Where(n => n.Tipo == TipoElementoEtiqueta.Campo || n.Tipo == TipoElementoEtiqueta.CodigoBarras);

            foreach (var elemento in elementos)
            {
                elemento.FormatoFecha = Recursos.Strings.Cultura.DateTimeFormat;
            }

            IDataServiceEtiqueta dataService = DRADEVO.Base.Container.Instance.Get<IDataServiceEtiqueta>();

            dataService.CargarValoresElementos(etiquetaTotal, elementos, isOnline);
        }

        #endregion
    }
}
