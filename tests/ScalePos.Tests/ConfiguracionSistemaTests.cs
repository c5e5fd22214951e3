using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Model;
using ScalePos.Tests.Model;
using Xunit;

namespace ScalePos.Tests.Configuracion
{
    [Collection("Container")]
    public class ConfiguracionSistemaTests
    {
        private readonly Fake<IViewManager> viewManager = new Fake<IViewManager>();
        private EventHandler<MessageBoxClosedEventArgs> alCerrarMensaje;

        public ConfiguracionSistemaTests()
        {
            Container.Instance.UnRegisterAll();
            viewManager.On("ShowMessageBox", a => Guid.Empty)
                .On("add_OnMessageBoxClosed", a => { alCerrarMensaje += (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; })
                .On("remove_OnMessageBoxClosed", a => { alCerrarMensaje -= (EventHandler<MessageBoxClosedEventArgs>)a[0]; return null; });
            Container.Instance.RegisterInstance<IViewManager>(viewManager.Object);
        }

        // Ticket template: the stored elements come back with the barcode's name, a new element
        // goes last, a removed one closes the gap and is kept for deletion, and only a new template
        // is inserted.
        [Fact]
        public void TicketTemplateElementsAreAddedRemovedAndSaved()
        {
            Guid idCodigo = Guid.NewGuid();
            var plantillas = new Fake<IDataServicePlantillasTiquet>().On("GetElementosPlantilla", a => new List<ElementoTiquet> {
                new ElementoTiquet { TipoElemento = ElementoTiquet.TIPO_CABECERA_EMPRESA, Posicion = 0 },
                new ElementoTiquet { TipoElemento = ElementoTiquet.TIPO_CODIGOBARRAS, Posicion = 1, ValorTexto = idCodigo.ToString() },
                new ElementoTiquet { TipoElemento = ElementoTiquet.TIPO_TEXTOLIBRE, Posicion = 2 } });
            var codigos = new Fake<IDataServiceCodigoBarras>()
                .On("GetCodigoBarrasById", a => (Guid)a[0] == idCodigo ? new ConfigCodigoBarras { IdCodigoBarras = idCodigo, Descripcion = "EAN peso" } : null);
            Container.Instance.RegisterInstance<IDataServicePlantillasTiquet>(plantillas.Object);
            Container.Instance.RegisterInstance<IDataServiceCodigoBarras>(codigos.Object);

            var ficha = new FichaPlantillaTiquet();
            ficha.Current = new PlantillaTiquet { IdPlantillaTiquet = 4, Descripcion = "Caja" };
            PlantillaTiquet plantilla = ficha.CurrentPlantilla;
            Assert.Equal("EAN peso", plantilla.Elementos[1].DescripcionAuxiliar);

            ElementoTiquet total = ficha.AddElemento(ElementoTiquet.TIPO_TOTAL);
            Assert.Equal(3, total.Posicion);
            Assert.Equal(4, total.IdPlantillaTiquet);
            ElementoTiquet codigo = plantilla.Elementos[1];
            ficha.RemoveElemento(codigo);
            Assert.Equal(new[] { 0, 1, 2 }, plantilla.Elementos.Select(e => e.Posicion));
            Assert.Same(codigo, plantilla.ElementosBorrados.Single());

            ficha.Guardar();
            ficha.Nuevo();
            ficha.Guardar();
            Assert.Equal(new[] { "UpdatePlantilla", "InsertPlantilla" },
                plantillas.Llamadas.Where(m => m == "UpdatePlantilla" || m == "InsertPlantilla").ToArray());
        }

        // Traceability record: its fields follow the record type, a field with no stored value is
        // a blank one of the type, opening does not mark it changed, and a lookup takes the first
        // value starting with the typed filter, reading each table once.
        [Fact]
        public void TraceabilityRecordTakesTheFieldsOfItsTypeAndTheFirstLookupMatch()
        {
            var tipo = new TipoFichaTrazabilidad { IdTipoFicha = 7 };
            tipo.Campos.Add(new CampoTipoFichaTrazabilidad { IdCampoTipoFicha = 10, Descripcion = "Origen", TipoCampo = 4, IdLookUp = 3 });
            tipo.Campos.Add(new CampoTipoFichaTrazabilidad { IdCampoTipoFicha = 11, Descripcion = "Lote", TipoCampo = 1 });
            var guardado = new CampoFichaTrazabilidad { IdCampoFicha = 50, IdCampoTipoFicha = 11, Valor = "L-22" };
            var tabla = new TablaValoresTrazabilidad { IdTablaValoresTrazabilidad = 3 };
            foreach (string valor in new[] { "Pera", "manzana", "Mango" })
                tabla.Valores.Add(new ValorTablaValoresTrazabilidad { Valor = valor });
            var servicio = new Fake<IDataServiceTrazabilidad>()
                .On("GetTipoFicha", a => tipo)
                .On("GetCamposFicha", a => new List<CampoFichaTrazabilidad> { guardado })
                .On("GetTablaValores", a => tabla);
            Container.Instance.RegisterInstance<IDataServiceTrazabilidad>(servicio.Object);

            var model = new ModelEdicionFichaTrazabilidad();
            var ficha = new FichaTrazabilidad { IdFicha = 1, IdTipoFicha = 7, Alias = "Ternera" };
            ficha.ClearState();
            model.Editar(ficha);

            CampoFichaTrazabilidad origen = model.SourceCampos.GetElementAt(0);
            Assert.Equal(new[] { 10, 11 }, ficha.Campos.Select(c => c.IdCampoTipoFicha));
            Assert.True(origen.IsNew);
            Assert.Equal("Origen", origen.Descripcion);
            Assert.Equal(3, origen.IdLookUp);
            Assert.Same(guardado, ficha.Campos[1]);
            Assert.False(ficha.IsModified);

            origen.FiltroLookUp = "MA";
            model.SetLookUpFirstValueCumpleFiltro(origen);
            Assert.Equal("manzana", origen.Valor);
            model.GetLookUp(3, null);
            Assert.True(tabla.Valores.All(v => v.IsVisible));
            Assert.Single(servicio.Llamadas, "GetTablaValores");
            Assert.DoesNotContain("ShowMessageBox", viewManager.Llamadas);
        }

        // Traceability record: an edit whose save fails keeps the user on the record, and the next
        // new record saves it first.
        [Fact]
        public void TraceabilityRecordThatFailsToSaveIsSavedBeforeTheNextNewRecord()
        {
            bool falla = true;
            var guardadas = new List<FichaTrazabilidad>();
            Container.Instance.RegisterInstance<IDataServiceTrazabilidad>(new Fake<IDataServiceTrazabilidad>()
                .On("SaveFicha", a => { if (falla) throw new InvalidOperationException("sin conexion"); guardadas.Add((FichaTrazabilidad)a[0]); return null; })
                .Object);
            var model = new ModelEdicionFichaTrazabilidad();
            var ficha = new FichaTrazabilidad { IdFicha = 1, IdTipoFicha = 7, Alias = "Ternera" };
            ficha.ClearState();
            model.Editar(ficha);

            ficha.Alias = "Cordero";
            model.Nueva(7);
            Assert.Same(ficha, model.Current);

            falla = false;
            model.Nueva(7);
            Assert.Same(ficha, Assert.Single(guardadas));
            Assert.NotSame(ficha, model.Current);
        }

        // Record type: a new type whose save fails stays new, so the next save inserts it.
        [Fact]
        public void RecordTypeThatFailsToSaveIsSentAgainOnTheNextSave()
        {
            bool falla = true;
            var guardados = new List<TipoFichaTrazabilidad>();
            Container.Instance.RegisterInstance<IDataServiceTrazabilidad>(new Fake<IDataServiceTrazabilidad>()
                .On("SaveTipoFicha", a => { if (falla) throw new InvalidOperationException("sin conexion"); guardados.Add((TipoFichaTrazabilidad)a[0]); return null; })
                .Object);
            var model = new ModelEdicionTipoFichaTrazabilidad();
            var tipo = new TipoFichaTrazabilidad { Descripcion = "Pescado", IsNew = true };
            model.Editar(tipo);

            model.Guardar(tipo);
            Assert.True(tipo.IsNew);

            falla = false;
            model.Guardar(tipo);
            Assert.Same(tipo, Assert.Single(guardados));
        }

        // Country from the keyboard culture: a Spanish keyboard gives a terminal without a country
        // Spain, a Hong Kong one leaves it unset.
        [Fact]
        public void OnlyASpanishKeyboardGivesATerminalWithoutCountrySpain()
        {
            var terminal = new Terminal();
            Container.Instance.RegisterInstance<IDataServiceSistema>(new Fake<IDataServiceSistema>().On("GetTerminal", a => terminal).Object);
            var model = new ModelConfiguracionRegional();

            model.AsignarPaisFromCulturaTeclado("zh-HK");
            Assert.Equal(0L, terminal.IdPais);

            model.AsignarPaisFromCulturaTeclado("ca-ES");
            Assert.Equal(1L, terminal.IdPais);
        }

        // Record type: a new field goes after the last one, a second unnamed field is not added,
        // and a type that already has records is not deleted.
        [Fact]
        public void RecordTypeAddsOneUnnamedFieldAtATimeAndKeepsATypeInUse()
        {
            var guardado = new TipoFichaTrazabilidad { IdTipoFicha = 2, Descripcion = "Carne" };
            guardado.Campos.Add(new CampoTipoFichaTrazabilidad { IdCampoTipoFicha = 1, Descripcion = "Lote", Posicion = 0 });
            guardado.Campos.Add(new CampoTipoFichaTrazabilidad { IdCampoTipoFicha = 2, Descripcion = "Origen", Posicion = 1 });
            var servicio = new Fake<IDataServiceTrazabilidad>()
                .On("GetTipoFicha", a => guardado)
                .On("GetTablasValores", a => new List<TablaValoresTrazabilidad>())
                .On("ExistenFichasTrazabilidad", a => true);
            Container.Instance.RegisterInstance<IDataServiceTrazabilidad>(servicio.Object);

            var model = new ModelEdicionTipoFichaTrazabilidad();
            var tipo = new TipoFichaTrazabilidad { IdTipoFicha = 2, Descripcion = "Carne" };
            tipo.ClearState();
            model.Editar(tipo);
            Assert.Equal(2, tipo.Campos.Count);

            CampoTipoFichaTrazabilidad nuevo = model.NuevoCampo();
            Assert.Equal(2, nuevo.Posicion);
            Assert.Null(model.NuevoCampo());
            Assert.Same(nuevo, model.SourceCampos.Current);

            model.Borrar();
            Assert.Contains("ShowMessagePopup", viewManager.Llamadas);
            Assert.DoesNotContain("DeleteTipoFicha", servicio.Llamadas);
            Assert.False(tipo.IsDeleted);
        }

        // Backups: only the files named as a backup are listed, newest first; a restore is asked
        // for first and, once confirmed, refused while the scale is in a network.
        [Fact]
        public void BackupsAreListedByNameAndARestoreWaitsForTheScaleToLeaveTheNetwork()
        {
            string directorio = Path.Combine(Path.GetTempPath(), "ScalePosBackup" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directorio);
            try
            {
                foreach (string nombre in new[] { "240305_0907.zip", "250101_1200.zip", "240305_0907.bak", "copia.zip", "2403a5_0907.zip" })
                    File.WriteAllText(Path.Combine(directorio, nombre), "");
                var sistema = new Fake<IDataServiceSistema>()
                    .On("GetSistema", a => new Sistema())
                    .On("GetTerminal", a => new Terminal { Numero = 3, TipoConexion = (short)TipoConexionRed.ServidorRed });
                Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);

                var model = new ModelCopiaSeguridad();
                model.RefreshBackupFiles(directorio);
                Assert.Equal(new[] { "250101_1200.zip", "240305_0907.zip" }, model.BackupFiles.Select(f => f.Nombre));

                model.Restore(model.BackupFiles[1].FullName);
                Assert.NotNull(alCerrarMensaje);
                alCerrarMensaje(null, new MessageBoxClosedEventArgs(Guid.Empty, false));
                Assert.Equal(2, viewManager.Llamadas.Count(m => m == "ShowMessageBox"));
                Assert.DoesNotContain("ActivarCursorEspera", viewManager.Llamadas);
                Assert.DoesNotContain("UpdateTerminal", sistema.Llamadas);
            }
            finally
            {
                Directory.Delete(directorio, true);
            }
        }

