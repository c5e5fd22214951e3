/*
 * Represents one field of a FichaTrazabilidad, with its value held in three typed slots: text
 * (Valor), number (ValorNumerico) and date (ValorFecha). TipoCampo selects which slot is
 * meaningful: 1 and 4 use text, 2 the number and 3 the date, with 4 also flagged as lookup. Label
 * builds a display string from the active slot and writes back only for the text types.
 * ConvertValorToTipoCampo and ConvertTipoCampoToValor copy a value between the text slot and the
 * typed slot. Value setters mark the entity modified and raise property-changed notifications,
 * which the owning FichaTrazabilidad listens to.
 */
using System;
using DRADEVO.Recursos;

namespace DRADEVO.Entities
{
    public class CampoFichaTrazabilidad : DRADEVO.Base.EntidadSeleccionable
    {
        /// <summary>
        /// A new field starts as type 1, so it behaves as a text field until TipoCampo is set.
        /// </summary>
        short tipoCampo = 1;
        string valor;
        decimal valorNumerico;
        DateTime valorFecha;

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        string filtroLookUp = "";

        public int IdCampoFicha
        {
            get;
            set;
        }

        public int IdFicha
        {
            get;
            set;
        }

        public int IdCampoTipoFicha
        {
            get;
            set;
        }

        public string Descripcion
        {
            get;
            set;
        }

        public short TipoCampo
        {
            get
            {
                return tipoCampo;
            }
            set
            {
                // Label, IsTipoCampoLookUp and IsReadOnly are all derived from the type, so
                // bindings on them are refreshed whenever the type actually changes.
                if (tipoCampo != value)
                {
                    tipoCampo = value;

                    SendPropertyChanged("Label");
                    SendPropertyChanged("IsTipoCampoLookUp");
                    SendPropertyChanged("IsReadOnly");
                    SendPropertyChanged("TipoCampo");
                }
            }
        }

        public int IdLookUp
        {
            get;
            set;
        }

        public bool IsTipoCampoLookUp
        {
            get
            {
                return TipoCampo == 4;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // Only date fields (type 3) report read-only, and the Label setter below also
                // ignores writes for them.
                return tipoCampo == 3;
            }
        }

        public string Label
        {
            get
            {
                string result = "";

                // Types outside 1 to 4 leave the result empty. For type 2, 12.50 shows as "12.5"
                // and 3.14159 rounds to "3.1416". A date still at DateTime.MinValue shows as empty
                // instead of a formatted date.
                switch (tipoCampo)
                {
                    case 1:
                    case 4:

                        result = Valor;
                        break;

                    case 3:

                        if (ValorFecha != DateTime.MinValue)
                        {
                            result = ValorFecha.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
                        }
                        break;

                    case 2:

                        result = ValorNumerico.ToString("############0.####");
                        break;
                }

                return result;
            }
            set
            {
                // Writes for number (2) and date (3) fields, or for unknown types, are silently
                // dropped.
                switch (tipoCampo)
                {
                    case 1:
                    case 4:

                        Valor = value;
                        break;
                }
            }
        }

        public string Valor
        {
            get
            {
                return valor;
            }
            set
            {
                // Only a real change marks the entity modified; Label is notified too, since it
                // shows Valor for text and lookup types.
                if (valor != value)
                {
                    valor = value;

                    IsModified = true;

                    SendPropertyChanged("Label");
                    SendPropertyChanged("Valor");
                }
            }
        }

        public decimal ValorNumerico
        {
            get
            {
                return valorNumerico;
            }
            set
            {
                // An actual change sets IsModified, which the owning record picks up through the
                // notification.
                if (valorNumerico != value)
                {
                    valorNumerico = value;

                    IsModified = true;

                    SendPropertyChanged("ValorNumerico");
                }
            }
        }

        public DateTime ValorFecha
        {
            get
            {
                return valorFecha;
            }
            set
            {
                if (valorFecha != value)
                {
                    valorFecha = value;

                    IsModified = true;

                    SendPropertyChanged("Label");
                    SendPropertyChanged("ValorFecha");
                }
            }
        }

        /// <summary>
        /// Parses the text slot into the typed slot for number and date fields; types 1 and 4
        /// already live in Valor, so nothing happens for them. Because the assignment goes through
        /// the property setters, a parsed value that differs also sets IsModified.
        /// </summary>
        public void ConvertValorToTipoCampo()
        {
            switch (TipoCampo)
            {
                case 2:

                    ValorNumerico = DRADEVO.Base.HelperString.ConvertToDecimal(valor);
                    break;

                case 3:


                    ValorFecha = ConvertStringToFecha(Valor);
                    break;
            }
        }

        public void ConvertTipoCampoToValor()
        {
            switch (TipoCampo)
            {
                case 3:

                    // A date at MinValue becomes a null Valor.
                    Valor = ConvertFechaToString(ValorFecha);
                    break;

                case 2:

                    // Uses decimal.ToString() with no format, so the current culture decides the
                    // separator.
                    Valor = ValorNumerico.ToString();
                    break;
            }
        }

        /// <summary>
        /// Expects slash-separated parts taken as day, month and year, in that order. Empty parts
        /// are dropped, so doubled slashes collapse. A wrong part count, non-numeric text or an
        /// out-of-range day or month all yield DateTime.MinValue instead of throwing.
        /// </summary>
        private DateTime ConvertStringToFecha(string fecha)
        {
            DateTime result = DateTime.MinValue;

            if (!string.IsNullOrEmpty(fecha))
            {
                string[] partes = fecha.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                if (partes != null && partes.Length == 3)
                {
                    try
                    {
                        result = new DateTime(int.Parse(partes[2]), int.Parse(partes[1]), int.Parse(partes[0]));
                    }
                    catch
                    {
                        result = DateTime.MinValue;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The inverse of ConvertStringToFecha: day and month are padded with "0" to two characters
        /// and joined with the year using slashes. MinValue returns null, meaning no date.
        /// </summary>
        private string ConvertFechaToString(DateTime fecha)
        {
            if (fecha != DateTime.MinValue)
            {
                string result = DRADEVO.Base.HelperString.FillTextWithCharacter(fecha.Day.ToString(), "0", 2);
                result += "/" + DRADEVO.Base.HelperString.FillTextWithCharacter(fecha.Month.ToString(), "0", 2);
                result += "/" + fecha.Year.ToString();

                return result;

            }
            return null;
        }

        public string FiltroLookUp
        {
            get
            {
                return filtroLookUp;
            }
            set
            {
                // On a real change, listeners to OnFiltroLookUpChanged are notified before the
                // property-changed notification.
                if (filtroLookUp != value)
                {
                    filtroLookUp = value;

                    SendOnFiltroLookUpChanged();
                    SendPropertyChanged("FiltroLookUp");
                }
            }
        }

        public event EventHandler<EventArgs> OnFiltroLookUpChanged;

        private void SendOnFiltroLookUpChanged()
        {
            if (OnFiltroLookUpChanged != null)
                OnFiltroLookUpChanged(this, new EventArgs());
        }
    }
}
