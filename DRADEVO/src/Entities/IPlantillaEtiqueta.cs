/*
 * A label template: size, margin and grid settings, its list of elements, and loaders for its
 * layout and its data. Elements are added at a grid point, and GetPuntoCuadricula maps a screen
 * Point onto the grid.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public interface IPlantillaEtiqueta
    {
        Int32 Id { get; set; }
        
        String Descripcion { get; set; }

        TipoEtiqueta Tipo { get; set; }

        /// <summary>
        /// Holds concrete ElementoEtiqueta objects rather than IElementoEtiqueta, and AddElemento
        /// returns that same concrete type.
        /// </summary>
        List<ElementoEtiqueta> Elementos { get; set; }

        ILoaderEtiqueta Loader { get; set; }

        ILoaderDataSourceEtiqueta LoaderDataSource { get; set; }

        Double Width { get; set; }
        
        Double Height { get; set; }
        
        Double HeightVisible { get; }

        Double ForwardFeedEnPixeles { get; }
        
        Thickness Margen { get; set; }
        
        Int32 SizeCuadricula { get; set; }

        Int32 ForwardFeed { get; set; }
       
        Boolean IsBackwardFeedEnabled { get; set; }
      
        PuntoCuadricula[] Cuadricula { get; }

        Boolean EsNecesarioRefrescarCuadricula { get; set; }

        Boolean IsModified { get; set; }
        
        ElementoEtiqueta AddElemento(TipoElementoEtiqueta tipo, PuntoCuadricula posicion);

        PuntoCuadricula GetPuntoCuadricula(Point posicion);

        /// <summary>
        /// Clone returns Object, so callers must cast the result to the concrete template type.
        /// </summary>
        Object Clone();
    }
}
