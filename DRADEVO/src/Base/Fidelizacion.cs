/*
 * Plain data for Fidelizacion: a list of PremioFidelizacion plus amount and points fields, where
 * each premio carries text lines with type, alignment, format and text strings.
 */
using System.Collections.Generic;

namespace DRADEVO.Base
{
    public class PremioFidelizacion
    {
        public PremioFidelizacion()
        {
            Lineas = new List<LineaTexto>();
        }
        public class LineaTexto
        {
            public string Tipo { get; set; }
            public string Alineacion { get; set; }
            public string Formato { get; set; }
            public string Texto { get; set; }
        }

        public string Orden { get; set; }
        public string PosicionTicket { get; set; }
        public string Tipo { get; set; }
        public List<LineaTexto> Lineas { get; set; }
    }

    public class Fidelizacion
    {
        public Fidelizacion()
        {
            // Both constructors create empty lists, so Premios and Lineas start non-null and can
            // be added to straight away.
            Premios = new List<PremioFidelizacion>();
        }

        public List<PremioFidelizacion> Premios { get; set; }
        public string ImporteOriginal { get; set; }
        public decimal DescuentoImporte { get; set; }
        public string PuntosEstrella { get; set; }
    }
}
