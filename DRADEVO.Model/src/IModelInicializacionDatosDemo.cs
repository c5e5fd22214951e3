/*
 * Adds demo-data initialization to the base contract, with an async start and a direct insert,
 * both taking the chosen families.
 */
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelInicializacionDatosDemo : IModelInicializacionBase
    {
        void InicializarAsync(IList<Entities.Familia> familias);

        void InsertarArticulosDemostracion(IList<Entities.Familia> familias);
    }
}
