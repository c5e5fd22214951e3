/*
 * Tax line of a document: tax type id, taxable base, rate and amount, plus display labels for the
 * base and the amount. Each setter acts only when the value differs. It then marks the entity as
 * modified and raises change notifications through members inherited from Entidad. The labels use
 * the document's currency mask when a Documento with a Moneda is set, and whole numbers otherwise.
 */
namespace DRADEVO.Entities
{
    public class ImpuestoDocumento : DRADEVO.Base.Entidad
    {
        private int idImpuestoDocumento;
        private int idDocumento;
        private int idTipoImpuesto;
        private decimal baseImponible;
        private decimal porcentaje;
        private decimal importe;

        public int IdImpuestoDocumento
        {
            get { return idImpuestoDocumento; }
            set
            {
                // Assigning the current value does nothing, so IsModified stays as it was and no
                // notification fires.
                if (value != this.idImpuestoDocumento)
                {
                    idImpuestoDocumento = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdImpuestoDocumento");
                }
            }
        }

        public int IdDocumento
        {
            get { return idDocumento; }
            set
            {
                if (value != this.idDocumento)
                {
                    idDocumento = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdDocumento");
                }
            }
        }

        public int IdTipoImpuesto
        {
            get { return idTipoImpuesto; }
            set
            {
                if (value != this.idTipoImpuesto)
                {
                    idTipoImpuesto = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("IdTipoImpuesto");
                }
            }
        }

        public decimal BaseImponible
        {
            get { return baseImponible; }
            set
            {
                if (value != this.baseImponible)
                {
                    baseImponible = value;
                    this.IsModified = true;
                    // LabelBaseImponible is derived from this value, so its change is raised as
                    // well and bound labels refresh.
                    this.SendPropertyChanged("LabelBaseImponible");
                    this.SendPropertyChanged("BaseImponible");
                }
            }
        }

        public decimal Porcentaje
        {
            get { return porcentaje; }
            set
            {
                if (value != this.porcentaje)
                {
                    porcentaje = value;
                    this.IsModified = true;
                    // No label depends on Porcentaje, so only its own name is raised.
                    this.SendPropertyChanged("Porcentaje");
                }
            }
        }

        public decimal Importe
        {
            get { return importe; }
            set
            {
                if (value != this.importe)
                {
                    importe = value;
                    this.IsModified = true;
                    // As with the base, the derived label is notified together with the value.
                    this.SendPropertyChanged("LabelImporte");
                    this.SendPropertyChanged("Importe");
                }
            }
        }

        public string LabelImporte
        {
            get
            {
                // The currency mask is used only when both Documento and its Moneda are set, and
                // the string from GetMascara serves as the custom format.
                if (Documento != null && Documento.Moneda != null)
                {
                    var mascara = Documento.Moneda.GetMascara(false, true);
                    return Importe.ToString(mascara);
                }
                else
                    return Importe.ToString("#0");
            }
        }

        public string LabelBaseImponible
        {
            get
            {
                if (Documento != null && Documento.Moneda != null)
                {
                    var mascara = Documento.Moneda.GetMascara(false, true);
                    return BaseImponible.ToString(mascara);
                }
                else
                    return BaseImponible.ToString("#0");
            }
        }

        /// <summary>
        /// Setting Documento raises no notification, so labels that are already bound show the new
        /// currency only after Importe or BaseImponible changes.
        /// </summary>
        public Documento Documento { get; set; }

        /// <summary>
        /// Plain property next to IdTipoImpuesto. Setting either one does not update the other.
        /// </summary>
        public TipoImpuesto TipoImpuesto { get; set; }
    }
}
