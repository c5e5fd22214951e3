/*
 * Expands a row template into the rows of a report band: an optional title row, one detail row per
 * item of the template's data, rows for bound sub-levels of each item, and an optional totals row.
 * Build removes the band's previous detail rows and then appends in a fixed order: titles,
 * separator, each detail row followed at once by its sub-level rows, separator, totals. The
 * fields' header titles and footer types decide whether the title and totals rows appear.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace DRADEVO.Base.Informes
{
    public class FilasBuilder
    {
        public void Build(BandaInforme banda, FormatoFila fila)
        {
            // Clearing first lets Build run again on the same band without duplicating detail
            // rows.
            banda.RemoveFilasDetalle();

            if (IsFilaTitulosVisible(fila.Campos)) //@Tip: comprobar si se visibilizan los titulos
            {
                banda.AddFila(CrearFilaTitulos(fila.Campos));
                banda.AddFilaSeparacion();
            }


            List<FormatoFila> filasDetalle = CrearFilasDetalle(banda, fila);

            foreach(FormatoFila detalle in filasDetalle)
            {
                banda.AddFila(detalle);

                if(detalle.SubNiveles != null)
                {
                    foreach(FormatoFila subNivel in detalle.SubNiveles)                    
                    {
                        // Only sub-levels whose DataContext text is a binding are expanded. The
                        // shared template is cloned so it stays unchanged, and the clone's data
                        // becomes the value at the binding path on the parent item. Only this one
                        // level is walked: the sub-rows' own SubNiveles are not expanded.
                        if(HelperBinding.IsBinding(subNivel.DataContext.ToString()))
                        {

                            FormatoFila filaAuxiliar = (FormatoFila)subNivel.Clone();
                            filaAuxiliar.DataContext = new HelperReflexion().GetValueByPropertyName(detalle.DataContext, HelperBinding.GetBindingPath(subNivel.DataContext.ToString()));

                            foreach (FormatoFila filaDetalle in CrearFilasDetalle(banda, filaAuxiliar))
                            {
                                banda.AddFila(filaDetalle);
                            }
                        }
                    }
                }
            }
            if(IsFilaTotalesVisible(fila.Campos))  //@Tip: comprobar si se visibilizan los totales
            {
                banda.AddFilaSeparacion();
                // Totals run over the same items as the detail rows, with the template's
                // DataContext taken as an enumerable.
                banda.AddFila(CrearFilaTotales(fila.Campos, (IEnumerable)fila.DataContext));
            }
           
        }
        private FormatoFila CrearFilaTitulos(IEnumerable<FormatoCampo> campos)
        {
            List<FormatoCampo> camposTitulos = new List<FormatoCampo>();
            foreach (FormatoCampo campo in campos)
            {
                camposTitulos.Add(new FormatoCampo(campo.Width, campo.NumCaracteres, campo.TextAlignment, enumEstiloCampo.Normal, campo.Header.Titulo));
            }

            return new FormatoFila(camposTitulos, null);
        }

        private List<FormatoFila> CrearFilasDetalle(BandaInforme banda, FormatoFila fila)
        {
            List<FormatoFila> filas = new List<FormatoFila>();

            // Data that is not enumerable, including null, yields no rows. Each field is cloned
            // per item so every detail row owns its fields, and each row keeps the template's
            // SubNiveles for Build to expand.
            if (fila.DataContext is IEnumerable)
            {
                    IEnumerable enumerableData = (IEnumerable)fila.DataContext;

                    foreach (Object data in enumerableData)
                    {
                        List<FormatoCampo> camposDetalle = new List<FormatoCampo>();
                        foreach (FormatoCampo campo in fila.Campos)
                        {
                            camposDetalle.Add((FormatoCampo)campo.Clone());
                        }
                        FormatoFila filaDetalle = new FormatoFila(camposDetalle, data);
                        filaDetalle.IsAutoGenerada = true;
                        filaDetalle.SubNiveles = fila.SubNiveles;
                        filas.Add(filaDetalle);
                    }
            }
            return filas;
        }
        private FormatoFila CrearFilaTotales(IEnumerable<FormatoCampo> campos, IEnumerable data)
        {
            List<FormatoCampo> camposPie = new List<FormatoCampo>();

            HelperReflexion helper = new HelperReflexion();

            string valor;
            decimal calculo;
            foreach (FormatoCampo campo in campos)
            {
                valor = null;

                // Every field adds one cell, left null when nothing applies, so the totals row
                // keeps the same columns as the details.
                switch (campo.Footer.Tipo)
                {
                    case enumTipoPieCampo.Etiqueta:
                    case enumTipoPieCampo.EtiquetaSinFondo:
                        if(string.IsNullOrEmpty(campo.Footer.Titulo))
                        {
                            // An empty footer label becomes NumCaracteres spaces; for example, 6
                            // gives six blanks, so the cell keeps its width.
                            valor = HelperString.Repeat(" ", campo.NumCaracteres);
                        }
                        else
                        {
                            valor = campo.Footer.Titulo;
                        }
                        break;
                    case enumTipoPieCampo.Sumatorio:
                        // Sums are taken only for numeric fields. The bound property of each item
                        // is converted to decimal and added, so items holding 2.5 and 4 give 6.5,
                        // which is then formatted with the field's numeric format.
                        if (campo is FormatoCampoNumerico)
                        {
                            calculo = 0;
                            foreach (Object obj in data)
                            {
                                calculo += Convert.ToDecimal(helper.GetValueByPropertyName(obj, HelperBinding.GetBindingPath(campo.Valor)));
                            }
                            valor = FormatoCampoNumerico.FormatearValor((FormatoCampoNumerico)campo, calculo);
                        }
                        break;
                    case enumTipoPieCampo.SinPie:
                        break;
                    default:
                        break;
                }
                camposPie.Add(new FormatoCampo(campo.Width, campo.NumCaracteres, campo.TextAlignment, enumEstiloCampo.Resaltado, valor));                
            }
            
            return new FormatoFila(camposPie, null);
        }

        private bool IsFilaTitulosVisible(IEnumerable<FormatoCampo> campos)
        {
            foreach (FormatoCampo campo in campos)
            {
                // Separator fields never make the title row appear; any other field with a
                // non-empty header title does.
                if (!(campo is FormatoCampoSeparacion) && !string.IsNullOrEmpty(campo.Header.Titulo))
                {
                    return true;
                }
            }
            return false;
        }
        private bool IsFilaTotalesVisible(IEnumerable<FormatoCampo> campos)
        {
            foreach (FormatoCampo campo in campos)
            {
                // Every field counts here, separators included, and one field with any footer type
                // other than SinPie is enough.
                if (campo.Footer.Tipo != enumTipoPieCampo.SinPie)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
