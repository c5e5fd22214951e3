using DRADEVO.Base;

namespace DRADEVO.Modules
{
    /// <summary>
    /// On-screen keyboard whose alphabetic layout can be shown or disabled.
    /// </summary>
    public interface IRegionTeclado
    {
        bool IsRegionVisible { get; set; }
        void ShowTecladoAlfabetico(bool value);
        void SetTecladoAlfabeticoEnabled(bool enabled);

        event NotificacionTecladoEventHandler OnNotificacionTeclado;
    }
}
