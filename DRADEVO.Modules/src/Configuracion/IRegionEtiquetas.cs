/*
 * Describes the labels region, with an initializer and a close event.
 */
using System;
using DRADEVO.Base;

namespace DRADEVO.Modules.Configuracion
{
    public interface IRegionEtiquetas
    {
        void Inicializar();

        event EventHandler OnClosed;
    }
}
