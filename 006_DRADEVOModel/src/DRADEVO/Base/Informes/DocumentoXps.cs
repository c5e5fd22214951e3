using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DRADEVO.Base.Informes
{
    /// <summary>
    /// Documento fijo de una pagina del tamaño dado, al que se añaden los elementos a imprimir.
    /// </summary>
    public class DocumentoXps
    {
        private FixedPage page;

        public DocumentoXps(double width, double height)
        {
            this.Escala = 1;
            page = new FixedPage();
            page.Width = width;
            page.Height = height;
            PageContent content = new PageContent();
            ((System.Windows.Markup.IAddChild)content).AddChild(page);
            FixedDocument = new FixedDocument();
            FixedDocument.DocumentPaginator.PageSize = new Size(width, height);
            FixedDocument.Pages.Add(content);
        }

        public FixedDocument FixedDocument { get; private set; }

        /// <summary>
        /// Escala con la que se ha dibujado el contenido (1 sin escalar).
        /// </summary>
        public double Escala { get; set; }

        public void AddElemento(UIElement elemento)
        {
            page.Children.Add(elemento);
        }

        /// <summary>
        /// Añade el panel de una etiqueta en el origen de la pagina.
        /// </summary>
        public void AddElementoEtiqueta(Panel panelEtiqueta)
        {
            FixedPage.SetLeft(panelEtiqueta, 0);
            FixedPage.SetTop(panelEtiqueta, 0);
            page.Children.Add(panelEtiqueta);
        }
    }
}
