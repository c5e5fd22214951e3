/*
 * Describes one element placed on a label template: its kind and content (text, field, line,
 * barcode, shape or image), grid position and span, size, font, alignment, rotation and line
 * settings, and the WPF element that draws it.
 */
using System;
using System.Globalization;
using System.Windows;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    public interface IElementoEtiqueta
    {
        Int32 IdElemento { get; set; }

        Int64 Indice { get; set; }

        Int64 IdCampoDisponible { get; set; }
        
        String Valor { get; set; }

        TipoElementoEtiqueta Tipo { get; set; }

        TipoFormatoNumerico Formato { get; set; }

        Int32 SpanColumnas { get; set; }

        Int32 SpanFilas { get; set; }
        
        Double Width { get; set; }
        
        Double Height { get; set; }
        
        String FontFamily { get; set; }
        
        Double FontSize { get; set; }
        
        Boolean IsBold { get; set; }

        Boolean IsCursiva { get; set; }
        
        TextAlignment TextAlignment { get; set; }
        
        VerticalAlignment VerticalAlignment { get; set; }

        Double Rotacion { get; set; }
                
        Boolean IsElementoRotado { get; set; }
        
        Boolean IsRotacionAplicada { get; set; }
        
        Boolean IsLabelCodigoBarrasVisible { get; set; }

        Boolean IsSelected { get; set; }

        Double GrosorLinea { get; set; }
        
        Double Radius { get; set; }
        
        /// <summary>
        /// A DateTimeFormatInfo rather than a pattern string, so it carries the culture's names and
        /// date patterns.
        /// </summary>
        DateTimeFormatInfo FormatoFecha { get; set; }

        PuntoCuadricula Posicion { get; set; }

        /// <summary>
        /// Holds a WPF element, so an implementation is tied to the UI thread that created that
        /// element.
        /// </summary>
        FrameworkElement FrameworkElement { get; set; }

        ConfigCodigoBarras ConfigCodigoBarras { get; set; }
    }
}
