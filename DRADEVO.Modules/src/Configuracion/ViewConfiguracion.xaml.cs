/*
 * Hosts the configuration screens as swappable panels inside one content host, showing one at a
 * time. ShowRegion maps a region kind to a property that builds its panel on first read, wires the
 * panel's close and selection events, and caches it in a field. Closing a panel usually clears
 * that field, so the next visit builds a fresh one, and moves the host back to the schema panel or
 * to the search panel it came from. Selections in search panels are handed, with the chosen item,
 * to the controller taken from the DataContext; the view does not load that item itself. Two
 * panels, backup and regional settings, can end the whole configuration by calling
 * Controller.Close with a result.
 */
namespace DRADEVO.Modules.Configuracion
{
    using DRADEVO.Modules.Etiquetas;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using DRADEVO.Base;
    using DRADEVO.Model;
    using DRADEVO.Controls;
    using DRADEVO.Recursos;

    public partial class ViewConfiguracion : UserControl, IViewConfiguracion, IRegion
    {
        /// <summary>
        /// Kind of panel last placed in host. ShowRegion compares each request against it to skip
        /// swaps that would change nothing.
        /// </summary>
        TipoRegionConfiguracion tipoRegionVisible;

        /// <summary>
        /// Cached panel instances, one field per kind. Null means either not built yet or dropped
        /// by a close handler; each property below fills its field on demand, so a panel and its
        /// event wiring are created once per visit rather than on every ShowRegion call.
        /// </summary>
        IRegionEsquemaConfiguracion regionEsquemaConfiguracion;
        IRegionBusquedaArticulo regionBusquedaArticulo;
        IRegionBusquedaFamilia regionBusquedaFamilia;
        IRegionFamilia regionFamilia;
        IRegionEdicionArticulo regionEdicionArticulo;
        IRegionEdicionPantallaVenta regionEdicionPantallaVenta;
        IRegionTiposVenta regionTiposVenta;
        IRegionConfiguracionVenta regionConfiguracionVenta;
        IRegionDispositivos regionDispositivos;
        IRegionEtiquetas regionEtiquetas;
        IRegionTiquets regionTiquets;
        IRegionTrazabilidad regionTrazabilidad;
        IRegionCodigosBarra regionCodigosBarra;
        IRegionSeguridad regionSeguridad;
        IRegionBusquedaTarifa regionBusquedaTarifa;
        IRegionTarifa regionTarifa;
        IRegionEmpresa regionEmpresa;
        IRegionCopiaSeguridad regionCopiaSeguridad;
        IRegionBusquedaUsuario regionBusquedaUsuario;
        IRegionUsuario regionUsuario;
        IRegionBusquedaMedioPago regionBusquedaMedioPago;
        IRegionEdicionMedioPago regionEdicionMedioPago;
        IRegionBusquedaMoneda regionBusquedaMoneda;
        IRegionMoneda regionMoneda;
        IRegionEdicionCotizacion regionEdicionCotizacion;
        IRegionConfiguracionRegional regionConfiguracionRegional;
        IRegionImpuesto regionImpuesto;
        IRegionBusquedaCliente regionBusquedaCliente;
        IRegionEdicionCliente regionEdicionCliente;
        IRegionConfiguracionSistema regionConfiguracionSistema;
        IRegionBorradoVentas regionBorradoVentas;
        IRegionLogReplicacion regionLogReplicacion;
        IRegionCobroElectronico regionCobroElectronico;
        IRegionBusquedaPresentacion regionBusquedaPresentacion;
        IRegionEdicionPresentacion regionEdicionPresentacion;
        IRegionInventario regionInventario;

        public ViewConfiguracion()
        {
            this.InitializeComponent();
            // None matches no case in ShowRegion's switch, so every listed region differs from it
            // and is applied on the first call.
            this.tipoRegionVisible = TipoRegionConfiguracion.None;
        }

        /// <summary>
        /// Read from the DataContext on every access, so it follows whatever was bound last. A null
        /// DataContext gives null, and an object of another type throws InvalidCastException at the
        /// cast; the selection and close handlers below call into it, so the DataContext must be
        /// set before they fire.
        /// </summary>
        public IControllerConfiguracion Controller
        {
            get
            {
                return (IControllerConfiguracion)this.DataContext;
            }
        }

