/*
 * Builds a tax summary report from a SourceResumenImpuestos in one of two layouts. The ticket
 * layout stacks three rows per entry (description, taxable base, amount). The A4 layout puts each
 * entry on one row in three columns with spacer fields between them. Both layouts start with the
 * filter lines when the source has a filter, then show the first NumeroItemsAGenerar entries read
 * by index, and end with the total when the source has one. BuildInformeImpresion makes a new
 * report over the same source for printing, passing 0 as the preview item count.
 */
using DRADEVO.Base;
using DRADEVO.Base.Informes;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Windows;

namespace DRADEVO.Model.Estadistica
{
   public class InformeResumenImpuestos : InformeEstadisticaBase<SourceResumenImpuestos>
   {
      /// <summary>
      /// Column widths for the A4 layout. With the two spacers a full row is 230 + 15 + 95 + 15 +
      /// 95 = 450 wide, and the header, body and footer all use these same widths so their columns
      /// line up.
      /// </summary>
      private const int WIDTH_COL_DESCRIPCION = 230;
      private const int WIDTH_COL_BASE = 95;
      private const int WIDTH_COL_IMPORTE = 95;
      private const int ESPACIO_COLUMNAS = 15;

      public InformeResumenImpuestos(SourceResumenImpuestos source, int topItemsPrevisualizacion, bool isInformePapelA4)
         : base(source, topItemsPrevisualizacion, Strings.Get("sResumenImpuestos"), isInformePapelA4)
      {
      }

      protected override void GenerarInformeTiquet()
      {
         // With no source there is nothing to show, so the report stays empty.
         if (Source == null)
            return;

         if (Source.Filtro != null)
         {
            // The filter lines go in a band of their own, opened by a blank row. Unlike the A4
            // header there is no "sFiltro" heading row here.
            AddBanda().AddFilaEnBlanco();
            AddModoTraining(Source.Filtro.ModoTraining);
            AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
            AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
         }

         // All entries share one band, and each entry is preceded by a blank row so the three-row
         // blocks stay apart.
         BandaInforme banda = AddBanda();
         for (int i = 0; i < NumeroItemsAGenerar; i++)
         {
            banda.AddFilaEnBlanco();
            // Indexes run from 0 to NumeroItemsAGenerar - 1. For example, a value of 3 reads
            // entries 0, 1 and 2.
            VentasPorEntidad venta = Source.GetElementAt(i);
            AddResumenImpuesto(banda, venta);
         }

         // With no total the report ends after the entries, and no total block is added.
         if (Source.Total == null)
            return;

         banda.AddFilaEnBlanco();
         AddResumenImpuesto(banda, Source.Total);
      }

