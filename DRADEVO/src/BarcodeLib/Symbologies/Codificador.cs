using System;
using System.Text;
using ZXing.OneD;

namespace BarcodeLib.Symbologies
{
    /// <summary>
    /// Base de las simbologías que obtienen el patrón de barras de un writer de ZXing.Net. Un valor
    /// que el writer rechaza deja el patrón vacío y su mensaje en Errors.
    /// </summary>
    abstract class Codificador : BarcodeCommon, IBarcode
    {
        protected Codificador(string rawData)
        {
            Raw_Data = rawData;
        }

        protected abstract OneDimensionalCodeWriter Writer { get; }

        /// <summary>
        /// Valor que se entrega al writer; por defecto el dato tal cual.
        /// </summary>
        protected virtual string Contenido
        {
            get { return Raw_Data; }
        }

        public string Encoded_Value
        {
            get
            {
                try
                {
                    StringBuilder patron = new StringBuilder();
                    foreach (bool barra in Writer.encode(Contenido))
                        patron.Append(barra ? '1' : '0');
                    return patron.ToString();
                }
                catch (Exception ex)
                {
                    Error(GetType().Name + ": " + ex.Message);
                    return "";
                }
            }
        }
    }

    /// <summary>
    /// EAN-13: 12 cifras (se añade el dígito de control) o 13 con su dígito de control correcto.
    /// </summary>
    class EAN13 : Codificador
    {
        public EAN13(string rawData) : base(rawData) { }

        protected override OneDimensionalCodeWriter Writer
        {
            get { return new EAN13Writer(); }
        }
    }

    class Code128 : Codificador
    {
        public Code128(string rawData) : base(rawData) { }

        protected override OneDimensionalCodeWriter Writer
        {
            get { return new Code128Writer(); }
        }
    }

    /// <summary>
    /// ITF-14 (intercalado 2 de 5): 13 cifras más el dígito de control, o las 14 ya completas.
    /// </summary>
    class ITF14 : Codificador
    {
        private string digitoControl;

        public ITF14(string rawData, string digitoControl) : base(rawData)
        {
            this.digitoControl = digitoControl;
        }

        protected override OneDimensionalCodeWriter Writer
        {
            get { return new ITFWriter(); }
        }

        protected override string Contenido
        {
            get { return Raw_Data != null && Raw_Data.Length == 13 ? Raw_Data + digitoControl : Raw_Data; }
        }
    }
}
