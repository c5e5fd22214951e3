using System;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Controls;
using DRADEVO.Recursos;

namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Entrada del valor de una acción del subtotal: el descuento total (id -1) o el descuento, precio
    /// o unidades de las líneas seleccionadas (id del comando de ComandosMenuLinea). El valor se
    /// devuelve con el id con que se abrió.
    /// </summary>
    public partial class RegionPopupEntradaNumerica : UserControl
    {
        private const int ID_DTO_TOTAL = -1;
        private int currentId;
        private bool isRegionVisible;

        public RegionPopupEntradaNumerica()
        {
            InitializeComponent();
            EntradaNumerica.NumeroSeleccionado += EntradaNumerica_NumeroSeleccionado;
            EntradaNumerica.OnClosed += EntradaNumerica_OnClosed;
            Visibility = Visibility.Collapsed;
        }

        public event EventHandler OnClosed;
        public event NumeroSeleccionadoEventHandler OnValorSeleccionado;

        public bool IsDtoTotalVisible
        {
            get { return isRegionVisible && currentId == ID_DTO_TOTAL; }
        }

        public bool IsRegionVisible
        {
            get { return isRegionVisible; }
            set
            {
                if (isRegionVisible != value)
                {
                    isRegionVisible = value;
                    Visibility = isRegionVisible ? Visibility.Visible : Visibility.Collapsed;
                    if (!isRegionVisible)
                        EntradaNumerica.Hide();
                }
            }
        }

        public void ShowDtoTotal()
        {
            Show(ID_DTO_TOTAL);
        }

        public void Show(int id)
        {
            currentId = id;
            switch (id)
            {
                case ID_DTO_TOTAL:
                    EntradaNumerica.Caption = Strings.Get("sAplicarDescuentoTotal");
                    break;
                case ComandosMenuLinea.CMD_DescuentoLinea:
                    EntradaNumerica.Caption = Strings.Get("sDescuento");
                    break;
                case ComandosMenuLinea.CMD_CambiarPrecioLinea:
                    EntradaNumerica.Caption = Strings.Get("sCambiarPrecio");
                    break;
                case ComandosMenuLinea.CMD_CambiarUdsLinea:
                    EntradaNumerica.Caption = Strings.Get("sCambiarUnidades");
                    break;
            }
            EntradaNumerica.IsPorcentaje = (id == ID_DTO_TOTAL || id == ComandosMenuLinea.CMD_DescuentoLinea);
            IsRegionVisible = true;
            EntradaNumerica.ShowInput();
        }

        private void EntradaNumerica_NumeroSeleccionado(object sender, NumeroSeleccionadoEventArgs e)
        {
            IsRegionVisible = false;
            if (!e.Cancelado && !e.IsEmptyValue && OnValorSeleccionado != null)
                OnValorSeleccionado(this, new NumeroSeleccionadoEventArgs(currentId, e.Value, e.ValueIsPorcentaje, e.IsEmptyValue));
        }

        private void EntradaNumerica_OnClosed(object sender, EventArgs e)
        {
            IsRegionVisible = false;
            if (OnClosed != null)
                OnClosed(this, new EventArgs());
        }
    }
}
