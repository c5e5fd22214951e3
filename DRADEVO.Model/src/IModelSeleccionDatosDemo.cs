/*
 * Declares choosing demo families. GrupoFamilias lists group names, GetFamilias returns the
 * families of one group and GetFamiliasSeleccionadas returns the picked ones.
 */
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public interface IModelSeleccionDatosDemo
    {
        List<string> GrupoFamilias { get; }

        void Inicializar();

        List<Familia> GetFamilias(string grupoFamilias);

        List<Familia> GetFamiliasSeleccionadas();
    }

}
