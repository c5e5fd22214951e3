/*
 * Contract for the sale display controller, which shows it at a point, hides it, fades it in and
 * out, and forwards keyboard input. It reports whether price or units are being edited and raises
 * OnDisplayValuesChanged.
 */
using System;
using System.Windows;
using DRADEVO.Controls;
using DRADEVO.Base;
using DRADEVO.Model;
using DRADEVO.Entities;
using EPELSA;

namespace DRADEVO.Modules.Venta
{
    public interface IControllerDisplay
    {
        IDisplay Display { get; }
        DisplayEditType TipoEdicion { get; }

        void Show(Point position);
        void HideDisplay();

        void HandleKeyboardInput(NotificacionTecladoEventArgs args);

        void FadeIn();
        void FadeOut();

        bool IsCambioPrecioEnabled { get; set; }

        event EventHandler<DisplayEventArgs> OnDisplayValuesChanged;
    }

    public enum DisplayEditType
    {
        None,
        Price,
        Units
    }
}
