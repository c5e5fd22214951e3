using System;
using System.Collections.Generic;

namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Interfaz a implementar en la clase que quiera utilizarse como fuente de datos de un informe
    /// </summary>
    public interface ISourceInforme
    {
        /// <summary>
        /// Colección de datos 
        /// </summary>
        IEnumerable<Object> Data { get; }
    }
}
