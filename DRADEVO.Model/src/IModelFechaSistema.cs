/*
 * Declares reading and setting the system date and time, with hour and minute as change-notifying
 * properties that RefreshPropiedadesHoraMinutos and OnHoraRefreshed re-read and report.
 */
using System;

namespace DRADEVO.Model
{
    public interface IModelFechaSistema : System.ComponentModel.INotifyPropertyChanged
    {
        int HoraSistema { get; set; }

        int MinutosSistema { get; set; }

        DateTime GetFechaSistema();

        void SetFechaSistema(DateTime fecha);
        void SetHoraSistema(int hora, int minutos, int segundos);

        void RefreshPropiedadesHoraMinutos();

        event EventHandler<EventArgs> OnHoraRefreshed;
    }
}
