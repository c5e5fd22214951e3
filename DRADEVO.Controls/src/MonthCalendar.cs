using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DRADEVO.Controls
{
    public delegate void DateSelectionChangedEventHandler(object sender, DateSelectionChangedEventArgs e);

    public class DateSelectionChangedEventArgs : EventArgs
    {
        public DateSelectionChangedEventArgs(IList<DateTime> removedDates, IList<DateTime> addedDates)
        {
            RemovedDates = removedDates;
            AddedDates = addedDates;
        }

        public IList<DateTime> RemovedDates { get; private set; }
        public IList<DateTime> AddedDates { get; private set; }
    }

    /// <summary>
    /// Calendario de un mes (VisibleMonth): el título, la cabecera de los días empezando por
    /// FirstDayOfWeek y un botón por día. Pulsar un día lo deja en SelectedDate y avisa con
    /// DateSelectionChanged; los días entre la fecha de inicio y la de fin marcadas con
    /// SetFechaInicioToCalendario y SetFechaFinToCalendario se resaltan como periodo.
    /// </summary>
    public class MonthCalendar : UserControl
    {
        public static readonly DependencyProperty VisibleMonthProperty =
            DependencyProperty.Register("VisibleMonth", typeof(DateTime), typeof(MonthCalendar),
            new PropertyMetadata(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), Calendario_changed));

        public static readonly DependencyProperty SelectedDateProperty =
            DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(MonthCalendar), new PropertyMetadata(null, SelectedDate_changed));

        public static readonly DependencyProperty FirstDayOfWeekProperty =
            DependencyProperty.Register("FirstDayOfWeek", typeof(DayOfWeek), typeof(MonthCalendar), new PropertyMetadata(DayOfWeek.Monday, Calendario_changed));

        private static readonly Brush BrushPeriodo = new SolidColorBrush(Color.FromArgb(0x60, 0x2E, 0x7D, 0x32));
        private static readonly Brush BrushSeleccion = new SolidColorBrush(Color.FromRgb(0x2E, 0x7D, 0x32));

        private readonly TextBlock tbTitulo = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 4) };
        private readonly UniformGrid panelDias = new UniformGrid { Columns = 7 };
        private DateTime fechaInicio = DateTime.MinValue;
        private DateTime fechaFin = DateTime.MinValue;

        public MonthCalendar()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(tbTitulo);
            panel.Children.Add(panelDias);
            Content = panel;
            Refresh();
        }

        public event DateSelectionChangedEventHandler DateSelectionChanged;

        public DateTime VisibleMonth
        {
            get { return (DateTime)GetValue(VisibleMonthProperty); }
            set { SetValue(VisibleMonthProperty, value); }
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public DayOfWeek FirstDayOfWeek
        {
            get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
            set { SetValue(FirstDayOfWeekProperty, value); }
        }

        /// <summary>
        /// Primer día del periodo resaltado; DateTime.MinValue lo quita.
        /// </summary>
        public void SetFechaInicioToCalendario(DateTime fecha)
        {
            fechaInicio = fecha.Date;
            Refresh();
        }

        /// <summary>
        /// Último día del periodo resaltado; DateTime.MinValue deja resaltado solo el de inicio.
        /// </summary>
        public void SetFechaFinToCalendario(DateTime fecha)
        {
            fechaFin = fecha.Date;
            Refresh();
        }

        private static void Calendario_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MonthCalendar)d).Refresh();
        }

        /// <summary>
        /// Cambiar la fecha, también desde el código, avisa con DateSelectionChanged.
        /// </summary>
        private static void SelectedDate_changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MonthCalendar calendario = (MonthCalendar)d;
            calendario.Refresh();
            calendario.SendDateSelectionChanged((DateTime?)e.OldValue, (DateTime?)e.NewValue);
        }

        private void SendDateSelectionChanged(DateTime? anterior, DateTime? nueva)
        {
            if (DateSelectionChanged != null)
            {
                List<DateTime> removed = new List<DateTime>();
                List<DateTime> added = new List<DateTime>();
                if (anterior.HasValue)
                    removed.Add(anterior.Value);
                if (nueva.HasValue)
                    added.Add(nueva.Value);
                DateSelectionChanged(this, new DateSelectionChangedEventArgs(removed, added));
            }
        }

        private void Refresh()
        {
            DateTime mes = new DateTime(VisibleMonth.Year, VisibleMonth.Month, 1);
            DateTimeFormatInfo formato = CultureInfo.CurrentCulture.DateTimeFormat;
            tbTitulo.Text = mes.ToString("MMMM yyyy");

            panelDias.Children.Clear();
            for (int i = 0; i < 7; i++)
            {
                DayOfWeek dia = (DayOfWeek)(((int)FirstDayOfWeek + i) % 7);
                panelDias.Children.Add(new TextBlock { Text = formato.GetShortestDayName(dia), HorizontalAlignment = HorizontalAlignment.Center });
            }

            int huecos = ((int)mes.DayOfWeek - (int)FirstDayOfWeek + 7) % 7;
            for (int i = 0; i < huecos; i++)
                panelDias.Children.Add(new Border());

            for (DateTime dia = mes; dia.Month == mes.Month; dia = dia.AddDays(1))
            {
                Button boton = new Button { Content = dia.Day.ToString(), Tag = dia, MinHeight = 30 };
                if (SelectedDate.HasValue && SelectedDate.Value.Date == dia)
                    boton.Background = BrushSeleccion;
                else if (IsEnPeriodo(dia))
                    boton.Background = BrushPeriodo;
                boton.Click += Dia_Click;
                panelDias.Children.Add(boton);
            }
        }

        private bool IsEnPeriodo(DateTime dia)
        {
            if (fechaInicio == DateTime.MinValue)
                return false;
            if (fechaFin == DateTime.MinValue)
                return dia == fechaInicio;
            return dia >= fechaInicio && dia <= fechaFin;
        }

        private void Dia_Click(object sender, RoutedEventArgs e)
        {
            DateTime dia = (DateTime)((Button)sender).Tag;
            // Volver a pulsar el día seleccionado también avisa, aunque la fecha no cambie
            if (SelectedDate.HasValue && SelectedDate.Value == dia)
                SendDateSelectionChanged(dia, dia);
            else
                SelectedDate = dia;
        }
    }
}