        /// <summary>
        /// Puts the panel for the requested kind into host, building it through the matching
        /// property when its field is null. Asking for the kind already shown does nothing, so the
        /// current panel keeps its state; a fresh instance of the same kind needs another kind
        /// shown in between, which the close handlers provide.
        /// </summary>
        public void ShowRegion(TipoRegionConfiguracion region)
        {
            if (this.tipoRegionVisible != region)
            {
                // Kinds with no case here, None included, leave host.Content unchanged, yet are
                // still recorded as visible after the switch.
                switch (region)
                {
                    case TipoRegionConfiguracion.RegionEsquemaConfiguracion:
                        this.host.Content = this.RegionEsquemaConfiguracion;
                        break;
                    case TipoRegionConfiguracion.RegionBusquedaArticulos:
                        this.host.Content = this.RegionBusquedaArticulo;
                        break;
                    case TipoRegionConfiguracion.RegionBusquedaFamilias:
                        this.host.Content = this.RegionBusquedaFamilia;
                        break;
                    // Both kinds show the same RegionFamilia instance; its close handler tells
                    // them apart through the controller's edit model, not through the kind passed
                    // here.
                    case TipoRegionConfiguracion.RegionFamilia:
                    case TipoRegionConfiguracion.RegionEdicionMostradores:
                        this.host.Content = this.RegionFamilia;
                        break;
                    case TipoRegionConfiguracion.RegionEdicionArticulo:
                        this.host.Content = this.RegionEdicionArticulo;
                        break;
                    case TipoRegionConfiguracion.RegionEdicionPantallaVenta:
                        this.host.Content = this.RegionEdicionPantallaVenta;
                        break;
                    case TipoRegionConfiguracion.RegionEtiquetas:
                        host.Content = RegionEtiquetas;
                        break;
                    case TipoRegionConfiguracion.RegionTiquets:
                        this.host.Content = this.RegionTiquets;
                        break;
                    case TipoRegionConfiguracion.RegionTiposVenta:
                        this.host.Content = this.RegionTiposVenta;
                        break;
                    case TipoRegionConfiguracion.RegionTrazabilidad:
                        this.host.Content = this.RegionTrazabilidad;
                        break;
                    case TipoRegionConfiguracion.RegionTarifa:
                        this.host.Content = this.RegionTarifa;
                        break;
                    case TipoRegionConfiguracion.RegionBusquedaTarifa:
                        this.host.Content = this.RegionBusquedaTarifa;
                        break;
                    case TipoRegionConfiguracion.RegionCodigosBarra:
                        this.host.Content = this.RegionCodigosBarra;
                        break;
                    case TipoRegionConfiguracion.RegionSeguridad:
                        this.host.Content = this.RegionSeguridad;
                        break;
                    case TipoRegionConfiguracion.RegionConfiguracionVenta:
                        this.host.Content = this.RegionConfiguracionVenta;
                        break;
                    case TipoRegionConfiguracion.RegionEmpresa:
                        this.host.Content = this.RegionEmpresa;
                        break;
                    case TipoRegionConfiguracion.RegionCopiaSeguridad:
                        this.host.Content = this.RegionCopiaSeguridad;
                        break;
                    case TipoRegionConfiguracion.RegionBusquedaUsuario:
                        this.host.Content = this.RegionBusquedaUsuario;
                        break;
                    case TipoRegionConfiguracion.RegionUsuario:
                        this.host.Content = this.RegionUsuario;
                        break;
                    case TipoRegionConfiguracion.RegionBusquedaMedioPago:
                        this.host.Content = this.RegionBusquedaMedioPago;
                        break;
                    // The kind name and the property differ: RegionMedioPago shows the
                    // RegionEdicionMedioPago panel.
                    case TipoRegionConfiguracion.RegionMedioPago:
                        this.host.Content = this.RegionEdicionMedioPago;
                        break;
                    case TipoRegionConfiguracion.RegionCobroElectronico:
                        this.host.Content = this.RegionCobroElectronico;
                        break;
                    case TipoRegionConfiguracion.RegionBusquedaMoneda:
                        this.host.Content = this.RegionBusquedaMoneda;
                        break;
                    case TipoRegionConfiguracion.RegionMoneda:
                        this.host.Content = this.RegionMoneda;
                        break;
                    case TipoRegionConfiguracion.RegionEdicionCotizacion:
                        this.host.Content = this.RegionEdicionCotizacion;
                        break;
                    case TipoRegionConfiguracion.RegionDispositivos:
                        this.host.Content = this.RegionDispositivos;
                        break;
                    case TipoRegionConfiguracion.RegionImpuesto:
                        this.host.Content = this.RegionImpuesto;
                        break;
                    case TipoRegionConfiguracion.RegionConfiguracionRegional:
                        this.host.Content = this.RegionConfiguracionRegional;
                        break;
                    case TipoRegionConfiguracion.RegionBusquedaCliente:
                        this.host.Content = this.RegionBusquedaCliente;
                        break;
                    case TipoRegionConfiguracion.RegionConfiguracionSistema:
                        this.host.Content = this.RegionConfiguracionSistema;
                        break;
                    case TipoRegionConfiguracion.RegionEdicionCliente:
                        this.host.Content = this.RegionEdicionCliente;
                        break;
                    case TipoRegionConfiguracion.RegionBorradoVentas:
                        this.host.Content = this.RegionBorradoVentas;
                        break;
                    case TipoRegionConfiguracion.RegionLogReplicacion:
                        this.host.Content = this.RegionLogReplicacion;
                        break;
                    case TipoRegionConfiguracion.RegionBusquedaPresentacion:
                        this.host.Content = this.RegionBusquedaPresentacion;
                        break;
                    case TipoRegionConfiguracion.RegionEdicionPresentacion:
                        this.host.Content = this.RegionEdicionPresentacion;
                        break;
                    case TipoRegionConfiguracion.RegionInventario:
                        this.host.Content = this.RegionInventario;
                        break;
                }

                // Recorded only after the swap and only inside the inequality check. Example: with
                // RegionTiquets visible, a second RegionTiquets call changes nothing; a
                // RegionEmpresa call puts RegionEmpresa into host and stores RegionEmpresa here.
                this.tipoRegionVisible = region;
            }
        }