        // Network: the central's address and database are stored with the link and cleared when
        // it is dropped; a server refuses a number another scale has; client mode needs a server.
        [Fact]
        public void CentralLinkAndScaleNumberFollowTheConnectionType()
        {
            var terminal = new Terminal { IdBalanza = Guid.NewGuid(), Numero = 1, TipoConexion = (short)TipoConexionRed.ServidorRed };
            var guardados = new List<string>();
            var sistema = new Fake<IDataServiceSistema>()
                .On("GetSistema", a => new Sistema())
                .On("GetTerminal", a => terminal)
                .On("ExisteOtraBalanzaConMismoNumero", a => (int)a[1] == 2)
                .On("UpdateTerminal", a => { var t = (Terminal)a[0]; guardados.Add(t.DireccionIPCentral + "/" + t.NombreDatabaseCentral); return null; });
            Container.Instance.RegisterInstance<IDataServiceSistema>(sistema.Object);
            var model = new ModelNetwork();
            model.Initialize();

            model.ChangeIsConectadoCentral(true, "central.example", "Central");
            Assert.True(terminal.IsConectadoCentral);
            new ModelConexionCentral().DesconectarCentral(terminal);
            Assert.False(terminal.IsConectadoCentral);
            Assert.Equal(new[] { "central.example/Central", "/" }, guardados);

            model.ChangeNumeroBalanza(2);
            Assert.Equal(1, terminal.Numero);
            model.ChangeNumeroBalanza(5);
            Assert.Equal(5, terminal.Numero);
            Assert.Equal(5, model.OldTerminal.Numero);
            Assert.Single(sistema.Llamadas, "UpdateNumeroBalanza");

            bool progreso = false;
            model.OnStartProgress += (s, e) => progreso = true;
            model.ChangeTipoConexionToClient();
            Assert.False(progreso);
            Assert.Equal((short)TipoConexionRed.ServidorRed, terminal.TipoConexion);
        }
    }
}
