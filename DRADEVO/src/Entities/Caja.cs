using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Modulo de caja
    /// </summary>
    public class Caja:Entidad
    {
        /// <summary>
        /// Identificador de la caja
        /// </summary>
        public int IdCaja { get; set; }

        /// <summary>
        /// Número de la caja
        /// </summary>
        public int Numero { get; set; }
    }
}
