/*
 * Holds a barcode configuration (description, type name and a character mask) as an Entidad. Its
 * setters mark the entity modified and raise change notification only when the value really
 * differs. The GetMascaraNormalizada methods reshape the stored mask to a fixed length through the
 * Mascara setter, so merely reading a normalised mask can flag the entity as modified. CODE-128
 * masks are normalised to 30 characters and read back in two 15-character halves. GetBarcodeType
 * maps the Tipo strings onto BarcodeLib types.
 */
using System;
using DRADEVO.Base;
namespace DRADEVO.Entities
{
    public class ConfigCodigoBarras : DRADEVO.Base.Entidad
    {
        /// <summary>
        /// Tipo values recognised by GetBarcodeType; the switch compares them exactly and is
        /// case-sensitive.
        /// </summary>
        public const string EAN_13 = "EAN-13";
        public const string GTIN_14 = "GTIN-14";
        public const string EAN_128 = "EAN-128";
        public const string CODE_128 = "CODE-128";

        private string descripcion;
        private string tipo;
        private string mascara;

        /// <summary>
        /// IsCodigoBarrasVisible starts true; as a plain auto-property it never sets IsModified or
        /// raises notification.
        /// </summary>
        public ConfigCodigoBarras():base(){this.IsCodigoBarrasVisible = true;}

        public Guid IdCodigoBarras { get; set; }

        public string Descripcion
        {
            get { return this.descripcion; }
            set
            {
                if (this.descripcion != value)
                {
                    this.descripcion = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Descripcion");
                }
            }
        }
        public string Tipo
        {
            get { return this.tipo; }
            set
            {
                if (this.tipo != value)
                {
                    this.tipo = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Tipo");
                }
            }
        }
        public string Mascara
        {
            get { return this.mascara; }
            set
            {
                if (this.mascara != value)
                {
                    this.mascara = value;
                    this.IsModified = true;
                    this.SendPropertyChanged("Mascara");
                }
            }
        }
        private bool isMascaraEmpty()
        {
            if (string.IsNullOrEmpty(this.mascara)) return true;

            // '?' counts as a blank here, so a mask made only of '?' and spaces, such as "?? ?",
            // is treated as empty.
            string mascaraTemporal = this.mascara.Replace('?', ' ');
            if (mascaraTemporal.Trim().Length == 0)
                return true;

            return false;
        }
        public bool IsEmpty
        {
            // True only when both the description and the mask are empty in the sense of
            // isMascaraEmpty.
            get { return string.IsNullOrEmpty(this.descripcion) && this.isMascaraEmpty(); }
        }
        public bool IsCodigoBarrasVisible
        {
            get;
            set;
        }
        /// <summary>
        /// posicion is 1-based and the mask must already be set; a position past the end leaves the
        /// mask unchanged. Example: mask "12?4", posicion 3, digito "7" gives "1274".
        /// </summary>
        public void SetDigitoMascara(short posicion, string digito)
        {
            if (this.mascara.Length >= posicion)
            {
                // Remove and Insert each go through the setter, so a single change can raise two
                // notifications and marks the entity modified.
                this.Mascara = this.mascara.Remove(posicion - 1, 1);
                this.Mascara = mascara.Insert(posicion - 1, digito);
            }
        }
        public string GetMascaraNormalizadaEAN13()
        {
            // A longer mask keeps its first 12 characters plus '?'. A shorter one has each '?'
            // turned into a space and is padded by FillTextWithCharacterRight towards 13
            // characters.
            if (this.mascara == null || this.mascara.Length == 0)
                this.Mascara = HelperString.FillTextWithCharacter("?", " ", 13);
            else if (this.mascara.Length > 13)
                this.Mascara = this.mascara.Substring(0, 12) + "?";
            else if (this.mascara.Length < 13)
            {
                this.Mascara = this.Mascara.Replace('?', ' ');
                this.Mascara = HelperString.FillTextWithCharacterRight(this.mascara, " ", 13);
            }
            // The thirteenth character is then set to '?' if it is not one already, replacing
            // whatever input or padding was there.
            if (this.mascara[12] != '?')
                this.Mascara = this.mascara.Substring(0, 12) + "?";

            return this.mascara;
        }
        /// <summary>
        /// Same steps as the EAN-13 version with length 14, with the '?' placed at position 14.
        /// </summary>
        public string GetMascaraNormalizadaGTIN14()
        {
            if (this.mascara == null || this.mascara.Length == 0)
                this.Mascara = HelperString.FillTextWithCharacter("?", " ", 14);
            else if (this.mascara.Length > 14)
                this.Mascara = this.mascara.Substring(0, 13) + "?";
            else if (this.mascara.Length < 14)
            {
                this.Mascara = this.Mascara.Replace('?', ' ');
                this.Mascara = HelperString.FillTextWithCharacterRight(this.mascara, " ", 14);
            }
            if (this.mascara[13] != '?')
                this.Mascara = this.mascara.Substring(0, 13) + "?";

            return this.mascara;
        }
        /// <summary>
        /// Cut or padded to 30 characters like the other methods, but no trailing '?' is forced.
        /// This half returns characters 1 to 15, and Parte2 returns characters 16 to 30 of the same
        /// normalised mask.
        /// </summary>
        public string GetMascaraNormalizadaCODE128_Parte1()
        {
            if (this.mascara == null || this.mascara.Length == 0)
                this.Mascara = HelperString.FillTextWithCharacter("", " ", 30);
            else if (this.mascara.Length > 30)
                this.Mascara = this.mascara.Substring(0, 30);
            else if (this.mascara.Length < 30)
            {
                this.Mascara = this.Mascara.Replace('?', ' ');
                this.Mascara = HelperString.FillTextWithCharacterRight(this.mascara, " ", 30);
            }
            return this.mascara.Substring(0, 15);
        }
        public string GetMascaraNormalizadaCODE128_Parte2()
        {
            if (this.mascara == null || this.mascara.Length == 0)
                this.Mascara = HelperString.FillTextWithCharacter("", " ", 30);
            else if (this.mascara.Length > 30)
                this.Mascara = this.mascara.Substring(0, 30);
            else if (this.mascara.Length < 30)
            {
                this.Mascara = this.Mascara.Replace('?', ' ');
                this.Mascara = HelperString.FillTextWithCharacterRight(this.mascara, " ", 30);
            }
            // Runs the same normalisation again, so calling both halves in either order reads one
            // consistent 30-character mask.
            return this.mascara.Substring(15, 15);
        }

        /// <summary>
        /// EAN-13 maps to EAN13, CODE-128 to CODE128 and GTIN-14 to ITF14; EAN-128 and any other or
        /// null Tipo give UNSPECIFIED.
        /// </summary>
        public BarcodeLib.BarcodeType GetBarcodeType()
        {
            switch (this.Tipo)
            {
                case ConfigCodigoBarras.EAN_13:
                    return BarcodeLib.BarcodeType.EAN13;
                case ConfigCodigoBarras.CODE_128:
                    return BarcodeLib.BarcodeType.CODE128;
                case ConfigCodigoBarras.GTIN_14:
                    return BarcodeLib.BarcodeType.ITF14;
                case ConfigCodigoBarras.EAN_128:
                    return BarcodeLib.BarcodeType.UNSPECIFIED;
                default:
                    return BarcodeLib.BarcodeType.UNSPECIFIED;
            }
        }
    }
}
