/*
 * Holds one parameter value with a display text and a visibility flag; only Valor raises change
 * notification, and it does so on every assignment, even when the value is the same.
 */
namespace DRADEVO.Base.Dispositivos
{
    public class TefParam : NotifyPropertyClass
    {
        private string valor;

        public bool IsVisible { get; set; }
        public string Traduccion { get; set; }

        public string Valor
        {
            get { return valor; }
            set { valor = value; this.SendPropertyChanged("Valor"); }
        }
    }
}
