/*
 * Exposes the languages and countries available for selection, together with the file service for
 * globalization data.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelGlobalization
    {
        List<Idioma> IdiomasDisponibles { get; }
        List<Pais> PaisesDisponibles { get; }

        IGlobalizationFileService FileService { get; }
    }
}
