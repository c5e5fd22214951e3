namespace DRADEVO.Base
{
    /// <summary>
    /// Referencia (código alternativo, PLU) de un artículo en una sección. Cambiar la referencia
    /// marca la entidad como modificada.
    /// </summary>
    public class ArticuloReferencia : Entidad
    {
        public ArticuloReferencia()
        {
        }

        public ArticuloReferencia(string referencia)
        {
            this.referencia = referencia;
        }

        public int IdArticulo { get; set; }

        public int IdSeccion { get; set; }

        private string referencia;
        public string Referencia
        {
            get { return referencia; }
            set
            {
                if (referencia != value)
                {
                    referencia = value;
                    IsModified = true;
                    SendPropertyChanged("Referencia");
                }
            }
        }
    }
}
