
namespace DRADEVO.Entities
{
    /// <summary>
    /// Valor de una tabla de valores de trazabilidad. IsVisible lo usa el filtro de la ficha.
    /// </summary>
    public class ValorTablaValoresTrazabilidad : DRADEVO.Base.EntidadSeleccionable
    {
        public int IdValorTablaValores { get; set; }

        public int IdTablaValores { get; set; }

        private string valor;
        public string Valor
        {
            get { return valor; }
            set
            {
                if (valor != value)
                {
                    valor = value;
                    IsModified = true;
                    SendPropertyChanged("Valor");
                }
            }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    SendPropertyChanged("IsVisible");
                }
            }
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(Valor); }
        }
    }
}
