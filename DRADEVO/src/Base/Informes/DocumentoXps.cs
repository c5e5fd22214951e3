using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Documento de páginas fijas para imprimir por la cola de Windows: una página por etiqueta
    /// añadida, o el informe entero en una página. En las impresoras de rollo (Epelsa) la página del
    /// informe mide lo que su contenido.
    /// </summary>
    public class DocumentoXps
    {
        private double width;
        private double height;

        public DocumentoXps(double width, double height)
        {
            this.width = width;
            this.height = height;
            FixedDocument = new FixedDocument();
            FixedDocument.DocumentPaginator.PageSize = new Size(width, height);
        }

        public DocumentoXps(double width, double height, Informe informe, bool isImpresoraEpelsa, bool isParaImpresion)
            : this(width, height)
        {
            StackPanel panel = new StackPanel();
            panel.Width = informe.Width;
            foreach (BandaInforme banda in informe.Bandas)
            {
                foreach (FormatoFila fila in banda.Filas)
                {
                    fila.CrearFrameworkElements(panel, isParaImpresion);
                }
            }
            double heightPagina = height;
            if (isImpresoraEpelsa)
            {
                panel.Measure(new Size(informe.Width, double.PositiveInfinity));
                heightPagina = panel.DesiredSize.Height;
            }
            AddPagina(panel, heightPagina);
        }

        public FixedDocument FixedDocument { get; private set; }

        /// <summary>
        /// Escala con la que se dibujó el contenido (la vista previa de etiquetas).
        /// </summary>
        public double Escala { get; set; }

        /// <summary>
        /// Añade el panel de una etiqueta como una página nueva.
        /// </summary>
        public void AddElementoEtiqueta(Panel panel)
        {
            AddPagina(panel, height);
        }

        /// <summary>
        /// Añade un elemento cualquiera como una página nueva.
        /// </summary>
        public void AddElemento(UIElement elemento)
        {
            AddPagina(elemento, height);
        }

        private void AddPagina(UIElement contenido, double heightPagina)
        {
            FixedPage pagina = new FixedPage();
            pagina.Width = width;
            pagina.Height = heightPagina;
            pagina.Children.Add(contenido);
            PageContent pageContent = new PageContent();
            ((IAddChild)pageContent).AddChild(pagina);
            FixedDocument.Pages.Add(pageContent);
        }
    }
}
