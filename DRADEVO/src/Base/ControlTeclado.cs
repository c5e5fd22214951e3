using System;
using System.Text;

namespace DRADEVO.Base
{
    public class ControlTeclado : IControlTeclado
    {
        #region Events

        public event TextInputEventHandler OnTextReceived;

        #endregion

        #region Miembros Privados

        StringBuilder cache = new StringBuilder();

        #endregion

        #region Propiedades

        public bool IsActive { get; set; }

        #endregion

        #region Miembros Públicos

        /// <summary>
        /// Procesa un nuevo texto que ha sido recibido.
        /// Comprueba si el texto contiene caracteres de control y, en caso de 
        /// detectar un final de línea, lanza el evento OnTextReceived.
        /// </summary>
        /// <param name="text"></param>
        /// <returns>true si el control puede procesar el texto. false en caso contrario.</returns>
        public bool TextReceived(string text)
        {
            // An inactive control drops the text and leaves the cache untouched.
            if (IsActive == false)
                return false;

            // Only the first carriage return counts. Anything after it in the same chunk is
            // discarded. Example: "12" then "34\r5" raises "1234", and "5" is lost.
            if (text.Contains("\r"))
            {
                int posicion = text.IndexOf("\r");
                string textoSincaracteresFinalLinea = text.Substring(0, posicion);

                cache.Append(textoSincaracteresFinalLinea);

                if (OnTextReceived != null)
                {
                    string contenido = cache.ToString();
                    OnTextReceived(this, new TextInputEventArgs(contenido));
                }
                // The cache is reset even when nobody handles the event.
                cache = new StringBuilder();
            }
            else
            {
                cache.Append(text);
            }

            return true;
        }

        #region Métodos de IControlTeclado

        public void ClearBuffer()
        {
            cache = new StringBuilder();
        }

        #endregion

        #endregion
    }
}
