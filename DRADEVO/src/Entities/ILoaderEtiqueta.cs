/*
 * Saves or loads a label template, each call taking an isOnline flag.
 */
using System;

namespace DRADEVO.Entities
{
    public interface ILoaderEtiqueta
    {
        void Guardar(IPlantillaEtiqueta plantilla, Boolean isOnline);

        void Cargar(IPlantillaEtiqueta plantilla, Boolean isOnline);
    }
}
