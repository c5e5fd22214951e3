using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests
{
    /// <summary>
    /// The master-data screens' models (taxes, currencies and rates, payment methods, customers,
    /// barcodes, sale permissions) with fake data services in the Container.
    /// </summary>
    [Collection("Container")]
    public class ConfiguracionMaestrosTests
    {
        private readonly List<string> popups = new List<string>();
        private readonly List<Guid> cajas = new List<Guid>();
        private EventHandler<MessageBoxClosedEventArgs> alCerrarCaja;

        public ConfiguracionMaestrosTests()
        {
            Container.Instance.UnRegisterAll();
            Container.Instance.RegisterInstance<IViewManager>(new Fake<IViewManager>()
                .On("ShowMessagePopup", a => { popups.Add((string)a[0]); return null; })
                .On("ShowMessageBox", a => { cajas.Add(Guid.NewGuid()); return cajas.Last(); })
                .On("add_OnMessageBoxClosed", a => { alCerrarCaja += (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; })
                .On("remove_OnMessageBoxClosed", a => { alCerrarCaja -= (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; })
                .Object);
        }

        private void Aceptar()
        {
            alCerrarCaja(null, new MessageBoxClosedEventArgs(cajas.Last(), false));
        }

        private static T Guardado<T>(T entidad) where T : Entidad
        {
            entidad.ClearState();
            return entidad;
        }

        [Fact]
        public void ImpuestoNuevoSeGuardaConSuPorcentaje_UnCambioDePorcentajeSeGuarda_YUnoEnUsoNoSeBorra()
        {
            Impuesto iva = Guardado(new Impuesto { IdImpuesto = 1, Descripcion = "IVA", TipoImpuesto1 = Guardado(new TipoImpuesto { IdTipoImpuesto = 1, Porcentaje = 21 }) });
            var guardados = new List<Impuesto>();
            var service = new Fake<IDataServiceImpuesto>()
                .On("GetImpuestos", a => new List<Impuesto> { iva })
                .On("Save", a => { guardados.Add((Impuesto)a[0]); return null; })
                .On("CanDeleteImpuesto", a => false);
            Container.Instance.RegisterInstance<IDataServiceImpuesto>(service.Object);
            var model = new ModelEdicionImpuesto();
            model.Inicializar();

            iva.TipoImpuesto1.Porcentaje = 10;
            model.Nuevo();
            Impuesto nuevo = (Impuesto)model.SourceImpuesto.Current;
            nuevo.Descripcion = "Superreducido";
            nuevo.TipoImpuesto1.Porcentaje = 4;
            model.Finalizar();

            Assert.Equal(new[] { iva, nuevo }, guardados);
            Assert.Equal(4m, guardados[1].TipoImpuesto1.Porcentaje);
            Assert.False(nuevo.TipoImpuesto1.IsNew);

            model.SourceImpuesto.Current = iva;
            model.Borrar();
            Aceptar();
            Assert.DoesNotContain("Delete", service.Llamadas);
            Assert.Single(popups);
            Assert.Equal(2, model.SourceImpuesto.NumeroTotalRegistros);
        }

        [Fact]
        public void CotizacionesSinDatoRepitenLaAnterior_HoyEsNueva_YSoloSeGuardaLaEditada()
        {
            DateTime hoy = DateTime.Today;
            Moneda euro = new Moneda { IdMoneda = 1, Iniciales = "EUR" };
            var guardadas = new List<Cotizacion>();
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().On("GetMonedaSistema", a => euro).Object);
            Container.Instance.RegisterInstance<IDataServiceMoneda>(new Fake<IDataServiceMoneda>()
                .On("GetMonedas", a => new List<Moneda> { euro, new Moneda { IdMoneda = 2, Iniciales = "USD" }, new Moneda { IdMoneda = 3, Iniciales = "GBP" } }).Object);
            Container.Instance.RegisterInstance<IDataServiceCotizacion>(new Fake<IDataServiceCotizacion>()
                .On("GetCotizacionesMoneda", a => new List<Cotizacion> {
                    Guardado(new Cotizacion { IdMoneda = 2, Fecha = hoy.AddDays(-2), Factor = 1.1m }),
                    Guardado(new Cotizacion { IdMoneda = 3, Fecha = hoy.AddDays(-1), Factor = 0.85m }) })
                .On("GetCotizacion", a => new Cotizacion { IdMoneda = (int)a[0], Factor = (int)a[0] == 3 ? 0.9m : 1m })
                .On("Save", a => { guardadas.AddRange((List<Cotizacion>)a[0]); return null; }).Object);
            var model = new ModelEdicionCotizacion();

            Assert.True(model.Inicializar());

            Assert.Equal(new[] { 2, 3 }, model.CotizacionesMoneda.Select(c => c.Moneda.IdMoneda));
            Func<int, List<Cotizacion>> filas = i => Enumerable.Range(0, 3).Select(j => model.CotizacionesMoneda[i].SourceCotizaciones.GetElementAt(j)).ToList();
            Assert.Equal(new[] { 1.1m, 1.1m, 1.1m }, filas(0).Select(c => c.Factor));
            Assert.Equal(new[] { 0.9m, 0.85m, 0.85m }, filas(1).Select(c => c.Factor));
            Cotizacion dolarHoy = filas(0)[2];
            Assert.True(dolarHoy.IsNew && dolarHoy.IsEditable && !filas(0)[1].IsEditable);

            model.CambiarMonedaReferencia();
            dolarHoy.FactorEdicion = 2m;
            model.Guardar();

            Assert.Equal(0.5m, Assert.Single(guardadas).Factor);
            Assert.Equal(hoy, guardadas[0].Fecha);
        }

        [Fact]
        public void ElUnicoMedioPagoMetalicoNoDejaDeSerloNiSeBorra_YUnoEnUsoSeDescataloga()
        {
            MedioPago metalico = Guardado(new MedioPago { IdMedioPago = 1, Descripcion = "Efectivo", IsMetalico = true });
            MedioPago tarjeta = Guardado(new MedioPago { IdMedioPago = 2, Descripcion = "Tarjeta" });
            var guardados = new List<MedioPago>();
            var service = new Fake<IDataServiceMedioPago>()
                .On("GetIdsMediosPagoMetalico", a => new List<int> { 1 })
                .On("GetMedioPago", a => (int)a[0] == 1 ? metalico : tarjeta)
                .On("CanDeleteMedioPago", a => false)
                .On("SaveMedioPago", a => { guardados.Add((MedioPago)a[0]); return null; });
            Container.Instance.RegisterInstance<IDataServiceMedioPago>(service.Object);
            int finalizadas = 0;
            var model = new ModelEdicionMedioPago();
            model.OnEdicionFinalizada += (s, e) => finalizadas++;

            model.Editar(new MedioPago { IdMedioPago = 1 });
            model.Borrar();
            metalico.IsMetalico = false;
            model.Finalizar();

            Assert.Equal(2, popups.Count);
            Assert.Empty(cajas);
            Assert.Empty(guardados);
            Assert.Equal(0, finalizadas);

            model.Editar(new MedioPago { IdMedioPago = 2 });
            model.Borrar();
            Aceptar();

            Assert.True(Assert.Single(guardados).IsDescatalogado);
            Assert.DoesNotContain("DeleteMedioPago", service.Llamadas);
            Assert.Equal(1, finalizadas);
        }

        [Fact]
        public void MedioPagoNuevoQueNoSePuedeGuardar_SigueEnEdicionYSeGuardaAlReintentar()
        {
            bool falla = true;
            var guardados = new List<MedioPago>();
            Container.Instance.RegisterInstance<IDataServiceMedioPago>(new Fake<IDataServiceMedioPago>()
                .On("GetIdsMediosPagoMetalico", a => new List<int> { 1 })
                .On("SaveMedioPago", a => { if (falla) throw new InvalidOperationException("sin conexion"); guardados.Add((MedioPago)a[0]); return null; })
                .Object);
            int finalizadas = 0;
            var model = new ModelEdicionMedioPago();
            model.OnEdicionFinalizada += (s, e) => finalizadas++;
            MedioPago vale = new MedioPago { Descripcion = "Vale", IsNew = true };

            model.Editar(vale);
            model.Finalizar();

            Assert.Equal(0, finalizadas);
            Assert.Same(vale, model.Current);
            Assert.True(vale.IsNew);

            falla = false;
            model.Finalizar();

            Assert.Same(vale, Assert.Single(guardados));
            Assert.Equal(1, finalizadas);
        }

        [Fact]
        public void EmpresaNuevaQueNoSePuedeGuardar_SigueNuevaYSeGuardaAlReintentar()
        {
            bool falla = true;
            var guardadas = new List<Empresa>();
            Container.Instance.RegisterInstance<IDataServiceEmpresa>(new Fake<IDataServiceEmpresa>()
                .On("SaveEmpresa", a => { if (falla) throw new InvalidOperationException("sin conexion"); guardadas.Add((Empresa)a[0]); return null; })
                .Object);
            var model = new ModelEdicionEmpresa();
            model.Inicializar();

            model.Guardar();
            Assert.True(model.Current.IsNew);

            falla = false;
            model.Guardar();
            Assert.Same(model.Current, Assert.Single(guardadas));
        }

        [Fact]
        public void PiezasDeMoneda_SinImportesRepetidosNiCero_YAlBorrarUnaSeRenumeranLasDemas()
        {
            Moneda euro = Guardado(new Moneda { IdMoneda = 1, Descripcion = "Euro", Piezas = new ObservableCollection<PiezaMoneda>() });
            foreach (decimal importe in new[] { 1m, 2m, 5m })
                euro.Piezas.Add(Guardado(new PiezaMoneda { IdMoneda = 1, Importe = importe, Posicion = euro.Piezas.Count }));
            var service = new Fake<IDataServiceMoneda>().On("GetMoneda", a => euro);
            Container.Instance.RegisterInstance<IDataServiceMoneda>(service.Object);
            var model = new ModelEdicionMoneda();
            model.Editar(new Moneda { IdMoneda = 1 });

            model.SourcePiezas.Current = euro.Piezas[0];
            Assert.False(model.CambiarImportePieza(2m));
            Assert.False(model.CambiarImportePieza(0m));
            model.NuevaPieza();
            PiezaMoneda nueva = (PiezaMoneda)model.SourcePiezas.Current;
            model.NuevaPieza();
            Assert.Equal(4, euro.Piezas.Count);
            Assert.True(model.CambiarImportePieza(10m));
            Assert.Equal(3, nueva.Posicion);
            Assert.Equal(1, service.Llamadas.Count(l => l == "SaveMoneda"));

            model.SourcePiezas.Current = euro.Piezas[1];
            model.BorrarPieza();
            Aceptar();

            Assert.Equal(new[] { 1m, 5m, 10m }, euro.Piezas.Select(p => p.Importe));
            Assert.Equal(new[] { 0, 1, 2 }, euro.Piezas.Select(p => p.Posicion));
            Assert.Equal(2, popups.Count);
        }

        [Fact]
        public void ClienteNuevoTomaElSiguienteCodigo_YSinNombreOConCodigoRepetidoNoSeGuarda()
        {
            bool codigoRepetido = true;
            var service = new Fake<IDataServiceCliente>()
                .On("GetNextCodigoCliente", a => "7")
                .On("ExisteCodigoCliente", a => codigoRepetido);
            Container.Instance.RegisterInstance<IDataServiceCliente>(service.Object);
            var errores = new List<TipoErrorValidacionCliente>();
            bool finalizada = false;
            var model = new ModelEdicionCliente();
            model.OnErrorValidacion += (s, e) => errores.Add(e.ErrorValidacion);
            model.OnEdicionFinalizada += (s, e) => finalizada = true;

            model.Editar(new Cliente { IsNew = true });
            Assert.Equal("7", model.Current.Codigo);
            model.Current.Telefono = "600000000";
            model.Finalizar();
            model.Current.Nombre = "Ana";
            model.Finalizar();
            Assert.False(finalizada);
            codigoRepetido = false;
            model.Finalizar();

            Assert.Equal(new List<TipoErrorValidacionCliente> { TipoErrorValidacionCliente.NombreVacio, TipoErrorValidacionCliente.CodigoRepetido }, errores);
            Assert.Equal(1, service.Llamadas.Count(l => l == "Save"));
            Assert.True(finalizada);
        }

        [Fact]
        public void CodigoDeBarrasNuevoSeInsertaAlCrearOtro_ConSuMascaraNormalizada_YElExistenteSeActualiza()
        {
            var insertados = new List<string>();
            var service = new Fake<IDataServiceCodigoBarras>()
                .On("InsertCodigoBarras", a => { insertados.Add(((ConfigCodigoBarras)a[0]).Mascara); return null; });
            Container.Instance.RegisterInstance<IDataServiceCodigoBarras>(service.Object);
            var guardarActivo = new List<bool>();
            var ficha = new FichaCodigoBarras();
            ficha.OnModifiedChanged += (s, e) => guardarActivo.Add(e.IsEnabled);

            ficha.Nuevo(ConfigCodigoBarras.EAN_13);
            Assert.Equal(new string(' ', 12) + "?", ficha.Current.GetMascaraNormalizadaEAN13());
            ficha.Current.SetDigitoMascara(1, "2");
            ficha.Current.SetDigitoMascara(2, "P");
            ficha.Nuevo(ConfigCodigoBarras.CODE_128);
            ficha.Current.Mascara = "21PPPPP";
            Assert.Equal("21PPPPP" + new string(' ', 8), ficha.Current.GetMascaraNormalizadaCODE128_Parte1());
            Assert.Equal(new string(' ', 15), ficha.Current.GetMascaraNormalizadaCODE128_Parte2());

            ficha.Current = Guardado(new ConfigCodigoBarras { Tipo = ConfigCodigoBarras.GTIN_14, Mascara = "1" });
            ficha.Current.Descripcion = "Cajas";
            ficha.Guardar();

            Assert.Equal(new[] { "2P" + new string(' ', 10) + "?" }, insertados);
            Assert.Contains("UpdateCodigoBarras", service.Llamadas);
            Assert.Equal(new[] { true, false, true, false, true, false }, guardarActivo);
        }

        [Fact]
        public void PermisosDeVentaSeLeenYGuardanPorPosicion_SinGuardarSiNoCambian()
        {
            var guardados = new List<string>();
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>()
                .On("GetSistema", a => new Sistema { PermisosVenta = "101" })
                .On("SetPermisosVenta", a => { guardados.Add((string)a[0]); return null; }).Object);
            var permisos = new ModelPermisosVenta();
            permisos.Load();

            Assert.Equal(new[] { true, false, true, false, false, false },
                Enumerable.Range(0, 6).Select(permisos.GetPermiso));
            permisos.GuardarCambios();
            permisos.SetPermiso(99, true);
            permisos.GuardarCambios();
            Assert.Empty(guardados);

            permisos.SetPermiso(ModelPermisosVenta.EntrarCodigo, true);
            permisos.SetPermiso(ModelPermisosVenta.VenderPesadosComoNoPesados, false);
            permisos.GuardarCambios();
            Assert.Equal("001001" + new string('0', 24), Assert.Single(guardados));
        }
        [Fact]
        public void PerfilDeSeguridad_NuevoSeInserta_ElEditadoSeActualiza_YCancelarVuelveAlGuardado()
        {
            PerfilSeguridad guardado = Guardado(new PerfilSeguridad { Descripcion = "Cajero", Password = "1" });
            var comprobados = new List<Guid>();
            var service = new Fake<IDataServiceSeguridad>()
                .On("ComprobarPasswordUnico", a => { comprobados.Add((Guid)a[1]); return (string)a[0] != "1"; })
                .On("GetPerfilSeguridad", a => Guardado(new PerfilSeguridad { IdPerfilSeguridad = (Guid)a[0], Descripcion = "Cajero" }));
            Container.Instance.RegisterInstance<IDataServiceSeguridad>(service.Object);
            var guardarActivo = new List<bool>();
            var ficha = new FichaPerfilSeguridad();
            ficha.OnModifiedChanged += (s, e) => guardarActivo.Add(e.IsEnabled);

            PerfilSeguridad nuevo = ficha.Nuevo();
            nuevo.Password = "1";
            Assert.False(ficha.ComprobarPasswordUnico());
            nuevo.Password = "2";
            Assert.True(ficha.ComprobarPasswordUnico());
            ficha.Guardar();

            ficha.Current = guardado;
            guardado.Descripcion = "Encargado";
            ficha.CancelarCambios();
            Assert.Equal("Cajero", guardado.Descripcion);
            guardado.Descripcion = "Encargado";
            ficha.Guardar();

            Assert.Equal(new[] { "ComprobarPasswordUnico", "ComprobarPasswordUnico", "InsertPerfilSeguridad", "GetPerfilSeguridad", "UpdatePerfilSeguridad" }, service.Llamadas);
            Assert.Equal(new[] { nuevo.IdPerfilSeguridad, nuevo.IdPerfilSeguridad }, comprobados);
            Assert.Equal(new[] { true, false, true, false, true, false }, guardarActivo);
        }
    }
}
