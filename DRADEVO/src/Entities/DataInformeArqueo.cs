/*
 * Holds the data of one report: header values for NumeroBalanza, NumeroArqueo and a start and end
 * date, plus summary sections built from the nested classes. The constructor creates only the two
 * payment-method dictionaries. ResumenVendedor, ResumenImpuesto, ResumenFamilia and ResumenVentas
 * start null and must be assigned before use. The only computed value is
 * DetalleDesgloseMedioPago.Total, which sums its Conceptos.
 */
using System;
using System.Collections.Generic;

namespace DRADEVO.Entities
{
    public class DataInformeArqueo
    {
        public DataInformeArqueo()
        {
            ResumenMedioPago = new Dictionary<int, BloqueResumenMedioPago>();
            DesgloseMedioPago = new Dictionary<int, BloqueDesgloseMedioPago>();
        }

        public string NumeroBalanza { get; set; }
        public int NumeroArqueo { get; set; }

        public DateTime FechaInicio { get; set; }

        public DateTime FechaFin { get; set; }

        /// <summary>
        /// Keyed by int; nothing in this class fills it or gives the key a meaning.
        /// </summary>
        public Dictionary<int, BloqueResumenMedioPago> ResumenMedioPago { get; set; }

        public Dictionary<int, BloqueDesgloseMedioPago> DesgloseMedioPago { get; set; }

        /// <summary>
        /// Unlike the dictionaries, these lists are not created in the constructor, so they are
        /// null until assigned.
        /// </summary>
        public List<DataVendedor> ResumenVendedor { get; set; }

        public List<DataImpuesto> ResumenImpuesto { get; set; }

        public List<DataFamilia> ResumenFamilia { get; set; }

        /// <summary>
        /// Also null until assigned.
        /// </summary>
        public BloqueResumenVentas ResumenVentas { get; set; }


        public class BloqueResumenMedioPago
        {
            public BloqueResumenMedioPago()
            {
                // DetalleMedioPago starts as an empty list, so items can be added straight away.
                DetalleMedioPago = new List<DetalleMedioPago>();
            }

            public List<DetalleMedioPago> DetalleMedioPago { get; set; }

            public decimal TotalEfectivo { get; set; }

            public decimal TotalCredito { get; set; }

            /// <summary>
            /// These totals are plain stored values; nothing here derives them from the
            /// DetalleMedioPago items.
            /// </summary>
            public decimal Total { get; set; }

            public decimal TotalCambio { get; set; }
        }
        public class DetalleMedioPago
        {
            public int IdMedioPago { get; set; }

            public string Descripcion { get; set; }

            public decimal Calculado { get; set; }

            public bool IsACredito { get; set; }            

            public decimal SobrePago { get; set; }

            public int IdMonedaSobrePago { get; set; }

        }

        public class BloqueDesgloseMedioPago
        {
            public BloqueDesgloseMedioPago()
            {
                // This inner map is keyed by long, unlike the int keys of the outer dictionaries.
                DetallePorMedioPago = new Dictionary<long, DetalleDesgloseMedioPago>();
            }
            public Dictionary<long, DetalleDesgloseMedioPago> DetallePorMedioPago { get; set; }
        }

        public class DetalleDesgloseMedioPago
        {
            public DetalleDesgloseMedioPago()
            {
                Conceptos = new List<ConceptoMedioPago>();
            }

            public int IdMedioPago { get; set; }

            public List<ConceptoMedioPago> Conceptos { get; set; }

            public string DescripcionMedioPago { get; set; }

            /// <summary>
            /// Recomputed on every read by adding up Importe over Conceptos. For example, concepts
            /// of 10.50 and 4.25 give 14.75, and an empty list gives 0. If Conceptos has been set
            /// to null, the foreach throws NullReferenceException.
            /// </summary>
            public decimal Total 
            {
                get 
                {
                    decimal tot = 0;
                    foreach(ConceptoMedioPago cpt in Conceptos)
                    {
                        tot += cpt.Importe;
                    }
                    return tot;
                }
            }
        }

        public class ConceptoMedioPago
        {
            public int Unidades { get; set; }

            public string Concepto { get; set; }

            public decimal Importe { get; set; }
        }


        public class DataVendedor
        {
            public int IdVendedor { get; set; }

            public string Nombre { get; set; }

            public int NumOperaciones { get; set; }

            public decimal Peso { get; set; }

            public decimal Unidades { get; set; }

            public decimal Importe { get; set; }
        }

        public class DataImpuesto
        {
            public int IdImpuesto { get; set; }

            public string Descripcion { get; set; }

            public decimal BaseImponible { get; set; }

            public decimal Importe { get; set; }
        }

        public class DataFamilia
        {
            public int IdFamilia { get; set; }

            public int NumOperaciones { get; set; }  

            public decimal Unidades { get; set; }

            public decimal Peso { get; set; }

            public decimal Importe { get; set; }
           
            public string Descripcion { get; set; }
        }

        public class BloqueResumenVentas
        {
            public int NumVentas { get; set; }
            
            public int NumAbonos { get; set; }

            public int UnidadesDevueltas { get; set; }

            public decimal PesoDevuelto { get; set; }

            public decimal ImporteVentas { get; set; }

            public decimal ImporteDevuelto { get; set; }

            /// <summary>
            /// Stored as given; nothing here calculates it from ImporteVentas or NumVentas.
            /// </summary>
            public decimal MediaPorVenta { get; set; }

            public decimal ImporteProduccion { get; set; }

            public decimal ImporteDescuentos { get; set; }
        }
    }


}
