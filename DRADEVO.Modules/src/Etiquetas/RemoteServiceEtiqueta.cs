/*
 * Describes a remote service that loads the list of label templates and saves one template.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface RemoteServiceEtiqueta
    {
        List<IPlantillaEtiqueta> Cargar();
        void Guardar(IPlantillaEtiqueta plantilla);
    }
}
