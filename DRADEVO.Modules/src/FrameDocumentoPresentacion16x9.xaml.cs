/*
 * Presents a document's lines in a list whose height grows with the line count up to five rows. It
 * keeps the last line scrolled into view and shows the total panel only while there are lines.
 * Assigning Documento moves the CollectionChanged subscription from the old line collection to the
 * new one, binds the document as DataContext and hides the control when the document is null. Each
 * change to the lines recomputes the height, scrolls to the end and refreshes the total panel.
 */
namespace DRADEVO.Modules
{
    using DRADEVO.Base;
    using DRADEVO.Controls;
    using DRADEVO.Entities;
    using DRADEVO.Modules;
    using DRADEVO.Utils;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Collections.Specialized;
    using DRADEVO.Recursos;

    /// <summary>
    /// Lógica de interacción para FrameDocumentoPresentacion16x9.xaml
    /// </summary>
    public partial class FrameDocumentoPresentacion16x9 : UserControl, IFrameDocumentoPresentacion
    {
        /// <summary>
        /// Height of one list row in device-independent units, used by GetHeightListBoxLineas.
        /// </summary>
        const double HEIGHT_LINEA_DOCUMENTO = 56.0;
        const double HEIGHT_TOTAL_DOCUMENTO = 59.0;

        Documento documento = null;
        
        public FrameDocumentoPresentacion16x9()
        {
            InitializeComponent();

            // Every layout pass queues another scroll, animated only once the control is loaded.
            this.ListBoxLineasDocumento.LayoutUpdated += (sender, e) => ScrollToLastLinea(this.IsLoaded);

            // If anything else replaces the DataContext, it is set back to the current document so
            // the bindings stay on it.
            this.DataContextChanged += (sender, e) =>
            {
                if (this.DataContext != this.Documento)
                    this.DataContext = this.Documento;
            };

            this.Loaded += (sender, e) =>
            {
                RefreshVisibilityPanelTotal();
                ScrollToLastLinea(true);
            };

            tbTotalDocumento.Text = Strings.Get("sTotal");
        }

        void Lineas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ListBoxLineasDocumento.Height = GetHeightListBoxLineas();

            ScrollToLastLinea(true);

            RefreshVisibilityPanelTotal();
        }

        public Documento Documento
        {
            get
            {
                return documento;
            }
            set
            {
                // Assigning the same document does nothing, so the subscription is never added
                // twice.
                if (documento != value)
                {
                    // Unsubscribing from the old lines stops changes to a replaced document from
                    // resizing this list.
                    if (documento != null && documento.Lineas != null)
                        documento.Lineas.CollectionChanged -= Lineas_CollectionChanged;

                    documento = value;

                    this.DataContext = documento;

                    this.Visibility = (documento != null) ? Visibility.Visible : Visibility.Collapsed;

                    this.ListBoxLineasDocumento.Height = GetHeightListBoxLineas();
                    
                    // The first scroll for a newly assigned document is not animated.
                    ScrollToLastLinea(false);
                    RefreshVisibilityPanelTotal();

                    if (documento != null && documento.Lineas != null)
                        documento.Lineas.CollectionChanged += Lineas_CollectionChanged;
                }

            }
        }

        private void ScrollToLastLinea(bool scrollAnimado)
        {
            // Queued at SystemIdle so the scroll runs after pending dispatcher work. The document
            // is read when the callback runs, not when it is queued.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new System.Threading.ThreadStart(() =>
            {
                if (documento != null)
                {
                    int numLineas = (documento != null && documento.Lineas != null) ? documento.Lineas.Count : 0;

                    if (numLineas > 0)
                    {
                        LineaDocumento lastLinea = documento.Lineas[numLineas - 1];

                        if (lastLinea != null)
                            this.ListBoxLineasDocumento.ScrollIntoView(lastLinea, scrollAnimado);
                    }
                }

            }));
        }

        private double GetHeightListBoxLineas()
        {
            double height = 0;
            int numLineas = (documento != null && documento.Lineas != null) ? documento.Lineas.Count : 0;

            // For example, 3 lines give 56*3-1 = 167, 8 lines are capped at 5 rows and give 279,
            // and no lines give max(0, -1) = 0.
            height = System.Math.Max(0, (HEIGHT_LINEA_DOCUMENTO * System.Math.Min(5, numLineas)) - 1);

            return height;
        }

        private void RefreshVisibilityPanelTotal()
        {
            int numLineas = (documento != null && documento.Lineas != null) ? documento.Lineas.Count : 0;

            PanelTotal.Visibility = (numLineas > 0) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
