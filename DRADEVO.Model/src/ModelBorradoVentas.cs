/*
 * Deletes finalized sales up to a chosen date and keeps an in-memory list of accumulated sale
 * totals in step. Inicializar must run first, because it fills SourceAcumuladoVentas and sets
 * monedaSistema, and the deletion path reads both. BorrarVentas checks that there is something to
 * delete, remembers the date and asks for confirmation. The work itself happens only in the
 * message box closed handler. It clears the scale grand total and the local document database,
 * deletes the sales through the data service, merges the returned totals into the list, forwards
 * the deletion to the other networked scales and raises OnBorradoVentasFinalizado.
 */
namespace DRADEVO.Model
{
    using DRADEVO.Entities;
    using DRADEVO.Base;
    using DRADEVO.Recursos;
    using EPELSA;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Windows;

    public class ModelBorradoVentas : IModelBorradoVentas
    {
        /// <summary>
        /// Date passed to BorrarVentas, kept in a field because the confirmation handler receives
        /// only the message box event arguments.
        /// </summary>
        DateTime fechaBorradoVentas;
        /// <summary>
        /// Currency put on every accumulated row, both the rows loaded in Inicializar and the row
        /// produced by each deletion.
        /// </summary>
        Moneda monedaSistema;

        public GenericVirtualSource<AcumuladoVenta> SourceAcumuladoVentas
        {
            get; 
            private set;
        }

        public IDataServiceVenta Service
        {
            get { return Container.Instance.Get<IDataServiceVenta>(); }
        }

        public IViewManager ViewManager
        {
            get { return Container.Instance.Get<IViewManager>(); }
        }

