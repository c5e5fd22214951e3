namespace DRADEVO.Model
{
    using DRADEVO.Base;
    using DRADEVO.Entities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// <para>Model para mantener todas las interacciones con la BD para edición de cotizaciones</para>
    /// </summary>
    public class ModelEdicionCotizacion : NotifyPropertyClass, IModelEdicionCotizacion
    {
        /// <summary>
        /// <para>Moneda principal donde se realiza la operación de venta</para>
        /// <para>Campo Backup de la Propiedad <see cref="MonedaPrincipal" /></para>
        /// </summary> 
        private Entities.Moneda monedaPrincipal;
        /// <summary>
        /// <para>Moneda principal donde se realiza la operación de venta</para>
        /// </summary>
        public Entities.Moneda MonedaPrincipal
        {
            get
            {
                return this.monedaPrincipal;
            }
            set
            {
                if (this.monedaPrincipal != value)
                {
                    this.monedaPrincipal = value;
                    SendPropertyChanged("MonedaPrincipal");
                }
            }
        }

        #region ManejadorVistas

        /// <summary>
        /// <para>Obtiene el ViewManager por medio de del Container</para>
        /// </summary>
        public IViewManager ViewManager
        {
            get
            {
                return Base.Container.Instance.Get<IViewManager>();
            }
        }

        #endregion
        #region cotizaciónMoneda
        /// <summary>
        /// <para>Información de las cotizaciones de la moneda</para>
        /// <para>Se utiliza para desplegar la información en la VistaEdicionCotizacion</para>
        /// </summary> 
        public List<CotizacionesMoneda> CotizacionesMoneda { get; private set; }

        /// <summary>
        /// <para>Indice para saber a qué posición deben ir las cotizaciones de la moneda</para>
        /// </summary>
        public int IndexCotizacionMoneda { get; private set; }

        /// <summary>
        /// <para>Fechas de las cotizaciones se debe de usar para imprimirlas en el encabezado de los datos</para>
        /// <para>Campo Backup de la Propiedad <see cref="FechasCotizaciones" /></para>
        /// </summary> 
        private List<DateTime> fechasCotizaciones;
        /// <summary>
        /// <para>Fechas de las cotizaciones se debe de usar para imprimirlas en el encabezado de los datos</para>
        /// </summary>
        public List<DateTime> FechasCotizaciones  
        { 
            get 
            { 
                return this.fechasCotizaciones; 
            }
            set
            {
                if (this.fechasCotizaciones != value)
                {
                    this.fechasCotizaciones = value;
                    SendPropertyChanged("FechasCotizaciones");
                }
            }
        }
        #endregion
        #region métodos públicos
        /// <summary>
        /// <para>Método para inicializar el model el cambio de cotizaciones</para>
        /// </summary>
        /// <returns>
        /// <para><b>True</b> si se pudo inicializar correctamente, En caso contrario, <b>Falso</b> quiere decir que no se pudo inicializar el model el cambio de cotizaciones lo cual se debe de cerrar la vista.</para>
        /// </returns>
        public bool Inicializar()
        {
            try
            {
                IDataServiceSistema ds = Base.Container.Instance.Get<IDataServiceSistema>();
                this.MonedaPrincipal = ds.GetMonedaSistema();
                if (this.MonedaPrincipal == null)
                {
                    this.ViewManager.ShowMessageBox(MessageType.Error, Recursos.Strings.Get("sNoExisteMonedaDefecto"));
                    this.Finalizar();
                    return false;
                }

                IDataServiceMoneda dsm = Base.Container.Instance.Get<IDataServiceMoneda>();
                IList<Moneda> monedas = dsm.GetMonedas();
                if (monedas.Count <= 1)
                {
                    this.ViewManager.ShowMessagePopup(Recursos.Strings.Get("sSoloExisteUnaMoneda"), MessageType.Information);
                    this.Finalizar();
                    return false;
                }

                IDataServiceCotizacion dsc = Base.Container.Instance.Get<IDataServiceCotizacion>();


                // Only rates for the last six units the data service defines are loaded; the dates
                // taken from them become the columns shared by every currency.
                List<Cotizacion> cotizaciones = dsc.GetCotizacionesMoneda(6);
                // The date list must be built before GetCotizaciones runs, since that method
                // indexes FechasCotizaciones[0] and walks it for every currency.
                this.FechasCotizaciones = this.GetFechasCotizaciones(cotizaciones);
                this.CotizacionesMoneda = new List<CotizacionesMoneda>();

                List<Cotizacion> cotizacionesMoneda;
                foreach (Moneda moneda in monedas)
                {
                    // The main currency is skipped because its rate against itself is not edited;
                    // every other currency gets one row.
                    if (moneda.IdMoneda != this.MonedaPrincipal.IdMoneda)
                    {
                        cotizacionesMoneda = this.GetCotizaciones(cotizaciones, moneda.IdMoneda);
                        this.CotizacionesMoneda.Add(new CotizacionesMoneda(this.MonedaPrincipal, moneda, cotizacionesMoneda));
                    }
                }
                
                // Paging always restarts at the first secondary currency after loading.
                this.IndexCotizacionMoneda = 0;
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                return false;
            }
            // True is returned only when every step above completed without an exception.
            return true;
        }

        private List<Cotizacion> GetCotizaciones(List<Cotizacion> cotizaciones, int idMoneda)
        {
            List<Cotizacion> cotizacionesAux = new List<Cotizacion>();

            IDataServiceCotizacion dsc = Base.Container.Instance.Get<IDataServiceCotizacion>();

            // The seed is the stored rate on the earliest shown date, so a gap at the start copies
            // that value, or 1 when none exists.
            Cotizacion cotizacionOld = dsc.GetCotizacion(idMoneda, this.FechasCotizaciones[0]);
            bool isExisteCotizacion;
            Cotizacion cotizacionNew;
            foreach (DateTime fecha in this.FechasCotizaciones)
            {
                isExisteCotizacion = false;
                foreach (Cotizacion c in cotizaciones)
                {
                    if (c.IdMoneda == idMoneda)
                    {
                        // Dates are matched by exact DateTime comparison, so a stored rate with a
                        // time part never matches a column date.
                        if (c.Fecha.CompareTo(fecha) == 0)
                        {
                            cotizacionesAux.Add(c);
                            isExisteCotizacion = true;
                            // Each found or created rate becomes the carry-forward value, so gaps
                            // repeat the last known factor, e.g. 17.5 on day 2 fills days 3 and 4
                            // with 17.5.
                            cotizacionOld = c;
                            break;
                        }
                    }
                }

                if (!isExisteCotizacion)
                {
                    cotizacionNew = new Cotizacion();
                    cotizacionNew.IdMoneda = idMoneda;
                    cotizacionNew.Factor = cotizacionOld == null ? 1M : cotizacionOld.Factor;
                    cotizacionNew.Fecha = fecha;
                    // Clearing state keeps filled-in gaps from counting as modified, so Guardar
                    // does not save them unless the user edits them.
                    cotizacionNew.ClearState();
                    if (fecha.CompareTo(DateTime.Today) == 0)
                    {
                        // Only a missing rate for today is flagged as new; gaps on earlier dates
                        // stay unflagged placeholders.
                        cotizacionNew.IsNew = true;
                    }

                    cotizacionesAux.Add(cotizacionNew);
                    cotizacionOld = cotizacionNew;
                }                
            }            

            return cotizacionesAux;
        }

        /// <summary>
        /// <para>Método para obtener las fechas en las cuales hay cotizaciones registradas.</para>
        /// </summary>
        /// <param name="cotizaciones">Objetos de cotizaciones.</param>
        /// <returns>Fechas en las cuales hay cotizaciones registradas</returns>
        private List<DateTime> GetFechasCotizaciones(IList<Cotizacion> cotizaciones)
        {
            List<DateTime> fechasCotizaciones = new List<DateTime>();
            foreach (Cotizacion c in cotizaciones)
            {
                if (!this.ExisteFecha(fechasCotizaciones, c.Fecha))
                {
                    fechasCotizaciones.Add(c.Fecha);
                }
            }

            // Today is always added so today's rate can be entered even when none is stored, which
            // also keeps the list from being empty.
            if (!this.ExisteFecha(fechasCotizaciones, DateTime.Today))
            {
                fechasCotizaciones.Add(DateTime.Today);
            }

            // Sorting by Date puts columns oldest first, which GetCotizaciones relies on to carry
            // rates forward in time.
            fechasCotizaciones = fechasCotizaciones.Cast<DateTime>().OrderBy(dt => dt.Date).ToList();
            return fechasCotizaciones;
        }

        private bool ExisteFecha(IList<DateTime> fechas, DateTime fecha)
        {
            foreach (DateTime f in fechas)
            {
                if (f.CompareTo(fecha) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// <para>Evento que se ejecuta cuando la edición de la cotización ha finalizado.</para>
        /// </summary>
        public event EventHandler<EventArgs> OnEdicionFinalizada;

        /// <summary>
        /// <para>Método para finalizar la edición de las cotizaciones.</para>
        /// </summary>
        public void Finalizar()
        {
            // Pending edits are saved before the state is cleared; once CotizacionesMoneda is
            // null, Guardar returns without doing anything.
            this.Guardar();
            this.MonedaPrincipal = null;
            this.CotizacionesMoneda = null;
            this.FechasCotizaciones = null;

            // Listeners are notified last, after the properties are null, so they see the model
            // already emptied.
            this.SendOnEdicionFinalizada();
        }

        /// <summary>
        /// <para>Método para enviar el evento OnEdicionFinalizada a todos los subscriptors.</para>
        /// </summary>
        private void SendOnEdicionFinalizada()
        {
            if (this.OnEdicionFinalizada != null)
            {
                this.OnEdicionFinalizada(this, new EventArgs());
            }
        }

        /// <summary>
        /// <para>Método para setear la moneda base. Es útil actualmente cuando se cambia la moneda principal en Posadmin se debe de usar este método para
        /// setear el factor de cambio a 1 de la moneda seleccionada</para>
        /// </summary>
        public void CambiarMonedaReferencia()
        {
            if (this.CotizacionesMoneda == null)
            {
                return;
            }

            Cotizacion cot;
            foreach (CotizacionesMoneda cotMoneda in this.CotizacionesMoneda)
            {
                if (cotMoneda.SourceCotizaciones != null)
                {
                    // Every loaded rate of every secondary currency is told to change its
                    // reference currency, including ones the user did not touch.
                    for (int i = 0; i < cotMoneda.SourceCotizaciones.NumeroTotalRegistros; i++)
                    {
                        cot = cotMoneda.SourceCotizaciones.GetElementAt(i);
                        if (cot != null)
                        {
                            cot.CambiarMonedaReferencia();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// <para>Método para guardar las cotizaciones que se crearon y guardar en posadmin.</para>
        /// </summary>
        public void Guardar()
        {
            if (this.CotizacionesMoneda == null)
            {
                return;
            }

            List<Cotizacion> cotizaciones = new List<Cotizacion>();
            Cotizacion cot;
            foreach (CotizacionesMoneda cotMoneda in this.CotizacionesMoneda)
            {
                if (cotMoneda.SourceCotizaciones != null)
                {
                    for (int i = 0; i < cotMoneda.SourceCotizaciones.NumeroTotalRegistros; i++)
                    {
                        cot = cotMoneda.SourceCotizaciones.GetElementAt(i);
                        // Only modified rates are saved, and a zero factor is skipped so a rate of
                        // 0 is never stored.
                        if (cot != null && cot.IsModified && cot.Factor != 0.0M)
                        {
                            cotizaciones.Add(cot);
                        }
                    }
                }
            }

            if (cotizaciones.Count > 0)
            {
                try
                {
                    IDataServiceCotizacion ds = Base.Container.Instance.Get<IDataServiceCotizacion>();
                    ds.Save(cotizaciones);
                    // State is cleared only after a successful save, so rates that failed to save
                    // are sent again by a later Guardar.
                    foreach (Cotizacion c in cotizaciones)
                    {
                        c.ClearState();
                    }
                }
                catch (Exception ex)
                {
                    this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }
            }
        }

        /// <summary>
        /// <para>Método para mover las cotizaciones a la siguiente moneda.</para>
        /// </summary>
        /// <param name="numeroMonedasVisibles">Número de monedas que se pueden mostrar</param>
        /// <returns><b>True</b> Si se pudo mover Correctamente</returns>
        public bool MoveNextMoneda(int numeroMonedasVisibles)
        {
            bool resp = false;
            // The window can advance only while currencies remain beyond it, e.g. 5 currencies
            // with 3 visible allow index 0 to 2.
            if (this.CotizacionesMoneda != null && this.CotizacionesMoneda.Count > this.IndexCotizacionMoneda + numeroMonedasVisibles)
            {
                this.IndexCotizacionMoneda++;
                resp = true;
            }

            return resp;
        }

        /// <summary>
        /// <para>Método para mover las cotizaciones a la moneda anterior.</para>
        /// </summary>
        public bool MovePreviousMoneda()
        {
            bool resp = false;
            if (this.CotizacionesMoneda != null && this.IndexCotizacionMoneda > 0)
            {
                this.IndexCotizacionMoneda--;
                resp = true;
            }

            return resp;
        }
        #endregion
    }
}
