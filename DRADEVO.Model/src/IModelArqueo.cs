/*
 * Contract that pairs a LoadCurrentArqueo method with a read-only CurrentArqueo property of type
 * Arqueo.
 */
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelArqueo
    {
        void LoadCurrentArqueo();
        Arqueo CurrentArqueo { get; }
    }
}
