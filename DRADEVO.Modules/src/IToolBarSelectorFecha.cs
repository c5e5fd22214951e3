/*
 * Date toolbar that takes a start and end date and an enabled flag, raising events when the period
 * changes or when the period selector is requested.
 */
using System;

using DRADEVO.Base;

namespace DRADEVO.Modules
{
    public interface IToolBarSelectorFecha
    {
        void SetPeriodo(DateTime fechaInicio, DateTime fechaFin);
        void SetEnabled(bool enable);
        void Initialize();

        event EventHandler<PeriodoSelectedEventArgs> OnPeriodoChanged;
        event EventHandler<EventArgs> OnShowSelectorPeriodo;
    }
}
