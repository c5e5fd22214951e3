/*
 * Contract for the presentation controller. It holds a front and a back view, the current document
 * and article image, a player model and an inactivity control. It shows either the default
 * presentation or one chosen by id on a target screen, can move to another screen, and can be
 * reset or disposed.
 */
using DRADEVO.Entities;
using System;
using System.Windows.Media.Imaging;

namespace DRADEVO.Base
{
    /// <summary>
    /// Permite controlar la comunicación entre los controles del form principal y el form oculto para VideoBoard.
    /// </summary>
    public interface IControllerPresentacion
    {
        IViewPresentacion ViewFront { get; }
        IViewPresentacion ViewBack { get; }
        Documento Documento { get; set; }
        BitmapImage ImagenArticulo { get; set; }
        IReproductorPresentacion Model { get; }
        IControlInactividad ControlInactividad { get; }
        TargetScreen TargetScreen { get; }

        void ShowPresentacionDefecto(TargetScreen screen);
        void ShowPresentacion(Guid idPresentacion, TargetScreen screen);
        void ChangeTargetScreen(TargetScreen newTargetScreen);
        void ActivarControlInactividad(bool activar);
        void Dispose();
        /// <summary>
        /// The flag tells the reset whether the presentation should also be restarted.
        /// </summary>
        void Reset(bool reiniciarPresentacion);

        event EventHandler OnFrontPresentacionCancelada;
    }
}