        /// <summary>
        /// Home panel that most close handlers return to. It wires no events and its field is never
        /// cleared in this view, so one instance lasts for the life of the view.
        /// </summary>
        public IRegionEsquemaConfiguracion RegionEsquemaConfiguracion
        {
            get
            {
                if (this.regionEsquemaConfiguracion == null)
                {
                    this.regionEsquemaConfiguracion = new RegionEsquemaConfiguracion();
                }

                return this.regionEsquemaConfiguracion;
            }
        }

        /// <summary>
        /// Article search. Its instance is kept while the article editor is open, so closing the
        /// editor returns to this same search panel with its state.
        /// </summary>
        public IRegionBusquedaArticulo RegionBusquedaArticulo
        {
            get
            {
                if (this.regionBusquedaArticulo == null)
                {
                    this.regionBusquedaArticulo = new RegionBusquedaArticulo();
                    // Allows starting a new article from the search panel; the family and tariff
                    // searches set the matching flag as well.
                    this.regionBusquedaArticulo.CanCreateArticulo = true;
                    // Closing the search drops the cached panel, then the schema replaces it in
                    // host, so the next visit builds a new search panel.
                    this.regionBusquedaArticulo.OnClosed += (sender, e) =>
                            {
                                this.regionBusquedaArticulo = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                    // A selection goes through the controller with the article id instead of
                    // showing the editor directly. The search field is left set, so
                    // RegionEdicionArticulo's close handler can return to it.
                    this.regionBusquedaArticulo.OnArticuloSeleccionado += (sender, e) =>
                    {
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionEdicionArticulo, e.IdArticulo);
                    };
                }

                return this.regionBusquedaArticulo;
            }
        }

        /// <summary>
        /// Family search, same pattern as the article search: creation allowed, close clears and
        /// goes home, selection passes the chosen family to the controller with the RegionFamilia
        /// kind.
        /// </summary>
        public IRegionBusquedaFamilia RegionBusquedaFamilia
        {
            get
            {
                if (this.regionBusquedaFamilia == null)
                {
                    this.regionBusquedaFamilia = new RegionBusquedaFamilia();
                    this.regionBusquedaFamilia.CanCreateFamilia = true;
                    this.regionBusquedaFamilia.OnClosed += (sender, e) =>
                    {
                        this.regionBusquedaFamilia = null;
                        this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                    };
                    // The search field stays set here, so the family editor's close can go back to
                    // this instance when the edit model says a family was being edited.
                    this.regionBusquedaFamilia.OnFamiliaSeleccionada += (sender, e) =>
                    {
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionFamilia, e.Familia);
                    };
                }

                return this.regionBusquedaFamilia;
            }
        }

