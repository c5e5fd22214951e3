/*
 * Runs repeated simulated sales for TPV load testing. A timer ticks every 300 ms, and once
 * IntervaloVentas seconds have passed since the last run, it starts a sale of 4 to 9 random
 * articles at the default counter tariff. A sale runs only when the terminal is in TPV mode and
 * the sale process is in the VentaTPV state, and it ends with total and finalization. Before each
 * article, subscribers are asked for weight through OnPesoRequiered. Article ids and the tariff id
 * are cached after the first lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRADEVO.Base;
using System.Timers;
using DRADEVO.Entities;
using EPELSA;

namespace DRADEVO.Model
{
    /// <summary>
    /// Test de venta en TPV.
    /// </summary>
    public class TestCarga : ITestCarga, IDisposable
    {
        /// <summary>
        /// Polling period of the timer, not the spacing between sales, which is IntervaloVentas in
        /// seconds.
        /// </summary>
        private const double INTERVALO_VERIFICACION = 300; // in ms

        // service
        private IModelVenta modelVenta = null;
        private Usuario vendedor = null;

        private int idTarifaDefecto = 0;
        private List<int> idArticulos = null;

        // timer de verificación
        private Timer timer = null;
        private DateTime horaUltimaEjecucionTest;
        /// <summary>
        /// Guards against overlapping runs, since System.Timers.Timer raises Elapsed on thread-pool
        /// threads and ticks can overlap a long sale.
        /// </summary>
        bool isExecutingTest = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="modelVenta"></param>
        /// <param name="vendedor"></param>
        /// <param name="intervaloVentas"></param>
        public TestCarga(IModelVenta modelVenta, Usuario vendedor, int intervaloVentas)
        {
            this.modelVenta = modelVenta;
            this.IntervaloVentas = intervaloVentas;
            this.vendedor = vendedor;

            // The timer is created stopped; Start begins polling.
            timer = new Timer(INTERVALO_VERIFICACION);
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
        }

        public int IntervaloVentas
        {
            get;
            set;
        }

        public void Start()
        {
            // MinValue marks "never run", so the first tick skips the interval check and starts a
            // sale at once.
            horaUltimaEjecucionTest = DateTime.MinValue;
            timer.Start();
        }

        public void Pause()
        {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        public void Resume()
        {
            if (timer != null)
            {
                timer.Start();
            }
        }

        public void Dispose()
        {
            if (timer != null)
            {
                try
                {
                    timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
                    timer.Stop();
                    timer.Dispose();
                }
                catch
                {
                }
                finally
                {
                    timer = null;
                }
            }
        }

        /// <summary>
        /// Suceso del Timer
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // For example, with IntervaloVentas 10 and the last run 7 s ago the tick returns; from
            // 10 s on it runs unless a sale is still executing.
            if (horaUltimaEjecucionTest != DateTime.MinValue)
            {
                // comprobar si ha llegado la siguiente venta
                int segundos = HelperDateTime.GetSeconds(horaUltimaEjecucionTest, DateTime.Now);
                if (segundos < IntervaloVentas)
                {
                    return;
                }
                else if (isExecutingTest)
                {
                    // espere primero a terminar la venta
                    return;
                }
            }

            try
            {
                IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                Terminal terminal = dataServiceSistema.GetTerminal();
                // The tick does nothing when there is no terminal, when the terminal is not in TPV
                // mode, or when the process has left the VentaTPV state.
                if (terminal == null || terminal.IdTipoVenta != Entities.TipoVenta.MODO_TPV ||
                    modelVenta.Proceso.Estado != EstadoVenta.VentaTPV)
                {
                    return;
                }

                // todas las opciones modifican el documento
                isExecutingTest = true;
                // The time is taken before the sale, so the interval counts from the start of each
                // run.
                horaUltimaEjecucionTest = DateTime.Now;
                DoTest();
            }
            catch
            {
            }
            finally
            {
                // Any exception from the sale is swallowed, and the flag is cleared even when the
                // sale fails.
                isExecutingTest = false;
            }
        }

        /// <summary>
        /// Realiza un test en el tpv
        /// </summary>
        private void DoTest()
        {
            // Weight is requested before the first article, and handlers get 50 ms between steps.
            SendOnPesoRequiered();

            System.Threading.Thread.Sleep(50);

            Articulo articulo;
            PrecioArticulo precio = null;

            Random r = new Random(DateTime.Now.Millisecond);

            // Next(4, 10) excludes its upper bound, so each sale has between 4 and 9 articles.
            int max = r.Next(4, 10);
            for (int i = 0; i < max; i++)
            {
                articulo = GetRandomArticulo();
                precio = GetPrecioArticulo(articulo);
                modelVenta.Proceso.ArticuloSeleccionado(articulo, precio, false);
                SendOnPesoRequiered();
                System.Threading.Thread.Sleep(50);
            }

            // The sale is totalled and then finalized directly through the process.
            modelVenta.TotalSeleccionado(false);

            modelVenta.Proceso.FinalizarVenta();

            System.Threading.Thread.Sleep(50);
        }

        private Articulo GetRandomArticulo()
        {
            Articulo a = null;
            List<int> ids = GetIdArticulos();
            if (ids != null && ids.Count > 0)
            {
                IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();

                Random r = new Random();
                // Picks an index in the range [0, Count). An empty or missing id list returns a
                // null article.
                int pos = r.Next(0, ids.Count);
                int id = ids[pos];
                a = dataService.GetArticulo(id);
            }

            return a;
        }

        private PrecioArticulo GetPrecioArticulo(Articulo articulo)
        {
            int idTarifa = GetIdTarifaDefecto();
            IDataServiceArticulo dataService = Container.Instance.Get<IDataServiceArticulo>();
            PrecioArticulo precioArticulo = dataService.GetPrecioArticulo(articulo.IdArticulo, idTarifa);
            return precioArticulo;
        }

        /// <summary>
        /// Obtiene la tarifa por defecto y guarda en la cache su id
        /// </summary>
        /// <returns></returns>
        private int GetIdTarifaDefecto()
        {
            // An id of 0 doubles as "not loaded", so a missing default tariff is queried again on
            // every call.
            if (idTarifaDefecto == 0)
            {
                IDataServiceSistema dataServiceSistema = Container.Instance.Get<IDataServiceSistema>();
                Tarifa t = dataServiceSistema.GetTarifaDefectoMostrador();
                idTarifaDefecto = t != null ? t.IdTarifa : 0;
            }
            return idTarifaDefecto;
        }

        /// <summary>
        /// Obtiene los ids de artículos y se guardan en cache
        /// </summary>
        /// <returns></returns>
        private List<int> GetIdArticulos()
        {
            // Null means not loaded yet. The list is fetched once with a null filter and reused
            // for the object's lifetime.
            if (idArticulos == null)
            {
                IDataServiceArticulo dataServiceArticulo = Container.Instance.Get<IDataServiceArticulo>();
                idArticulos = dataServiceArticulo.GetIdArticulos(null);
            }

            return idArticulos;
        }

        /// <summary>
        /// Se lanza cuando el test necesita peso
        /// </summary>
        public event EventHandler<EventArgs> OnPesoRequiered;

        /// <summary>
        /// Raised synchronously on the timer thread that runs the test.
        /// </summary>
        private void SendOnPesoRequiered()
        {
            if (OnPesoRequiered != null)
            {
                OnPesoRequiered(this, new EventArgs());
            }
        }
    }
}