      /// <summary>
      /// Writes one entry as three rows in the given band: the description across the full ticket
      /// width, then two label/value rows, each made of a 140-wide left-aligned label and a
      /// 140-wide right-aligned value. The same method renders both the entries and the total.
      /// </summary>
      private void AddResumenImpuesto(BandaInforme banda, VentasPorEntidad venta)
      {
         FormatoFila fila = banda.AddFilaDetalle();
         fila.AddCampo(new FormatoCampo(WIDTH_PAPEL_TIQUET, 28, TextAlignment.Left, enumEstiloCampo.RojoNegrita, venta.Descripcion));
         banda.AddFila(fila);

         fila = banda.AddFilaDetalle();
         fila.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.RojoNormal, Strings.Get("sBaseImponible")));
         fila.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.RojoNegrita, venta.LabelBaseImponible));
         banda.AddFila(fila);

         fila = banda.AddFilaDetalle();
         fila.AddCampo(new FormatoCampo(140, 14, TextAlignment.Left, enumEstiloCampo.RojoNormal, Strings.Get("sImporte")));
         fila.AddCampo(new FormatoCampo(140, 14, TextAlignment.Right, enumEstiloCampo.RojoNegrita, venta.LabelImporte));
         banda.AddFila(fila);
      }

      protected override void GenerarInformeA4()
      {
         // The A4 report is the header, then the body for entries 0 to NumeroItemsAGenerar, then
         // the footer, each in bands of its own.
         if (Source == null)
            return;
         AddLineasCabeceraA4();
         AddLineasCuerpoA4(0, NumeroItemsAGenerar);
         AddLineasPieA4();
      }

      /// <summary>
      /// Añade las líneas de cabecera del informe
      /// </summary>
      private void AddLineasCabeceraA4()
      {
         if (Source == null)
            return;

         if (Source.Filtro != null)
         {
            // Unlike the ticket layout, the A4 filter block starts with a bold "sFiltro" heading
            // row before the filter lines.
            BandaInforme banda = AddBanda();
            banda.AddFilaEnBlanco();

            banda.AddFila(Strings.Get("sFiltro"), TextAlignment.Left, enumEstiloCampo.RojoNegrita);
            AddModoTraining(Source.Filtro.ModoTraining);
            AddPeriodoFiltrado(Source.Filtro.FechaInicio, Source.Filtro.FechaFin);
            AddTipoDocumentoFiltrado(Source.Filtro.TiposDocumento);
         }

         BandaInforme banda2 = AddBanda();
         banda2.AddFilaEnBlanco();
         FormatoFila fila = banda2.AddFilaDetalle();
         fila.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.RojoNegrita, Strings.Get("sDescripcion")));
         // A field with only Width set is an empty spacer that keeps 15 units between the columns.
         fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
         fila.AddCampo(new FormatoCampo(WIDTH_COL_BASE, 0, TextAlignment.Right, enumEstiloCampo.RojoNegrita, Strings.Get("sBaseImponible")));
         fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
         fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.RojoNegrita, Strings.Get("sImporte")));
         banda2.AddFila(fila);
      }

      /// <summary>
      /// registroInicial is included and registroFinal is not. Rows follow one another with no
      /// blank rows between them.
      /// </summary>
      private void AddLineasCuerpoA4(int registroInicial, int registroFinal)
      {
         if (Source == null)
            return;
         BandaInforme banda = AddBanda();

         for (int i = registroInicial; i < registroFinal; i++)
         {
            VentasPorEntidad venta = Source.GetElementAt(i);
            FormatoFila fila = banda.AddFilaDetalle();

            fila.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Left, enumEstiloCampo.RojoNormal, venta.Descripcion));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_BASE, 0, TextAlignment.Right, enumEstiloCampo.RojoNormal, venta.LabelBaseImponible));
            fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
            fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.RojoNormal, venta.LabelImporte));
            banda.AddFila(fila);
         }
      }

      private void AddLineasPieA4()
      {
         // The footer is skipped when there is no total, as in the ticket path.
         if (Source == null || Source.Total==null)
            return;

         BandaInforme banda = AddBanda();
         banda.AddFilaEnBlanco();
         FormatoFila fila = banda.AddFilaDetalle();

         // The "sTotales" label is right-aligned inside the description column so it sits next to
         // the figures.
         fila.AddCampo(new FormatoCampo(WIDTH_COL_DESCRIPCION, 0, TextAlignment.Right, enumEstiloCampo.RojoNegrita, Strings.Get("sTotales")));
         fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
         fila.AddCampo(new FormatoCampo(WIDTH_COL_BASE, 0, TextAlignment.Right, enumEstiloCampo.RojoNegrita, Source.Total.LabelBaseImponible));
         fila.AddCampo(new FormatoCampo() { Width = ESPACIO_COLUMNAS });
         fila.AddCampo(new FormatoCampo(WIDTH_COL_IMPORTE, 0, TextAlignment.Right, enumEstiloCampo.RojoNegrita, Source.Total.LabelImporte));
         banda.AddFila(fila);
      }
      protected override IInformeEstadistica BuildInformeImpresion(bool isInformePapelA4)
      {
         // The copy shares the same Source, so it prints the data already loaded without fetching
         // it again.
         InformeResumenImpuestos informeImpresion = new InformeResumenImpuestos(Source, 0, isInformePapelA4);
         return informeImpresion;
      }
   }

}