        public void Inicializar()
        {
            try
            {
                this.SourceAcumuladoVentas = new GenericVirtualSource<AcumuladoVenta>();

                List<AcumuladoVenta> acumuladoVentas = this.Service.GetAcumuladoVentas();
                this.SourceAcumuladoVentas.SetValues(acumuladoVentas);

                // A failure reading the system currency does not stop the load: the rows get a
                // default Moneda instead and the list still fills.
                try
                {
                    IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
                    this.monedaSistema = serviceSistema.GetMonedaSistema();
                }
                catch
                {
                    this.monedaSistema = new Moneda();
                }
                
                // Every loaded row gets the same currency object.
                for (int i = 0; i < this.SourceAcumuladoVentas.NumeroTotalRegistros; i++)
                {
                    AcumuladoVenta acumulado = this.SourceAcumuladoVentas.GetElementAt(i);
                    acumulado.Moneda = this.monedaSistema;
                }
            }
            catch (Exception ex)
            {
                // Any other failure empties the list so the view shows no partial data, then the
                // error message is shown.
                this.SourceAcumuladoVentas.SetValues(new List<AcumuladoVenta>());

                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        public void BorrarVentas(DateTime fecha)
        {
            // DateTime.MinValue means no date was chosen, so nothing happens.
            if (fecha == DateTime.MinValue)
                return;

            try
            {
                // An exception while checking for finalized sales is shown and stops the deletion
                // before any confirmation is asked.
                if (!this.Service.ExistenVentasFinalizadas(fecha))
                {
                    this.ViewManager.ShowMessagePopup(Strings.Get("sNoExistenVentasABorrar"), 3);
                    return;
                }
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                return;
            }

            this.fechaBorradoVentas = fecha;

            string message = string.Format(Strings.Get("sDeseaBorrarVentas"),
                fecha.ToString("dd MMMM yyyy", Strings.Cultura.DateTimeFormat));

            // The handler is attached just before the question is shown and detaches itself on the
            // first close it receives, so each call gets one confirmation.
            this.ViewManager.OnMessageBoxClosed += ViewManager_OnMessageBoxConfirmacionBorradoVentasClosed;
            this.ViewManager.ShowMessageBox(MessageType.Question, Strings.Get("sBorrar"), MessageBoxColorButton.Aceptar, message);
        }

        private void ViewManager_OnMessageBoxConfirmacionBorradoVentasClosed(object sender, MessageBoxClosedEventArgs e)
        {
            this.ViewManager.OnMessageBoxClosed -= ViewManager_OnMessageBoxConfirmacionBorradoVentasClosed;

            if (e.IsCancelled)
                return;

            try
            {
                IScale scale;

                try
                {
                    // The scale grand total is removed first, and only when that reports Ok are
                    // the closed documents in BelreBexDocs deleted. Any exception here is shown,
                    // but the local sale deletion below still runs.
                    scale = Container.Instance.Get<IScale>();
                    ResultFunction result = scale.RemoveGrandTotal();

                    if (!result.Ok)
                    {
                        string message = Strings.Get("sNoSeHaPodidoBorrarGranTotalGenerico");

                        this.ViewManager.ShowMessagePopup(message, 3);
                    }
                    else
                    {
                        this.BorrarDocumentosBelreBexDocs(fechaBorradoVentas);
                    }
                }
                catch (Exception ex)
                {
                    this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
                }

                // Service.BorrarVentas returns the totals of what it deleted. Acumular adds them
                // to the row with the same Fecha, or the row is inserted at position 0 when no
                // such row exists.
                AcumuladoVenta acumuladoVenta = this.Service.BorrarVentas(fechaBorradoVentas);
                acumuladoVenta.Moneda = this.monedaSistema;

                bool encontrado = false;

                for (int i = 0; i < this.SourceAcumuladoVentas.NumeroTotalRegistros; i++)
                {
                    AcumuladoVenta acumulado = this.SourceAcumuladoVentas.GetElementAt(i);

                    if (acumulado.Fecha.CompareTo(acumuladoVenta.Fecha) == 0)
                    {
                        acumulado.Acumular(acumuladoVenta);
                        encontrado = true;
                        break;
                    }
                }

                if (!encontrado)
                {
                    this.SourceAcumuladoVentas.Add(acumuladoVenta, 0);
                }
                // Remote scales are called only after the local deletion and the list update have
                // succeeded; an exception above skips both them and the finished event.
                this.EjecutarBorradoBalanzasRemotas(fechaBorradoVentas);

                this.SendOnBorradoVentasFinalizado();
            }
            catch (Exception ex)
            {
                this.ViewManager.ShowMessageBox(MessageType.Error, ex.Message);
            }
        }

        private void BorrarDocumentosBelreBexDocs(DateTime fecha)
        {
            // Without a configured LocalServer there is no document database to clean, so the
            // method returns without doing anything.
            Configuration configuration = new Configuration();
            configuration.Load();

            if (string.IsNullOrEmpty(configuration.LocalServer))
                return;

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Data Source={0};", configuration.LocalServer);
            sb.AppendLine("Initial Catalog=BelreBexDocs; Integrated Security=true; MultipleActiveResultSets=true");

            using (SqlConnection conn = new SqlConnection(sb.ToString()))
            {
                SqlTransaction transaction = null;

                try
                {
                    conn.Open();
                    transaction = conn.BeginTransaction();

                    // The upper bound is the last tick of the chosen day, so the whole day is
                    // included: midnight of a day D becomes D at 23:59:59.9999999.
                    DateTime fechaHasta = fecha.AddDays(1).AddTicks(-1);

                    sb = new StringBuilder();
                    // Transactions are deleted first because their ids are found through
                    // DocumentLine and Document; deleting Document first would leave the subquery
                    // nothing to match. Both deletes share one transaction, so they commit or roll
                    // back together.
                    sb.AppendLine("DELETE FROM Transactions");
                    sb.AppendLine("WHERE IdTransaction IN");
                    sb.AppendLine("(");
                    sb.AppendLine("     SELECT DISTINCT ld.IdTransaction");
                    sb.AppendLine("     FROM DocumentLine ld");
                    sb.AppendLine("     INNER JOIN Document d ON d.IdDocument =ld.IdDocument");
                    sb.AppendLine("     WHERE d.IsClosed=1 AND d.Date<=@Date");
                    sb.AppendLine(")");

                    SqlCommand comando = new SqlCommand(sb.ToString(), conn, transaction);
                    comando.Parameters.AddWithValue("@Date", fechaHasta);
                    comando.ExecuteNonQuery();

                    string documentSql = "DELETE FROM Document WHERE Date <= @Date AND IsClosed=1";

                    comando = new SqlCommand(documentSql, conn, transaction);
                    comando.Parameters.AddWithValue("@Date", fechaHasta);
                    comando.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Rollback is tried only if the transaction was started and still has a
                    // connection. The exception is then rethrown, and the caller's catch shows it.
                    if (transaction != null && transaction.Connection != null)
                    {
                        transaction.Rollback();
                    }

                    throw ex;
                }
            }
        }

        private void EjecutarBorradoBalanzasRemotas(DateTime fecha)
        {
            IDataServiceSistema serviceSistema = Container.Instance.Get<IDataServiceSistema>();
            IList<Balanza> balanzas = serviceSistema.GetBalanzasRed();
            Terminal terminal = serviceSistema.GetTerminal();

            // Each scale on the network, except the one this terminal is bound to, is asked to
            // delete the same date.
            foreach (Balanza balanza in balanzas)
            {
                if (balanza.IdBalanza != terminal.IdBalanza)
                {
                    // Each scale has its own client and its own try, so one unreachable scale does
                    // not stop the rest, and CloseService runs in finally either way.
                    RemoteControlClient remoteClient = new RemoteControlClient(balanza.DireccionIP);

                    try
                    {
                        remoteClient.Service.BorrarVentas(fecha);
                    }
                    catch
                    {
                        // Si intentamos conectar al servicio y no existe la IP, o no es correcta, etc, saltará una excepción. Por tanto no capturamos la excepción.
                    }
                    finally
                    {
                        remoteClient.CloseService();
                    }
                }
            }
        }

        public event EventHandler<System.EventArgs> OnBorradoVentasFinalizado;

        private void SendOnBorradoVentasFinalizado()
        {
            if (this.OnBorradoVentasFinalizado != null)
            {
                this.OnBorradoVentasFinalizado(this, new System.EventArgs());
            }
        }
    }
}
