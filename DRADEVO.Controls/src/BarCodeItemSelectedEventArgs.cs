using System;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Evento que se envia cuando se ha seleccionado un <see cref="BarCodeItem"/>
    /// </summary>
    public class BarCodeItemSelectedEventArgs : EventArgs
    {
     
        /// <summary>
        /// Inicializa instancia de la clase
        /// </summary>
        /// <param name="position">Posición del item en el codigo de barras</param>
        /// <param name="content">contenido del item en el codigo de barras</param>
        public BarCodeItemSelectedEventArgs(short position,char content)
        {
            // Position follows BarCodeItem.Position, which counts from the designer's MinPosition,
            // not from zero. Content is the first character of LabelValue.
            Position = position;
            Content = content;
        }

        /// <summary>
        /// Posicion del item en el codigo de barras
        /// </summary>
        public short Position {get; private set;}

        /// <summary>
        /// Contenido del item en el codigo de barras
        /// </summary>
        public char  Content { get; private set; }
    }
}
