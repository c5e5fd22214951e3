namespace DRADEVO.Base
{
    /// <summary>
    /// Valor con su texto para un punto de una gráfica.
    /// </summary>
    public class ValorGrafica : IValorGrafica
    {
        public string Caption { get; set; }
        public decimal Value { get; set; }
    }
}
