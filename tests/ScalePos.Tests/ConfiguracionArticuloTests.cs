using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Threading;
using DRADEVO.Base;
using DRADEVO.DataService;
using DRADEVO.Entities;
using DRADEVO.Model;
using ScalePos.Tests.DataService;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Configuracion
{
    [Collection("Container")]
    public class ConfiguracionArticuloTests
    {
        private static readonly Tarifa Mostrador = new Tarifa { IdTarifa = 1, Descripcion = "Mostrador" };
        private readonly Fake<IDataServiceArticulo> articulos = new Fake<IDataServiceArticulo>();
        private readonly List<object> guardados = new List<object>();

        public ConfiguracionArticuloTests()
        {
            Container.Instance.UnRegisterAll();
            var sistema = new Fake<IDataServiceSistema>()
                .On("GetMonedaSistema", a => new Moneda { IdMoneda = 1, Decimales = 2 })
                .On("GetTarifaDefectoMostrador", a => Mostrador)
                .On("GetTerminal", a => new Terminal { IdSeccion = 1 })
                .On("GetSistema", a => new Sistema { IdImpuestoDefecto = 1 });
            var tarifas = new Fake<IDataServiceTarifa>().On("GetTarifas", a => new List<Tarifa> { Mostrador });
            var impuestos = new Fake<IDataServiceImpuesto>().On("GetImpuestos", a => new List<Impuesto> { new Impuesto { IdImpuesto = 1, Descripcion = "IVA 10" } });
            articulos.On("SaveSeccion", a => { guardados.Add(a[0]); return null; })
                .On("SaveArticulo", a => { guardados.Add(a[0]); guardados.Add(a[1]); return null; });
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);
            Container.Instance.RegisterInstance<IDataServiceTarifa>(tarifas.Object);
            Container.Instance.RegisterInstance<IDataServiceImpuesto>(impuestos.Object);
            Container.Instance.RegisterInstance<IDataServiceTrazabilidad>(new Fake<IDataServiceTrazabilidad>().Object);
            Container.Instance.RegisterInstance<IDataServiceArticulo>(articulos.Object);
        }

        /// <summary>
        /// The model raises its actions through the dispatcher; this runs what is queued.
        /// </summary>
        private static void Procesar()
        {
            var frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        private static List<ActionEdicionArticulo> Acciones(IModelEdicionArticulo model)
        {
            var acciones = new List<ActionEdicionArticulo>();
            model.OnAction += (s, e) => acciones.Add(e.Action);
            return acciones;
        }

        // Counters screen: a new section is added to the tree with the next code, named, given a
        // seller, and saved; the tree is told to refresh. A new one left without a name is dropped.
        [Fact]
        public void NewSectionIsSavedWithItsSellersAndTheTreeRefreshes()
        {
            var charcuteria = new Seccion { IdSeccion = 1, Nombre = "Charcutería" };
            articulos.On("GetSecciones", a => new List<Seccion> { charcuteria }).On("GetNextCodigoSeccion", a => 7);
            var model = new ModelEdicionArticulo();
            var acciones = Acciones(model);
            Assert.True(model.Inicializar(TipoEdicionArticulo.Completa, null));
            Assert.Same(charcuteria, model.TreeSourceSeccion.CurrentSeccion);

            model.NewSeccion();
            Seccion nueva = model.TreeSourceSeccion.CurrentSeccion;
            Assert.True(nueva.IsNew);
            Assert.Equal(7, nueva.Codigo);
            nueva.Nombre = "Pescadería";
            nueva.AddRelacionUsuarioConSeccion(new Usuario { IdUsuario = 4, Posicion = 0 });
            nueva.AreUsuariosLoaded = true;
            guardados.Clear();
            model.SaveSeccion(nueva);
            Procesar();

            Assert.Equal(new object[] { nueva }, guardados);
            Assert.Equal(4, ((Seccion)guardados[0]).Usuarios.Single().IdUsuario);
            Assert.Contains(ActionEdicionArticulo.SeccionCreada, acciones);
            Assert.Contains(ActionEdicionArticulo.UpdateSeccion, acciones);

            model.NewSeccion();
            Seccion sinNombre = model.TreeSourceSeccion.CurrentSeccion;
            Procesar();
            guardados.Clear();
            acciones.Clear();
            model.SaveSeccion(sinNombre);
            Procesar();
            Assert.Empty(guardados);
            Assert.Contains(ActionEdicionArticulo.SeccionBorrada, acciones);
            Assert.DoesNotContain(ActionEdicionArticulo.UpdateSeccion, acciones);
            Assert.DoesNotContain(sinNombre, model.TreeSourceSeccion.GetRootLevel());
        }

        // Article search: the chosen article opens in its family with its prices; a tare above the
        // scale's capacity is cut to it and refused, and on closing the article is stored in its
        // family.
        [Fact]
        public void EditedArticleIsCheckedAgainstTheScaleAndSavedIntoItsFamily()
        {
            var frutas = new Familia { IdFamilia = 3, Descripcion = "Frutas" };
            var peras = new Articulo { IdArticulo = 5, Codigo = "1001", Descripcion = "Peras", IdImpuestoVenta = 1 };
            peras.Precios.Add(new Precio { IdPrecio = 8, IdArticulo = 5, IdTarifa = 1, PrecioDefecto = 2.5m, UnidadesMaximo = 999999 });
            peras.ClearState();
            articulos.On("GetArticulo", a => (int)a[0] == 5 ? peras : null).On("GetFamiliaContainsArticulo", a => (int)a[0] == 5 ? frutas : null);
            Container.Instance.RegisterInstance<EPELSA.IScale>(new Fake<EPELSA.IScale>().On("get_Configuration", a => new EPELSA.ScaleConfiguration { Capacity = 0 }).Object);
            var model = new ModelEdicionArticulo();
            var acciones = Acciones(model);

            Assert.True(model.Inicializar(TipoEdicionArticulo.Articulo, 5));
            Assert.Same(peras, model.SourceArticulo.Current);
            Assert.Equal("IVA 10", peras.DescripcionImpuestoVenta);
            Assert.False(peras.Precios.Single().IsNew);

            peras.TaraVenta = 5m;
            Assert.False(model.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.TaraVenta));
            Assert.Equal(3.998m, peras.TaraVenta);
            Assert.Empty(guardados);

            peras.Descripcion = "Peras conferencia";
            Assert.True(model.FinalizarEdicionArticulos());
            Procesar();
            Assert.Equal(new object[] { peras, frutas }, guardados);
            Assert.Contains(ActionEdicionArticulo.FocusCampoTaraVenta, acciones);
            Assert.Contains(ActionEdicionArticulo.Finalizar, acciones);
        }

        // Article delete: the article asked for is deleted even if the selection is lost while the
        // confirmation is open.
        [Fact]
        public void ArticleAskedForIsDeletedWhenTheSelectionIsLostBeforeConfirming()
        {
            var peras = new Articulo { IdArticulo = 5, Codigo = "1001", Descripcion = "Peras", IdImpuestoVenta = 1 };
            peras.ClearState();
            articulos.On("GetArticulo", a => peras).On("GetFamiliaContainsArticulo", a => new Familia { IdFamilia = 3 });
            EventHandler<MessageBoxClosedEventArgs> alCerrar = null;
            Guid pregunta = Guid.NewGuid();
            var viewManager = new Fake<IViewManager>().On("ShowMessageBox", a => pregunta)
                .On("add_OnMessageBoxClosed", a => { alCerrar = (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; });
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
            Container.Instance.RegisterInstance<EPELSA.IScale>(new Fake<EPELSA.IScale>().On("get_Configuration", a => new EPELSA.ScaleConfiguration { Capacity = 0 }).Object);
            var model = new ModelEdicionArticulo();
            Assert.True(model.Inicializar(TipoEdicionArticulo.Articulo, 5));

            model.DeleteArticulo();
            model.SourceArticulo.Current = null;
            alCerrar(viewManager.Object, new MessageBoxClosedEventArgs(pregunta, false));

            Assert.Contains("DeleteArticulo", articulos.Llamadas);
        }

        // Article editor: an edit whose save fails stays modified, so the next save sends it again.
        [Fact]
        public void ArticleEditThatFailsToSaveIsSentAgainOnTheNextSave()
        {
            bool falla = true;
            var peras = new Articulo { IdArticulo = 5, Codigo = "1001", Descripcion = "Peras", IdImpuestoVenta = 1 };
            peras.ClearState();
            articulos.On("GetArticulo", a => peras).On("GetFamiliaContainsArticulo", a => new Familia { IdFamilia = 3 })
                .On("SaveArticulo", a => { if (falla) throw new InvalidOperationException("sin conexion"); guardados.Add(a[0]); return null; });
            Container.Instance.RegisterInstance<EPELSA.IScale>(new Fake<EPELSA.IScale>().On("get_Configuration", a => new EPELSA.ScaleConfiguration { Capacity = 0 }).Object);
            var model = new ModelEdicionArticulo();
            Assert.True(model.Inicializar(TipoEdicionArticulo.Articulo, 5));

            peras.Descripcion = "Peras conferencia";
            model.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.Codigo);
            Assert.True(peras.IsModified);

            falla = false;
            model.FinalizarEdicionCampoArticulo(CampoEdicionArticulo.Codigo);
            Assert.Equal(new object[] { peras }, guardados);
        }

        // Article editor, weight panel: the stock typed in an article is written to the article's
        // row of the inventory's Stock table, and read back from it into the article, unmodified.
        [Fact]
        public void ArticleStockIsSavedToTheInventorysStockRowAndReadBack()
        {
            var peras = new Articulo { IdArticulo = 5 };
            peras.Stock.Unidades = 12.5m;
            Assert.True(peras.Stock.IsModified);

            var command = new SqlCommand(SqlHelperStock.GetInsertOrUpdate());
            SqlHelperStock.SetParametrosCommand(command, peras);
            Assert.Contains("INSERT INTO Stock(IdArticulo,Unidades)", command.CommandText);
            Assert.Contains("UPDATE Stock", command.CommandText);
            Assert.Equal(new object[] { 5, 12.5m }, command.Parameters.Cast<SqlParameter>().Select(p => p.Value));

            Assert.Contains("LEFT JOIN Stock s ON a.IdArticulo = s.IdArticulo", SqlHelperStock.GetSelectStock(5));
            var leido = new Articulo { IdArticulo = 5 };
            SqlHelperStock.BuildStock(Fila.Leer(typeof(int), 5, typeof(string), "Peras", typeof(short), Articulo.TIPOVENTA_PORPESO, typeof(decimal), 12.5m), leido);
            Assert.Equal(12.5m, leido.Stock.Unidades);
            Assert.True(leido.Stock.IsPorPeso);
            Assert.False(leido.Stock.IsModified);
        }

        private static Precio PrecioFamilia(int idPrecio, int idArticulo, decimal precio)
        {
            return new Precio { IdPrecio = idPrecio, IdArticulo = idArticulo, IdTarifa = 1, PrecioDefecto = precio, UnidadesMaximo = 999999 };
        }

        // Price list screen: ticking two articles and changing one's price asks whether to copy it;
        // on "yes" the other ticked article gets the same price and both are stored.
        [Fact]
        public void PriceChangedOnATickedArticleIsCopiedToTheOtherTickedOnes()
        {
            var frutas = new Familia { IdFamilia = 3, Descripcion = "Frutas" };
            articulos.On("GetIdPrimeraFamilia", a => 3).On("GetFamiliaById", a => frutas)
                .On("GetPreciosFamilia", a => new List<Precio> { PrecioFamilia(8, 5, 2.5m), PrecioFamilia(9, 6, 1.8m) });
            var tarifas = new Fake<IDataServiceTarifa>().On("GetPrecio", a => PrecioFamilia(8, 5, 2.5m))
                .On("SavePrecios", a => { guardados.AddRange((IList<Precio>)a[0]); return null; });
            EventHandler<MessageBoxClosedEventArgs> alCerrar = null;
            Guid pregunta = Guid.NewGuid();
            var viewManager = new Fake<IViewManager>().On("ShowMessageBox", a => pregunta)
                .On("add_OnMessageBoxClosed", a => { alCerrar = (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceTarifa>(tarifas.Object);
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
            Container.Instance.RegisterInstance<IDataServiceArticulo>(articulos.Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().On("GetTerminal", a => new Terminal { IdSeccion = 1 }).Object);
            var model = new ModelEdicionTarifa();
            model.Initialize(Mostrador);
            Precio peras = model.VirtualSourcePrecios.GetElementAt(0), manzanas = model.VirtualSourcePrecios.GetElementAt(1);

            model.MarcarPreciosArticulo(5, true);
            Assert.Null(model.AreAllPreciosChecked);
            model.MarcarPreciosArticulo(6, true);
            Assert.True(model.AreAllPreciosChecked);
            peras.PrecioDefecto = 3m;
            model.ComprobarCambioPrecioEnBloque(peras, true);
            Assert.NotNull(alCerrar);
            alCerrar(viewManager.Object, new MessageBoxClosedEventArgs(pregunta, false));

            Assert.Equal(3m, manzanas.PrecioDefecto);
            Assert.Equal(new[] { peras, manzanas }, guardados);
            Assert.Contains("SavePrecio", tarifas.Llamadas);
        }

        // Price change wizard on the same price list and only the ticked articles: an open-ended
        // offer becomes the price before the 10 % rise, and prices are rounded to the currency.
        [Fact]
        public void PriceChangeWizardRaisesTheTickedArticlesFoldingOpenOffers()
        {
            Precio peras = PrecioFamilia(8, 5, 2.5m), manzanas = PrecioFamilia(9, 6, 1.8m);
            peras.PrecioOferta = 2m;
            peras.FechaInicioOferta = DateTime.Today.AddDays(-1);
            articulos.On("GetPreciosFamilia", a => (int?)a[0] == 3 && (int)a[1] == 1 ? new List<Precio> { peras, manzanas } : null);
            var tarifas = new Fake<IDataServiceTarifa>().On("SavePrecios", a => { guardados.AddRange((IList<Precio>)a[0]); return null; });
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IDataServiceTarifa>(tarifas.Object);
            Container.Instance.RegisterInstance<IDataServiceArticulo>(articulos.Object);
            Container.Instance.RegisterInstance<IViewManager>(new Fake<IViewManager>().Object);
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().On("GetMonedaSistema", a => new Moneda { Decimales = 2 }).Object);
            var model = new ModelCambioPrecios();
            model.Initialize(Mostrador, new Familia { IdFamilia = 3 }, new List<int> { 5 });

            bool? ok = null;
            var frame = new DispatcherFrame();
            model.OnCambioPreciosCompleted += (s, e) => { ok = e.IsOk; frame.Continue = false; };
            var limite = new DispatcherTimer { Interval = TimeSpan.FromSeconds(10) };
            limite.Tick += (s, e) => frame.Continue = false;
            limite.Start();
            model.AplicarCambioPreciosAsync(ConjuntoArticulosCambioPrecio.SoloArriculosSeleccionados, 10.04m, true, false);
            Dispatcher.PushFrame(frame);
            limite.Stop();

            Assert.True(ok);
            Assert.Equal(new[] { peras }, guardados);
            Assert.Equal(2.20m, peras.PrecioDefecto);
            Assert.False(peras.IsOfertaAplicable);
            Assert.Equal(1.8m, manzanas.PrecioDefecto);
        }

        // Price list keys: Return moves to the next row's price; on the last row it switches
        // between the price and the offer of that row.
        [Fact]
        public void PriceListReturnKeyWalksRowsAndTogglesOnTheLast()
        {
            var navigator = new DRADEVO.Modules.Configuracion.FieldEdicionTarifaNavigator();

            DRADEVO.Controls.FieldNavigationAction siguiente = navigator.GetActionFromKey(null, "tBoxPrecioOferta", System.Windows.Input.Key.Return, false);
            Assert.Equal(DRADEVO.Controls.FieldNavigationAction.TypeAction.EditNextRegister, siguiente.Action);
            Assert.Equal("tBoxPrecioDefecto", siguiente.Field);
            Assert.Equal("tBoxPrecioOferta", navigator.GetActionFromKey(null, "tBoxPrecioDefecto", System.Windows.Input.Key.Return, true).Field);
            Assert.Equal("tBoxPrecioDefecto", navigator.GetActionFromKey(null, "tBoxPrecioOferta", System.Windows.Input.Key.Return, true).Field);
            Assert.Equal(DRADEVO.Controls.FieldNavigationAction.TypeAction.None, navigator.GetActionFromKey(null, "tBoxPrecioDefecto", System.Windows.Input.Key.Right, false).Action);
        }
    }
}