        /// <summary>
        /// Single settings panel: built on first show, and on close its field is cleared and the
        /// schema shown. RegionTrazabilidad, RegionCodigosBarra, RegionSeguridad,
        /// RegionConfiguracionVenta and several panels below repeat these two steps unchanged.
        /// </summary>
        public IRegionTiposVenta RegionTiposVenta
        {
            get
            {
                if (this.regionTiposVenta == null)
                {
                    this.regionTiposVenta = new RegionTiposVenta();
                    this.regionTiposVenta.OnClosed += (sender, e) =>
                            {
                                // Clearing comes first, then ShowRegion swaps in the schema, so
                                // the closed panel is no longer cached here once the schema takes
                                // its place in host.
                                this.regionTiposVenta = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionTiposVenta;
            }
        }

        public IRegionTrazabilidad RegionTrazabilidad
        {
            get
            {
                if (this.regionTrazabilidad == null)
                {
                    this.regionTrazabilidad = new RegionTrazabilidad();
                    this.regionTrazabilidad.OnClosed += (sender, e) =>
                            {
                                this.regionTrazabilidad = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionTrazabilidad;
            }
        }

        public IRegionCodigosBarra RegionCodigosBarra
        {
            get
            {
                if (this.regionCodigosBarra == null)
                {
                    this.regionCodigosBarra = new RegionCodigosBarra();
                    this.regionCodigosBarra.OnClosed += (sender, e) =>
                            {
                                this.regionCodigosBarra = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionCodigosBarra;
            }
        }

        public IRegionSeguridad RegionSeguridad
        {
            get
            {
                if (this.regionSeguridad == null)
                {
                    this.regionSeguridad = new RegionSeguridad();
                    this.regionSeguridad.OnClosed += (sender, e) =>
                            {
                                this.regionSeguridad = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionSeguridad;
            }
        }

        public IRegionConfiguracionVenta RegionConfiguracionVenta
        {
            get
            {
                if (this.regionConfiguracionVenta == null)
                {
                    this.regionConfiguracionVenta = new RegionConfiguracionVenta();
                    this.regionConfiguracionVenta.OnClosed += (sender, e) =>
                            {
                                this.regionConfiguracionVenta = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionConfiguracionVenta;
            }
        }

        /// <summary>
        /// Family editor, shared by the RegionFamilia and RegionEdicionMostradores kinds.
        /// </summary>
        public IRegionFamilia RegionFamilia
        {
            get
            {
                if (this.regionFamilia == null)
                {
                    this.regionFamilia = new RegionFamilia();
                    // The section form reads the controller while it initialises, before the panel is in host.
                    this.regionFamilia.DataContext = this.DataContext;
                    // Where to return depends on what the controller's edit model says was being
                    // edited: a family goes back to the family search, which kept its instance;
                    // any other edit type, such as the RegionEdicionMostradores path, goes to the
                    // schema.
                    this.regionFamilia.OnClosed += (sender, e) =>
                            {
                                this.regionFamilia = null;
                                // Controller is read at close time; a null DataContext by then
                                // would throw a NullReferenceException on this line.
                                if (Controller.ModelEdicionArticulo.TipoEdicion == TipoEdicionArticulo.Familia)
                                {
                                    this.ShowRegion(TipoRegionConfiguracion.RegionBusquedaFamilias);
                                }
                                else
                                {
                                    this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                                }
                            };
                }

                return this.regionFamilia;
            }
        }

        /// <summary>
        /// Article editor. Closing it clears its field and returns to the article search rather
        /// than the schema.
        /// </summary>
        public IRegionEdicionArticulo RegionEdicionArticulo
        {
            get
            {
                if (this.regionEdicionArticulo == null)
                {
                    this.regionEdicionArticulo = new RegionEdicionArticulo();
                    this.regionEdicionArticulo.OnClosed += (sender, e) =>
                                {
                                    this.regionEdicionArticulo = null;
                                    this.ShowRegion(TipoRegionConfiguracion.RegionBusquedaArticulos);
                                };
                }

                return this.regionEdicionArticulo;
            }
        }

        /// <summary>
        /// Sale screen editor; built on first show, cleared on close, then the schema is shown.
        /// </summary>
        public IRegionEdicionPantallaVenta RegionEdicionPantallaVenta
        {
            get
            {
                if (this.regionEdicionPantallaVenta == null)
                {
                    this.regionEdicionPantallaVenta = new RegionEdicionPantallaVenta();
                    this.regionEdicionPantallaVenta.OnClosed += (sender, e) =>
                            {
                                this.regionEdicionPantallaVenta = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionEdicionPantallaVenta;
            }
        }

        public IRegionEtiquetas RegionEtiquetas
        {
            get
            {
                if (this.regionEtiquetas == null)
                {
                    // Built with its fully qualified type from the Etiquetas namespace; the
                    // clear-on-close and go-home steps match the other single panels.
                    this.regionEtiquetas = new DRADEVO.Modules.Etiquetas.RegionEtiquetas();
                    this.regionEtiquetas.OnClosed += (sender, e) =>
                            {
                                this.regionEtiquetas = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionEtiquetas;
            }
        }

        public IRegionTiquets RegionTiquets
        {
            get
            {
                if (this.regionTiquets == null)
                {
                    this.regionTiquets = new RegionTiquets();
                    this.regionTiquets.OnClosed += (sender, e) =>
                            {
                                this.regionTiquets = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionTiquets;
            }
        }

        /// <summary>
        /// Tariff search keeps its instance on selection, so closing RegionTarifa returns to the
        /// same list with its state.
        /// </summary>
        public IRegionBusquedaTarifa RegionBusquedaTarifa
        {
            get
            {
                if (this.regionBusquedaTarifa == null)
                {
                    this.regionBusquedaTarifa = new RegionBusquedaTarifa();
                    this.regionBusquedaTarifa.CanCreateTarifa = true;
                    this.regionBusquedaTarifa.OnClosed += (sender, e) =>
                            {
                                this.regionBusquedaTarifa = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                    // The chosen tariff is handed to the controller with the RegionTarifa kind;
                    // this view does not fill the editor itself.
                    this.regionBusquedaTarifa.OnTarifaSeleccionada += (sender, e) =>
                    {
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionTarifa, e.Tarifa);
                    };
                }

                return this.regionBusquedaTarifa;
            }
        }

        public IRegionTarifa RegionTarifa
        {
            get
            {
                if (this.regionTarifa == null)
                {
                    this.regionTarifa = new RegionTarifa();
                    // This panel exposes OnClose rather than OnClosed. The handler clears the
                    // field and goes back to the tariff search instead of the schema.
                    this.regionTarifa.OnClose += (sender, e) =>
                            {
                                this.regionTarifa = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionBusquedaTarifa);
                            };
                }

                return this.regionTarifa;
            }
        }

        /// <summary>
        /// Company panel; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionEmpresa RegionEmpresa
        {
            get
            {
                if (this.regionEmpresa == null)
                {
                    this.regionEmpresa = new RegionEmpresa();
                    this.regionEmpresa.OnClosed += (sender, e) =>
                            {
                                this.regionEmpresa = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionEmpresa;
            }
        }

        /// <summary>
        /// Backup panel. Its close result decides whether the whole configuration ends or the user
        /// returns home.
        /// </summary>
        public IRegionCopiaSeguridad RegionCopiaSeguridad
        {
            get
            {
                if (this.regionCopiaSeguridad == null)
                {
                    this.regionCopiaSeguridad = new RegionCopiaSeguridad();
                    this.regionCopiaSeguridad.OnClosed += (sender, e) =>
                            {
                                this.regionCopiaSeguridad = null;
                                // Result is unboxed as bool, so a non-null value of another type
                                // throws InvalidCastException here. true means a backup was
                                // restored; null or false returns to the schema.
                                if (e.Result != null && (bool)e.Result)
                                {
                                    // Only the restore flag is true, with cancel and language
                                    // change false, so the receiver of Controller.Close can tell
                                    // this outcome from the regional-settings one below.
                                    ResultConfiguracion result = new ResultConfiguracion();
                                    result.CopiaSeguridadRestaurada = true;
                                    result.ConfiguracionCancelada = false;
                                    result.IdiomaAplicacionCambiado = false;
                                    Controller.Close(result);
                                }
                                else
                                {
                                    this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                                }
                            };
                }

                return this.regionCopiaSeguridad;
            }
        }

        /// <summary>
        /// User search. Unlike most searches, its close also disposes the user editor, because that
        /// editor keeps its instance between selections.
        /// </summary>
        public IRegionBusquedaUsuario RegionBusquedaUsuario
        {
            get
            {
                if (this.regionBusquedaUsuario == null)
                {
                    this.regionBusquedaUsuario = new RegionBusquedaUsuario();
                    this.regionBusquedaUsuario.OnClosed += (sender, e) =>
                            {
                                this.regionBusquedaUsuario = null;
                                // RegionUsuario's own close handler never clears its field, so the
                                // cached editor would otherwise outlive the search. Disposing and
                                // nulling here makes the first user selection after reopening the
                                // search build a new editor.
                                if (this.regionUsuario != null)
                                {
                                    this.regionUsuario.Dispose();
                                    this.regionUsuario = null;
                                }

                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                    // The selected user goes to the controller with the RegionUsuario kind; the
                    // search field stays set so the editor's close can return here.
                    this.regionBusquedaUsuario.OnUsuarioSeleccionado += (sender, e) =>
                    {
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionUsuario, e.Usuario);
                    };
                }

                return this.regionBusquedaUsuario;
            }
        }

        /// <summary>
        /// User editor. Closing it only switches back to the search; the field stays set, so a
        /// later selection reuses this same instance until RegionBusquedaUsuario closes and
        /// disposes it.
        /// </summary>
        public IRegionUsuario RegionUsuario
        {
            get
            {
                if (this.regionUsuario == null)
                {
                    this.regionUsuario = new RegionUsuario();
                    this.regionUsuario.OnClosed += (sender, e) =>
                            {
                                this.ShowRegion(TipoRegionConfiguracion.RegionBusquedaUsuario);
                            };
                }

                return this.regionUsuario;
            }
        }

        /// <summary>
        /// Devices panel; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionDispositivos RegionDispositivos
        {
            get
            {
                if (this.regionDispositivos == null)
                {
                    this.regionDispositivos = new RegionDispositivos();
                    this.regionDispositivos.OnClosed += (sender, e) =>
                    {
                        this.regionDispositivos = null;
                        this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                    };
                }

                return this.regionDispositivos;
            }
        }

        /// <summary>
        /// RegionBusquedaMedioPago works like the user search: it keeps its instance on selection,
        /// and its close disposes the editor, which survives its own close.
        /// </summary>
        public IRegionBusquedaMedioPago RegionBusquedaMedioPago
        {
            get
            {
                if (this.regionBusquedaMedioPago == null)
                {
                    this.regionBusquedaMedioPago = new RegionBusquedaMedioPago();
                    this.regionBusquedaMedioPago.OnClosed += (sender, e) =>
                    {
                        this.regionBusquedaMedioPago = null;
                        // The editor is disposed only if it was built during this search's life; a
                        // null field means no selection opened it.
                        if (this.regionEdicionMedioPago != null)
                        {
                            this.regionEdicionMedioPago.Dispose();
                            this.regionEdicionMedioPago = null;
                        }

                        this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                    };
                    this.regionBusquedaMedioPago.OnMedioPagoSeleccionado += (sender, e) =>
                    {
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionMedioPago, e.MedioPago);
                    };
                }

                return this.regionBusquedaMedioPago;
            }
        }

        /// <summary>
        /// Payment editor reached through the RegionMedioPago kind. Its field is not cleared on
        /// close, so repeated selections reuse this instance until the search disposes it.
        /// </summary>
        public IRegionEdicionMedioPago RegionEdicionMedioPago
        {
            get
            {
                if (this.regionEdicionMedioPago == null)
                {
                    this.regionEdicionMedioPago = new RegionEdicionMedioPago();
                    this.regionEdicionMedioPago.OnClosed += (sender, e) =>
                    {
                        this.ShowRegion(TipoRegionConfiguracion.RegionBusquedaMedioPago);

                    };
                }

                return this.regionEdicionMedioPago;
            }
        }

        /// <summary>
        /// Electronic payment panel; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionCobroElectronico RegionCobroElectronico
        {
            get
            {
                if (this.regionCobroElectronico == null)
                {
                    this.regionCobroElectronico = new RegionCobroElectronico();
                    this.regionCobroElectronico.OnClosed += (sender, e) =>
                    {
                        this.regionCobroElectronico = null;
                        this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                    };
                }

                return this.regionCobroElectronico;
            }
        }

        /// <summary>
        /// Its close disposes RegionMoneda for the same reason as the user and payment searches:
        /// that editor keeps its field after its own close.
        /// </summary>
        public IRegionBusquedaMoneda RegionBusquedaMoneda
        {
            get
            {
                if (this.regionBusquedaMoneda == null)
                {
                    this.regionBusquedaMoneda = new RegionBusquedaMoneda();
                    this.regionBusquedaMoneda.OnClosed += (sender, e) =>
                    {
                        this.regionBusquedaMoneda = null;
                        if (this.regionMoneda != null)
                        {
                            this.regionMoneda.Dispose();
                            this.regionMoneda = null;
                        }

                        this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                    };
                    this.regionBusquedaMoneda.OnMonedaSeleccionada += (sender, e) =>
                    {
                        // Unlike the article, family, tariff, user and payment searches, this one
                        // drops its cached instance on selection. When RegionMoneda closes and
                        // asks for RegionBusquedaMoneda, a new search panel is built, and disposal
                        // of RegionMoneda then waits for that new panel's close.
                        this.regionBusquedaMoneda = null;
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionMoneda, e.Moneda);
                    };
                }

                return this.regionBusquedaMoneda;
            }
        }

        /// <summary>
        /// Editor for the selected item from RegionBusquedaMoneda. Its field stays set after
        /// closing, so the next selection reuses it; it is disposed and cleared only by the
        /// search's close handler.
        /// </summary>
        public IRegionMoneda RegionMoneda
        {
            get
            {
                if (this.regionMoneda == null)
                {
                    this.regionMoneda = new RegionMoneda();
                    this.regionMoneda.OnClosed += (sender, e) =>
                    {
                        this.ShowRegion(TipoRegionConfiguracion.RegionBusquedaMoneda);
                    };
                }

                return this.regionMoneda;
            }
        }

        /// <summary>
        /// Quotation editor; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionEdicionCotizacion RegionEdicionCotizacion
        {
            get
            {
                if (this.regionEdicionCotizacion == null)
                {
                    this.regionEdicionCotizacion = new RegionEdicionCotizacion();
                    this.regionEdicionCotizacion.OnClosed += (sender, e) =>
                    {
                        this.regionEdicionCotizacion = null;
                        this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                    };
                }

                return this.regionEdicionCotizacion;
            }
        }

        /// <summary>
        /// Regional settings. A true result means the application language changed, so the flow
        /// direction is set for the new culture and the whole configuration closes.
        /// </summary>
        public IRegionConfiguracionRegional RegionConfiguracionRegional
        {
            get
            {
                if (this.regionConfiguracionRegional == null)
                {
                    this.regionConfiguracionRegional = new RegionConfiguracionRegional();
                    this.regionConfiguracionRegional.OnClosed += (sender, e) =>
                            {
                                this.regionConfiguracionRegional = null;

                                // Same unboxing as the backup panel: a non-null non-bool Result
                                // throws InvalidCastException, and null or false returns to the
                                // schema.
                                if (e.Result != null && (bool)e.Result)
                                {
                                    ResultConfiguracion result = new ResultConfiguracion();
                                    result.CopiaSeguridadRestaurada = false;
                                    result.ConfiguracionCancelada = false;
                                    result.IdiomaAplicacionCambiado = true;

                                    // With no culture initials set, the flow direction is left as
                                    // it was and only the close proceeds.
                                    if (Strings.InicialesCultura != null)
                                    {
                                        // Only tags starting with "ar-" (Arabic) or "fa-"
                                        // (Persian) switch to right to left. Example: "fa-IR"
                                        // gives RightToLeft, "es-ES" gives LeftToRight, and a bare
                                        // "ar" without the hyphen also gives LeftToRight.
                                        if (Strings.InicialesCultura.StartsWith("ar-") || Strings.InicialesCultura.StartsWith("fa-"))
                                        {
                                            ControlsCulture.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                                        }
                                        else
                                        {
                                            ControlsCulture.FlowDirection = System.Windows.FlowDirection.LeftToRight;
                                        }
                                    }

                                    // Close runs after the flow direction is set, so whatever
                                    // receives the result already sees the new direction. The
                                    // result flags only the language change.
                                    Controller.Close(result);
                                }
                                else
                                {
                                    this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                                }
                            };
                }

                return this.regionConfiguracionRegional;
            }
        }

        /// <summary>
        /// Tax panel; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionImpuesto RegionImpuesto
        {
            get
            {
                if (this.regionImpuesto == null)
                {
                    this.regionImpuesto = new RegionImpuesto();
                    this.regionImpuesto.OnClosed += (sender, e) =>
                            {
                                this.regionImpuesto = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionImpuesto;
            }
        }

        /// <summary>
        /// Client search follows the pattern that drops the search instance on selection, like
        /// RegionBusquedaMoneda.
        /// </summary>
        public IRegionBusquedaCliente RegionBusquedaCliente
        {
            get
            {
                if (this.regionBusquedaCliente == null)
                {
                    this.regionBusquedaCliente = new RegionBusquedaCliente();
                    this.regionBusquedaCliente.OnClosed += (sender, e) =>
                            {
                                this.regionBusquedaCliente = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                    this.regionBusquedaCliente.OnClienteSeleccionado += (sender, e) =>
                    {
                        // Clearing here means that when RegionEdicionCliente closes and shows the
                        // client search, a newly built search panel appears.
                        this.regionBusquedaCliente = null;
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionEdicionCliente, e.Cliente);
                    };
                }

                return this.regionBusquedaCliente;
            }
        }

        /// <summary>
        /// Client editor. Unlike the user and payment editors it clears its own field on close, so
        /// every selection gets a new editor and the search needs no disposal step.
        /// </summary>
        public IRegionEdicionCliente RegionEdicionCliente
        {
            get
            {
                if (this.regionEdicionCliente == null)
                {
                    this.regionEdicionCliente = new RegionEdicionCliente();
                    this.regionEdicionCliente.OnClosed += (sender, e) =>
                            {
                                this.regionEdicionCliente = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionBusquedaCliente);
                            };
                }

                return this.regionEdicionCliente;
            }
        }

        /// <summary>
        /// System settings panel; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionConfiguracionSistema RegionConfiguracionSistema
        {
            get
            {
                if (this.regionConfiguracionSistema == null)
                {
                    this.regionConfiguracionSistema = new RegionConfiguracionSistema();
                    this.regionConfiguracionSistema.OnClosed += (sender, e) =>
                            {
                                this.regionConfiguracionSistema = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionConfiguracionSistema;
            }
        }

        /// <summary>
        /// Sales deletion panel; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionBorradoVentas RegionBorradoVentas
        {
            get
            {
                if (this.regionBorradoVentas == null)
                {
                    this.regionBorradoVentas = new RegionBorradoVentas();
                    this.regionBorradoVentas.OnClosed += (sender, e) =>
                            {
                                this.regionBorradoVentas = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionBorradoVentas;
            }
        }

        /// <summary>
        /// Replication log panel; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionLogReplicacion RegionLogReplicacion
        {
            get
            {
                if (this.regionLogReplicacion == null)
                {
                    this.regionLogReplicacion = new RegionLogReplicacion();
                    this.regionLogReplicacion.OnClosed += (sender, e) =>
                            {
                                this.regionLogReplicacion = null;
                                this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                            };
                }

                return this.regionLogReplicacion;
            }
        }

        /// <summary>
        /// Same pairing as the client search: the selection drops this instance and the editor
        /// clears itself, so both are rebuilt on the next round.
        /// </summary>
        public IRegionBusquedaPresentacion RegionBusquedaPresentacion
        {
            get
            {
                if (this.regionBusquedaPresentacion == null)
                {
                    this.regionBusquedaPresentacion = new RegionBusquedaPresentacion();
                    this.regionBusquedaPresentacion.OnClosed += (sender, e) =>
                    {
                        this.regionBusquedaPresentacion = null;
                        this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                    };
                    this.regionBusquedaPresentacion.OnPresentacionSeleccionada += (sender, e) =>
                    {
                        // Dropped before calling the controller, so the editor's close shows a new
                        // RegionBusquedaPresentacion rather than this one.
                        this.regionBusquedaPresentacion = null;
                        this.Controller.ShowRegion(TipoRegionConfiguracion.RegionEdicionPresentacion, e.Presentacion);
                    };
                }

                return this.regionBusquedaPresentacion;
            }
        }

        /// <summary>
        /// Its close clears the field and returns to the search, which at that point is built anew.
        /// </summary>
        public IRegionEdicionPresentacion RegionEdicionPresentacion
        {
            get
            {
                if (this.regionEdicionPresentacion == null)
                {
                    this.regionEdicionPresentacion = new RegionEdicionPresentacion();
                    this.regionEdicionPresentacion.OnClosed += (sender, e) =>
                    {
                        this.regionEdicionPresentacion = null;
                        this.ShowRegion(TipoRegionConfiguracion.RegionBusquedaPresentacion);
                    };
                }

                return this.regionEdicionPresentacion;
            }
        }

        /// <summary>
        /// Inventory panel; cleared on close, then the schema is shown.
        /// </summary>
        public IRegionInventario RegionInventario
        {
            get
            {
                if (this.regionInventario == null)
                {
                    this.regionInventario = new RegionInventario();
                    this.regionInventario.OnClosed += (sender, e) =>
                    {
                        this.regionInventario = null;
                        this.ShowRegion(TipoRegionConfiguracion.RegionEsquemaConfiguracion);
                    };
                }

                return this.regionInventario;
            }
        }


        /// <summary>
        /// Exposes the child collection of the root element declared in the XAML, so callers can
        /// add elements there without going through ShowRegion.
        /// </summary>
        public UIElementCollection Children
        {
            get { return root.Children; }
        }
        #region IRegion Members

        /// <summary>
        /// Explicit IRegion member that forwards to the FrameworkElement DataContext, so setting it
        /// through the interface also changes what the Controller property casts.
        /// </summary>
        object IRegion.DataContext
        {
            get { return base.DataContext; }
            set { base.DataContext = value; }
        }

        #endregion
    }
}
