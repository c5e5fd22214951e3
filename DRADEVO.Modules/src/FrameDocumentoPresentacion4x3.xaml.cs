/*
 * Shows a Documento's lines in a list sized to at most ten rows, scrolls to the last line and
 * shows the total panel only when there are lines. The Documento setter moves the
 * CollectionChanged subscription from the old line collection to the new one, so adding or
 * removing lines recomputes the height, scrolls and refreshes the panel. The control keeps its
 * DataContext equal to Documento and collapses itself when no document is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Entities;
using System.Collections.Specialized;
using System.Threading;
using DRADEVO.Controls;

namespace DRADEVO.Modules
{
    public partial class FrameDocumentoPresentacion4x3 : UserControl, IFrameDocumentoPresentacion
    {
        private const double HEIGHT_LINEA_DOCUMENTO = 50;
        private const double HEIGHT_TOTAL_DOCUMENTO = 56;
        private Documento documento;

        public FrameDocumentoPresentacion4x3()
        {
            InitializeComponent();

            // Runs after every layout pass of the list, so a scroll is queued each time; it is
            // animated only once the control has loaded.
            this.ListBoxLineasDocumento.LayoutUpdated += (sender,  e) =>
            {               
                ScrollToLastLinea(this.IsLoaded);
            };
            
            this.DataContextChanged += (sender, e) =>
                {
                    // Any other DataContext assigned from outside is replaced by the current
                    // Documento; that reassignment raises this event again, which then stops
                    // because the values match.
                    if (this.DataContext != this.Documento)
                        this.DataContext = this.Documento;
                };

            this.Loaded += (sender, e) =>
                {
                    RefreshVisibilityPanelTotal();
                    ScrollToLastLinea(false);
                };
           
            tbTotalDocumento.Text = Recursos.Strings.Get("sTotal");
        }

        public Documento Documento
        {
            get
            {
                return this.documento;
            }
            set
            {
                if (this.documento != value)
                {
                    // Unsubscribing from the old lines before switching keeps a replaced
                    // document's collection from still driving this control.
                    if (this.documento != null && this.documento.Lineas != null)
                        this.documento.Lineas.CollectionChanged -= this.Lineas_CollectionChanged;

                    this.documento = value;
                    this.DataContext = this.documento;
                    this.Visibility = this.documento != null ? Visibility.Visible : Visibility.Collapsed;
                    this.ListBoxLineasDocumento.Height = GetHeightListBoxLineas();
                    ScrollToLastLinea(false);
                    RefreshVisibilityPanelTotal();

                    if (this.documento != null && this.documento.Lineas != null)
                        this.documento.Lineas.CollectionChanged += this.Lineas_CollectionChanged;
                }
            }
        }

        private void Lineas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.ListBoxLineasDocumento.Height = GetHeightListBoxLineas();
            ScrollToLastLinea(true);
            RefreshVisibilityPanelTotal();
        }

        /// <summary>
        /// Hacer scroll a la última línea.
        /// Se tiene que activar con un thread porque hacia falta que se refrescará todo el control.
        /// </summary>
        private void ScrollToLastLinea(bool scrollAnimado)
        {
            // Queued at SystemIdle so it runs after pending layout and rendering work; the
            // document is checked again inside because it may have changed or been cleared before
            // the callback runs.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new ThreadStart(() =>
                {
                    if (this.documento != null)
                    {
                        int i = this.documento != null && this.documento.Lineas != null ? this.documento.Lineas.Count : 0;
                        if (i > 0)
                        {                            
                            LineaDocumento linea = this.documento.Lineas[i - 1];
                            if (linea != null)
                                this.ListBoxLineasDocumento.ScrollIntoView(linea, scrollAnimado);
                        }
                    }
                }));
        }

        private double GetHeightListBoxLineas()
        {
            double r = 0;
            // Height is 50 per line for up to ten lines, minus one: 3 lines give 149, 15 lines are
            // capped at 10 and give 499, and 0 lines give -1, which is raised to 0 below.
            int n = this.documento != null && this.documento.Lineas != null ? this.documento.Lineas.Count : 0;

            //Se permiten 10 lineas, el resto scroll
            r = (1*HEIGHT_LINEA_DOCUMENTO * Math.Min(10,n)) - 1;

            return Math.Max(0, r);
        }

        private void RefreshVisibilityPanelTotal()
        {
            int n = this.documento != null && this.documento.Lineas != null ? this.documento.Lineas.Count : 0;
            this.PanelTotal.Visibility = n > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
