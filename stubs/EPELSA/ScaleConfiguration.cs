// Stand-in for the scale's device library (EPELSA): the parameters kept in the scale itself.
namespace EPELSA
{
    public class ScaleConfiguration
    {
        public int DecimalPoint { get; set; }
        public int ClearAfterSell { get; set; }
        public int CurrencyRounding { get; set; }
        public CurrencyPosition CurrencyPosition { get; set; }
        public string Bauds { get; private set; }
        public long IPAdress { get; set; }
        public int CellGain { get; set; }
        /// <summary>
        /// Capacity code, see TypeCapacity.
        /// </summary>
        public int Capacity { get; set; }
        public int Model { get; set; }
        public int InitialZero { get; set; }
        public int KeyZero { get; set; }
        public int DivsZFollow { get; set; }
        public int TimeZeroFollow { get; set; }
        public int DivsStability { get; set; }
        public int SpecIndicOffOn { get; set; }
        public int BeepWhenSelling { get; set; }
        /// <summary>
        /// Selling mode code, see TypeSellingMode.
        /// </summary>
        public int ModeSold { get; set; }
        public string MACAdress { get; set; }

        public void SetBauds(string bauds)
        {
            this.Bauds = bauds;
        }

        /// <summary>
        /// Minimum weight in grams for the capacity: the scale minimum (Min) of each capacity
        /// code, the same table as HelperInfoEscalon.GetInfoScaleMin. 0 for an unknown code.
        /// </summary>
        public int GetMinimumWeight()
        {
            int[] minimos = { 40, 100, 200, 40, 100, 40, 100, 20, 20, 20 };
            return (this.Capacity >= 0 && this.Capacity < minimos.Length) ? minimos[this.Capacity] : 0;
        }
    }
}
