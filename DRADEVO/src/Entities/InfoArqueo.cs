/*
 * Holds display strings summarising an Arqueo. The four document counts and VentasAbiertas start
 * as "0".
 */
using System;

namespace DRADEVO.Entities
{
    public class InfoArqueo
    {
        public InfoArqueo()
        {
            Facturas = "0";
            Tiquets = "0";
            Envasado = "0";
            AutoServicio = "0";
            VentasAbiertas = "0";
        }

        public String NumeroBalanza { get; set; }
        public String NumeroArqueo { get; set; }
        public String FechaHoraInicio { get; set; }
        public String FechaHoraFin { get; set; }

        public String Facturas { get; set; }
        public String Tiquets { get; set; }
        public String Envasado { get; set; }
        public String AutoServicio { get; set; }

        public String VentasAbiertas { get; set; }

        public bool HayDocumentos
        {
            get
            {
                // Compares against exactly "0", so a count of "00" or null counts as documents
                // present. VentasAbiertas is not part of this check.
                return (this.Facturas != "0" || this.Tiquets != "0" || this.Envasado != "0" || this.AutoServicio != "0");
            }
        }

        public bool HayVentasAbiertas
        {
            get
            {
                return (this.VentasAbiertas != "0");
            }
        }

        public bool IsVentasEnvasadasIncluidasArqueo { get; set; }
    }
}
