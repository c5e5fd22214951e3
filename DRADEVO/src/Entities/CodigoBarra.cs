/*
 * Entity that holds a barcode string in Codigo and a second value in OldCodigo. The string
 * constructor sets both to the same value, while the parameterless constructor leaves both null.
 * Assigning a different value to either property marks the entity modified and raises
 * PropertyChanged for it. Assigning an equal value changes nothing and raises no notification.
 */
namespace DRADEVO.Entities
{
    public class CodigoBarra : DRADEVO.Base.Entidad
    {
        private string codigo;
        private string oldCodigo;

        public CodigoBarra()
            : base()
        {
        }

        public CodigoBarra(string codigo)
            : base()
        {
            this.codigo = codigo;
            this.oldCodigo = codigo;
        }

        public string Codigo
        {
            get { return codigo; }
            set
            {
                if (codigo != value)
                {
                    codigo = value;
                    this.IsModified = true;
                    SendPropertyChanged("Codigo");
                }
            }
        }

        public string OldCodigo
        {
            get { return oldCodigo; }
            set
            {
                if (oldCodigo != value)
                {
                    oldCodigo = value;
                    this.IsModified = true;
                    SendPropertyChanged("OldCodigo");
                }
            }
        }

    }
}
