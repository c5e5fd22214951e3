namespace DRADEVO.Base
{
    /// <summary>
    /// Proporciona un control software para la información recibida de un lector USB con formato tipo teclado.    
    /// 
    /// La entrada hardware siempre llega al form principal, se recibe a través de un evento en el controller 
    /// que a su vez avisa a la aplicación para seguir procesándolo. La aplicación pasa los textos a esta clase, 
    /// que busca caracteres de control para reconstruir un mensaje en su cache interna.
    /// 
    /// Cuando detecta fin de linea (s/ el formato de la entrada) genera un lanza un evento con el cache y lo limpia
    /// a continuación.
    /// </summary>
    public interface IControlTeclado
    {
        /// <summary>
        /// Indica si un control puede procesar información desde el lector o no. 
        /// El que esté a true atenderá los mensajes que lleguen, el resto ni los procesará.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Procesa un nuevo texto que ha sido recibido. 
        /// Comprueba si el texto contiene caracteres de control y, en caso de 
        /// detectar un final de línea, lanza el evento OnTextReceived.
        /// </summary>
        /// <param name="text"></param>
        /// <returns>true si el control puede procesar el texto. false en caso contrario.</returns>
        bool TextReceived(string text);

        /// <summary>
        /// Limpia completamente la cache del control.
        /// </summary>
        void ClearBuffer();
        
        #region Events

        /// <summary>
        /// Carries the text gathered before the line end. In ControlTeclado the cache is cleared
        /// afterwards whether or not a handler exists, and text after that line end is dropped.
        /// </summary>
        event TextInputEventHandler OnTextReceived;

        #endregion
    }
}
