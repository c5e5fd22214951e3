/*
 * Keeps a WPF panel in step with a label template. Build adds the grid and any template elements
 * not yet drawn, and resizes and repositions those already drawn. ElementsCanvas maps each
 * element's Indice to its visual, and negative keys are reserved: -2 holds the grid, and -3 is
 * removed in preview mode. Visuals come from ElementsFactory. The update path assumes each visual
 * is a Border whose Child Canvas holds four selection ellipses at indexes 0 to 3 and, at index 4,
 * a Border wrapping the shape itself. EliminarElemento and Limpiar remove visuals from the panel
 * and the dictionary together.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Shapes;
using DRADEVO.Entities;
using System.Windows.Media;
using BarcodeLib;
using System;
using DRADEVO.Base.Informes;

namespace DRADEVO.Base
{
    public class GraphicElementsBuilder
    {
        private ElementsFactory factory;
        /// <summary>
        /// Uniform margin handed to the factory for every element.
        /// </summary>
        public const double MARGEN_ELEMENTOS = 0;

        private List<GuiaVerticalEtiqueta> guiasV;
        private List<GuiaHorizontalEtiqueta> guiasH;
        private Panel mainPanel;

        private IPlantillaEtiqueta plantilla;

        /// <summary>
        /// The dictionary starts empty, so the first Build creates a visual for every visible
        /// template element.
        /// </summary>
        public GraphicElementsBuilder(Panel mainPanel, IPlantillaEtiqueta plantilla)
        {
            this.mainPanel = mainPanel;
            this.plantilla = plantilla;

            this.MargenElementos = new Thickness(MARGEN_ELEMENTOS);
            this.ElementosCanvas = new Dictionary<long, FrameworkElement>();

            factory = new ElementsFactory(this.MargenElementos, plantilla);
        }

        public GraphicElementsBuilder(List<GuiaVerticalEtiqueta> guiasV, List<DRADEVO.Entities.GuiaHorizontalEtiqueta> guiasH, Panel mainPanel, IPlantillaEtiqueta plantilla)
            : this(mainPanel, plantilla)
        {
            this.guiasV = guiasV;
            this.guiasH = guiasH;
        }

        public Dictionary<long, FrameworkElement> ElementosCanvas { get; set; }

        public Thickness MargenElementos { get; private set; }

        public bool IsVistaPreliminar { get; set; }
        public Brush ColorSeleccion { get; set; }
        public double Escala { get; set; }

        /// <summary>
        /// Reads false when no grid has been drawn, and setting it does nothing in that case.
        /// Collapsed hides the grid without removing it.
        /// </summary>
        public bool IsCuadriculaVisible
        {
            get
            {
                return ElementosCanvas.ContainsKey(-2) && ElementosCanvas[-2].Visibility == Visibility.Visible;
            }
            set
            {
                if (ElementosCanvas.ContainsKey(-2))
                    ElementosCanvas[-2].Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public void Build()
        {
            // When the template asks for a refresh, the old grid is dropped so that the block
            // below builds a new one with the current template and scale.
            if (plantilla.EsNecesarioRefrescarCuadricula)
            {
                if (ElementosCanvas.ContainsKey(-2))
                {
                    mainPanel.Children.Remove(ElementosCanvas[-2]);
                    ElementosCanvas.Remove(-2);
                }
            }

            // A grid is drawn only outside preview mode and when SizeCuadricula is above 1, so a
            // size of 0 or 1 draws none. Z-index 0 keeps it under shapes (1) and text, barcodes
            // and images (2), and because it ignores hit tests, clicks reach the elements.
            if (!ElementosCanvas.ContainsKey(-2) && !IsVistaPreliminar && plantilla.SizeCuadricula > 1)
            {
                Cuadricula cuadricula = new Cuadricula();
                cuadricula.Plantilla = plantilla;
                cuadricula.IsHitTestVisible = false;
                cuadricula.Escala = Escala;

                Canvas.SetLeft(cuadricula, 0);
                Canvas.SetTop(cuadricula, 0);
                Panel.SetZIndex(cuadricula, 0);
                ElementosCanvas.Add(-2, cuadricula);
                mainPanel.Children.Add(cuadricula);
            }

            if (IsVistaPreliminar && ElementosCanvas.ContainsKey(-3))
            {
                mainPanel.Children.Remove(ElementosCanvas[-3]);
                ElementosCanvas.Remove(-3);
            }

            BuildElementos();
        }

        private void BuildElementos()
        {
            if (plantilla == null) return;

            List<IElementoEtiqueta> elementosEliminar = new List<IElementoEtiqueta>();

            // Añadimos los elementos que no estan aun en el canvas
            foreach (var elemento in plantilla.Elementos)
            {
                // The rotation flag is cleared while this element is handled and restored at the
                // end of the pass. When a hidden barcode is skipped, it is restored before the
                // skip.
                bool isGirado = elemento.IsElementoRotado;

                if (elemento.IsElementoRotado)
                    elemento.IsElementoRotado = false;

                if (ElementosCanvas.ContainsKey(elemento.Indice))
                {
                    // Solo se actualizan las posiciones y dimensiones
                    FrameworkElement fe = ElementosCanvas[elemento.Indice];
                    // Child 4 is the Border that wraps the actual shape; children 0 to 3 are the
                    // selection ellipses.
                    Border border = (((fe as Border).Child as Canvas).Children[4]) as Border;

                    // Actualizar ancho y alto de los elementos
                    if (isGirado && elemento.Tipo == TipoElementoEtiqueta.CodigoBarras)
                    {
                        if (!elemento.IsRotacionAplicada)
                        {
                            border.Width = elemento.Height;
                            border.Height = elemento.Width;
                            elemento.Height = border.Height;
                            elemento.Width = border.Width;
                            elemento.IsRotacionAplicada = true;

                        }
                        else
                        {
                            border.Width = elemento.Width;
                            border.Height = elemento.Height;
                        }
                    }
                    else
                    {
                        if ((elemento.IsRotacionAplicada && elemento.Tipo == TipoElementoEtiqueta.CodigoBarras))
                        {
                            border.Width = elemento.Height;
                            border.Height = elemento.Width;
                            elemento.Height = border.Height;
                            elemento.Width = border.Width;
                            elemento.IsRotacionAplicada = false;
                        }
                        else
                        {
                            border.Width = elemento.Width;
                            border.Height = elemento.Height;
                        }
                    }

                    // The four selection ellipses are repositioned from the element's current
                    // geometry.
                    factory.SetPosicionElipseSeleccion(((fe as Border).Child as Canvas).Children[0] as
                                                       System.Windows.Shapes.Ellipse, elemento);
                    factory.SetPosicionElipseSeleccion(((fe as Border).Child as Canvas).Children[1] as
                                                       System.Windows.Shapes.Ellipse, elemento);
                    factory.SetPosicionElipseSeleccion(((fe as Border).Child as Canvas).Children[2] as
                                                       System.Windows.Shapes.Ellipse, elemento);
                    factory.SetPosicionElipseSeleccion(((fe as Border).Child as Canvas).Children[3] as
                                                       System.Windows.Shapes.Ellipse, elemento);

                    // Canvas.Left and Canvas.Top only take effect when mainPanel is a Canvas.
                    Canvas.SetLeft(fe, elemento.Posicion.X);
                    Canvas.SetTop(fe, elemento.Posicion.Y);

                    if (elemento.Tipo == TipoElementoEtiqueta.LineaVertical ||
                        elemento.Tipo == TipoElementoEtiqueta.LineaHorizontal)
                    {
                        factory.SetDimensionesLinea(elemento.Tipo, (Line)border.Child, elemento);
                    }
                    else if (elemento.Tipo == TipoElementoEtiqueta.Elipse)
                    {
                        (border.Child as Ellipse).Width = elemento.Width;
                        (border.Child as Ellipse).Height = elemento.Height;
                    }
                    else if (elemento.Tipo == TipoElementoEtiqueta.Rectangulo)
                    {
                        (border.Child as Rectangle).Width = elemento.Width;
                        (border.Child as Rectangle).Height = elemento.Height;
                    }
                    else if (elemento.Tipo == TipoElementoEtiqueta.CodigoBarras)
                    {
                        if (elemento.ConfigCodigoBarras != null)
                        {
                            // An empty value is filled with as many zeros as the mask has
                            // characters (13 for a 13-character mask) so the control has something
                            // to draw. An unknown type name leaves the previous type in place.
                            switch (elemento.ConfigCodigoBarras.Tipo)
                            {
                                case "EAN-13":
                                    (border.Child as BarcodeControl).Type = BarcodeType.EAN13;
                                    if (string.IsNullOrEmpty(elemento.Valor))
                                        (border.Child as BarcodeControl).ValueToEncode = HelperString.Repeat("0", elemento.ConfigCodigoBarras.Mascara.Length);
                                    break;
                                case "CODE-128":
                                    (border.Child as BarcodeControl).Type = BarcodeType.CODE128;
                                    if (string.IsNullOrEmpty(elemento.Valor))
                                        (border.Child as BarcodeControl).ValueToEncode = HelperString.Repeat("0", elemento.ConfigCodigoBarras.Mascara.Length);
                                    break;
                                case "GTIN-14":
                                    (border.Child as BarcodeControl).Type = BarcodeType.ITF14;
                                    if (string.IsNullOrEmpty(elemento.Valor))
                                        (border.Child as BarcodeControl).ValueToEncode = HelperString.Repeat("0", elemento.ConfigCodigoBarras.Mascara.Length);
                                    break;
                            }
                        }
                        else
                            (border.Child as BarcodeControl).Type = BarcodeType.EAN13;
                        (border.Child as BarcodeControl).InvalidateVisual();
                    }
                }
                else
                {
                    // A new element gets a z-index of 1 for shapes or 2 for text, barcodes and
                    // images, so text stays above shapes.
                    FrameworkElement fe = null;
                    switch (elemento.Tipo)
                    {
                        case TipoElementoEtiqueta.LineaVertical:
                        case TipoElementoEtiqueta.LineaHorizontal:
                            fe = factory.GetLinea(elemento, ColorSeleccion);
                            Panel.SetZIndex(fe, 1);
                            break;
                        case TipoElementoEtiqueta.Elipse:
                            fe = factory.GetElipse(elemento, ColorSeleccion);
                            Panel.SetZIndex(fe, 1);
                            break;
                        case TipoElementoEtiqueta.Rectangulo:
                            fe = factory.GetRectangulo(elemento, ColorSeleccion);
                            Panel.SetZIndex(fe, 1);
                            break;
                        case TipoElementoEtiqueta.Label:
                        case TipoElementoEtiqueta.Campo:
                            fe = factory.GetLabelTexto(elemento, ColorSeleccion, this.IsVistaPreliminar);
                            Panel.SetZIndex(fe, 2);
                            break;
                        case TipoElementoEtiqueta.CodigoBarras:
                            // A barcode with no config, or one marked not visible, gets no visual
                            // and no dictionary entry, so each Build checks it again.
                            if (elemento.ConfigCodigoBarras == null || !elemento.ConfigCodigoBarras.IsCodigoBarrasVisible)
                            {
                                elemento.IsElementoRotado = isGirado;
                                continue;
                            }
                            fe = factory.GetCodigoBarras(elemento, ColorSeleccion, this.IsVistaPreliminar);
                            Panel.SetZIndex(fe, 2);
                            break;
                        case TipoElementoEtiqueta.Imagen:
                            fe = factory.GetImagen(elemento, ColorSeleccion);
                            Panel.SetZIndex(fe, 2);
                            break;
                    }
                    mainPanel.Children.Add(fe);
                    ElementosCanvas.Add(elemento.Indice, fe);
                }

                if (isGirado)
                    elemento.IsElementoRotado = true;
            }

            // Elementos Eliminados
            foreach (var elemento in elementosEliminar)
            {
                EliminarElemento(elemento.Indice);
                plantilla.Elementos.Remove((ElementoEtiqueta)elemento);
            }
        }

        /// <summary>
        /// An unknown id is ignored. The reserved grid key -2 can also be removed this way.
        /// </summary>
        public void EliminarElemento(long id)
        {
            if (ElementosCanvas.ContainsKey(id))
            {
                mainPanel.Children.Remove(ElementosCanvas[id]);
                ElementosCanvas.Remove(id);
            }

        }

        public void Limpiar()
        {
            // Removes every child of the panel, including the grid and any child not added through
            // this class. The next Build recreates everything.
            mainPanel.Children.Clear();
            ElementosCanvas.Clear();
        }

        /// <summary>
        /// Pushes the current Escala into the existing grid and redraws it without a rebuild; does
        /// nothing when no grid exists.
        /// </summary>
        public void RefrescarCuadricula()
        {
            if (ElementosCanvas.ContainsKey(-2))
            {
                (ElementosCanvas[-2] as Cuadricula).Escala = Escala;
                ElementosCanvas[-2].InvalidateVisual();
            }
        }
    }
}
