/*
 * Contract bracketed by Inicializar and Finalizar. It exposes language and system-date models,
 * reads and sets the keyboard Idioma, assigns the country from a keyboard culture string, and
 * raises OnConfiguracionFinalizada with ClosedEventArgs.
 */
using System;
using DRADEVO.Base;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelConfiguracionRegional
    {
        IModelIdioma ModelIdioma { get; }
        IModelFechaSistema ModelFechaSistema { get; }

        void Inicializar();
        void Finalizar();

        Idioma GetIdiomaTeclado();
        /// <summary>
        /// Returns a bool, while GetIdiomaTeclado returns the Idioma itself.
        /// </summary>
        bool SetIdiomaTeclado(Idioma idioma);

        void AsignarPaisFromCulturaTeclado( string cultura );

        event EventHandler<ClosedEventArgs> OnConfiguracionFinalizada;
    }
}
