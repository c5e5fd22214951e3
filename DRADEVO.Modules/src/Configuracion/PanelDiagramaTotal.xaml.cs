/*
 * Shows a row of up to four cells, joined by connector lines, whose texts are the localized
 * strings for total selection, collecting the sale, printing a ticket and printing a label.
 * Initialize chooses the layout from tipo.IdTipoVenta. It fills cells left to right with
 * SetValorCelda, highlights the print cell with SetColorResaltado, and shows only the filled cells
 * with SetCeldaVisible. The two brushes are read once in the constructor and shared by every
 * highlight call.
 */
using DRADEVO.Recursos;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRADEVO.Modules.Configuracion
{
    /// <summary>
    /// Lógica de interacción para PanelDiagramaTotal.xaml
    /// </summary>
    public partial class PanelDiagramaTotal : UserControl
    {
        /// <summary>
        /// Looked up with FindResource, which throws if the key is not found in this control's
        /// resources or any resources above it.
        /// </summary>
        Brush colorNormal;
        Brush colorResaltado;

        public PanelDiagramaTotal()
        {
            InitializeComponent();
            colorNormal = (Brush)FindResource("colorNormal");
            colorResaltado = (Brush)FindResource("colorResaltado");
        }

        /// <summary>
        /// For cells 2 to 4, lineaN takes the same visibility as Celda N+1, so hiding a cell also
        /// hides its connector; cell 1 has no line. Numbers outside 1 to 4 change nothing.
        /// </summary>
        private void SetCeldaVisible(int numCelda, bool value)
        {
            switch (numCelda)
            {
                case 1:
                    Celda1.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case 2:
                    Celda2.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    linea1.Visibility = Celda2.Visibility;
                    break;
                case 3:
                    Celda3.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    linea2.Visibility = Celda3.Visibility;
                    break;
                case 4:
                    Celda4.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    linea3.Visibility = Celda4.Visibility;
                    break;
            }
        }

        /// <summary>
        /// Every rectangle is reset to the normal brush first, so at most one cell is highlighted
        /// after each call, and a number outside 1 to 4 leaves none highlighted.
        /// </summary>
        private void SetColorResaltado(int numCelda)
        {
            Rect1.Fill = colorNormal;
            Rect2.Fill = colorNormal;
            Rect3.Fill = colorNormal;
            Rect4.Fill = colorNormal;

            switch (numCelda)
            {
                case 1:
                    Rect1.Fill = colorResaltado;
                    break;
                case 2:
                    Rect2.Fill = colorResaltado;
                    break;
                case 3:
                    Rect3.Fill = colorResaltado;
                    break;
                case 4:
                    Rect4.Fill = colorResaltado;
                    break;
            }
        }

        /// <summary>
        /// Writes to textN for N from 1 to 4; other numbers are ignored.
        /// </summary>
        private void SetValorCelda(int numCelda, string text)
        {
            switch (numCelda)
            {
                case 1:
                    text1.Text = text;
                    break;
                case 2:
                    text2.Text = text;
                    break;
                case 3:
                    text3.Text = text;
                    break;
                case 4:
                    text4.Text = text;
                    break;
            }
        }

        /// <summary>
        /// Only the cells a case writes are changed. Text or highlight left by an earlier call
        /// stays on any cell the chosen case does not touch.
        /// </summary>
        public void Initialize(Entities.TipoVenta tipo)
        {
            string Seleccion_Total = Strings.Get("sSeleccionTotal");
            string Cobrar_Venta = Strings.Get("sCobrarVenta");
            string Imprimir_tiquet = Strings.Get("sImprimirTiquet");
            string Imprimir_etiqueta = Strings.Get("sImprimirEtiqueta");

            // Values 1 to 7 each select a layout; any other IdTipoVenta matches no case and leaves
            // the panel as it was.
            switch (tipo.IdTipoVenta)
            {
                case 1:
                    // col counts filled cells. It starts at 1 for the total selection cell and
                    // grows by one for each enabled step, so each text lands in the next free
                    // cell. Example: CobrarVenta and Total_ImprimirTiquet both true give col 2 for
                    // the collect text and col 3 for the ticket text, which is highlighted.
                    SetValorCelda(1, Seleccion_Total);
                    //Añadimos según las casillas a mostrar
                    int col = 1;
                    //Cobrar venta
                    if (tipo.CobrarVenta)
                    {
                        col++;
                        SetValorCelda(col, Cobrar_Venta);
                    }
                    //Imprimir ticket
                    if (tipo.Total_ImprimirTiquet)
                    {
                        col++;
                        SetValorCelda(col, Imprimir_tiquet);
                        SetColorResaltado(col);
                    }
                    // Cell 4 is never used in this layout, so its text is blanked and it is hidden
                    // below.
                    text4.Text = "";
                    //Mostramos las celdas
                    SetCeldaVisible(1, true);
                    // A cell is shown only if col reached it. With neither flag set only cell 1
                    // appears. With only Total_ImprimirTiquet, the ticket goes to cell 2 and cell
                    // 3 stays hidden.
                    SetCeldaVisible(2, col > 1);
                    SetCeldaVisible(3, (col > 2));
                    SetCeldaVisible(4, false);
                    break;
                case 2:
                    SetValorCelda(1, Seleccion_Total);
                    //Añadimos según las casillas a mostrar
                    col = 1;

                    //Cobrar venta
                    if (tipo.CobrarVenta)
                    {
                        col++;
                        SetValorCelda(col, Cobrar_Venta);
                    }

                    // Ticket and label printing share a single cell here instead of taking one
                    // each, and that cell is highlighted whenever either flag is set.
                    if (tipo.Total_ImprimirTiquet || tipo.Total_ImprimirEtiqueta)
                    {
                        col++;
                        SetColorResaltado(col);
                        string txtValorCelda = null;
                        //Imprimir ticket
                        if (tipo.Total_ImprimirTiquet)
                            txtValorCelda = Imprimir_tiquet;
                        //Imprimir etuqieta
                        if (tipo.Total_ImprimirEtiqueta)
                        {
                            // When both flags are set, the cell shows the ticket text and the
                            // label text on two lines; with only one flag it shows that text
                            // alone.
                            if (txtValorCelda == null)
                                txtValorCelda = Imprimir_etiqueta;
                            else
                                txtValorCelda += System.Environment.NewLine + Imprimir_etiqueta;
                        }
                        SetValorCelda(col, txtValorCelda);
                    }

                    text4.Text = "";
                    //Mostramos las celdas
                    SetCeldaVisible(1, true);
                    SetCeldaVisible(2, (col > 1));
                    SetCeldaVisible(3, (col > 2));
                    SetCeldaVisible(4, false);
                    break;
                case 3:
                    // This layout shows no cells; their texts are left as they were.
                    SetCeldaVisible(1, false);
                    SetCeldaVisible(2, false);
                    SetCeldaVisible(3, false);
                    SetCeldaVisible(4, false);
                    break;
                case 4:
                    // Same layout as case 1: total selection, then an optional collect cell, then
                    // an optional highlighted ticket cell.
                    SetValorCelda(1, Seleccion_Total);
                    //Añadimos según las casillas a mostrar
                    col = 1;
                    //Cobrar venta
                    if (tipo.CobrarVenta)
                    {
                        col++;
                        SetValorCelda(col, Cobrar_Venta);
                    }
                    //Imprimir ticket
                    if (tipo.Total_ImprimirTiquet)
                    {
                        col++;
                        SetValorCelda(col, Imprimir_tiquet);
                        SetColorResaltado(col);
                    }
                    text4.Text = "";
                    //Mostramos las celdas
                    SetCeldaVisible(1, true);
                    SetCeldaVisible(2, (col > 1));
                    SetCeldaVisible(3, (col > 2));
                    SetCeldaVisible(4, false);
                    break;
                case 5:
                case 6:
                    // No collect step in these layouts, so an enabled label print always lands in
                    // cell 2.
                    SetValorCelda(1, Seleccion_Total);
                    //Añadimos según las casillas a mostrar
                    col = 1;
                    //Imprimir etiqueta
                    if (tipo.Total_ImprimirEtiqueta)
                    {
                        col++;
                        SetValorCelda(col, Imprimir_etiqueta);
                        SetColorResaltado(col);
                    }
                    // At most two cells are used here, so cells 3 and 4 are blanked and hidden.
                    text3.Text = "";
                    text4.Text = "";
                    //Mostramos las celdas
                    SetCeldaVisible(1, true);
                    SetCeldaVisible(2, (col > 1));
                    SetCeldaVisible(3, false);
                    SetCeldaVisible(4, false);
                    break;
                case 7:
                    // Every text is blanked and every cell hidden.
                    text1.Text = "";
                    text2.Text = "";
                    text3.Text = "";
                    text4.Text = "";
                    SetCeldaVisible(1, false);
                    SetCeldaVisible(2, false);
                    SetCeldaVisible(3, false);
                    SetCeldaVisible(4, false);
                    break;
            }
        }
    }
}
