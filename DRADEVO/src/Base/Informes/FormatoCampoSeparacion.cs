namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Campos de separación, normalmente para datos consecutivos que no queremos separar en líneas
    /// diferentes
    /// </summary>
    public class FormatoCampoSeparacion : FormatoCampo
    {
        /// <summary>
        /// Inicializa una nueva instancia de la clase 
        /// </summary>
        /// <param name="width">Anchura en milímetros</param>
        /// <param name="numEspacios">Número máximo de caracteres (para serie)</param>
        public FormatoCampoSeparacion(double width, int numEspacios)
        {
            this.Width = width;
            this.NumCaracteres = numEspacios;
            // The value and the header title are both numEspacios spaces, for example 3 gives "
            // ". This keeps the header row the same width as the data.
            this.Valor = HelperString.Repeat(" ", numEspacios);
            this.Header.Titulo = this.Valor;
        }
    }
}
