using System;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Teclado de pantalla que avisa de cada tecla pulsada.
    /// </summary>
    public interface IVirtualKeyboard
    {
        event EventHandler<TeclaPulsadaEventArgs> OnTeclaPulsada;
    }

    /// <summary>
    /// Control de entrada que da formato a su texto al confirmar la edición.
    /// </summary>
    public interface IInputTeclado
    {
        void FormatText();
    }

    public interface IToolBar
    {
    }

    public interface IToolBarDouble
    {
    }

    public interface IPaginador
    {
    }

    public interface IPaginadorVirtualViewer
    {
    }

    public interface IVirtualViewerDragDrop
    {
    }
}
