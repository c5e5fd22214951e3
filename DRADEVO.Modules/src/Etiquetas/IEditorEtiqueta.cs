/*
 * Describes a label editor that works on a template. It saves the template, loads it through a
 * template loader and a data loader, and keeps a list of available fields.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Modules.Etiquetas
{
    public interface IEditorEtiqueta
    {
        IPlantillaEtiqueta Plantilla { get; set; }

        void GuardarPlantilla();
        void CargarPlantilla(ILoaderEtiqueta loader, ILoaderDataSourceEtiqueta loaderData);

        List<ICampoDisponible> CamposDisponibles { get; set; }
    }
}
