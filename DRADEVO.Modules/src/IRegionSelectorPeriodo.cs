/*
 * Period selector region that is shown with or without the isAPartirDeFechaInicialEnabled flag,
 * hidden on demand, and reports the selected period.
 */
using System;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public interface IRegionSelectorPeriodo : IRegion
    {
        void Show();
        void Show(bool isAPartirDeFechaInicialEnabled);
        void Hide();

        event EventHandler<PeriodoSelectedEventArgs> OnPeriodoSelected;
    }
}
