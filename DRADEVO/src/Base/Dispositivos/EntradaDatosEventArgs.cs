using System;
using System.Text;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Argumentos para la funcion de entrada de datos
    /// </summary>
    public class EntradaDatosEventArgs : System.EventArgs
    {
        private String FEntrada;
        private Byte[] FEntradaBytes;

        /// <summary>
        /// Each constructor fills both forms from the one it receives, using the system default
        /// ANSI code page; characters that code page cannot represent may not survive the
        /// conversion.
        /// </summary>
        public EntradaDatosEventArgs(String entrada)
        {
            FEntrada = entrada;
            FEntradaBytes = System.Text.Encoding.Default.GetBytes(entrada);
        }

        public EntradaDatosEventArgs(Byte[] entrada)
        {
            FEntradaBytes = entrada;
            FEntrada = System.Text.Encoding.Default.GetString(entrada);
        }

        /// <summary>
        /// Obtiene o establece la entrada de datos
        /// </summary>
        public String Entrada
        {
            // The setters change only their own field, so after a set Entrada and EntradaBytes may
            // no longer match.
            get { return FEntrada; }
            set { FEntrada = value; }
        }

        /// <summary>
        /// Obtiene o establece la entrada de datos
        /// </summary>
        public Byte[] EntradaBytes
        {
            get { return FEntradaBytes; }
            set { FEntradaBytes = value; }
        }
    }
}
