/*
 * A WPF region that lets the user pick a single date or a date range on a panel of month calendars
 * covering one year. Show resets the selection, shows the current year and sets the options.
 * Clicks on any calendar go to monthCalendar_DateSelectionChanged, which advances a start/end
 * cycle in the Periodo held by PeriodoSelected and repaints the calendars through
 * RefreshSeleccionPeriodo. The year buttons change CurrentYear, which moves each calendar to a
 * month of the new year and repaints. The accept button or the title-bar close raises
 * OnPeriodoSelected, and DateTime.MinValue stands for "no date" throughout.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DRADEVO.Recursos;
using DRADEVO.Controls;

namespace DRADEVO.Modules
{
    public partial class RegionSelectorPeriodo : UserControl, IRegionSelectorPeriodo, DRADEVO.Base.IRegion, INotifyPropertyChanged
    {
        #region Constructora

        public RegionSelectorPeriodo()
        {
            InitializeComponent();

            // The control binds its own XAML to itself, and the handler below restores this
            // whenever a parent assigns another DataContext. Bindings to properties such as
            // TextoBotonAPartirDe therefore keep resolving against this instance.
            this.DataContext = this;
            this.DataContextChanged += (sender, e) => this.DataContext = this;

            // Every child of PanelCalendarios is cast to MonthCalendar, so the panel must hold
            // only calendars. Each one takes its week start from Strings.Cultura and reports
            // clicks to the same handler.
            foreach (MonthCalendar calendario in PanelCalendarios.Children)
            {
                calendario.FirstDayOfWeek = Strings.Cultura.DateTimeFormat.FirstDayOfWeek;
                calendario.DateSelectionChanged += monthCalendar_DateSelectionChanged;
            }

            BarraTitulo.OnClose += BarraTitulo_OnClose;
            BarraTitulo.Titulo = Strings.Get("sSelectorPeriodo");
            btFinalizar.Content = Strings.Get("sAceptar");

        }

        #endregion //Constructora

        #region Campos y Propiedades

        int currentYear;
        /// <summary>
        /// Obtiene o establece el año actual mostrado en el selector
        /// </summary>
        public int CurrentYear
        {
            get
            {
                return currentYear;
            }
            private set
            {
                // Only a real change moves the calendars to another year; assigning the same year
                // does nothing, which is why Show repaints explicitly afterwards.
                if (currentYear != value)
                {
                    currentYear = value;

                    ChangeYear(currentYear);

                    SendPropertyChanged("CurrentYear");
                }
            }
        }

        Periodo periodoSelected;
        /// <summary>
        /// Obtiene o establece el periodo que está seleccionado en las fechas y calendarios
        /// </summary>
        public Periodo PeriodoSelected
        {
            get
            {
                return periodoSelected;
            }
            private set
            {
                // This compares references, because Periodo overrides Equals but not the !=
                // operator. A new Periodo with the same dates still replaces the old one and is
                // repainted.
                if (periodoSelected != value)
                {
                    if (periodoSelected != null)
                    {
                        //se desuscribe de las propiedades del periodo anterior
                        periodoSelected.PropertyChanged -= periodoSelected_PropertyChanged;
                    }

                    periodoSelected = value;
                    // Repaints with the new value before subscribing to it; the value must not be
                    // null, since RefreshSeleccionPeriodo reads its dates.
                    RefreshSeleccionPeriodo(periodoSelected);

                    if (periodoSelected != null)
                    {
                        //se al suscribe a las propiedades del nuevo periodo
                        periodoSelected.PropertyChanged += periodoSelected_PropertyChanged;
                    }

                    SendPropertyChanged("PeriodoSelected");
                }
            }
        }

        /// <summary>
        /// Date changes only refresh the two button texts here; repainting the calendars is done by
        /// the code that changes the dates.
        /// </summary>
        void periodoSelected_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "FechaInicial":
                case "FechaFinal":
                    SendPropertyChanged("TextoBotonFechaUnDia");
                    SendPropertyChanged("TextoBotonAPartirDe");
                    break;
            }
        }

        bool isAPartirDeFechaInicialEnabled;
        /// <summary>
        /// Obtiene o establece si se habilita la opción de seleccionar la opción "A PARTIR DEL DÍA"
        /// </summary>
        public bool IsAPartirDeFechaInicialEnabled
        {
            get
            {
                return isAPartirDeFechaInicialEnabled;
            }
            set
            {
                if (isAPartirDeFechaInicialEnabled != value)
                {
                    isAPartirDeFechaInicialEnabled = value;
                    SendPropertyChanged("IsAPartirDeFechaInicialEnabled");
                }
            }
        }

        /// <summary>
        /// Obtiene el texto para mostrar en el botón de seleccionar el periodo de "UN DIA"
        /// </summary>
        public string TextoBotonFechaUnDia
        {
            get
            {
                string texto = "";

                // MinValue marks "no start yet", so the text stays empty until the first calendar
                // click. For example, a start of 3 May 2024 gives day 03, the culture's
                // abbreviated month name and 2024.
                if (PeriodoSelected != null && PeriodoSelected.FechaInicial != DateTime.MinValue)
                {
                    texto = PeriodoSelected.FechaInicial.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
                }

                return texto;
            }
        }

        /// <summary>
        /// Obtiene el texto del botó de seleccionar el periodo "A PARTIR DE"
        /// </summary>
        public string TextoBotonAPartirDe
        {
            get
            {
                string texto = "";

                if (PeriodoSelected != null && PeriodoSelected.FechaInicial != DateTime.MinValue)
                {
                    texto = Strings.Get("sAPartirDe") + " " + PeriodoSelected.FechaInicial.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
                }

                return texto;
            }
        }

        #endregion //Campos y Propiedades

        #region Métodos Publicos

        public void Show()
        {
            Show(false);
        }

        /// <summary>
        /// Starts a new selection session; the argument decides whether an open-ended "from this
        /// day" result is allowed.
        /// </summary>
        public void Show(bool isAPartirDeFechaInicialEnabled)
        {
            this.Visibility = Visibility.Visible;
            // A new Periodo starts with FechaInicial at DateTime.MaxValue, which does not count as
            // IsEmpty, so both dates are reset to MinValue right after.
            PeriodoSelected = new RegionSelectorPeriodo.Periodo();
            PeriodoSelected.FechaInicial = DateTime.MinValue;
            PeriodoSelected.FechaFinal = DateTime.MinValue;
            // Moves the calendars to the months of this year only when it differs from the year
            // shown last.
            CurrentYear = DateTime.Today.Year;
            IsAPartirDeFechaInicialEnabled = isAPartirDeFechaInicialEnabled;
            // The single-day option is checked by default; btFinalizar_Click reads it only when
            // open-ended periods are enabled.
            rbFechaUnDia.IsChecked = true;

            // Setting the dates does not repaint, and CurrentYear does nothing when the year is
            // unchanged. Without this call the calendars could keep the previous session's
            // painting.
            RefreshSeleccionPeriodo(PeriodoSelected);
        }

        public void Hide()
        {
            this.Visibility = Visibility.Hidden;
        }

        #endregion //Métodos Públicos

        #region Eventos de Botones

        /// <summary>
        /// Closing from the title bar is reported as a cancellation with both dates at MinValue.
        /// </summary>
        private void BarraTitulo_OnClose(object sender, EventArgs e)
        {
            SendOnPeriodoSelected(true, DateTime.MinValue, DateTime.MinValue);
        }

        private void btFinalizar_Click(object sender, RoutedEventArgs e)
        {
            // When no date has been selected, the accept button also reports a cancellation.
            if (PeriodoSelected != null && !PeriodoSelected.IsEmpty)
            {
                if (IsAPartirDeFechaInicialEnabled)
                {
                    // Only a start date is chosen. With the single-day option the end equals the
                    // start; otherwise the end is sent as MinValue, meaning "from this day on".
                    // For example, a start of 10 Mar with the other option yields (10 Mar,
                    // MinValue).
                    if (PeriodoSelected.FechaFinal == DateTime.MinValue)
                    {
                        if (rbFechaUnDia.IsChecked.Value)
                        {
                            SendOnPeriodoSelected(false, PeriodoSelected.FechaInicial, PeriodoSelected.FechaInicial);
                        }
                        else
                        {
                            SendOnPeriodoSelected(false, PeriodoSelected.FechaInicial, PeriodoSelected.FechaFinal);
                        }
                    }
                    else
                    {
                        SendOnPeriodoSelected(false, PeriodoSelected.FechaInicial, PeriodoSelected.FechaFinal);
                    }
                }
                else
                {
                    // When open-ended periods are off, a lone start date becomes a one-day period,
                    // so 10 Mar gives (10 Mar, 10 Mar).
                    if (PeriodoSelected.FechaFinal != DateTime.MinValue)
                    {
                        SendOnPeriodoSelected(false, PeriodoSelected.FechaInicial, PeriodoSelected.FechaFinal);
                    }
                    else
                    {
                        SendOnPeriodoSelected(false, PeriodoSelected.FechaInicial, PeriodoSelected.FechaInicial);
                    }
                }

            }
            else
            {
                SendOnPeriodoSelected(true, DateTime.MinValue, DateTime.MinValue);
            }
        }

        #endregion //Eventos de Botones

        #region Métodos Privados

        /// <summary>
        /// The year buttons go through CurrentYear, which moves the calendars to the new year and
        /// repaints them.
        /// </summary>
        private void btBeforeYear_Click(object sender, RoutedEventArgs e)
        {
            CurrentYear -= 1;
        }

        private void btNextYear_Click(object sender, RoutedEventArgs e)
        {
            CurrentYear += 1;
        }

        private void ChangeYear(int year)
        {
            // Month numbers follow child order, so the first calendar shows January. The panel can
            // hold at most twelve calendars, since a thirteenth month would make the DateTime
            // constructor throw.
            int i = 1;
            foreach (MonthCalendar mc in PanelCalendarios.Children)
            {
                mc.VisibleMonth = new DateTime(year, i, 1);
                i++;
            }

            // Repaints so the selection shows in a year that contains it and is cleared in any
            // other year.
            RefreshSeleccionPeriodo(PeriodoSelected);
        }

        /// <summary>
        /// Paints the period onto each month calendar. A month holding the start shows
        /// start..end-of-month (or start..end if both fall in it). A month holding only the end
        /// shows first-of-month..FechaFinal. A month fully inside the range is filled; any other
        /// month is cleared. Example: 20 Feb–5 Apr fills 20–28/29 Feb, all of March, and 1–5 Apr.
        /// </summary>
        private void RefreshSeleccionPeriodo(Periodo periodo)
        {
            DateTime visibleMonth;
            foreach (MonthCalendar mc in PanelCalendarios.Children)
            {
                //se evita la activacion del evento de cambio de fecha seleccionada en el calendario (DateSelectionChanged)
                mc.DateSelectionChanged -= monthCalendar_DateSelectionChanged;

                visibleMonth = mc.VisibleMonth;

                // Single-date case: only the calendar showing the start's month gets the start,
                // and every other calendar is cleared.
                if (periodo.FechaFinal == DateTime.MinValue)
                {
                    if (!PertenecenMismoAnoYMes(visibleMonth, periodo.FechaInicial))
                    {
                        mc.SetFechaInicioToCalendario(DateTime.MinValue);
                        mc.SetFechaFinToCalendario(DateTime.MinValue);
                    }
                    else
                    {
                        mc.SetFechaInicioToCalendario(periodo.FechaInicial);
                    }
                }
                else
                {
                    //si el calendario pertenece al mismo periodo que el rango seleccionado
                    if (PertenecenMismoAnoYMes(visibleMonth, periodo.FechaInicial))
                    {
                        // In the start's month, painting runs from the start to FechaFinal when
                        // both share the month, otherwise to the month's last day.
                        mc.SetFechaInicioToCalendario(periodo.FechaInicial);
                        if (PertenecenMismoAnoYMes(visibleMonth, periodo.FechaFinal))
                        {
                            mc.SetFechaFinToCalendario(periodo.FechaFinal);
                        }
                        else
                        {
                            mc.SetFechaFinToCalendario(GetLastDayOfMonth(visibleMonth));
                        }
                    }
                    else if (PertenecenMismoAnoYMes(visibleMonth, periodo.FechaFinal))
                    {
                        // The calendar receives the first day of its own month as start date.
                        mc.SetFechaInicioToCalendario(GetFirstDayOfMonth(visibleMonth));
                        // In the end's month, when the start lies in an earlier month, painting
                        // runs from the first day up to FechaFinal.
                        mc.SetFechaFinToCalendario(periodo.FechaFinal);
                    }
                    else
                    {
                        //si el calendario no pertenece al mismo periodo que el rango seleccionado, pero está dentro del rango de las fechas
                        DateTime firstDayOfMonth = GetFirstDayOfMonth(visibleMonth);
                        // A month between start and end is filled only if it lies fully inside the
                        // range. With 20 Feb–5 Apr, March (1–31 Mar) is filled, while January
                        // fails the first check and May the second, so both are cleared.
                        if (firstDayOfMonth.CompareTo(periodo.FechaInicial) >= 0)
                        {
                            DateTime lastDayOfMonth = GetLastDayOfMonth(visibleMonth);
                            if (lastDayOfMonth.CompareTo(periodo.FechaFinal) <= 0)
                            {
                                mc.SetFechaInicioToCalendario(GetFirstDayOfMonth(visibleMonth));
                                mc.SetFechaFinToCalendario(GetLastDayOfMonth(visibleMonth));
                            }
                            else
                            {
                                mc.SetFechaInicioToCalendario(DateTime.MinValue);
                                mc.SetFechaFinToCalendario(DateTime.MinValue);
                            }
                        }
                        else
                        {
                            mc.SetFechaInicioToCalendario(DateTime.MinValue);
                            mc.SetFechaFinToCalendario(DateTime.MinValue);
                        }
                    }
                }

                //se activan nuevamente los eventos de los calendarios
                mc.DateSelectionChanged += monthCalendar_DateSelectionChanged;
            }
        }

        /// <summary>
        /// Each click advances a three-step cycle. The first click sets the start, the second sets
        /// the end (swapping the two if it is earlier), and the third starts over with a new start.
        /// </summary>
        void monthCalendar_DateSelectionChanged(object sender, DateSelectionChangedEventArgs e)
        {
            if (e.AddedDates != null && e.AddedDates.Count > 0)
            {
                // Only the first added date is used. PeriodoSelected is read without a null check,
                // so Show must have run first.
                DateTime selectedDate = e.AddedDates[0];

                if (PeriodoSelected.FechaInicial == DateTime.MinValue)
                {
                    PeriodoSelected.FechaInicial = selectedDate;
                }
                else if (PeriodoSelected.FechaFinal == DateTime.MinValue)
                {
                    // A second click earlier than the start becomes the new start, and the old
                    // start becomes the end: start 10 May, then 3 May, gives 3–10 May. Clicking
                    // the same day again gives a one-day range.
                    if (PeriodoSelected.FechaInicial.CompareTo(selectedDate) <= 0)
                    {
                        PeriodoSelected.FechaFinal = selectedDate;
                    }
                    else
                    {
                        PeriodoSelected.FechaFinal = PeriodoSelected.FechaInicial;
                        PeriodoSelected.FechaInicial = selectedDate;
                    }
                }
                else
                {
                    //si ambas fechas iniciales y finales existen se hace un clear de ambas y se seleccionala fecha del click
                    PeriodoSelected.FechaFinal = DateTime.MinValue;
                    // With both dates already set, the end is cleared first and the clicked day
                    // becomes the only selected date.
                    PeriodoSelected.FechaInicial = selectedDate;
                }

                // Date changes do not repaint on their own, so each handled click repaints the
                // calendars here.
                RefreshSeleccionPeriodo(PeriodoSelected);
            }
        }

        private DateTime GetFirstDayOfMonth(DateTime fecha)
        {
            DateTime result = new DateTime(fecha.Year, fecha.Month, 1);
            return result;
        }

        /// <summary>
        /// Steps to the first of the next month and back one day, so leap years need no special
        /// case: February 2024 gives 29 Feb, and February 2023 gives 28 Feb.
        /// </summary>
        private DateTime GetLastDayOfMonth(DateTime fecha)
        {
            DateTime result = new DateTime(fecha.Year, fecha.Month, 1);
            result = result.AddMonths(1);
            result = result.AddDays(-1);
            return result;
        }

        /// <summary>
        /// Ignores day and time, so any two instants in the same calendar month match.
        /// </summary>
        private bool PertenecenMismoAnoYMes(DateTime fecha1, DateTime fecha2)
        {
            return (fecha1.Year == fecha2.Year && fecha1.Month == fecha2.Month);
        }

        #endregion //Métodos Privados

        #region Eventos

        public event EventHandler<PeriodoSelectedEventArgs> OnPeriodoSelected;
        /// <summary>
        /// cancelled is true for the title-bar close and for accepting with nothing selected, and
        /// both dates are then MinValue. Handlers run only if one is attached.
        /// </summary>
        private void SendOnPeriodoSelected(bool cancelled, DateTime fechaInicio, DateTime fechaFin)
        {
            if (OnPeriodoSelected != null)
            {
                OnPeriodoSelected(this, new PeriodoSelectedEventArgs(cancelled, fechaInicio, fechaFin));
            }
        }

        #endregion //Eventos

        #region Clases

        /// <summary>
        /// Holds the start and end of the selection and raises PropertyChanged on each actual date
        /// change; MinValue means a date is unset.
        /// </summary>
        public class Periodo : DRADEVO.Base.NotifyPropertyClass
        {

            #region Inicialización y Terminación

            public Periodo()
            {
                // Starts with MaxValue rather than MinValue, so a fresh instance is not IsEmpty
                // until both dates are reset, as Show does.
                FechaInicial = DateTime.MaxValue;
                FechaFinal = DateTime.MinValue;
            }

            #endregion

            #region Campos y Propiedades

            DateTime fechaInicial;
            /// <summary>
            /// Obtiene o establece la fecha inicio del periodo
            /// </summary>
            public DateTime FechaInicial
            {
                get
                {
                    return fechaInicial;
                }
                set
                {
                    if (fechaInicial != value)
                    {
                        fechaInicial = value;
                        SendPropertyChanged("FechaInicial");
                    }
                }
            }

            DateTime fechaFinal;
            /// <summary>
            /// Obtiene o establece la fecha final del periodo
            /// </summary>
            public DateTime FechaFinal
            {
                get
                {
                    return fechaFinal;
                }
                set
                {
                    if (fechaFinal != value)
                    {
                        fechaFinal = value;
                        SendPropertyChanged("FechaFinal");
                    }
                }
            }

            /// <summary>
            /// Obtiene si el periodo está vacio
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    // Empty only when both dates are MinValue; a start date alone does not make it
                    // empty.
                    bool isEmpty = (FechaInicial == DateTime.MinValue && FechaFinal == DateTime.MinValue);



                    return isEmpty;
                }
            }

            #endregion //Campos y Propiedades

            #region Sobreescritos

            public override bool Equals(object obj)
            {
                Periodo periodo = obj as Periodo;

                if (periodo != null)
                {
                    // Two periods are equal when start and end match exactly, including the time
                    // of day; any other object falls back to base.Equals.
                    if (periodo.FechaInicial.CompareTo(this.FechaInicial) == 0 && periodo.FechaFinal.CompareTo(FechaFinal) == 0)
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    return base.Equals(obj);
                }
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            #endregion //Sobreescritos
        }

        #endregion //Clases


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised only when a listener, such as a binding, is attached.
        /// </summary>
        private void SendPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


    }
}
