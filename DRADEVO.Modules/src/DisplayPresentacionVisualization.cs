/*
 * Holds the strings, visibilities, opacities and margins that a scale display binds to, and fills
 * them from each DisplayInfo snapshot. AssignDisplayInfo picks one display state from the
 * snapshot's flags and assigns through the property setters, whose PropertyChanged events make
 * bound views refresh. CurrencyDecimals is shared state: setting it rebuilds currencyMask and the
 * price background, and the normal-state branch then reads that mask to format Price and Import.
 * Each state branch ends by calling SetDescription, which can also be called on its own to change
 * the description text and its visibility.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using DRADEVO.Base;
using EPELSA;
using System.Windows;
using DRADEVO.Recursos;

namespace DRADEVO.Modules
{
	/// <summary>
	/// Bound model for the scale display. Every value arrives as a preformatted string, and each
	/// setter raises PropertyChanged only when the value differs, except PriceBackground.
	/// </summary>
	public class DisplayPresentacionVisualization : INotifyPropertyChanged
	{
		#region Atributos

		/// <summary>
		/// These defaults match a two-decimal currency, as in GetPriceBackground(2) = "0000.00".
		/// </summary>
		private string weightBackground = "0000.000";
        /// <summary>
        /// The CurrencyDecimals setter returns early when it gets its current value, so assigning 2
        /// never rewrites this field, and this literal stays on screen until the decimals change to
        /// another value.
        /// </summary>
        private string priceBackground = "0000.00";
		private string description;
		private string weight;
		private string weightSufix;
		private string price;
		/// <summary>
		/// Holds the import text: currencyMask formatting in the normal state, whole numbers in
		/// high resolution, and dash or underscore placeholders in the other states.
		/// </summary>
		private string import;
		private string priceSufix;
		private string tare;
        /// <summary>
        /// currencyDecimals starts at 2, matching the mask and price background defaults.
        /// </summary>
        private string currencyMask = "#0.00";
        /// <summary>
        /// Read only when AssignDisplayInfo builds PriceSufix in the normal state, so a new
        /// CurrencyInitials value reaches the screen at the next AssignDisplayInfo call.
        /// </summary>
        private string currencyInitials;
        /// <summary>
        /// Values above 5 still lengthen the mask but not the background: for 6, GetMask gives
        /// "#0.000000" while GetPriceBackground gives "000000" with no point.
        /// </summary>
        private int currencyDecimals = 2;
		
		/// <summary>
		/// Until the first AssignDisplayInfo call, only the description element is visible, and
		/// every other optional element starts collapsed.
		/// </summary>
		private Visibility currencyVisibility = Visibility.Collapsed;
		private Visibility weightInitialsVisibility = Visibility.Collapsed;
		private Visibility priceSufixVisibility = Visibility.Collapsed;
		private Visibility hiResVisibility = Visibility.Collapsed;
        private Visibility nonWeightVisibility = Visibility.Collapsed;
		private Visibility fixedTareVisibility = Visibility.Collapsed;
		private Visibility descriptionVisibility = Visibility.Visible; 
        private Visibility fixedItemVisibility = Visibility.Collapsed;
		
		/// <summary>
		/// These start at 0.0, so the tare, stability and zero indicators are fully transparent
		/// until AssignDisplayInfo gives them 0.02, 0.07 or 1.
		/// </summary>
		private double opacityTare;
		private double opacityStability;
		private double opacityZero;

        /// <summary>
        /// Mirrors info.Flags.HayAccionEnProgreso, which is copied at the start of every
        /// AssignDisplayInfo call.
        /// </summary>
        private bool isProgressActive = false;

        /// <summary>
        /// Thickness defaults to zero on all sides, and AssignDisplayInfo only ever sets a zero
        /// margin or a top of -30.
        /// </summary>
        private Thickness marginTextBlock;
        private Thickness marginTextBlockWeight;
        #endregion

        #region Propiedades

        /// <summary>
        /// AssignDisplayInfo sets this through SetDescription so that DescriptionVisibility follows
        /// it. Assigning Description directly leaves the visibility as it was.
        /// </summary>
        public string Description
        {
            get { return description; }
            set
            {
                if (description != value)
                {
                    description = value;
                    SendPropertyChanged("Description");
                }
            }
        }

        public string CurrencyInitials
        {
            get { return currencyInitials; }
            set
            {
                if (currencyInitials != value)
                {
                    currencyInitials = value;
                    SendPropertyChanged("CurrencyInitials");
                }
            }
        }

        /// <summary>
        /// Any int is accepted. Zero or negative gives the mask "#0" with no decimal point and a
        /// price background of six zeros.
        /// </summary>
        public int CurrencyDecimals
        {
            get { return currencyDecimals; }
            set
            {
                if (currencyDecimals != value)
                {
                    currencyDecimals = value;
                    // Raises no notification of its own. The new mask shows up only in Price and
                    // Import formatted by the next AssignDisplayInfo call.
                    currencyMask = GetMask(currencyDecimals);
                    // Going through the property rather than the field raises the PriceBackground
                    // notification, which the currencyMask assignment above does not get.
                    PriceBackground = GetPriceBackground(currencyDecimals);
                }
            }
        }

        /// <summary>
        /// AssignDisplayInfo writes "0000.000" in every state except a non-weighed item in the
        /// normal state, which gets "0000000".
        /// </summary>
        public string WeightBackground
        {
            get { return weightBackground; }
            set
            {
                if (weightBackground != value)
                {
                    weightBackground = value;
                    SendPropertyChanged("WeightBackground");
                }
            }
        }

        /// <summary>
        /// Each state has its own placeholder: eight dashes when unavailable, eight underscores
        /// when out of range and nine dashes while zeroing.
        /// </summary>
        public string Weight
        {
            get { return weight; }
            set
            {
                if (weight != value)
                {
                    weight = value;
                    SendPropertyChanged("Weight");
                }
            }
        }

        /// <summary>
        /// Assigned only in the normal state, as "kg" or "U". The other states leave the last
        /// suffix in place. It starts null.
        /// </summary>
        public string WeightSufix
        {
            get { return weightSufix; }
            set
            {
                if (weightSufix != value)
                {
                    weightSufix = value;
                    SendPropertyChanged("WeightSufix");
                }
            }
        }

        /// <summary>
        /// Outside high resolution, out-of-range weight gives Price and Import seven underscores,
        /// one fewer than Weight.
        /// </summary>
        public string Price
        {
            get { return price; }
            set
            {
                if (price != value)
                {
                    price = value;
                    SendPropertyChanged("Price");
                }
            }
        }

        public string PriceBackground
        {
            get { return priceBackground; }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                priceBackground = value;
                SendPropertyChanged("PriceBackground");
            }
        }

        /// <summary>
        /// Only the high-resolution and normal states assign this. The other states keep the old
        /// text but collapse PriceSufixVisibility, so it is not shown.
        /// </summary>
        public string PriceSufix
        {
            get { return priceSufix; }
            set
            {
                if (priceSufix != value)
                {
                    priceSufix = value;
                    SendPropertyChanged("PriceSufix");
                }
            }
        }

        public string Import
        {
            get { return import; }
            set
            {
                if (import != value)
                {
                    import = value;
                    SendPropertyChanged("Import");
                }
            }
        }

        /// <summary>
        /// Assigned only in the normal state. The other states keep the last tare text and change
        /// only OpacityTare.
        /// </summary>
        public string Tare
        {
            get { return tare; }
            set
            {
                if (tare != value)
                {
                    tare = value;
                    SendPropertyChanged("Tare");
                }
            }
        }

        /// <summary>
        /// AssignDisplayInfo uses three levels: 1 when a tare is present in the normal state, 0.02
        /// when unavailable, out of range or without tare, and 0.00 while zeroing or in high
        /// resolution.
        /// </summary>
        public double OpacityTare
        {
            get { return opacityTare; }
            set
            {
                if (opacityTare != value)
                {
                    opacityTare = value;
                    SendPropertyChanged("OpacityTare");
                }
            }
        }

        /// <summary>
        /// Set to 1 when the weight is stable in the high-resolution or normal state, and to 0.07
        /// everywhere else.
        /// </summary>
        public double OpacityStability
        {
            get { return opacityStability; }
            set
            {
                if (opacityStability != value)
                {
                    opacityStability = value;
                    SendPropertyChanged("OpacityStability");
                }
            }
        }

        /// <summary>
        /// Follows the same rule as OpacityStability, driven by the zero-weight flag instead.
        /// </summary>
        public double OpacityZero
        {
            get { return opacityZero; }
            set
            {
                if (opacityZero != value)
                {
                    opacityZero = value;
                    SendPropertyChanged("OpacityZero");
                }
            }
        }

        /// <summary>
        /// Becomes visible only in the normal state, for weighed and non-weighed items alike. Every
        /// other state collapses it.
        /// </summary>
        public Visibility WeightInitialsVisibility
        {
            get { return weightInitialsVisibility; }
            set
            {
                if (weightInitialsVisibility != value)
                {
                    weightInitialsVisibility = value;
                    SendPropertyChanged("WeightInitialsVisibility");
                }
            }
        }

        public Visibility PriceSufixVisibility
        {
            get { return priceSufixVisibility; }
            set
            {
                if (priceSufixVisibility != value)
                {
                    priceSufixVisibility = value;
                    SendPropertyChanged("PriceSufixVisibility");
                }
            }
        }

        public Visibility CurrencyVisibility
        {
            get { return currencyVisibility; }
            set
            {
                if (currencyVisibility != value)
                {
                    currencyVisibility = value;
                    SendPropertyChanged("CurrencyVisibility");
                }
            }
        }

        /// <summary>
        /// AssignDisplayInfo sets this once after choosing a state, straight from
        /// IsModoAltaResolucion, rather than inside any branch.
        /// </summary>
        public Visibility HiResVisibility
        {
            get { return hiResVisibility; }
            set
            {
                if (hiResVisibility != value)
                {
                    hiResVisibility = value;
                    SendPropertyChanged("HiResVisibility");
                }
            }
        }

        /// <summary>
        /// Visible only for a non-weighed item in the normal state.
        /// </summary>
        public Visibility NonWeightVisibility
        {
            get { return nonWeightVisibility; }
            set
            {
                if (nonWeightVisibility != value)
                {
                    nonWeightVisibility = value;
                    SendPropertyChanged("NonWeightVisibility");
                }
            }
        }

        /// <summary>
        /// In the normal state this follows IsTaraFija. Every other state collapses it.
        /// </summary>
        public Visibility FixedTareVisibility
        {
            get { return fixedTareVisibility; }
            set
            {
                if (fixedTareVisibility != value)
                {
                    fixedTareVisibility = value;
                    SendPropertyChanged("FixedTareVisibility");
                }
            }
        }

        public Visibility DescriptionVisibility
        {
            get { return descriptionVisibility; }
            set
            {
                if (descriptionVisibility != value)
                {
                    descriptionVisibility = value;
                    SendPropertyChanged("DescriptionVisibility");
                }
            }
        }

        /// <summary>
        /// In the normal state this follows info.IsItemFixed. Every other state collapses it.
        /// </summary>
        public Visibility FixedItemVisibility
        {
            get { return fixedItemVisibility; }
            set
            {
                if (fixedItemVisibility != value)
                {
                    fixedItemVisibility = value;
                    SendPropertyChanged("FixedItemVisibility");
                }
            }
        }
        
        public bool IsProgressActive
        {
            get { return isProgressActive; }
            set
            {
                if (isProgressActive != value)
                {
                    isProgressActive = value;
                    SendPropertyChanged("IsProgressActive");
                }
            }
        }

        /// <summary>
        /// Gets a top of -30 only for over-range weight outside high resolution. Every other path
        /// sets it to zero.
        /// </summary>
        public Thickness MarginTextBlock
        {
            get { return marginTextBlock; }
            set
            {
                if (marginTextBlock != value)
                {
                    marginTextBlock = value;
                    SendPropertyChanged("MarginTextBlock");
                }
            }
        }

        /// <summary>
        /// Besides the over-range case outside high resolution, this also shifts by -30 for
        /// over-range weight in high resolution, where MarginTextBlock stays at zero.
        /// </summary>
        public Thickness MarginTextBlockWeight
        {
            get { return marginTextBlockWeight; }
            set
            {
                if (marginTextBlockWeight != value)
                {
                    marginTextBlockWeight = value;
                    SendPropertyChanged("MarginTextBlockWeight");
                }
            }
        }

        #endregion


        #region Métodos

        /// <summary>
        /// States are checked in priority order: unavailable, out of range outside high resolution,
        /// zeroing, high resolution, and normal. Every branch sets all six visibility flags, so
        /// indicators from a previous state never stay visible.
        /// </summary>
        public void AssignDisplayInfo(DisplayInfo info, string description)
        {
            // Updated before any branch, so the progress flag is current in every state.
            this.IsProgressActive = info.Flags.HayAccionEnProgreso;

            // An unavailable or out-of-service scale overrides every other condition, including
            // zeroing and high resolution. Only the progress flag and HiResVisibility, set outside
            // the branches, still follow the snapshot.
            if (!info.IsEnabled || !info.IsInService) //No está disponible o no está en servicio
            {
                this.MarginTextBlock = new Thickness(0, 0, 0, 0);
                this.MarginTextBlockWeight = new Thickness(0, 0, 0, 0);
                // Resetting the background here keeps the seven-digit, no-point background of a
                // non-weighed item from staying under the placeholder.
                this.WeightBackground = "0000.000";
                this.Weight = "--------";
                this.Price = "--------";
                this.Import = "--------";
                // The indicators are dimmed almost to transparent rather than collapsed, so they
                // stay faintly drawn.
                this.OpacityTare = 0.02;
                this.OpacityStability = 0.07;
                this.OpacityZero = 0.07;
                this.NonWeightVisibility = Visibility.Collapsed;
                this.CurrencyVisibility = Visibility.Collapsed;
                this.WeightInitialsVisibility = Visibility.Collapsed;
                this.PriceSufixVisibility = Visibility.Collapsed;
                this.FixedTareVisibility = Visibility.Collapsed;
                this.FixedItemVisibility = Visibility.Collapsed;
                SetDescription(description);
            }
            else
            {
                // In high-resolution mode, out-of-range weight is handled in that branch instead,
                // where price and import are still shown.
                if ((info.HightWeight || info.LowWeight) && !info.Flags.IsModoAltaResolucion) //Hay peso y es muy grande o muy pequeño
                {
                    this.WeightBackground = "0000.000";
                    this.Weight = "________";
                    this.Price = "_______";
                    this.Import = "_______";
                    if (info.HightWeight)
                    {
                        // Over-range weight shifts both text blocks up by 30. Under-range weight
                        // keeps them in place.
                        this.MarginTextBlockWeight = new Thickness(0, -30, 0, 0);
                        this.MarginTextBlock = new Thickness(0, -30, 0, 0);
                    }
                    else
                    {
                        this.MarginTextBlock = new Thickness(0, 0, 0, 0);
                        this.MarginTextBlockWeight = new Thickness(0, 0, 0, 0);
                    }
                    this.OpacityTare = 0.02;
                    this.OpacityStability = 0.07;
                    this.OpacityZero = 0.07;
                    this.NonWeightVisibility = Visibility.Collapsed;
                    this.CurrencyVisibility = Visibility.Collapsed;
                    this.WeightInitialsVisibility = Visibility.Collapsed;
                    this.PriceSufixVisibility = Visibility.Collapsed;
                    this.FixedTareVisibility = Visibility.Collapsed;
                    this.FixedItemVisibility = Visibility.Collapsed;
                    SetDescription(description);
                }
                else
                {
                    // Zeroing takes priority over both high-resolution and normal display.
                    if (info.DoingZero) // PONIENDO CERO
                    {
                        this.MarginTextBlock = new Thickness(0, 0, 0, 0);
                        this.MarginTextBlockWeight = new Thickness(0, 0, 0, 0);
                        this.WeightBackground = "0000.000";
                        this.Weight = "---------";
                        this.Price = "---------";
                        this.Import = "---------";
                        // Fully transparent during zeroing, while the unavailable and out-of-range
                        // states leave the tare indicator faintly visible at 0.02.
                        this.OpacityTare = 0.00;
                        this.OpacityStability = 0.07;
                        this.OpacityZero = 0.07;
                        this.NonWeightVisibility = Visibility.Collapsed;
                        this.CurrencyVisibility = Visibility.Collapsed;
                        this.WeightInitialsVisibility = Visibility.Collapsed;
                        this.PriceSufixVisibility = Visibility.Collapsed;
                        this.FixedTareVisibility = Visibility.Collapsed;
                        this.FixedItemVisibility = Visibility.Collapsed;
                        SetDescription(description);
                    }
                    else //No se está poniendo cero
                    {
                        // Reached only when the scale is available and not zeroing. Here
                        // out-of-range weight is shown as underscores in the weight field only.
                        if (info.Flags.IsModoAltaResolucion)
                        {
                            this.MarginTextBlock = new Thickness(0, 0, 0, 0);
                            this.MarginTextBlockWeight = new Thickness(0, 0, 0, 0);
                            this.WeightBackground = "0000.000";
                            if (info.HightWeight)
                            {
                                this.Weight = "________";
                                // In high resolution only the weight block moves up.
                                // MarginTextBlock was already set to zero above.
                                this.MarginTextBlockWeight = new Thickness(0, -30, 0, 0);
                            }
                            else if (info.LowWeight)
                            {
                                this.Weight = "________";
                                this.MarginTextBlockWeight = new Thickness(0, 0, 0, 0);
                            }
                            else
                            {
                                // Weight always has three decimals here. Price gets one decimal
                                // and import none, ignoring currencyMask; for example, a price of
                                // 12.34 shows "12.3" and an import of 12.6 shows "13".
                                this.Weight = info.Weight.ToString("#0.000");
                                this.MarginTextBlockWeight = new Thickness(0, 0, 0, 0);
                            }
                            // Formatted even when the weight is out of range, so price and import
                            // stay readable in high resolution.
                            this.Price = info.Price.ToString("#0.0");
                            this.Import = info.Import.ToString("#0");
                            // string.Format with no placeholders returns an empty string, so the
                            // suffix text is cleared as well as hidden.
                            this.PriceSufix = string.Format("");
                            this.CurrencyVisibility = Visibility.Collapsed;
                            this.OpacityTare = 0.00;
                            this.OpacityStability = info.Flags.HayPesoEstable ? 1 : 0.07;
                            this.OpacityZero = info.Flags.HayPesoCero ? 1 : 0.07;
                            this.NonWeightVisibility = Visibility.Collapsed;
                            this.CurrencyVisibility = Visibility.Collapsed;
                            this.WeightInitialsVisibility = Visibility.Collapsed;
                            this.PriceSufixVisibility = Visibility.Collapsed;
                            this.FixedTareVisibility = Visibility.Collapsed;
                            this.FixedItemVisibility = Visibility.Collapsed;
                            SetDescription(description);
                        }
                        else
                        {
                            this.MarginTextBlock = new Thickness(0, 0, 0, 0);
                            this.MarginTextBlockWeight = new Thickness(0, 0, 0, 0);
                            // Price and import follow CurrencyDecimals. With 3 decimals the mask
                            // is "#0.000", so 1.5 shows "1.500".
                            this.Price = info.Price.ToString(currencyMask);
                            this.WeightInitialsVisibility = Visibility.Visible;
                            // Non-weighed items show a whole unit count with suffix "U", on a
                            // background with no decimal point.
                            if (info.Flags.IsProductoNoPesado)
                            {
                                this.NonWeightVisibility = Visibility.Visible;
                                this.WeightBackground = "0000000";
                                // Units is shown as a whole number, with no group separator and no
                                // decimals.
                                this.Weight = info.Units.ToString("#0");
                                this.WeightSufix = "U";
                                // For example, with CurrencyInitials "€" the suffix reads "€/U".
                                this.PriceSufix = string.Format("{0}/{1}", currencyInitials, "U");
                            }
                            else
                            {
                                this.NonWeightVisibility = Visibility.Collapsed;
                                this.WeightBackground = "0000.000";
                                // Three decimals with at least one integer digit: 0.5 shows
                                // "0.500" and 12 shows "12.000".
                                this.Weight = info.Weight.ToString("#0.000");
                                this.WeightSufix = "kg";
                                // The suffix is built from currencyInitials, giving
                                // "{initials}/kg" or "{initials}/100g". If currencyInitials is
                                // null, only "/kg" or "/100g" is shown.
                                if (info.Flags.IsPrecioPorKg)
                                    this.PriceSufix = string.Format("{0}/{1}", currencyInitials, "kg");
                                else
                                    this.PriceSufix = string.Format("{0}/{1}", currencyInitials, "100g");
                                
                            }
                            // Uses the same mask as Price, so both change together when
                            // CurrencyDecimals changes.
                            this.Import = info.Import.ToString(currencyMask);
                            this.CurrencyVisibility = Visibility.Visible;
                            this.PriceSufixVisibility = Visibility.Visible;
                            // Tare always shows three decimals. Its indicator is dimmed to 0.02
                            // when there is no tare.
                            this.Tare = info.Tara.ToString("#0.000");
                            // Both fixed markers are decided on every call, so they turn off as
                            // soon as their flags clear.
                            this.FixedTareVisibility = info.Flags.IsTaraFija ? Visibility.Visible : Visibility.Collapsed;
                            this.FixedItemVisibility = info.IsItemFixed ? Visibility.Visible : Visibility.Collapsed;
                            this.OpacityTare = info.Flags.HayTara ? 1 : 0.02;
                            this.OpacityStability = info.Flags.HayPesoEstable ? 1 : 0.07;
                            this.OpacityZero = info.Flags.HayPesoCero ? 1 : 0.07;
                            SetDescription(description);
                        }
                    }
                }
            }
            
            // Set after every branch, so it follows the flag even when the scale is unavailable or
            // zeroing.
            this.HiResVisibility = info.Flags.IsModoAltaResolucion ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// A null or empty description also collapses its display element.
        /// </summary>
        public void SetDescription(string description)
        {
            // The property setter skips unchanged text, but the visibility is worked out again on
            // every call.
            Description = description;
            this.DescriptionVisibility = string.IsNullOrEmpty(description) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Zero or negative decimals give "#0" with no decimal point. For example, 3 gives
        /// "#0.000".
        /// </summary>
        private string GetMask(int decimals)
        {
            // The leading "#0" keeps one integer digit, so with 2 decimals 0.5 formats as "0.50"
            // rather than ".50".
            StringBuilder mask = new StringBuilder();
            mask.Append("#0");
            if (decimals > 0)
            {
                mask.Append(".");
                // Appends one "0" per decimal. Each is a required digit, so trailing zeros are
                // always printed, as in 1.5 showing "1.50".
                for (int i = 0; i < decimals; i++)
                    mask.Append("0");
            }

            return mask.ToString(); // ej currencyDecimals = 2 => mask = "#0.00"
        }

        /// <summary>
        /// A point is inserted into six digits only for 1 to 5 decimals. For example, 2 gives
        /// Insert(4) → "0000.00" and 5 gives "0.00000", while anything else gives "000000".
        /// </summary>
        private string GetPriceBackground(int decimals)
        {
            string priceBackground = "000000";
            // The upper bound keeps the insert index at 1 or more. 6 would put the point first,
            // and 7 or more would give a negative index, which makes Insert throw.
            if (decimals > 0 && decimals < 6)
            {
                // The point goes before the last decimals digits: 1 gives Insert(5) and "00000.0",
                // and 3 gives Insert(3) and "000.000".
                priceBackground = priceBackground.Insert(6 - decimals, ".");
            }

            return priceBackground; // ej currencyDecimals = 2 => priceBackground = "0000.00"
        }
        

        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Bound views subscribe here. It is raised only from SendPropertyChanged, which the
        /// setters call.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as string literals, so renaming a property without changing
        /// its string stops bound views from refreshing it. With no subscriber, nothing is raised.
        /// </summary>
        protected void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
