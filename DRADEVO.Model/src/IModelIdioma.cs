/*
 * Declares culture handling: InitializeCulture sets it up, and the Get and Set methods read or
 * change the culture string, with an option to apply it to the keyboard.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelIdioma
    {
        void InitializeCulture();
        bool ExisteFicheroIdiomas { get; }

        string GetCurrentCulture();
        void SetCurrentCulture(string culture, bool aplicarCulturaTeclado);
        Idiomas IdiomasDisponibles { get; }
        Idioma GetCurrentIdioma();
    }

}
