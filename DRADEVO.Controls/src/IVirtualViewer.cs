using System;
using DRADEVO.Base;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Visor paginado que mueve PaginadorVirtualViewer.
    /// </summary>
    public interface IVirtualViewer
    {
        IVirtualSource ItemsSource { get; }
        int CurrentLinea { get; }
        int CurrentPagina { get; }
        int TotalPaginas { get; }

        void ShowPagina(int pagina);
        void AvanzarPagina();
        void RetrocederPagina();
        void AvanzarLinea();
        void RetrocederLinea();

        event EventHandler<EventArgs> CurrentLineaChanged;
        event EventHandler<EventArgs> NumeroPaginasChanged;
    }
}
