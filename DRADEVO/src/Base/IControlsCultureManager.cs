/*
 * Applies a culture by its code, and can optionally apply it to the keyboard as well.
 */
namespace DRADEVO.Base
{
    public interface IControlsCultureManager
    {
        void SetCurrentCulture(string codigoCultura, bool aplicarCulturaTeclado);
    }
}
