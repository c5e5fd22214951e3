/*
 * Models one line of a document or simple sale for XML serialization and binding. Setters assign
 * only on change, usually set IsModified, and raise PropertyChanged for the property and for each
 * computed label that reads it. For example, Unidades also notifies UnidadesTotal, LabelUnidades
 * and LabelUnidadesXPrecio. Read-only XmlIgnore properties format quantities and amounts, using
 * the parent Documento's currency mask when one is attached and fixed formats otherwise.
 * CreateLineaAbono builds a copy with negated quantities and amounts whose IdLineaAbono points
 * back to the source line.
 */
using System;
using System.Xml.Serialization;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Representa una linea de Documento o Venta simple del TPV
    /// </summary>
	[Serializable]
	public class LineaDocumento : Entidad
	{
        /// <summary>
        /// Backing fields for the notifying properties. The computed labels read several of these
        /// fields directly instead of going through the properties.
        /// </summary>
        private int idArticulo;
        private string descripcion;
        private int idImpuesto;
        private int idUsuario;
        private decimal unidades;
        private decimal peso;
        private bool isVentaPorPeso;
        private decimal pesoEscurrido;
        private decimal tara;
        private decimal precioDefecto;
        private decimal precio;
        private decimal descuento;
        private decimal importe;
        private decimal importeConImpuestos;
        private decimal dtosLinea;
        private decimal dtosLineaConImpuestos;
        private decimal dtosCabecera;
        private decimal dtosCabeceraConImpuestos;
        private Guid idBalanza;
        private string lote;
        private int orden;
        private int idFichaTrazabilidad;
        private int idLineaAbono;
        private bool isSelected;

        /// <summary>
        /// Plain auto-properties: setting IdLineaDocumento or IdDocumento raises no notification
        /// and leaves IsModified unchanged.
        /// </summary>
        [XmlElement("IdLineaDocumento")]
        public int IdLineaDocumento { get; set; }
        [XmlElement("IdDocumento")]
        public int IdDocumento { get; set; }
        [XmlElement("IdUsuario")]
        public int IdUsuario
        {
            get { return idUsuario; }
            set
            {
                if (idUsuario != value)
                {
                    idUsuario = value;
                    this.IsModified = true;
                    SendPropertyChanged("IdUsuario");
                }
            }
        }
        [XmlElement("IdArticulo")]
		public int IdArticulo
		{
			get { return idArticulo; }
			set
			{
				if (idArticulo != value)
				{
					idArticulo = value;
					this.IsModified = true;
					SendPropertyChanged("IdArticulo");
                }
            }
        }
        [XmlElement("Descripcion")]
		public string Descripcion
		{
			get { return descripcion; }
			set
			{
				if (descripcion != value)
				{
					descripcion = value;
					this.IsModified = true;
					SendPropertyChanged("Descripcion");
                }
            }
        }
        [XmlElement("IdImpuesto")]
		public int IdImpuesto
		{
			get { return idImpuesto; }
			set
			{
				if (idImpuesto != value)
				{
					idImpuesto = value;
					this.IsModified = true;
					SendPropertyChanged("IdImpuesto");
				}
			}
		}
        [XmlElement("IsVentaPorPeso")]
        public bool IsVentaPorPeso
        {
            get { return isVentaPorPeso; }
            set
            {
                if (isVentaPorPeso != value)
                {
                    // LabelUnidades and LabelUnidadesXPrecio both choose between Peso and Unidades
                    // based on this flag, so both are re-notified when it changes.
                    isVentaPorPeso = value;
                    this.IsModified = true;
                    SendPropertyChanged("IsVentaPorPeso");
                    SendPropertyChanged("LabelUnidades");
                    SendPropertyChanged("LabelUnidadesXPrecio");
                }
            }
        }
        [XmlElement("Unidades")]
		public decimal Unidades
		{
			get { return unidades; }
			set
			{
				if (unidades != value)
				{
					// Besides Unidades itself, this notifies every computed value that can show
					// the unit count: UnidadesTotal and both unit labels.
					unidades = value;
					this.IsModified = true;
					SendPropertyChanged("Unidades");
					SendPropertyChanged("UnidadesTotal");
                    SendPropertyChanged("LabelUnidades");
                    SendPropertyChanged("LabelUnidadesXPrecio");
                }
            }
        }
        [XmlElement("Peso")]
		public decimal Peso
		{
			get { return peso; }
			set
			{
				if (peso != value)
				{
					// Peso notifies the same dependants as Unidades, because by-weight lines
					// display the weight in their place.
					peso = value;
					this.IsModified = true;
					SendPropertyChanged("Peso");
					SendPropertyChanged("UnidadesTotal");
                    SendPropertyChanged("LabelUnidades");
                    SendPropertyChanged("LabelUnidadesXPrecio");
                }
			}
		}
        [XmlIgnore]
        public decimal UnidadesTotal
        {
            get
            {
                // Picks the quantity that applies to the line. Example: with IsVentaPorPeso true,
                // Peso 1.250 and Unidades 3, the result is 1.250; with the flag false it is 3.
                if (IsVentaPorPeso)
                {
                    return Peso;
                }
                else
                {
                    return Unidades;
                }
            }
        }
        [XmlElement("PesoEscurrido")]
        public decimal PesoEscurrido
        {
            get { return pesoEscurrido; }
            set
            {
                if (pesoEscurrido != value)
                {
                    pesoEscurrido = value;
                    this.IsModified = true;
                    SendPropertyChanged("PesoEscurrido");
                }
            }
        }
        [XmlElement("PrecioDefecto")]
		public decimal PrecioDefecto
		{
			get { return precioDefecto; }
			set
			{
				if (precioDefecto != value)
				{
					precioDefecto = value;
					this.IsModified = true;
					SendPropertyChanged("PrecioDefecto");
				}
			}
		}
        [XmlElement("Precio")]
		public decimal Precio
		{
			get { return precio; }
			set
			{
				if (precio != value)
				{
					// Only the units-by-price label is re-notified. Importe and
					// ImporteConImpuestos are not recalculated here and must be set on their own.
					precio = value;
					this.IsModified = true;
					SendPropertyChanged("Precio");
                    SendPropertyChanged("LabelUnidadesXPrecio");
                }
            }
        }
        [XmlElement("Descuento")]
		public decimal Descuento
		{
			get { return descuento; }
			set
			{
				if (descuento != value)
				{
					// LabelDescuento is re-notified because it formats this percentage.
					descuento = value;
					this.IsModified = true;
					SendPropertyChanged("Descuento");
                    SendPropertyChanged("LabelDescuento");
                }
            }
        }
        [XmlElement("Importe")]
		public decimal Importe
		{
			get { return importe; }
			set
			{
				if (importe != value)
				{
					// LabelTotalLinea shows either Importe or ImporteConImpuestos depending on
					// Documento.ImpuestosIncluidos, so both setters notify it.
					importe = value;
					this.IsModified = true;
					SendPropertyChanged("Importe");
					SendPropertyChanged("LabelTotalLinea");
                }
            }
        }

        [XmlElement("ImporteConImpuestos")]
		public decimal ImporteConImpuestos
		{
			get { return importeConImpuestos; }
			set
			{
				if (importeConImpuestos != value)
				{
					importeConImpuestos = value;
					this.IsModified = true;
					SendPropertyChanged("ImporteConImpuestos");
					SendPropertyChanged("LabelTotalLinea");
				}
			}
		}

        [XmlElement("Lote")]
        public string Lote
        {
            get { return lote; }
            set
            {
                if (lote != value)
                {
                    lote = value;
                    this.IsModified = true;
                    SendPropertyChanged("Lote");
                }
            }
        }

        [XmlElement("Orden")]
        public int Orden
        {
            get { return orden; }
            set
            {
                if (orden != value)
                {
                    orden = value;
                    this.IsModified = true;
                    SendPropertyChanged("Orden");
                }
            }
        }
        [XmlElement("IdLineaAbono")]
        public int IdLineaAbono
        {
            get { return idLineaAbono; }
            set
            {
                if (idLineaAbono != value)
                {
                    // IsAbonada is derived from this value, so it is notified alongside it.
                    idLineaAbono = value;
                    IsModified = true;
                    SendPropertyChanged("IdLineaAbono");
                    SendPropertyChanged("IsAbonada");
                }
            }
        }

        [XmlElement("IdTransaction")]
        public Int64 IdTransaction { get; set; }


        [XmlElement("DtosLinea")]
        public decimal DtosLinea
        {
            get { return dtosLinea; }
            set
            {
                if (dtosLinea != value)
                {
                    dtosLinea = value;
                    IsModified = true;
                    SendPropertyChanged("DtosLinea");
                }
            }
        }
        [XmlElement("DtosLineaConImpuestos")]
        public decimal DtosLineaConImpuestos
        {
            get { return dtosLineaConImpuestos; }
            set
            {
                if (dtosLineaConImpuestos != value)
                {
                    dtosLineaConImpuestos = value;
                    IsModified = true;
                    SendPropertyChanged("DtosLineaConImpuestos");
                }
            }
        }
        [XmlElement("DtosCabecera")]
        public decimal DtosCabecera
        {
            get { return dtosCabecera; }
            set
            {
                if (dtosCabecera != value)
                {
                    dtosCabecera = value;
                    IsModified = true;
                    SendPropertyChanged("DtosCabecera");
                }
            }
        }
        [XmlElement("DtosCabeceraConImpuestos")]
        public decimal DtosCabeceraConImpuestos
        {
            get { return dtosCabeceraConImpuestos; }
            set
            {
                if (dtosCabeceraConImpuestos != value)
                {
                    dtosCabeceraConImpuestos = value;
                    IsModified = true;
                    SendPropertyChanged("DtosCabeceraConImpuestos");
                }
            }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    SendPropertyChanged("IsSelected");
                }
            }
        }
        [XmlElement("Tara")]
        public decimal Tara
        {
            get { return tara; }
            set
            {
                if (tara != value)
                {
                    // Unlike most setters here, Tara only notifies and does not set IsModified.
                    tara = value;
                    SendPropertyChanged("Tara");
                }
            }
        }

	    [XmlElement("IdFichaTrazabilidad")]
		public int IdFichaTrazabilidad     
	    {
            get { return idFichaTrazabilidad; }
		    set
		    {
                // Notifies only; IsModified is not set when the traceability sheet id changes.
                if (idFichaTrazabilidad != value)
                {
                    idFichaTrazabilidad = value;
                    SendPropertyChanged("IdFichaTrazabilidad");
                }
		    }
	    }



        /// <summary>
        /// Porcentaje de Merma de la Línea.
        /// </summary>
        [XmlElement("Merma")]
        public decimal Merma { get; set; }

        #region Propiedades calculadas

        /// <summary>
        /// Importe Escurriso del envase
        /// </summary>
        [XmlIgnore]
        public decimal ImporteEscurrido
        {
            get
            {
                // A zero drained weight short-circuits to 0 without reading the currency.
                if (PesoEscurrido == 0)
                {
                    return 0;
                }
                else
                {
                    // Two decimals are used when there is no Documento or the Documento has no
                    // Moneda.
                    int dec = 2; //decimales de la moneda
                    if (Documento != null && Documento.Moneda != null)
                        dec = Documento.Moneda.Decimales;

                    // Drained weight times price times the remaining share after the percentage
                    // discount, rounded half away from zero. Example: 0.333 × 1.5 × (1 − 0/100) =
                    // 0.4995, which rounds to 0.50 at two decimals.
                    return Math.Round(PesoEscurrido * precio * (1 - Descuento/100), dec, MidpointRounding.AwayFromZero);
                }
            }
        }



        /// <summary>
        /// La balanza que se pesó el artículo
        /// </summary>
        [XmlElement("IdBalanza")]
        public Guid IdBalanza
        {
            get { return idBalanza; }
            set
            {
                if (idBalanza != value)
                {
                    idBalanza = value;
                    this.IsModified = true;
                    SendPropertyChanged("IdBalanza");
                }
            }
        }

        /// <summary>
        /// XmlIgnore: after XML deserialization this stays null until assigned, and every label
        /// then uses its fixed fallback format.
        /// </summary>
        [XmlIgnore]
        public Documento Documento { get; set; }

        /// <summary>
        /// Texto que se mostra en la propiedad TotalLinea del boton de la linea de documento.
        /// </summary>
        [XmlIgnore]
        public string LabelTotalLinea
        {
            get
            {
                if (Documento != null)
                {
                    // A Documento without a Moneda falls back to the "0.#" mask. Otherwise the
                    // currency supplies the mask via GetMascara(false, true).
                    string formato = Documento.Moneda == null ? "0.#" : Documento.Moneda.GetMascara(false, true);
                    if (Documento.ImpuestosIncluidos)
                        return importeConImpuestos.ToString(formato);
                    else
                        return importe.ToString(formato);
                }
                // Without a Documento the amount including taxes is always shown, rounded to one
                // decimal. Example: 12.34 gives "12.3".
                return importeConImpuestos.ToString("0.#");
            }
        }
        /// <summary>
        /// Texto que se mostra en la propiedad LabelUnidadesXPrecio del boton de la linea de documento.
        /// </summary>
        [XmlIgnore]
        public string LabelUnidadesXPrecio
        {
            get
            {
                // Weight lines show three decimals plus "kg"; unit lines show "NW" and a whole
                // number. Example with no Documento: Peso 1.5 and Precio 3 give "1.500 kg x 3",
                // and Unidades 2 gives "NW 2 x 3".
                string result = IsVentaPorPeso ? Peso.ToString("0.000") + " kg" : "NW " + Unidades.ToString("0");
                result += " x ";
                if (Documento != null && Documento.Moneda != null)
                {
                    decimal d = Precio;
                    result += d.ToString(Documento.Moneda.GetMascara(false, true));
                }
                else
                    result += Precio.ToString("0.#");
                return result;
            }
        }
        /// <summary>
        /// Texto que se mostra en la propiedad LabelUnidades del boton de la linea de documento.
        /// </summary>
        [XmlIgnore]
        public string LabelUnidades
        {
            get
            {
                // Example: a unit line with Unidades 2 gives "2 U", and a weight line with Peso
                // 1.5 gives "1.500 kg". The decimal separator comes from the current culture.
                string result = IsVentaPorPeso ? Peso.ToString("0.000") + " kg" : Unidades.ToString("0") + " U";
                return result;
            }
        }
        /// <summary>
        /// Texto que se mostra en la propiedad LabelDescuento del boton de la linea de documento.
        /// </summary>
        [XmlIgnore]
        public string LabelDescuento
        {
            get
            {
                // A positive discount is shown with a leading minus. Example: Descuento 10 gives
                // "-10%", and zero gives an empty string.
                if (Descuento > 0)
                {
                    return "-" + Descuento.ToString("0.#") + "%";
                }
                else if (Descuento < 0)
                {
                    return "+" + Descuento.ToString("0.#") + "%";
                }
                return "";
            }
        }
        #endregion

        #region Abonos

        /// <summary>
        /// Indica si la línea ha sido abonada
        /// </summary>
        [XmlIgnore]
        public bool IsAbonada
        {
            // True only when IdLineaAbono is exactly -1. CreateLineaAbono does not modify the
            // source line, and the new line carries the source's IdLineaDocumento here rather than
            // -1.
            get { return IdLineaAbono == -1; }
        }

        /// <summary>
        /// Crea una línea con datos iguales a la actual en la que el importe e importe con impuestos es negativo.
        /// Y pone el campo IdLineaAbono al mismo que la línea actual.
        /// </summary>
        /// <returns></returns>
        public LineaDocumento CreateLineaAbono()
        {
            // The initializer runs each setter in the listed order. Quantities, amounts and both
            // discount pairs are negated, while Precio, PrecioDefecto, Descuento and Tara keep
            // their sign. Example: Unidades 2 and Importe 5.00 become -2 and -5.00. PesoEscurrido,
            // Merma and IdTransaction are not copied, so they stay at their defaults.
            // IdLineaDocumento is 0, and IdLineaAbono links back to the source line's id.
            return new LineaDocumento()
            {
                IsNew = true,
                IsModified = true,
                IdLineaDocumento = 0, //Será guardado cuando se guarde el nuevo documento
                IdDocumento = this.IdDocumento,
                IdUsuario = this.IdUsuario,
                IdArticulo = this.IdArticulo,
                Descripcion = this.Descripcion,
                IdImpuesto = this.IdImpuesto,
                Unidades = -this.Unidades,
                Peso = -this.Peso,
                IsVentaPorPeso = this.IsVentaPorPeso,
                Tara = this.Tara,
                PrecioDefecto = this.PrecioDefecto,
                Precio = this.Precio,
                Descuento = this.Descuento,
                Importe = -this.Importe,
                ImporteConImpuestos = - this.ImporteConImpuestos,
                DtosLinea = - this.DtosLinea,
                DtosLineaConImpuestos = - this.DtosLineaConImpuestos,
                DtosCabecera = - this.DtosCabecera,
                DtosCabeceraConImpuestos = -this.DtosCabeceraConImpuestos,
                IdFichaTrazabilidad = this.IdFichaTrazabilidad,
                Lote = this.Lote,
                Orden = this.Orden,
                IdLineaAbono = this.IdLineaDocumento,
                IdBalanza = this.IdBalanza,
                Documento = this.Documento,
            };
        }
        #endregion
    }
}
