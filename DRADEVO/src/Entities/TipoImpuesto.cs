/*
 * Tax type entity with an id, a description, a percentage and an AplicarSobreAcumulado flag. Each
 * setter acts only when the value actually changes, and then sets IsModified and raises a change
 * notification.
 */
namespace DRADEVO.Entities
{
    public class TipoImpuesto : Base.Entidad
    {
        #region Campos

        private string descripcion;
        private decimal porcentaje;
        private bool aplicarSobreAcumulado;
        #endregion

        #region Propiedades

        public int IdTipoImpuesto { get; set; }

        public string Descripcion
        {
            get
            {
                return descripcion;
            }
            set
            {
                if (descripcion != value)
                {
                    descripcion = value;
                    IsModified = true;
                    SendPropertyChanged("Descripcion");
                }
            }
        }

        public decimal Porcentaje
        {
            get
            {
                return porcentaje;
            }
            set
            {
                if (porcentaje != value)
                {
                    porcentaje = value;
                    IsModified = true;
                    // PorcentajeAsString is computed from Porcentaje, so it is notified as well.
                    // For a Porcentaje of 21 it reads "21.000 %", using the current culture's
                    // decimal separator.
                    SendPropertyChanged("PorcentajeAsString");
                    SendPropertyChanged("Porcentaje");
                }
            }
        }

        public string PorcentajeAsString
        {
            get { return this.Porcentaje.ToString("######0.000") + " %"; }
        }

        public bool AplicarSobreAcumulado
        {
            get
            {
                return aplicarSobreAcumulado;
            }
            set
            {
                if (aplicarSobreAcumulado != value)
                {
                    aplicarSobreAcumulado = value;
                    IsModified = true;
                    SendPropertyChanged("AplicarSobreAcumulado");
                }
            }
        }

        public bool IsEmpty
        {
            get
            {
                // True only when the description is null or empty and the percentage is zero.
                // IdTipoImpuesto and AplicarSobreAcumulado are not checked, so a record with only
                // the flag set still counts as empty.
                return string.IsNullOrEmpty(this.descripcion) && this.Porcentaje == (decimal)0.0;
            }
        }

        #endregion
    }
}
