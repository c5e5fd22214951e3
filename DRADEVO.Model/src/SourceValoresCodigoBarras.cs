using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    /// <summary>
    /// Fixed catalogue of the field codes a scale-printed barcode can be built from, one
    /// ValorCodigoBarras per code, in display order.
    /// </summary>
    public class SourceValoresCodigoBarras : GenericVirtualSource<ValorCodigoBarras>
    {
        ///<summary>Lista de los valores disponibles</summary>
        IList<ValorCodigoBarras> valores;
        /// <summary>
        /// Builds the list once per instance and hands it to the base source; descriptions come
        /// from Strings.Get, so they follow the loaded resource language.
        /// </summary>
        public SourceValoresCodigoBarras()
        {
            valores = new List<ValorCodigoBarras>();
            valores. Add(new ValorCodigoBarras("I",  Strings.Get("sImporte"))); //Importe
            valores.Add(new ValorCodigoBarras("W",  Strings.Get("sPeso") + " / " + Strings.Get("sUnidades"))); // Peso o unidades
            valores.Add(new ValorCodigoBarras("D", Strings.Get("sPesoSinUltimoDecimal")));//Peso sin último decimal
            valores.Add(new ValorCodigoBarras("U", Strings.Get("sUnidades"))); // Unidades
            valores.Add(new ValorCodigoBarras("C",  Strings.Get("sCodigoArticulo"))); //Código del articulo y/o subfamilia
            valores.Add(new ValorCodigoBarras("T",  Strings.Get("sNumeroTiquet"))); // Número del ticket
            valores.Add(new ValorCodigoBarras("N",  Strings.Get("sNumeroBalanza"))); // Número de la balanza
            valores.Add(new ValorCodigoBarras("Y",  Strings.Get("sMostrador"))); // Mostrador
            valores.Add(new ValorCodigoBarras("V",  Strings.Get("sCodigoVendedor"))); // Código del representante
            valores.Add(new ValorCodigoBarras("X",  Strings.Get("sCodigoCliente"))); // Código del Cliente
            valores.Add(new ValorCodigoBarras("L",  Strings.Get("sNumeroLote"))); // Número de lote
            valores.Add(new ValorCodigoBarras("O",  Strings.Get("sNumeroOrden"))); // Número de orden
            valores.Add(new ValorCodigoBarras("E",  Strings.Get("sCodBarrasArticulo"))); // Código de barras del articulo (EAN o UPC)
            valores.Add(new ValorCodigoBarras("J",  Strings.Get("sImporteEnFrancos"))); // Importe en francos
            // Codes "0" to "9" stand for a literal digit printed at that spot, and their text only
            // differs by the digit in brackets.
            valores.Add(new ValorCodigoBarras("0",  Strings.Get("sDigitoFijo") + " (0)")); // Dígito a fijado a cero
            valores.Add(new ValorCodigoBarras("1",  Strings.Get("sDigitoFijo") + " (1)")); // Dígito fijado a 1
            valores.Add(new ValorCodigoBarras("2",  Strings.Get("sDigitoFijo") + " (2)")); // Dígito fijado a 2
            valores.Add(new ValorCodigoBarras("3",  Strings.Get("sDigitoFijo") + " (3)")); // Dígito fijado a 3
            valores.Add(new ValorCodigoBarras("4",  Strings.Get("sDigitoFijo") + " (4)")); // Dígito fijado a 4
            valores.Add(new ValorCodigoBarras("5",  Strings.Get("sDigitoFijo") + " (5)")); // Dígito fijado a 5
            valores.Add(new ValorCodigoBarras("6",  Strings.Get("sDigitoFijo") + " (6)")); // Dígito fijado a 6
            valores.Add(new ValorCodigoBarras("7",  Strings.Get("sDigitoFijo") + " (7)")); // Dígito fijado a 7
            valores.Add(new ValorCodigoBarras("8",  Strings.Get("sDigitoFijo") + " (8)")); // Dígito fijado a 8
            valores.Add(new ValorCodigoBarras("9",  Strings.Get("sDigitoFijo") + " (9)")); // Dígito fijado a 9
            // The blank code marks a position that is left unprogrammed; the key is a single
            // space, not an empty string.
            valores.Add(new ValorCodigoBarras(" ",  Strings.Get("sSinProgramar"))); // Dígito fijado a espacios/ no se utiliza en un código impreso en la báscula
            // Sets the base values to this same list instance, so UnSellectAll clears the
            // selection flags on the objects the source is showing.
            SetValues(valores);
        }
      
        /// <summary>
        /// Dessellecciona todos los valores de la fuente
        /// </summary>
        public void UnSellectAll()
        {
            foreach (ValorCodigoBarras valor in valores)
            {
                valor.IsSelected = false;
            }
        }
    }
}
