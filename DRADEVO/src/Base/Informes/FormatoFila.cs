/*
 * Describes one row of a printed or previewed report as a list of FormatoCampo fields plus a row
 * type, and turns it into WPF elements appended to a StackPanel. CrearFrameworkElements builds
 * controls according to Tipo, records them in a private list and returns the vertical space used,
 * so the caller can add up page height. EliminarFrameworkElements later removes exactly those
 * controls. Setting DataContext copies it into fields that have none of their own. Tag carries
 * data that depends on the type: barcode parameters, a maximum image dimension, or the start X of
 * a separator line.
 */
namespace DRADEVO.Base.Informes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using DRADEVO.Entities;

    public class FormatoFila : INotifyPropertyChanged, IDisposable, ICloneable
    {
        /// <summary>
        /// Height used both for the blank TextBlock and for the value returned for EnBlanco rows.
        /// </summary>
        private const double HEIGHT_FILA_EN_BLANCO = 15;
        private const double WIDTH_FILA_SEPARACION = 420;

        private IList<FormatoCampo> campos;
        /// <summary>
        /// Tracks only the controls this row added, so EliminarFrameworkElements removes those and
        /// leaves the rest of the panel alone.
        /// </summary>
        private List<FrameworkElement> Elementos;
        private object dataContext;

        public FormatoFila()
        {
            Inicializar(new List<FormatoCampo>());
        }

        public FormatoFila(IEnumerable<FormatoCampo> campos, object dataContext = null)
        {
            Inicializar(campos);
            // DataContext is assigned after Inicializar so that campos exists when the setter
            // propagates the value.
            this.DataContext = dataContext;
        }

        private void Inicializar(IEnumerable<FormatoCampo> campos)
        {
            this.IsVisible = true;
            // The sequence is copied, so later changes to the caller's collection do not affect
            // this row; the FormatoCampo objects themselves are shared, and their Fila is not set
            // here as it is in AddCampo.
            this.campos = new List<FormatoCampo>(campos);
            this.Elementos = new List<FrameworkElement>();
            this.SubNiveles = new List<FormatoFila>();
        }

        public bool IsElementosGenerados { get; private set; }

        public IEnumerable<FormatoCampo> Campos
        {
            get
            {
                return campos;
            }
        }

        public enumTipoFormatoFila Tipo { get; set; }

        public BitmapImage Imagen { get; set; }

        public object DataContext
        {
            get
            {
                return dataContext;
            }
            set
            {
                dataContext = value;
                this.SetDataContext(campos);
                SendPropertyChanged("DataContext");
            }
        }

        public List<FormatoFila> SubNiveles { get; set; }
        public bool IsVisible { get; set; }
        public bool IsAutoGenerada { get; set; }
        public object Tag { get; set; }

        private void SetDataContext(IEnumerable lista)
        {
            // Propagation is skipped when the context is null, is a list, or is a string that
            // HelperBinding.IsBinding recognizes.
            if (this.dataContext == null || this.dataContext is IList || lista == null ||
                (this.DataContext is string && HelperBinding.IsBinding(this.DataContext.ToString())))
            {
                return;
            }

            foreach (FormatoCampo campo in lista)
            {
                // Fields that already have a DataContext keep it, so setting the row's DataContext
                // a second time does not replace values filled in by the first time.
                if (campo.DataContext == null)
                {
                    campo.DataContext = this.DataContext;
                }
            }
        }

        private void UnsetDataContext(IEnumerable lista)
        {
            if (lista == null)
            {
                return;
            }

            foreach (FormatoCampo campo in lista)
            {
                campo.DataContext = null;
            }
        }

        public FormatoCampo AddCampo()
        {
            return AddCampo(new FormatoCampo());
        }

        /// <summary>
        /// Sets the field's Fila back-reference and appends it, so it is laid out after the fields
        /// already present.
        /// </summary>
        public FormatoCampo AddCampo(FormatoCampo campo)
        {
            campos.Add(campo);
            campo.Fila = this;
            return campo;
        }

        public FormatoCampo AddCampo(string valor, TextAlignment alignment, enumEstiloCampo estilo)
        {
            FormatoCampo campo = AddCampo();
            // A NaN width makes the column Auto-sized in the multi-field layout of
            // CrearFrameworkElements.
            campo.Width = double.NaN;
            campo.NumCaracteres = 0;
            campo.TextAlignment = alignment;
            campo.Body = new BodyCampo() { Estilo = estilo };
            campo.Valor = valor;
            return campo;
        }

        /// <summary>
        /// Crea los elementos graficos para la fila
        /// </summary>
        /// <param name="stackPanel"></param>
        /// <param name="isParaImpresion">
        /// True: Cuando sea para generar una impresión
        /// False: Cuando sea para generar Preview o algo no de impresión
        /// </param>
        /// <returns>Alto de la fila</returns>
        public double CrearFrameworkElements(StackPanel stackPanel, bool isParaImpresion)
        {
            // The returned height depends on the type: the control height for a barcode, 15 for a
            // blank row, a fixed 50 for an image, 19 for a separator, and the style height for
            // text.
            double offsetY = 0;
            switch (Tipo)
            {
                case enumTipoFormatoFila.CodigoBarras:
                    // For CodigoBarras rows Tag must hold a ParamsFilaCodigoBarras; any other type
                    // fails the cast, and a null Tag fails on the next line.
                    ParamsFilaCodigoBarras paramsBarrasBarras = (ParamsFilaCodigoBarras)this.Tag;
                    string barcodeValue = "";
                    if (paramsBarrasBarras.Documento != null)
                    {
                        IDataServiceEtiqueta dataBarras = Base.Container.Instance.Get<IDataServiceEtiqueta>();
                        barcodeValue = dataBarras.GetDatosCodigoBarras(paramsBarrasBarras.Documento, paramsBarrasBarras.CodigoBarras, paramsBarrasBarras.IsOnline);
                    }
                    // When there is no document or the value is empty, nothing is drawn and the
                    // method returns 0 without setting IsElementosGenerados.
                    if (string.IsNullOrEmpty(barcodeValue))
                    {
                        return 0;
                    }
                    BarcodeControl control = new BarcodeControl();
                    control.Type = paramsBarrasBarras.CodigoBarras.GetBarcodeType();
                    control.Width = paramsBarrasBarras.Width;
                    control.Height = paramsBarrasBarras.Height;
                    control.IsLabelCodigoBarrasVisible = paramsBarrasBarras.IsLabelVisible;
                    control.ValueToEncode = barcodeValue;
                    Elementos.Add(control);
                    stackPanel.Children.Add(control);
                    // A drawn barcode adds its control height to the returned height.
                    offsetY += control.Height;
                    break;
                case enumTipoFormatoFila.EnBlanco:
                    TextBlock blank = new TextBlock();
                    blank.Height = HEIGHT_FILA_EN_BLANCO;
                    Elementos.Add(blank);
                    stackPanel.Children.Add(blank);
                    offsetY += HEIGHT_FILA_EN_BLANCO;
                    break;
                case enumTipoFormatoFila.Imagen:
                    if (this.Imagen != null)
                    {
                        // Tag holds the maximum dimension as a boxed double; when it is null the
                        // limit is 0, so any image with a nonzero pixel height takes the reduction
                        // branch.
                        double maxDimensionImagen = this.Tag != null ? (double)this.Tag : 0;
                        Image image = new Image();
                        image.Source = this.Imagen;
                        // Only the height is compared with the limit: an 800x200 image with a
                        // limit of 300 keeps its size of 800x200.
                        if (this.Imagen.PixelHeight > maxDimensionImagen)
                        {
                            Size size = HelperImagen.CalcularProporcionImagenReducida(this.Imagen.PixelWidth, this.Imagen.PixelHeight, new Size(maxDimensionImagen, maxDimensionImagen));
                            image.Width = size.Width;
                            image.Height = size.Height;
                        }
                        else
                        {
                            image.Width = this.Imagen.PixelWidth;
                            image.Height = this.Imagen.PixelHeight;
                        }
                        image.HorizontalAlignment = HorizontalAlignment.Center;
                        image.Stretch = Stretch.UniformToFill;
                        Elementos.Add(image);
                        stackPanel.Children.Add(image);
                        // A fixed 50 is added whatever the image's real height; nothing is added
                        // when Imagen is null.
                        offsetY += 50;
                    }
                    break;
                case enumTipoFormatoFila.Separacion:
                    Line line = new Line();
                    line.Stroke = Brushes.Black;
                    line.StrokeThickness = 0.3;
                    line.X1 = Convert.ToDouble(this.Tag);
                    line.X2 = stackPanel.Width;
                    line.Margin = new Thickness(0, 3, 0, 3);
                    Elementos.Add(line);
                    stackPanel.Children.Add(line);
                    offsetY += 19;
                    break;
                case enumTipoFormatoFila.Normal:
                    // With exactly one field there is no Grid, and an invisible field adds nothing
                    // and returns 0. With no fields the else branch adds one empty Grid and
                    // returns 0.
                    if (campos.Count == 1)
                    {
                        FormatoCampo campo = campos[0];
                        if (campo.IsVisible)
                        {
                            TextBlock textBlock = new TextBlock();
                            textBlock.TextAlignment = campo.TextAlignment;
                            textBlock.MaxWidth = stackPanel.Width;
                            campo.SetBinding(textBlock, TextBlock.TextProperty, campo.Valor);
                            campo.SetEstilo(textBlock, isParaImpresion);
                            Elementos.Add(textBlock);
                            stackPanel.Children.Add(textBlock);
                            // The height comes from the field's style, not from the measured
                            // TextBlock.
                            offsetY += new EstiloCampo(campo.Body.Estilo, isParaImpresion).Height;
                        }
                    }
                    else
                    {
                        int indexCampo = 0;
                        int indexGrid = 0;
                        double maxFontSizeCampo = 0;
                        double x = 0;
                        double maxOffsetFila = 0;
                        Dictionary<int, Grid> grids = new Dictionary<int, Grid>();
                        grids.Add(0, new Grid());
                        foreach (FormatoCampo campo in this.Campos)
                        {
                            if (campo.IsVisible)
                            {
                                TextBlock textBlock = new TextBlock();
                                // Wraps to a new Grid when the next field would pass the panel
                                // width, first adding the tallest style height of the finished
                                // line. With a panel of 300 and widths of 120, 120 and 120, the
                                // third field starts a second Grid. Once a NaN width has been
                                // added, x stays NaN, so no later field wraps.
                                if (x + campo.Width > stackPanel.Width)
                                {
                                    indexCampo = 0;
                                    x = 0;
                                    indexGrid++;
                                    offsetY += maxOffsetFila;
                                    maxOffsetFila = 0;
                                    grids.Add(indexGrid, new Grid());
                                }

                                ColumnDefinition columnDefinition = new ColumnDefinition();
                                grids[indexGrid].ColumnDefinitions.Add(columnDefinition);
                                // A NaN width becomes an Auto column; any other value is used as a
                                // fixed pixel width.
                                if (double.IsNaN(campo.Width))
                                {
                                    columnDefinition.Width = GridLength.Auto;
                                }
                                else
                                {
                                    columnDefinition.Width = new GridLength(campo.Width);
                                }
                                // The column index restarts at 0 on each new Grid, matching that
                                // Grid's own ColumnDefinitions.
                                Grid.SetColumn(textBlock, indexCampo);
                                campo.SetBinding(textBlock, TextBlock.TextProperty, campo.Valor);
                                campo.SetEstilo(textBlock, isParaImpresion);
                                if (textBlock.FontSize > maxFontSizeCampo)
                                {
                                    maxFontSizeCampo = textBlock.FontSize;
                                }
                                indexCampo++;
                                x += campo.Width;
                                // A field with empty text is not added to the Grid, but its
                                // column, width and style height still count.
                                if (!String.IsNullOrEmpty(textBlock.Text))
                                {
                                    grids[indexGrid].Children.Add(textBlock);
                                }
                                double offSetCampo = new EstiloCampo(campo.Body.Estilo, isParaImpresion).Height;
                                maxOffsetFila = offSetCampo > maxOffsetFila ? offSetCampo : maxOffsetFila;
                            }
                        }
                        // Each Grid becomes a separate child of the StackPanel, so wrapped lines
                        // stack vertically.
                        foreach (Grid grid in grids.Values)
                        {
                            Elementos.Add(grid);
                            stackPanel.Children.Add(grid);
                        }
                        // The loop only adds a line's height when it wraps, so the last line is
                        // added here.
                        offsetY += maxOffsetFila;
                    }
                    break;
            }
            // Also set when nothing was drawn, such as an image row with no image; only the early
            // barcode return skips it.
            this.IsElementosGenerados = true;
            return offsetY;
        }

        /// <summary>
        /// Removes only the tracked controls and empties the list so the row can be generated
        /// again; IsElementosGenerados is left as it is.
        /// </summary>
        public void EliminarFrameworkElements(StackPanel stackPanel)
        {
            foreach (FrameworkElement element in Elementos)
            {
                stackPanel.Children.Remove(element);
            }
            Elementos.Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void SendPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Dispose()
        {
        }

        public object Clone()
        {
            // MemberwiseClone is shallow: the clone shares campos, Elementos, SubNiveles and the
            // PropertyChanged handlers with the original, so AddCampo on the clone also changes
            // the original.
            return this.MemberwiseClone();
        }
    }
}
