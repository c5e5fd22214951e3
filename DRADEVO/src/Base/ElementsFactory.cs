/*
 * Builds the WPF visuals that represent label elements (text, company logo, barcode, line,
 * ellipse, rectangle) on a design canvas. Each Get method follows the same path: an outer Border
 * placed on the parent Canvas at the element's Posicion holds an inner Canvas with four corner
 * handles from GetElipseSeleccion plus a content Border, and most visual properties are data-bound
 * to the IElementoEtiqueta so edits to the element redraw the visual. The margin and template
 * given to the constructor are shared by every element this instance builds. Each method also
 * stores the content Border in the element's FrameworkElement property and puts the element in the
 * Tag of the visuals, which links the element and its visuals both ways.
 */
using System;
using DRADEVO.Entities;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace DRADEVO.Base
{
    public class ElementsFactory
    {
        /// <summary>
        /// Margin applied to every outer Border; text, image and barcode content is also shrunk by
        /// its horizontal and vertical totals.
        /// </summary>
        private Thickness margenElementos;
        /// <summary>
        /// Passed unchanged to the rotation converter for text and barcode elements.
        /// </summary>
        private IPlantillaEtiqueta plantilla;
        
        /// <summary>
        /// Both values are stored and used by every later Get call, so one factory instance serves
        /// one template and margin setting.
        /// </summary>
        public ElementsFactory(Thickness margenElementos, IPlantillaEtiqueta plantilla)
        {
            this.margenElementos = margenElementos;
            this.plantilla = plantilla;
        }

        /// <summary>
        /// Returns the outer Border, but the element keeps a reference to the inner "borderTxT"
        /// Border instead. The returned Border only lands at Posicion once it is added to a Canvas,
        /// because Canvas.Left and Canvas.Top are read only by a Canvas parent.
        /// </summary>
        public FrameworkElement GetLabelTexto(IElementoEtiqueta elementoEtiqueta, Brush colorSeleccion, bool isVistaPreliminar)
        {
            Border border = new Border();

            Canvas canvasContenedor = new Canvas();
            // The four handles are added before the content, and their ZIndex of 10 against the
            // text's 0 keeps them drawn above it.
            Ellipse elipseIzqSuperior = GetElipseSeleccion(TipoElipse.IzqSuperior, elementoEtiqueta);
            Ellipse elipseIzqInferior = GetElipseSeleccion(TipoElipse.IzqInferior, elementoEtiqueta);
            Ellipse elipseDerSuperior = GetElipseSeleccion(TipoElipse.DerSuperior, elementoEtiqueta);
            Ellipse elipseDerInferior = GetElipseSeleccion(TipoElipse.DerInferior, elementoEtiqueta);
            canvasContenedor.Children.Add(elipseIzqSuperior);
            canvasContenedor.Children.Add(elipseIzqInferior);
            canvasContenedor.Children.Add(elipseDerSuperior);
            canvasContenedor.Children.Add(elipseDerInferior);

            Border borderTexto = new Border();
            // The text, image and barcode methods all give their content Border this same name.
            borderTexto.Name = "borderTxT";

            TextBlock textBlockValor = new TextBlock();
            // ZIndex 0 keeps the text below the handles, which use 10.
            Panel.SetZIndex(textBlockValor, 0);
            // Content size is the element size minus the margins. With Width 100 and Left and
            // Right of 2 each, the text box is 96 wide, and Height works the same way with Top and
            // Bottom.
            borderTexto.Width = elementoEtiqueta.Width - (margenElementos.Left + margenElementos.Right);
            borderTexto.Height = elementoEtiqueta.Height - (margenElementos.Top + margenElementos.Bottom);

            // Only an element whose IdCampoDisponible equals 110 wraps its text across lines.
            // Every other text element stays on one line and is clipped or overflows at the border
            // width.
            if (elementoEtiqueta.IdCampoDisponible == 110L)
            {
                textBlockValor.TextWrapping = System.Windows.TextWrapping.Wrap;
            }
            else
            {
                textBlockValor.TextWrapping = System.Windows.TextWrapping.NoWrap;
            }
            borderTexto.Tag = elementoEtiqueta;
            // The element keeps the content Border, not the returned outer Border, so code that
            // reaches the visual through the element gets the "borderTxT" border.
            elementoEtiqueta.FrameworkElement = borderTexto;
            textBlockValor.Tag = elementoEtiqueta;

            Binding binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            // The converter gets two brushes and picks one from IsSelected. Here the choice is the
            // caller's selection colour or Transparent, so an unselected text has no background.
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = colorSeleccion, Color = Brushes.Transparent };
            BindingOperations.SetBinding(borderTexto, Border.BackgroundProperty, binding);

            binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            // The foreground uses the pair White and Black, against the selection background of
            // the Border.
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = Brushes.White, Color = Brushes.Black };
            BindingOperations.SetBinding(textBlockValor, TextBlock.ForegroundProperty, binding);

            binding = new Binding("Valor");
            binding.Source = elementoEtiqueta;
            // The text is bound to Valor and not copied, so a later change to Valor on the element
            // shows without rebuilding the visual.
            BindingOperations.SetBinding(textBlockValor, TextBlock.TextProperty, binding);

            binding = new Binding("FontFamily");
            binding.Source = elementoEtiqueta;
            // FontFamily on the element goes through TextToFontFamilyConverter before it reaches
            // TextBlock.FontFamily.
            binding.Converter = new TextToFontFamilyConverter();
            BindingOperations.SetBinding(textBlockValor, TextBlock.FontFamilyProperty, binding);

            binding = new Binding("IsBold");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToFontWeightConverter();
            BindingOperations.SetBinding(textBlockValor, TextBlock.FontWeightProperty, binding);

            binding = new Binding("IsCursiva");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToFontStyleConverter();
            BindingOperations.SetBinding(textBlockValor, TextBlock.FontStyleProperty, binding);

            binding = new Binding("FontSize");
            binding.Source = elementoEtiqueta;
            // With NotifyOnTargetUpdated set, WPF raises the TargetUpdated event on the TextBlock
            // each time a new FontSize value is moved into it.
            binding.NotifyOnTargetUpdated = true;
            BindingOperations.SetBinding(textBlockValor, TextBlock.FontSizeProperty, binding);
            
            binding = new Binding("TextAlignment");
            binding.Source = elementoEtiqueta;
            BindingOperations.SetBinding(textBlockValor, TextBlock.TextAlignmentProperty, binding);
           
            
            binding = new Binding("VerticalAlignment");
            binding.Source = elementoEtiqueta;
            BindingOperations.SetBinding(textBlockValor, TextBlock.VerticalAlignmentProperty, binding);

            binding = new Binding("IsElementoRotado");
            binding.Source = elementoEtiqueta;
            // The rotation converter receives the element, the margins, the template and the
            // content Border, so it has what it needs to build the RenderTransform from more than
            // just the bool.
            binding.ConverterParameter = new BoolToRotateTransformConverterParameter { Elemento = elementoEtiqueta, MargenElementos = margenElementos, Plantilla = plantilla, TextBlock = borderTexto };
            binding.Converter = new BoolToRotateTransformConverter();
            // The rotation is set on the content Border and not on the TextBlock, so the
            // background and outline turn together with the text.
            BindingOperations.SetBinding(borderTexto, Border.RenderTransformProperty, binding);

            // Outside preview mode a 0.5 gray outline marks the element's bounds on the design
            // surface; in preview no outline is drawn.
            if (!isVistaPreliminar)
            {
                borderTexto.BorderThickness = new Thickness(0.5);
                borderTexto.BorderBrush = Brushes.Gray;
            }

            // The outer Border is placed at the element's Posicion, and the handles and content
            // use coordinates inside it.
            Canvas.SetLeft(border, elementoEtiqueta.Posicion.X);
            Canvas.SetTop(border, elementoEtiqueta.Posicion.Y);

            border.Margin = margenElementos;
            // The tree is assembled last: TextBlock in the content Border, content Border in the
            // Canvas after the handles, and the Canvas in the outer Border.
            borderTexto.Child = textBlockValor;
            canvasContenedor.Children.Add(borderTexto);
            border.Child = canvasContenedor;

        
            return border;
        }

        /// <summary>
        /// Unlike GetLabelTexto, this method takes no preview flag and sets up no rotation, font or
        /// outline bindings; only the selection background is bound.
        /// </summary>
        public FrameworkElement GetImagen(IElementoEtiqueta elementoEtiqueta, Brush colorSeleccion)
        {
            Border border = new Border();

            Canvas canvasContenedor = new Canvas();
            Ellipse elipseIzqSuperior = GetElipseSeleccion(TipoElipse.IzqSuperior, elementoEtiqueta);
            Ellipse elipseIzqInferior = GetElipseSeleccion(TipoElipse.IzqInferior, elementoEtiqueta);
            Ellipse elipseDerSuperior = GetElipseSeleccion(TipoElipse.DerSuperior, elementoEtiqueta);
            Ellipse elipseDerInferior = GetElipseSeleccion(TipoElipse.DerInferior, elementoEtiqueta);
            canvasContenedor.Children.Add(elipseIzqSuperior);
            canvasContenedor.Children.Add(elipseIzqInferior);
            canvasContenedor.Children.Add(elipseDerSuperior);
            canvasContenedor.Children.Add(elipseDerInferior);

            Border borderTexto = new Border();
            borderTexto.Name = "borderTxT";
            Image image = new Image();
            // The company record is fetched from the container's data service on every call. Its
            // ImagenLogo is assigned once and not bound, so a later change to the logo needs a
            // rebuild to show.
            Empresa empresa = Container.Instance.Get<IDataServiceEmpresa>().GetEmpresa();
            image.Source = empresa.ImagenLogo;
            // Width and height follow the same margin subtraction as text, so the image area is
            // the element size minus the margins.
            borderTexto.Width = elementoEtiqueta.Width - (margenElementos.Left + margenElementos.Right);
            borderTexto.Height = elementoEtiqueta.Height - (margenElementos.Top + margenElementos.Bottom);

            borderTexto.Tag = elementoEtiqueta;

            elementoEtiqueta.FrameworkElement = borderTexto;
            image.Tag = elementoEtiqueta;
            Binding binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = colorSeleccion, Color = Brushes.Transparent };
            BindingOperations.SetBinding(borderTexto, Border.BackgroundProperty, binding);

            Canvas.SetLeft(border, elementoEtiqueta.Posicion.X);
            Canvas.SetTop(border, elementoEtiqueta.Posicion.Y);

            border.Margin = margenElementos;
            borderTexto.Child = image;
            canvasContenedor.Children.Add(borderTexto);
            border.Child = canvasContenedor;

            return border;
        }

        /// <summary>
        /// colorSeleccion is not used here: the outer Border and the content Border both get a
        /// fixed White background and no selection binding.
        /// </summary>
        public FrameworkElement GetCodigoBarras(IElementoEtiqueta elementoEtiqueta, Brush colorSeleccion, bool isVistaPreliminar)
        {
            Border border = new Border();
            border.Background = Brushes.White;
            Canvas canvasContenedor = new Canvas();
            Ellipse elipseIzqSuperior = GetElipseSeleccion(TipoElipse.IzqSuperior, elementoEtiqueta);
            Ellipse elipseIzqInferior = GetElipseSeleccion(TipoElipse.IzqInferior, elementoEtiqueta);
            Ellipse elipseDerSuperior = GetElipseSeleccion(TipoElipse.DerSuperior, elementoEtiqueta);
            Ellipse elipseDerInferior = GetElipseSeleccion(TipoElipse.DerInferior, elementoEtiqueta);
            canvasContenedor.Children.Add(elipseIzqSuperior);
            canvasContenedor.Children.Add(elipseIzqInferior);
            canvasContenedor.Children.Add(elipseDerSuperior);
            canvasContenedor.Children.Add(elipseDerInferior);

            Border borderTexto = new Border();
            borderTexto.Name = "borderTxT";

            BarcodeControl control = new BarcodeControl(elementoEtiqueta);
            // The barcode control gets the element's Valor once. It is not bound, so later changes
            // to Valor do not reach ValueToEncode.
            control.ValueToEncode = elementoEtiqueta.Valor;

            // An element with no barcode configuration is given the first configuration whose Tipo
            // filter is "EAN-13". The assignment is stored on the element itself, so it persists
            // after this call. If the service returns an empty list, ConfigCodigoBarras stays null
            // and the else branch below picks EAN13.
            if (elementoEtiqueta.ConfigCodigoBarras == null)
            {
                FiltroConfigCodigoBarras filtro = new FiltroConfigCodigoBarras { Tipo = "EAN-13" };
                IDataServiceCodigoBarras dataServiceCodigoBarras = Container.Instance.Get<IDataServiceCodigoBarras>();
                var configCodigoBarras = dataServiceCodigoBarras.GetCodigosBarras(filtro);

                if (configCodigoBarras.Count > 0)
                {
                    elementoEtiqueta.ConfigCodigoBarras = configCodigoBarras[0];
                }

            }

            Binding binding;

            if (elementoEtiqueta.ConfigCodigoBarras != null)
            {
                // The configuration's Tipo string selects the barcode symbology: "EAN-13" maps to
                // EAN13, "CODE-128" to CODE128 and "GTIN-14" to ITF14. Any other string falls to
                // default, which leaves control.Type as the control set it.
                switch (elementoEtiqueta.ConfigCodigoBarras.Tipo)
                {
                    case "EAN-13": 
                        control.Type = BarcodeLib.BarcodeType.EAN13;
                        // When the element has no value, the value to encode is built from
                        // HelperString.Repeat with "0" and the length of the configuration's
                        // Mascara. A null Mascara would throw here.
                        if (string.IsNullOrEmpty(elementoEtiqueta.Valor))
                            control.ValueToEncode = HelperString.Repeat("0", elementoEtiqueta.ConfigCodigoBarras.Mascara.Length);
                        break;
                    case "CODE-128":
                        control.Type = BarcodeLib.BarcodeType.CODE128;
                        if (string.IsNullOrEmpty(elementoEtiqueta.Valor))
                            control.ValueToEncode = HelperString.Repeat("0", elementoEtiqueta.ConfigCodigoBarras.Mascara.Length);
                        break;
                    case "GTIN-14":
                        control.Type = BarcodeLib.BarcodeType.ITF14;
                        if (string.IsNullOrEmpty(elementoEtiqueta.Valor))
                            control.ValueToEncode = HelperString.Repeat("0", elementoEtiqueta.ConfigCodigoBarras.Mascara.Length);
                        break;
                    default:
                        break;
                }            
            }
            else
            {
                // With no configuration at all, the type is EAN13 and ValueToEncode stays the
                // possibly empty Valor.
                control.Type = BarcodeLib.BarcodeType.EAN13;
            }
            Panel.SetZIndex(control, 0);
            // The content Border is shrunk by the margins as for text, but the control's Width and
            // Height are bound below to the element's full Width and Height.
            borderTexto.Width = elementoEtiqueta.Width - (margenElementos.Left + margenElementos.Right);
            borderTexto.Height = elementoEtiqueta.Height - (margenElementos.Top + margenElementos.Bottom);
            borderTexto.Background = Brushes.White;
            borderTexto.Tag = elementoEtiqueta;

            elementoEtiqueta.FrameworkElement = borderTexto;
            control.Tag = elementoEtiqueta;
                      
                // Width, Height and VerticalAlignment are bound, so resizing the element resizes
                // the barcode control without rebuilding it.
                binding = new Binding("Width");
                binding.Source = elementoEtiqueta;
                BindingOperations.SetBinding(control, BarcodeControl.WidthProperty, binding);

                binding = new Binding("Height");
                binding.Source = elementoEtiqueta;
                BindingOperations.SetBinding(control, BarcodeControl.HeightProperty, binding);

                binding = new Binding("VerticalAlignment");
                binding.Source = elementoEtiqueta;
                BindingOperations.SetBinding(control, FrameworkElement.VerticalAlignmentProperty, binding);
            

                
            binding = new Binding("IsLabelCodigoBarrasVisible");
            binding.Source = elementoEtiqueta;
            // Whether the human-readable text under the bars is shown follows the element's
            // IsLabelCodigoBarrasVisible flag.
            BindingOperations.SetBinding(control, BarcodeControl.IsLabelCodigoBarrasVisibleProperty, binding);

            // IsElementoRotado is bound twice: here it drives the content Border's RenderTransform
            // through the same converter as text.
            binding = new Binding("IsElementoRotado");
            binding.Source = elementoEtiqueta;
            binding.ConverterParameter = new BoolToRotateTransformConverterParameter { Elemento = elementoEtiqueta, MargenElementos = margenElementos, Plantilla = plantilla, TextBlock = borderTexto };
            binding.Converter = new BoolToRotateTransformConverter();
            BindingOperations.SetBinding(borderTexto, Border.RenderTransformProperty, binding);

            // The second binding also passes the flag to the control's own IsElementoRotado
            // property.
            binding = new Binding("IsElementoRotado");
            binding.Source = elementoEtiqueta;
            BindingOperations.SetBinding(control, BarcodeControl.IsElementoRotadoProperty, binding);

            if (!isVistaPreliminar)
            {
                borderTexto.BorderThickness = new Thickness(0.5);
                borderTexto.BorderBrush = Brushes.Gray;
            }

            Canvas.SetLeft(border, elementoEtiqueta.Posicion.X);
            Canvas.SetTop(border, elementoEtiqueta.Posicion.Y);

            border.Margin = margenElementos;
            borderTexto.Child = control;
            canvasContenedor.Children.Add(borderTexto);
            border.Child = canvasContenedor;

            return border;
        }

        /// <summary>
        /// Lines use the element's full Width and Height with no margin subtraction and take no
        /// preview flag, so no gray outline is drawn.
        /// </summary>
        public FrameworkElement GetLinea(IElementoEtiqueta elementoEtiqueta, Brush colorSeleccion)
        {
            Border border = new Border();

            Canvas canvasContenedor = new Canvas();
            Ellipse elipseIzqSuperior = GetElipseSeleccion(TipoElipse.IzqSuperior, elementoEtiqueta);
            Ellipse elipseIzqInferior = GetElipseSeleccion(TipoElipse.IzqInferior, elementoEtiqueta);
            Ellipse elipseDerSuperior = GetElipseSeleccion(TipoElipse.DerSuperior, elementoEtiqueta);
            Ellipse elipseDerInferior = GetElipseSeleccion(TipoElipse.DerInferior, elementoEtiqueta);
            canvasContenedor.Children.Add(elipseIzqSuperior);
            canvasContenedor.Children.Add(elipseIzqInferior);
            canvasContenedor.Children.Add(elipseDerSuperior);
            canvasContenedor.Children.Add(elipseDerInferior);

            Border borderLinea = new Border();
            borderLinea.Width = elementoEtiqueta.Width;
            borderLinea.Height = elementoEtiqueta.Height;
            borderLinea.Tag = elementoEtiqueta;

            Line line = new Line();
            // This Black stroke is the value before the IsSelected binding below replaces it.
            line.Stroke = Brushes.Black;
            line.Tag = elementoEtiqueta;

            // Line coordinates are computed once from the current size and are not bound. After a
            // resize, SetDimensionesLinea must be called again.
            SetDimensionesLinea(elementoEtiqueta.Tipo, line, elementoEtiqueta);

            borderLinea.Child = line;

            Binding binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = colorSeleccion, Color = Brushes.Transparent };
            BindingOperations.SetBinding(borderLinea, Border.BackgroundProperty, binding);

            binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = Brushes.White, Color = Brushes.Black };
            // Stroke is White when selected and Black otherwise, drawn over a background that
            // switches to the selection colour.
            BindingOperations.SetBinding(line, Shape.StrokeProperty, binding);

            binding = new Binding("GrosorLinea");
            binding.Source = elementoEtiqueta;
            // GrosorLinea is bound directly to StrokeThickness with no converter.
            BindingOperations.SetBinding(line, Shape.StrokeThicknessProperty, binding);

            elementoEtiqueta.FrameworkElement = borderLinea;

            Canvas.SetLeft(border, elementoEtiqueta.Posicion.X);
            Canvas.SetTop(border, elementoEtiqueta.Posicion.Y);

            border.Margin = margenElementos;
            canvasContenedor.Children.Add(borderLinea);
            border.Child = canvasContenedor;

            return border;
        }

        /// <summary>
        /// Draws the line through the centre of its box. For LineaHorizontal with Width 120 and
        /// Height 10 the line runs from (0,5) to (120,5). For LineaVertical it runs from (60,0) to
        /// (60,10). Any other type leaves the coordinates unchanged, which for a new Line means all
        /// four are 0.
        /// </summary>
        public void SetDimensionesLinea(DRADEVO.Entities.TipoElementoEtiqueta tipoLinea, Line line, IElementoEtiqueta elementoEtiqueta)
        {
            switch (tipoLinea)
            {
                case DRADEVO.Entities.TipoElementoEtiqueta.LineaHorizontal:
                    line.X1 = 0;
                    line.Y1 = elementoEtiqueta.Height/2;
                    line.X2 = elementoEtiqueta.Width;
                    line.Y2 = elementoEtiqueta.Height / 2;
                    break;
                case DRADEVO.Entities.TipoElementoEtiqueta.LineaVertical:
                    line.X1 = elementoEtiqueta.Width / 2;
                    line.Y1 = 0;
                    line.X2 = elementoEtiqueta.Width / 2;
                    line.Y2 = elementoEtiqueta.Height;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The outer Border and Canvas get a Transparent background, which makes their whole area
        /// respond to mouse hits instead of only the drawn shapes.
        /// </summary>
        public FrameworkElement GetElipse(IElementoEtiqueta elementoEtiqueta, Brush colorSeleccion)
        {
            Border border = new Border();
            border.Background = Brushes.Transparent;

            Canvas canvasContenedor = new Canvas();
            canvasContenedor.Background = Brushes.Transparent;
            Ellipse elipseIzqSuperior = GetElipseSeleccion(TipoElipse.IzqSuperior, elementoEtiqueta);
            Ellipse elipseIzqInferior = GetElipseSeleccion(TipoElipse.IzqInferior, elementoEtiqueta);
            Ellipse elipseDerSuperior = GetElipseSeleccion(TipoElipse.DerSuperior, elementoEtiqueta);
            Ellipse elipseDerInferior = GetElipseSeleccion(TipoElipse.DerInferior, elementoEtiqueta);
            canvasContenedor.Children.Add(elipseIzqSuperior);
            canvasContenedor.Children.Add(elipseIzqInferior);
            canvasContenedor.Children.Add(elipseDerSuperior);
            canvasContenedor.Children.Add(elipseDerInferior);

            Border borderElipse = new Border();
            // The ellipse and its Border take the element's full size, and both sizes are set once
            // and not bound.
            borderElipse.Width = elementoEtiqueta.Width;
            borderElipse.Height = elementoEtiqueta.Height;
            borderElipse.Tag = elementoEtiqueta;
            borderElipse.Background = Brushes.Transparent;

            Ellipse elipse = new Ellipse();
            elipse.Fill = Brushes.Transparent;
            elipse.Tag = elementoEtiqueta;
            elipse.Width = elementoEtiqueta.Width;
            elipse.Height = elementoEtiqueta.Height;
            Binding binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            // Unlike text and lines, the unselected background is White, not Transparent, so the
            // shape's box covers what lies beneath it.
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = colorSeleccion, Color = Brushes.White };
            BindingOperations.SetBinding(borderElipse, Border.BackgroundProperty, binding);

            binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = Brushes.White, Color = Brushes.Black };
            // The outline switches to White when selected, against the selection-colour
            // background.
            BindingOperations.SetBinding(elipse, Shape.StrokeProperty, binding);

            binding = new Binding("GrosorLinea");
            binding.Source = elementoEtiqueta;
            BindingOperations.SetBinding(elipse, Shape.StrokeThicknessProperty, binding);

            borderElipse.Child = elipse;

            Canvas.SetLeft(border, elementoEtiqueta.Posicion.X);
            Canvas.SetTop(border, elementoEtiqueta.Posicion.Y);

            border.Margin = margenElementos;
            elementoEtiqueta.FrameworkElement = borderElipse;
            canvasContenedor.Children.Add(borderElipse);
            border.Child = canvasContenedor;

            return border;
        }

        /// <summary>
        /// Built exactly like GetElipse, with a Rectangle in place of the Ellipse plus a bound
        /// corner radius.
        /// </summary>
        public FrameworkElement GetRectangulo(IElementoEtiqueta elementoEtiqueta, Brush colorSeleccion)
        {
            Border border = new Border();
            border.Background = Brushes.Transparent;

            Canvas canvasContenedor = new Canvas();
            canvasContenedor.Background = Brushes.Transparent;
            Ellipse elipseIzqSuperior = GetElipseSeleccion(TipoElipse.IzqSuperior, elementoEtiqueta);
            Ellipse elipseIzqInferior = GetElipseSeleccion(TipoElipse.IzqInferior, elementoEtiqueta);
            Ellipse elipseDerSuperior = GetElipseSeleccion(TipoElipse.DerSuperior, elementoEtiqueta);
            Ellipse elipseDerInferior = GetElipseSeleccion(TipoElipse.DerInferior, elementoEtiqueta);
            canvasContenedor.Children.Add(elipseIzqSuperior);
            canvasContenedor.Children.Add(elipseIzqInferior);
            canvasContenedor.Children.Add(elipseDerSuperior);
            canvasContenedor.Children.Add(elipseDerInferior);

            Border borderElipse = new Border();
            borderElipse.Width = elementoEtiqueta.Width;
            borderElipse.Height = elementoEtiqueta.Height;
            borderElipse.Tag = elementoEtiqueta;
            borderElipse.Background = Brushes.Transparent;

            System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle();
            rectangle.Fill = Brushes.Transparent;
            rectangle.Tag = elementoEtiqueta;
            rectangle.Width = elementoEtiqueta.Width;
            rectangle.Height = elementoEtiqueta.Height;
            Binding binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            // As with ellipses, the unselected background is White, so the box covers whatever
            // lies beneath it.
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = colorSeleccion, Color = Brushes.White };
            BindingOperations.SetBinding(borderElipse, Border.BackgroundProperty, binding);

            binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToBrushConverter();
            binding.ConverterParameter = new BoolToBrushConverterParam { ColorSeleccion = Brushes.White, Color = Brushes.Black };
            BindingOperations.SetBinding(rectangle, Shape.StrokeProperty, binding);

            binding = new Binding("GrosorLinea");
            binding.Source = elementoEtiqueta;
            BindingOperations.SetBinding(rectangle, Shape.StrokeThicknessProperty, binding);

            // Radius is bound to both RadiusX and RadiusY, so every corner is rounded by the same
            // amount in both directions. A Radius of 0 gives square corners.
            binding = new Binding("Radius");
            binding.Source = elementoEtiqueta;
            BindingOperations.SetBinding(rectangle, System.Windows.Shapes.Rectangle.RadiusXProperty, binding);

            binding = new Binding("Radius");
            binding.Source = elementoEtiqueta;
            BindingOperations.SetBinding(rectangle, System.Windows.Shapes.Rectangle.RadiusYProperty, binding);

            borderElipse.Child = rectangle;

            Canvas.SetLeft(border, elementoEtiqueta.Posicion.X);
            Canvas.SetTop(border, elementoEtiqueta.Posicion.Y);

            border.Margin = margenElementos;
            elementoEtiqueta.FrameworkElement = borderElipse;
            canvasContenedor.Children.Add(borderElipse);
            border.Child = canvasContenedor;

            return border;
        }

        /// <summary>
        /// Builds one corner handle. Its Tag carries the corner type and the element, and the
        /// positioning methods below depend on that Tag.
        /// </summary>
        public Ellipse GetElipseSeleccion(TipoElipse tipo, IElementoEtiqueta elementoEtiqueta)
        {
            Ellipse elipse = new Ellipse();
            // Fixed handle diameter in device-independent pixels. Half of it, 7.5, is the offset
            // that centres the handle on a corner.
            double tamanio = 15;

            SolidColorBrush fillBrush = new SolidColorBrush(Colors.Green);
            // The Opacity is set on the brush and not on the Ellipse, so only the fill is
            // see-through and the Navy stroke stays solid.
            fillBrush.Opacity = .2;

            Binding binding = new Binding("IsSelected");
            binding.Source = elementoEtiqueta;
            binding.Converter = new BoolToVisibilityConverter();
            // Handles are visible only while the element is selected.
            BindingOperations.SetBinding(elipse, Ellipse.VisibilityProperty, binding);

            elipse.Tag = new ElipseSeleccion { TipoElipse = tipo, ElementoEtiqueta = elementoEtiqueta };
            elipse.Width = tamanio;
            elipse.Height = tamanio;
            elipse.Stroke = Brushes.Navy;
            elipse.Fill = fillBrush;
            elipse.StrokeThickness = 1;

            // Positioning reads the Tag set just above, so the Tag must be assigned before this
            // call.
            SetPosicionElipseSeleccion(elipse, elementoEtiqueta);

            // ZIndex 10 keeps handles above content, which sits at 0 in the text and barcode
            // methods.
            Panel.SetZIndex(elipse, 10);

            return elipse;
        }

        /// <summary>
        /// Centres the handle on its corner using the element's Width and Height at the time of the
        /// call. With Width 80, Height 40 and a 15 wide handle, IzqSuperior goes to (-7.5,-7.5) and
        /// DerInferior to (72.5,32.5). Positions are not bound, so after a resize this must be
        /// called again for each handle. A Tag that is not an ElipseSeleccion makes the cast yield
        /// null and throws on the TipoElipse access.
        /// </summary>
        public void SetPosicionElipseSeleccion(Ellipse elipse, IElementoEtiqueta elementoEtiqueta)
        {
            TipoElipse tipo = (elipse.Tag as ElipseSeleccion).TipoElipse;
            // An unknown TipoElipse leaves the handle where it was.
            switch (tipo)
            {
                case TipoElipse.IzqSuperior:
                    Canvas.SetLeft(elipse, -(elipse.Width / 2));
                    Canvas.SetTop(elipse, -(elipse.Height / 2));
                    break;
                case TipoElipse.IzqInferior:
                    Canvas.SetLeft(elipse, -(elipse.Width / 2));
                    Canvas.SetTop(elipse, (elementoEtiqueta.Height - (elipse.Height / 2)));
                    break;
                case TipoElipse.DerSuperior:
                    Canvas.SetLeft(elipse, (elementoEtiqueta.Width - (elipse.Width / 2)));
                    Canvas.SetTop(elipse, -(elipse.Height / 2));
                    break;
                case TipoElipse.DerInferior:
                    Canvas.SetLeft(elipse, (elementoEtiqueta.Width - (elipse.Width / 2)));
                    Canvas.SetTop(elipse, (elementoEtiqueta.Height - (elipse.Height / 2)));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Computes the same four corner positions as SetPosicionElipseSeleccion, case for case,
        /// and has the same need for an ElipseSeleccion Tag.
        /// </summary>
        public void SetPosicionElipseSeleccionLinea(Ellipse elipse, IElementoEtiqueta elementoEtiqueta)
        {
            TipoElipse tipo = (elipse.Tag as ElipseSeleccion).TipoElipse;
            // An unknown TipoElipse again leaves the handle's position as it was.
            switch (tipo)
            {
                case TipoElipse.IzqSuperior:
                    Canvas.SetLeft(elipse, -(elipse.Width / 2));
                    Canvas.SetTop(elipse, -(elipse.Height / 2));
                    break;
                case TipoElipse.IzqInferior:
                    Canvas.SetLeft(elipse, -(elipse.Width / 2));
                    Canvas.SetTop(elipse, (elementoEtiqueta.Height - (elipse.Height / 2)));
                    break;
                case TipoElipse.DerSuperior:
                    Canvas.SetLeft(elipse, (elementoEtiqueta.Width - (elipse.Width / 2)));
                    Canvas.SetTop(elipse, -(elipse.Height / 2));
                    break;
                case TipoElipse.DerInferior:
                    Canvas.SetLeft(elipse, (elementoEtiqueta.Width - (elipse.Width / 2)));
                    Canvas.SetTop(elipse, (elementoEtiqueta.Height - (elipse.Height / 2)));
                    break;
                default:
                    break;
            }
        }
    }
}
