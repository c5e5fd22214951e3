/*
 * Represents one payment line of a document. It links a payment method, a currency and a document
 * both by id and by object, and holds the amount, the over-payment, the tip, the exchange rate and
 * state flags. The amount and over-payment setters raise notices for the formatted label
 * properties so that bound text refreshes. The label getters format with the currency's mask, or
 * fall back to "#0" when no currency is set. Most setters here notify without touching IsModified;
 * only IdTransaccionElectronica and Informacion also set it.
 */
using System;

using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public class MedioPagoDocumento : EntidadSeleccionable
    {
        #region Miembros de la entidad

        private int idMedioPagoDocumento;
        private int idDocumento;
        private int idMedioPago;
        private int posicion;
        private decimal sobrePago;

        private decimal importe;
        private decimal importeEnMonedaDocumento;
        private decimal propina;
        private int idMoneda;
        private int idMonedaSobrePago;
        private decimal cotizacion;
        private bool isPendiente;
        private bool bloqueado;

        /// <summary>
        /// These object references are kept alongside the matching ids. No setter here keeps them
        /// in step with IdMedioPago, IdMoneda or IdDocumento.
        /// </summary>
        private MedioPago medioPago;
        private Moneda moneda;
        private Documento documento;

        private string idTransaccionElectronica;
        private string informacion;

        #endregion


        #region Propiedades de la entidad

        /// <summary>
        /// The id properties store their value silently: no change notice and no IsModified.
        /// </summary>
        public int IdMedioPagoDocumento
        {
            get { return idMedioPagoDocumento; }
            set { idMedioPagoDocumento = value; }
        }

        public int IdDocumento
        {
            get { return idDocumento; }
            set { idDocumento = value; }
        }

        public int IdMedioPago
        {
            get { return idMedioPago; }
            set { idMedioPago = value; }
        }

        public int Posicion
        {
            get { return posicion; }
            set { if (posicion != value){ posicion = value; SendPropertyChanged("Posicion");} }
        }

        public decimal OldImporte
        {
            get;
            set;
        }

        /// <summary>
        /// Instead of a notice under its own name, this raises notices for ImporteEntregado and the
        /// two entregado labels, which bindings then re-read.
        /// </summary>
        public decimal SobrePago
        {
            get { return sobrePago; }
            set { if (value != sobrePago) { sobrePago = value; SendPropertyChanged("ImporteEntregado"); SendPropertyChanged("LabelImporteEntregado"); SendPropertyChanged("LabelImporteEntregadoSinIniciales"); } }
        }

        public decimal Importe
        {
            get { return importe; }
            // Also refreshes LabelImporteSinIniciales and LabelImporteEntregado, computed from Importe.
            set { if (value != importe) { importe = value; SendPropertyChanged("Importe"); SendPropertyChanged("LabelImporteSinIniciales"); SendPropertyChanged("LabelImporteEntregado"); } }
        }

        public decimal ImporteEnMonedaDocumento
        {
            get { return importeEnMonedaDocumento; }
            set { if (value != importeEnMonedaDocumento) { importeEnMonedaDocumento = value; SendPropertyChanged("ImporteEnMonedaDocumento"); } }
        }

        public decimal Propina
        {
            get { return propina; }
            set { if (value != propina) { propina = value; SendPropertyChanged("Propina"); } }
        }

        public int IdMoneda
        {
            get { return idMoneda; }
            set { if (value != idMoneda) { idMoneda = value; SendPropertyChanged("IdMoneda"); } }
        }

        public int IdMonedaSobrePago
        {
            get { return idMonedaSobrePago; }
            set { if (value != idMonedaSobrePago) { idMonedaSobrePago = value; SendPropertyChanged("IdMonedaSobrePago"); } }
        }

        public decimal Cotizacion
        {
            get { return cotizacion; }
            set { if (value != cotizacion) { cotizacion = value; SendPropertyChanged("Cotizacion"); } }
        }

        public bool IsPendiente
        {
            get { return isPendiente; }
            set { if (value != isPendiente) { isPendiente = value; SendPropertyChanged("IsPendiente"); } }
        }

        public bool IsBloqueado
        {
            get { return bloqueado; }
            set { if (value != bloqueado) { bloqueado = value; SendPropertyChanged("IsBloqueado"); } }
        }
        
        /// <summary>
        /// Setting Documento raises no notice. MedioPago and Moneda, by contrast, notify on every
        /// assignment, even when the same object is assigned again.
        /// </summary>
        public Documento Documento
        {
            get { return documento; }
            set { documento = value; }
        }

        public MedioPago MedioPago
        {
            get { return medioPago; }
            set { medioPago = value; SendPropertyChanged("MedioPago"); }
        }

        public string IdTransaccionElectronica
        {
            get { return idTransaccionElectronica; }
            set { if (idTransaccionElectronica != value) { idTransaccionElectronica = value; IsModified = true; SendPropertyChanged("IdTransaccionElectronica"); SendPropertyChanged("IsCobrado"); } }
        }
        
        /// <summary>
        /// Derived on each read: true once IdTransaccionElectronica holds any non-empty text. That
        /// setter raises the IsCobrado notice so that bindings refresh.
        /// </summary>
        public bool IsCobrado
        {
            get { return !String.IsNullOrEmpty(IdTransaccionElectronica); }
        }

        public string Informacion
        {
            get { return informacion; }
            set { if (informacion != value) { informacion = value; IsModified = true; SendPropertyChanged("Informacion"); } }
        }

        public Moneda Moneda
        {
            get { return moneda; }
            set { moneda = value; SendPropertyChanged("Moneda"); }
        }

        /// <summary>
        /// Writes the field directly and bypasses the Importe setter, so no notices are raised.
        /// Labels bound to this line keep their old text until another notice arrives.
        /// </summary>
        public void SetImporte(decimal importe)
        {
            this.importe = importe;
        }

        /// <summary>
        /// Uses GetMascara(false, false), the same mask call as LabelImporteEntregadoSinIniciales.
        /// With no Moneda, "#0" shows the amount with no decimals, so 12.6 gives "13".
        /// </summary>
        public string LabelImporteSinIniciales
        {
            get
            {
                if (Moneda != null)
                {
                    string mascara = Moneda.GetMascara(false, false);
                    return Importe.ToString(mascara);
                }
                else
                    return Importe.ToString("#0");
            }
        }

        /// <summary>
        /// Same as LabelImporteSinIniciales, but formats SobrePago instead of Importe.
        /// </summary>
        public string LabelImporteEntregadoSinIniciales
        {
            get
            {
                if (Moneda != null)
                {
                    string mascara = Moneda.GetMascara(false, false);
                    return SobrePago.ToString(mascara);
                }
                else
                    return SobrePago.ToString("#0");
            }
        }

        /// <summary>
        /// Formats Importe, with the currency initials from the mask; its notice is raised by
        /// Importe and by SobrePago.
        /// </summary>
        public string LabelImporteEntregado
        {
            get
            {
                // Differs from LabelImporteSinIniciales only in the second GetMascara argument;
                // both format Importe.
                if (Moneda != null)
                {
                    string mascara = Moneda.GetMascara(false, true);
                    return Importe.ToString(mascara);
                }
                else
                    return Importe.ToString("#0");
            }
        }

        #endregion
    }
}
