/*
 * Lets the user choose a date range as a single day, a whole month or a free period. It raises
 * OnPeriodoChanged only when the stored range really changes. A command list bound to ToolBarTipos
 * holds the active mode, and RefreshVisibility shows the day viewer, the month viewer or the
 * period button to match it. Viewer selections, mode switches and the public SetPeriodo all pass
 * through SetCurrentPeriodo, which compares the new range with the stored start and end dates,
 * updates them and the button caption, and then notifies listeners. The period button only raises
 * OnShowSelectorPeriodo. A range chosen elsewhere comes back in through SetPeriodo, which also
 * forces period mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using DRADEVO.Base;
using DRADEVO.Controls;
using DRADEVO.Entities;
using DRADEVO.Recursos;
using DRADEVO.Utils;

namespace DRADEVO.Modules.Estadistica
{
    public partial class ToolBarSelectorFecha : System.Windows.Controls.UserControl, IToolBarSelectorFecha
    {
        /// <summary>
        /// Holds the three mode commands. Their IsSelected flags, not idComandoSeleccionado, are
        /// what RefreshVisibility reads.
        /// </summary>
        private ComandosTipoRangoFecha comandos;
        /// <summary>
        /// Cached id of the active mode, used to ignore clicks on the mode that is already active.
        /// It stays -1 only until the constructor selects day mode.
        /// </summary>
        private int idComandoSeleccionado = -1;

        /// <summary>
        /// Stored range last reported to listeners; DateTime.MinValue in either field marks that
        /// end as unset. Both start at today, so a first selection of today counts as no change and
        /// raises nothing.
        /// </summary>
        private DateTime fechaInicioPeriodo = DateTime.Today;
        private DateTime fechaFinPeriodo = DateTime.Today;

        public ToolBarSelectorFecha()
        {
            InitializeComponent();

            this.comandos = new ComandosTipoRangoFecha();
            this.ToolBarTipos.ItemsSource = this.comandos;
            this.ToolBarTipos.ComandoSelected += new ComandoSelectedEventHandler(ToolBarTipos_ComandoSelected);

            // The list flags must be set before RefreshVisibility, because it reads the selection
            // from the list.
            this.idComandoSeleccionado = 1; //Dia
            this.comandos.SeleccionarComando(this.idComandoSeleccionado);
            this.RefreshVisibility();

            // Both dates are still today here, so the caption shows a single date.
            RefreshTextoPeriodo();

            this.DayViewer.OnFechaSeleccionada += new EventHandler<DRADEVO.Controls.DateSelectedEventArgs>(DayViewer_DateSelected);
            this.MonthViewer.MonthSelected += new EventHandler<MonthSelectedEventArgs>(MonthViewer_MonthSelected);
        }

        /// <summary>
        /// Returns the control to day mode and today's range. The first RefreshTextoPeriodo still
        /// uses the old dates. SetCurrentPeriodo then refreshes the caption and raises
        /// OnPeriodoChanged only if the stored range was not already today.
        /// </summary>
        public void Initialize()
        {
            this.idComandoSeleccionado = 1; //Dia
            this.comandos.SeleccionarComando(this.idComandoSeleccionado);
            this.RefreshVisibility();

            RefreshTextoPeriodo();
            SetCurrentPeriodo(DateTime.Today, DateTime.Today);
            this.DayViewer.Reset();
        }

        #region private methods

        /// <summary>
        /// Shows the input that matches the selected mode. An id of 0 (no command selected) matches
        /// no case and leaves visibility unchanged.
        /// </summary>
        private void RefreshVisibility()
        {
            switch (this.comandos.GetIdComandoSeleccionado())
            {
                case ComandosTipoRangoFecha.CMD_DIA: //Dia
                    this.DayViewer.Visibility = Visibility.Visible;
                    this.MonthViewer.Visibility = Visibility.Collapsed;
                    this.btSeleccionarPeriodo.Visibility = Visibility.Collapsed;
                    break;

                case ComandosTipoRangoFecha.CMD_MES: //Mes
                    this.DayViewer.Visibility = Visibility.Collapsed;
                    this.MonthViewer.Visibility = Visibility.Visible;
                    this.btSeleccionarPeriodo.Visibility = Visibility.Collapsed;
                    break;

                case ComandosTipoRangoFecha.CMD_PERIODO: //Periodo
                    this.DayViewer.Visibility = Visibility.Collapsed;
                    this.MonthViewer.Visibility = Visibility.Collapsed;
                    this.btSeleccionarPeriodo.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Builds the period button caption. Both dates set gives "start - end", or a single date
        /// when they are equal. Only the start set gives the sAPartirDe text followed by the start
        /// date. Only the end set, or neither, gives an empty caption.
        /// </summary>
        private void RefreshTextoPeriodo()
        {
            string texto = "";

            if (this.fechaInicioPeriodo != DateTime.MinValue || this.fechaFinPeriodo != DateTime.MinValue)
            {
                if (this.fechaInicioPeriodo != DateTime.MinValue && this.fechaFinPeriodo != DateTime.MinValue)
                {
                    texto = this.fechaInicioPeriodo.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
                    if (!this.fechaInicioPeriodo.Equals(this.fechaFinPeriodo))
                    {
                        texto = texto + " - " + this.fechaFinPeriodo.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
                    }
                }
                else if (this.fechaInicioPeriodo != DateTime.MinValue)
                {
                    texto = Strings.Get("sAPartirDe") + " " + this.fechaInicioPeriodo.ToString("dd MMM yyyy", Strings.Cultura.DateTimeFormat);
                }
            }

            this.btSeleccionarPeriodo.Content = texto;
        }

        #region event handling

        /// <summary>
        /// Reacts only when the clicked mode differs from the active one. It switches the visible
        /// input first, then rebuilds the range from the state the newly active input already
        /// holds, so switching modes alone can report a new period.
        /// </summary>
        private void ToolBarTipos_ComandoSelected(object sender, ComandoSelectedEventArgs e)
        {
            if (this.idComandoSeleccionado != e.Comando.Id)
            {

                this.comandos.SeleccionarComando(e.Comando.Id);
                RefreshVisibility();
                this.idComandoSeleccionado = e.Comando.Id;

                DateTime fechaInicio = DateTime.MinValue;
                DateTime fechaFin = DateTime.MinValue;

                switch (this.idComandoSeleccionado)
                {
                    case ComandosTipoRangoFecha.CMD_DIA:
                        fechaInicio = this.DayViewer.FechaSeleccionada;
                        fechaFin = this.DayViewer.FechaSeleccionada;
                        break;
                    case ComandosTipoRangoFecha.CMD_MES:
                        fechaInicio = this.MonthViewer.MesSeleccionado;
                        // The end is one month after the selected value, minus a day. If
                        // MesSeleccionado is the first day of a 30-day month, the end is day 30 of
                        // that month.
                        fechaFin = this.MonthViewer.MesSeleccionado.AddMonths(1).AddDays(-1);
                        break;
                    case ComandosTipoRangoFecha.CMD_PERIODO:
                        // Re-sends the stored range unchanged, so SetCurrentPeriodo finds no
                        // difference and no event is raised when returning to period mode.
                        fechaInicio = this.fechaInicioPeriodo;
                        fechaFin = this.fechaFinPeriodo;
                        break;
                }

                this.SetCurrentPeriodo(fechaInicio, fechaFin);
            }
        } 

        private void DayViewer_DateSelected(object sender, DRADEVO.Controls.DateSelectedEventArgs e)
        {
            // A picked day becomes a one-day range, with start and end equal.
            this.SetCurrentPeriodo(e.DateSelected, e.DateSelected);
        }

        private void MonthViewer_MonthSelected(object sender, MonthSelectedEventArgs e)
        {
            DateTime fechaInicio = e.MonthSelected;
            // The same month-end rule as in the mode switch, so both paths report identical ranges
            // for the same month.
            DateTime fechaFin = e.MonthSelected.AddMonths(1).AddDays(-1);

            this.SetCurrentPeriodo(fechaInicio, fechaFin);
        }

        private void btSeleccionarPeriodo_Click(object sender, RoutedEventArgs e)
        {
            // No dates are chosen here; this only asks listeners to show a period selector.
            this.SendOnSelectorPeriodoRequiered();
        }
        #endregion        

        #endregion

        #region Comandos

        /// <summary>
        /// The three modes as commands with ids 1 to 3, which the switch statements in this control
        /// compare against.
        /// </summary>
        private class ComandosTipoRangoFecha : ListaComandos
        {
            public const int CMD_DIA = 1;
            public const int CMD_MES = 2;
            public const int CMD_PERIODO = 3;

            public ComandosTipoRangoFecha()
            {
                this.Add(new Comando(CMD_DIA, Strings.Get("sDia"), "Img_Dia"));
                this.Add(new Comando(CMD_MES, Strings.Get("sMes"), "Img_Mes"));
                this.Add(new Comando(CMD_PERIODO, Strings.Get("sRango"), "Img_Rango"));
            }

            /// <summary>
            /// Sets exactly one flag when the id exists. An unknown id clears every flag, and
            /// GetIdComandoSeleccionado then returns 0.
            /// </summary>
            public void SeleccionarComando(int idComando)
            {
                foreach (Comando cmd in this)
                {
                    cmd.IsSelected = cmd.Id == idComando;
                }
            }

            /// <summary>
            /// Returns the id of the first selected command, or 0 when none is selected.
            /// </summary>
            public int GetIdComandoSeleccionado()
            {
                int id = 0;
                foreach (Comando cmd in this)
                {
                    if (cmd.IsSelected)
                    {
                        id = cmd.Id;
                        break;
                    }
                }
                return id;
            }
        }
        #endregion

        #region Publish.Events

        /// <summary>
        /// Forces period mode whatever mode is active, then stores the given range. Updating
        /// idComandoSeleccionado means a later toolbar click on period is ignored. A range equal to
        /// the stored one raises no event.
        /// </summary>
        public void SetPeriodo(DateTime fechaInicio, DateTime fechaFin)
        {
            this.idComandoSeleccionado = ComandosTipoRangoFecha.CMD_PERIODO;
            this.comandos.SeleccionarComando(this.idComandoSeleccionado);
            RefreshVisibility();
            this.SetCurrentPeriodo(fechaInicio, fechaFin);
        }

        /// <summary>
        /// The only path that changes the stored dates and raises OnPeriodoChanged. Comparing
        /// before assigning suppresses duplicate notifications for the same range.
        /// </summary>
        private void SetCurrentPeriodo(DateTime fechaInicio, DateTime fechaFin)
        {
            if (!this.IsEqualsCurrentPeriodo(fechaInicio, fechaFin))
            {
                this.fechaInicioPeriodo = fechaInicio;
                this.fechaFinPeriodo = fechaFin;
                this.RefreshTextoPeriodo();

                // The stored end keeps MinValue so the caption shows an open range, but listeners
                // always receive a real end. For example, a start with no end is reported as
                // running from that start to today.
                DateTime fechaFinAux = fechaFin == DateTime.MinValue ? DateTime.Today : fechaFin;

                this.SendOnPeriodoChanged(fechaInicio, fechaFinAux);
            }
        }

        /// <summary>
        /// Devuelve true si las fechas del periodo pasado por parámetro son iguales a las fechas del periodo actual.
        /// </summary>
        private bool IsEqualsCurrentPeriodo(DateTime fechaInicio, DateTime fechafin)
        {
            // The comparison is exact, including the time of day, so a date carrying a time
            // differs from the same date at midnight.
            bool eq = ((fechaInicio.CompareTo(this.fechaInicioPeriodo) == 0 && fechafin.CompareTo(this.fechaFinPeriodo) == 0));

            return eq;
        }

        /// <summary>
        /// Disabling blocks both input and hit testing and dims the whole control to 0.17 opacity.
        /// Enabling restores full opacity.
        /// </summary>
        public void SetEnabled(bool enable)
        {
            this.root.IsEnabled = enable;
            this.root.IsHitTestVisible = enable;
            this.root.Opacity = enable ? 1 : 0.17d;
        }

        #endregion

        #region Method.Publish.Event

        /// <summary>
        /// Evento OnPeriodoChanged
        /// </summary>
        public event EventHandler<PeriodoSelectedEventArgs> OnPeriodoChanged;

        private void SendOnPeriodoChanged(DateTime fechaInicio, DateTime fechaFin)
        {
            // With no subscribers the change is stored silently.
            if (OnPeriodoChanged != null)
            {
                OnPeriodoChanged.Invoke(this, new PeriodoSelectedEventArgs(false, fechaInicio, fechaFin));
            }
        }

        /// <summary>
        /// Evento OnShowSelectorPeriodo
        /// </summary>
        public event EventHandler<EventArgs> OnShowSelectorPeriodo;

        private void SendOnSelectorPeriodoRequiered()
        {
            // With no subscribers the click has no effect.
            if (OnShowSelectorPeriodo != null)
            {
                OnShowSelectorPeriodo(this, new EventArgs());
            }
        }

        #endregion Method.Publish.Event

    }
}
