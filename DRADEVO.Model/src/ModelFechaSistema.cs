using System;
using System.Runtime.InteropServices;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    /// <summary>
    /// Fecha y hora del reloj del sistema. Asignar HoraSistema o MinutosSistema cambia el reloj.
    /// </summary>
    public class ModelFechaSistema : NotifyPropertyClass, IModelFechaSistema
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEMTIME
        {
            public short wYear;
            public short wMonth;
            public short wDayOfWeek;
            public short wDay;
            public short wHour;
            public short wMinute;
            public short wSecond;
            public short wMilliseconds;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetLocalTime(ref SYSTEMTIME time);

        private int horaSistema;
        private int minutosSistema;

        public ModelFechaSistema()
        {
            DateTime now = GetFechaSistema();
            horaSistema = now.Hour;
            minutosSistema = now.Minute;
        }

        public int HoraSistema
        {
            get { return horaSistema; }
            set
            {
                SetHoraSistema(value, minutosSistema, 0);
                RefreshPropiedadesHoraMinutos();
            }
        }

        public int MinutosSistema
        {
            get { return minutosSistema; }
            set
            {
                SetHoraSistema(horaSistema, value, 0);
                RefreshPropiedadesHoraMinutos();
            }
        }

        public DateTime GetFechaSistema()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Cambia el dia y conserva la hora actual.
        /// </summary>
        public void SetFechaSistema(DateTime fecha)
        {
            DateTime now = DateTime.Now;
            SetReloj(new DateTime(fecha.Year, fecha.Month, fecha.Day, now.Hour, now.Minute, now.Second));
        }

        public void SetHoraSistema(int hora, int minutos, int segundos)
        {
            DateTime now = DateTime.Now;
            SetReloj(new DateTime(now.Year, now.Month, now.Day, hora, minutos, segundos));
        }

        public void RefreshPropiedadesHoraMinutos()
        {
            DateTime now = GetFechaSistema();
            horaSistema = now.Hour;
            minutosSistema = now.Minute;
            SendPropertyChanged("HoraSistema");
            SendPropertyChanged("MinutosSistema");
            if (OnHoraRefreshed != null)
                OnHoraRefreshed(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> OnHoraRefreshed;

        private static void SetReloj(DateTime fecha)
        {
            SYSTEMTIME st = new SYSTEMTIME();
            st.wYear = (short)fecha.Year;
            st.wMonth = (short)fecha.Month;
            st.wDay = (short)fecha.Day;
            st.wHour = (short)fecha.Hour;
            st.wMinute = (short)fecha.Minute;
            st.wSecond = (short)fecha.Second;
            if (!SetLocalTime(ref st))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
        }
    }
}
