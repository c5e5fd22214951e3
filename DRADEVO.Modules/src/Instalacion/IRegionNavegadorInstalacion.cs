/*
 * Installation navigator that raises an event when help, next, previous or cancel is chosen;
 * unlike the page regions, it does not extend IRegion.
 */
using System;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionNavegadorInstalacion
    {
        event EventHandler<OpcionNavegacionEventArgs> OnOpcionSeleccionada;
    }

    public enum OpcionNavegacion
    {
        Ayuda,
        Siguiente,
        Anterior,
        Cancelar
    }
}
