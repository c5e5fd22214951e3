/*
 * Installation region holding the demo-data model; InicializarDatosDemo receives a list of Familia
 * entities to initialize the demo data from.
 */
using System.Collections.Generic;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;

namespace DRADEVO.Modules.Instalacion
{
    public interface IRegionInicializacionDatosDemo : IRegion
    {
        IModelInicializacionDatosDemo ModelInicializacionDatosDemo { get; }

        void InicializarDatosDemo(IList<Familia> familias);
    }
}
