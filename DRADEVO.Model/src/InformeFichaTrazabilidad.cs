/*
 * Builds a traceability sheet report from a FichaTrazabilidad. The header band shows the sheet's
 * Alias in bold followed by a blank row. The detail band holds one row template whose two fields
 * bind to Descripcion and Label, and that template is repeated over the items of the data source.
 * The nested source copies the sheet's Campos into a list that becomes the DataContext.
 */
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using System.Collections.Generic;
using System.Windows;


namespace DRADEVO.Model
{
    /// <summary>
    /// Informe de ficha de trazabilidad
    /// </summary>
    public class InformeFichaTrazabilidad : Informe
    {
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public InformeFichaTrazabilidad(FichaTrazabilidad ficha) : base(350)
        {
            // With a null sheet the report gets no bands and no DataContext.
            if (ficha == null)
                return;

            // Banda de cabecera
            BandaInforme bandaCabecera = AddBanda();

            bandaCabecera.AddFila(ficha.Alias, TextAlignment.Left, enumEstiloCampo.Negrita);
            bandaCabecera.AddFilaEnBlanco();

            //Banda de detalle
            BandaInforme bandaDetalle = AddBanda();
            FormatoFila filaDetalle = bandaDetalle.AddFilaDetalle();
            // The two field widths, 200 and 150, add up to the 350 passed to the base constructor.
            filaDetalle.AddCampo(new FormatoCampo(200, 20, TextAlignment.Left, enumEstiloCampo.Normal, "{Binding Path=Descripcion}"));
            filaDetalle.AddCampo(new FormatoCampo(150, 15, TextAlignment.Left, enumEstiloCampo.TextoPlanoInterlineado, "{Binding Path=Label}"));

            // Each object in this source's Data is what the binding paths of the detail row are
            // resolved against.
            DataContext = new DataFichaTrazabilidadSource(ficha);
        }

        /// <summary>
        /// Generar
        /// </summary>
        public override void Generar()
        {
        }

        /// <summary>
        /// Clase para el datasource
        /// </summary>
        public class DataFichaTrazabilidadSource : ISourceInforme
        {

            /// <summary>
            /// Constructor de la clase
            /// </summary>
            public DataFichaTrazabilidadSource(FichaTrazabilidad ficha)
            {
                List<object> lista = new List<object>();
                // A null sheet or null Campos still yields an empty list, so Data is never null.
                if (ficha != null && ficha.Campos != null)
                {
                    foreach (CampoFichaTrazabilidad campo in ficha.Campos)
                    {
                        lista.Add(campo);
                    }
                }

                 Data = lista;    
            }

            /// <summary>
            /// Datos
            /// </summary>
            public System.Collections.Generic.IEnumerable<object> Data { get; set; }
        }
    }
}
