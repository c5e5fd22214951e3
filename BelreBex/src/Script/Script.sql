USE [master]
GO
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'$LOGIN')
    CREATE LOGIN [$LOGIN] WITH PASSWORD = N'$PASSWORD', CHECK_POLICY = OFF
GO
CREATE DATABASE [$DatabaseName]
    ON PRIMARY (NAME = N'$DatabaseName', FILENAME = N'$DatabaseFileName')
GO
ALTER DATABASE [$DatabaseName] SET CHANGE_TRACKING = ON
GO
USE [$DatabaseName]
GO
CREATE USER [$LOGIN] FOR LOGIN [$LOGIN]
GO
EXEC sp_addrolemember N'db_owner', N'$LOGIN'
GO
CREATE TABLE [dbo].[Version] (
    [Version] int NOT NULL,
    CONSTRAINT [PK_Version] PRIMARY KEY ([Version])
)
GO
CREATE TABLE [dbo].[Sistema] (
    [IdSistema] uniqueidentifier NOT NULL,
    [ImpuestosIncluidos] bit NULL,
    [IdMonedaPrincipal] int NULL,
    [IdImpuestoDefecto] int NULL,
    [PermisosVenta] nvarchar(30) NULL,
    [PermisosSubTotal] nvarchar(30) NULL,
    [TipoNumeracionTiquets] smallint NULL,
    [IdEtiquetaDefecto] int NULL,
    [IdTiquetDefecto] int NULL,
    [DestinoPresentacion] smallint NULL,
    [IdPresentacion] uniqueidentifier NULL,
    [UsarControlPresencia] bit NULL,
    [MinutosInactividad] smallint NULL,
    [MostrarConInactividad] bit NULL,
    [OcultarDisplayConInactividad] bit NULL,
    CONSTRAINT [PK_Sistema] PRIMARY KEY ([IdSistema])
)
GO
ALTER TABLE [dbo].[Sistema] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Terminal] (
    [IdBalanza] uniqueidentifier NOT NULL,
    [NombreTerminal] nvarchar(100) NULL,
    [Numero] int NULL,
    [IdSeccion] int NULL,
    [IdTipoVenta] int NULL,
    [CulturaTeclado] nvarchar(15) NULL,
    [IsDataBaseInicializada] bit NULL,
    [TipoConexion] smallint NULL,
    [DireccionIPServidor] nvarchar(25) NULL,
    [IsConectadoCentral] bit NULL,
    [DireccionIPCentral] nvarchar(25) NULL,
    [NombreDatabaseCentral] nvarchar(50) NULL,
    [IsBalanzaBackup] bit NULL,
    [IdPresentacion] uniqueidentifier NULL,
    [MostrarVideoModoInactivo] bit NULL,
    [RutaVideoModoInactivo] nvarchar(255) NULL,
    [RepercutirStockVentasEnvasado] bit NULL,
    [IdPais] bigint NULL,
    [IncluirVentasEnvasadoEnArqueo] bit NULL,
    [IdMedioPagoDefecto] int NULL,
    [CurrentIdArqueo] uniqueidentifier NULL,
    [CurrentNumeroArqueo] int NULL,
    CONSTRAINT [PK_Terminal] PRIMARY KEY ([IdBalanza])
)
GO
CREATE TABLE [dbo].[Balanza] (
    [IdBalanza] uniqueidentifier NOT NULL,
    [NombreTerminal] nvarchar(100) NULL,
    [Numero] int NULL,
    [DireccionIP] nvarchar(25) NULL,
    [TipoConexion] smallint NULL,
    [DireccionIPServidor] nvarchar(25) NULL,
    [IsConectadoCentral] bit NULL,
    [DireccionIPCentral] nvarchar(25) NULL,
    [NombreDatabaseCentral] nvarchar(50) NULL,
    [ConexionSQL] nvarchar(100) NULL,
    CONSTRAINT [PK_Balanza] PRIMARY KEY ([IdBalanza])
)
GO
ALTER TABLE [dbo].[Balanza] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Central] (
    [IdCentral] uniqueidentifier NOT NULL,
    [IdSistema] uniqueidentifier NULL,
    [MaxIdDocumento] int NULL,
    CONSTRAINT [PK_Central] PRIMARY KEY ([IdCentral])
)
GO
CREATE TABLE [dbo].[Replicacion] (
    [IdBalanza] uniqueidentifier NOT NULL,
    [LocalAnchor] bigint NULL,
    [ServerAnchor] bigint NULL,
    [IdDocumentoBackup] int NULL,
    CONSTRAINT [PK_Replicacion] PRIMARY KEY ([IdBalanza])
)
GO
CREATE TABLE [dbo].[Empresa] (
    [IdEmpresa] smallint NOT NULL,
    [IdFiscal] nvarchar(35) NULL,
    [Nombre] nvarchar(250) NULL,
    [Direccion] nvarchar(80) NULL,
    [CodigoPostal] nvarchar(15) NULL,
    [Poblacion] nvarchar(80) NULL,
    [Provincia] nvarchar(80) NULL,
    [Telefono] nvarchar(35) NULL,
    [Email] nvarchar(50) NULL,
    [Logo] varbinary(max) NULL,
    CONSTRAINT [PK_Empresa] PRIMARY KEY ([IdEmpresa])
)
GO
ALTER TABLE [dbo].[Empresa] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[PerfilSeguridad] (
    [IdPerfilSeguridad] uniqueidentifier NOT NULL,
    [Descripcion] nvarchar(80) NULL,
    [Password] nvarchar(20) NULL,
    [Permisos] nvarchar(255) NULL,
    CONSTRAINT [PK_PerfilSeguridad] PRIMARY KEY ([IdPerfilSeguridad])
)
GO
ALTER TABLE [dbo].[PerfilSeguridad] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Usuario] (
    [IdUsuario] int NOT NULL,
    [IdGlobal] uniqueidentifier NULL,
    [Nombre] nvarchar(255) NULL,
    [PasswordRegistro] nvarchar(255) NULL,
    [Codigo] int NULL,
    [IsDescatalogado] bit NULL,
    CONSTRAINT [PK_Usuario] PRIMARY KEY ([IdUsuario])
)
GO
ALTER TABLE [dbo].[Usuario] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[UsuarioImagen] (
    [IdUsuario] int NOT NULL,
    [Imagen] varbinary(max) NULL,
    CONSTRAINT [PK_UsuarioImagen] PRIMARY KEY ([IdUsuario])
)
GO
ALTER TABLE [dbo].[UsuarioImagen] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[UsuariosSeccion] (
    [IdUsuario] int NOT NULL,
    [IdSeccion] int NOT NULL,
    [Posicion] int NULL,
    CONSTRAINT [PK_UsuariosSeccion] PRIMARY KEY ([IdUsuario], [IdSeccion])
)
GO
ALTER TABLE [dbo].[UsuariosSeccion] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Impuesto] (
    [IdImpuesto] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    [IdTipoImpuesto1] int NULL,
    [IdTipoImpuesto2] int NULL,
    [IdTipoImpuesto3] int NULL,
    CONSTRAINT [PK_Impuesto] PRIMARY KEY ([IdImpuesto])
)
GO
ALTER TABLE [dbo].[Impuesto] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[TipoImpuesto] (
    [IdTipoImpuesto] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    [Porcentaje] decimal(12,6) NULL,
    [AplicarSobreAcumulado] bit NULL,
    CONSTRAINT [PK_TipoImpuesto] PRIMARY KEY ([IdTipoImpuesto])
)
GO
ALTER TABLE [dbo].[TipoImpuesto] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[MedioPago] (
    [IdMedioPago] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    [IsMetalico] bit NULL,
    [IsACredito] bit NULL,
    [AdmiteCambio] bit NULL,
    [Imagen] varbinary(max) NULL,
    [DispositivoCobroElectronico] nvarchar(30) NULL,
    [TipoCobroElectronico] nvarchar(30) NULL,
    [IsDescatalogado] bit NULL,
    CONSTRAINT [PK_MedioPago] PRIMARY KEY ([IdMedioPago])
)
GO
ALTER TABLE [dbo].[MedioPago] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Cliente] (
    [IdCliente] int NOT NULL,
    [Codigo] nvarchar(13) NULL,
    [Nombre] nvarchar(255) NULL,
    [NIF] nvarchar(35) NULL,
    [Direccion] nvarchar(80) NULL,
    [CodigoPostal] nvarchar(15) NULL,
    [Poblacion] nvarchar(80) NULL,
    [Provincia] nvarchar(80) NULL,
    [Telefono] nvarchar(35) NULL,
    [Email] nvarchar(50) NULL,
    CONSTRAINT [PK_Cliente] PRIMARY KEY ([IdCliente])
)
GO
ALTER TABLE [dbo].[Cliente] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Moneda] (
    [IdMoneda] int NOT NULL,
    [Descripcion] nvarchar(40) NULL,
    [Decimales] smallint NULL,
    [Iniciales] nvarchar(10) NULL,
    [MostrarInicialesDelante] bit NULL,
    [Imagen] varbinary(max) NULL,
    [IsDescatalogada] bit NULL,
    CONSTRAINT [PK_Moneda] PRIMARY KEY ([IdMoneda])
)
GO
ALTER TABLE [dbo].[Moneda] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[PiezaMoneda] (
    [IdPiezaMoneda] int NOT NULL,
    [IdMoneda] int NULL,
    [Importe] decimal(12,6) NULL,
    [Posicion] smallint NULL,
    [Imagen] varbinary(max) NULL,
    CONSTRAINT [PK_PiezaMoneda] PRIMARY KEY ([IdPiezaMoneda])
)
GO
ALTER TABLE [dbo].[PiezaMoneda] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Cotizacion] (
    [IdCotizacion] int NOT NULL,
    [IdMoneda] int NULL,
    [Fecha] datetime NULL,
    [Factor] decimal(18,6) NULL,
    CONSTRAINT [PK_Cotizacion] PRIMARY KEY ([IdCotizacion])
)
GO
ALTER TABLE [dbo].[Cotizacion] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[TRAZA_TipoFicha] (
    [IdTipoFicha] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    CONSTRAINT [PK_TRAZA_TipoFicha] PRIMARY KEY ([IdTipoFicha])
)
GO
ALTER TABLE [dbo].[TRAZA_TipoFicha] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[TRAZA_CampoTipoFicha] (
    [IdCampoTipoFicha] int NOT NULL,
    [IdTipoFicha] int NULL,
    [Descripcion] nvarchar(50) NULL,
    [TipoCampo] smallint NULL,
    [IdLookUp] int NULL,
    [Posicion] smallint NULL,
    CONSTRAINT [PK_TRAZA_CampoTipoFicha] PRIMARY KEY ([IdCampoTipoFicha])
)
GO
ALTER TABLE [dbo].[TRAZA_CampoTipoFicha] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[TRAZA_LookUp] (
    [IdLookUp] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    CONSTRAINT [PK_TRAZA_LookUp] PRIMARY KEY ([IdLookUp])
)
GO
ALTER TABLE [dbo].[TRAZA_LookUp] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[TRAZA_ValorLookUp] (
    [IdValorLookUp] int NOT NULL,
    [IdLookUp] int NULL,
    [Valor] nvarchar(100) NULL,
    CONSTRAINT [PK_TRAZA_ValorLookUp] PRIMARY KEY ([IdValorLookUp])
)
GO
ALTER TABLE [dbo].[TRAZA_ValorLookUp] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[TRAZA_Ficha] (
    [IdFicha] int NOT NULL,
    [IdTipoFicha] int NULL,
    [NumeroFicha] int NULL,
    [FechaModificado] datetime NULL,
    [Alias] nvarchar(80) NULL,
    CONSTRAINT [PK_TRAZA_Ficha] PRIMARY KEY ([IdFicha])
)
GO
ALTER TABLE [dbo].[TRAZA_Ficha] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[TRAZA_CampoFicha] (
    [IdCampoFicha] int NOT NULL,
    [IdFicha] int NULL,
    [IdCampoTipoFicha] int NULL,
    [Valor] nvarchar(100) NULL,
    CONSTRAINT [PK_TRAZA_CampoFicha] PRIMARY KEY ([IdCampoFicha])
)
GO
ALTER TABLE [dbo].[TRAZA_CampoFicha] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[ConfigCodigoBarras] (
    [IdCodigoBarras] uniqueidentifier NOT NULL,
    [Descripcion] nvarchar(40) NULL,
    [Tipo] nvarchar(20) NULL,
    [Mascara] nvarchar(255) NULL,
    CONSTRAINT [PK_ConfigCodigoBarras] PRIMARY KEY ([IdCodigoBarras])
)
GO
ALTER TABLE [dbo].[ConfigCodigoBarras] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[PlantillaEtiqueta] (
    [IdPlantilla] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    [Width] int NULL,
    [Height] int NULL,
    [SizeCuadricula] int NULL,
    [ForwardFeed] int NULL,
    [IsBackwardFeedEnabled] bit NULL,
    [Tipo] smallint NULL,
    CONSTRAINT [PK_PlantillaEtiqueta] PRIMARY KEY ([IdPlantilla])
)
GO
ALTER TABLE [dbo].[PlantillaEtiqueta] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[ElementoEtiqueta] (
    [IdElemento] int NOT NULL,
    [IdPlantilla] int NULL,
    [FontFamily] nvarchar(50) NULL,
    [FontSize] int NULL,
    [Formato] smallint NULL,
    [Height] int NULL,
    [Width] int NULL,
    [IdCampoDisponible] int NULL,
    [IdCampoTrazabilidad] int NULL,
    [IsBold] bit NULL,
    [IsCursiva] bit NULL,
    [Rotacion] smallint NULL,
    [IsElementoRotado] bit NULL,
    [TextAlignment] smallint NULL,
    [VerticalAlignment] smallint NULL,
    [Tipo] smallint NULL,
    [CoordY] int NULL,
    [CoordX] int NULL,
    [Valor] nvarchar(max) NULL,
    [GrosorLinea] int NULL,
    [CodigoBarras] nvarchar(50) NULL,
    [IsLabelCodigoBarrasVisible] bit NULL,
    [Radius] int NULL,
    CONSTRAINT [PK_ElementoEtiqueta] PRIMARY KEY ([IdElemento])
)
GO
ALTER TABLE [dbo].[ElementoEtiqueta] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[PlantillaTiquet] (
    [IdPlantillaTiquet] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    CONSTRAINT [PK_PlantillaTiquet] PRIMARY KEY ([IdPlantillaTiquet])
)
GO
ALTER TABLE [dbo].[PlantillaTiquet] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[ElementoTiquet] (
    [IdElemento] int NOT NULL,
    [IdPlantillaTiquet] int NULL,
    [Posicion] int NULL,
    [TipoElemento] smallint NULL,
    [IdRelacionado] int NULL,
    [ValorTexto] nvarchar(max) NULL,
    [IsBold] bit NULL,
    [TextAlignment] smallint NULL,
    CONSTRAINT [PK_ElementoTiquet] PRIMARY KEY ([IdElemento])
)
GO
ALTER TABLE [dbo].[ElementoTiquet] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Articulo] (
    [IdArticulo] int NOT NULL,
    [Codigo] nvarchar(12) NULL,
    [IdGlobal] uniqueidentifier NULL,
    [Descripcion] nvarchar(80) NULL,
    [IdImpuestoVenta] int NULL,
    [IdImpuestoTakeAway] int NULL,
    [IdImpuestoCompra] int NULL,
    [TipoVenta] smallint NULL,
    [TaraVenta] decimal(12,6) NULL,
    [TaraEnvasado] decimal(12,6) NULL,
    [Caducidad] int NULL,
    [ConsumoPreferente] int NULL,
    [PesoAproximado] decimal(18,4) NULL,
    [Merma] decimal(12,6) NULL,
    [Ingredientes] nvarchar(max) NULL,
    [TipoPreseleccion] smallint NULL,
    [UnidadesPreseleccion] decimal(12,6) NULL,
    [Color] varchar(15) NULL,
    [IsDescatalogado] bit NULL,
    [IsIdArticuloDefinitivo] bit NULL,
    [TipoEtiqueta] smallint NULL,
    [IdPlantillaEtiqueta] int NULL,
    CONSTRAINT [PK_Articulo] PRIMARY KEY ([IdArticulo])
)
GO
ALTER TABLE [dbo].[Articulo] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[ArticuloDescripcion] (
    [IdArticulo] int NOT NULL,
    [NumLinea] int NOT NULL,
    [Descripcion] nvarchar(255) NULL,
    CONSTRAINT [PK_ArticuloDescripcion] PRIMARY KEY ([IdArticulo], [NumLinea])
)
GO
ALTER TABLE [dbo].[ArticuloDescripcion] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[ArticuloImagen] (
    [IdArticulo] int NOT NULL,
    [Imagen] varbinary(max) NULL,
    CONSTRAINT [PK_ArticuloImagen] PRIMARY KEY ([IdArticulo])
)
GO
ALTER TABLE [dbo].[ArticuloImagen] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[ArticuloReferencia] (
    [IdSeccion] int NOT NULL,
    [IdArticulo] int NOT NULL,
    [Referencia] nvarchar(50) NOT NULL,
    CONSTRAINT [PK_ArticuloReferencia] PRIMARY KEY ([IdSeccion], [IdArticulo], [Referencia])
)
GO
ALTER TABLE [dbo].[ArticuloReferencia] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[CodigoBarra] (
    [IdArticulo] int NOT NULL,
    [CodigoBarra] nvarchar(50) NOT NULL,
    CONSTRAINT [PK_CodigoBarra] PRIMARY KEY ([IdArticulo], [CodigoBarra])
)
GO
ALTER TABLE [dbo].[CodigoBarra] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Tarifa] (
    [IdTarifa] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    CONSTRAINT [PK_Tarifa] PRIMARY KEY ([IdTarifa])
)
GO
ALTER TABLE [dbo].[Tarifa] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Precio] (
    [IdPrecio] int NOT NULL,
    [IdTarifa] int NULL,
    [IdArticulo] int NULL,
    [UnidadesMinimo] decimal(12,6) NULL,
    [UnidadesMaximo] decimal(12,6) NULL,
    [PrecioDefecto] decimal(12,6) NULL,
    [FechaInicioOferta] datetime NULL,
    [FechaFinOferta] datetime NULL,
    [PrecioOferta] decimal(12,6) NULL,
    CONSTRAINT [PK_Precio] PRIMARY KEY ([IdPrecio])
)
GO
ALTER TABLE [dbo].[Precio] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Familia] (
    [IdFamilia] int NOT NULL,
    [Descripcion] nvarchar(40) NULL,
    [IdGlobal] uniqueidentifier NULL,
    [Imagen] varbinary(max) NULL,
    [Color] varchar(15) NULL,
    [IdTipoFichaTrazabilidad] int NULL,
    [IdPlantillaEtiqueta] int NULL,
    [Codigo] nvarchar(12) NULL,
    CONSTRAINT [PK_Familia] PRIMARY KEY ([IdFamilia])
)
GO
ALTER TABLE [dbo].[Familia] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[ArticulosFamilia] (
    [IdArticulo] int NOT NULL,
    [IdFamilia] int NOT NULL,
    [Posicion] int NULL,
    CONSTRAINT [PK_ArticulosFamilia] PRIMARY KEY ([IdArticulo], [IdFamilia])
)
GO
ALTER TABLE [dbo].[ArticulosFamilia] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Seccion] (
    [IdSeccion] int NOT NULL,
    [Nombre] nvarchar(100) NULL,
    [IdTarifa] int NULL,
    [Codigo] int NULL,
    [IdPresentacion] uniqueidentifier NULL,
    CONSTRAINT [PK_Seccion] PRIMARY KEY ([IdSeccion])
)
GO
ALTER TABLE [dbo].[Seccion] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[FamiliasSeccion] (
    [IdSeccion] int NOT NULL,
    [IdFamilia] int NOT NULL,
    [Posicion] int NULL,
    CONSTRAINT [PK_FamiliasSeccion] PRIMARY KEY ([IdSeccion], [IdFamilia])
)
GO
ALTER TABLE [dbo].[FamiliasSeccion] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[EstiloFamilia] (
    [IdSeccion] int NOT NULL,
    [IdFamilia] int NOT NULL,
    [IdEstiloFamilia] smallint NULL,
    CONSTRAINT [PK_EstiloFamilia] PRIMARY KEY ([IdSeccion], [IdFamilia])
)
GO
ALTER TABLE [dbo].[EstiloFamilia] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[RegistroEntradaActivo] (
    [IdUsuario] int NOT NULL,
    [IdRegistroEntrada] uniqueidentifier NULL,
    [IdSeccion] int NULL,
    CONSTRAINT [PK_RegistroEntradaActivo] PRIMARY KEY ([IdUsuario])
)
GO
ALTER TABLE [dbo].[RegistroEntradaActivo] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[RegistroEntrada] (
    [IdRegistroEntrada] uniqueidentifier NOT NULL,
    [IdUsuario] int NULL,
    [IdSeccion] int NULL,
    [FechaEntrada] datetime NULL,
    [FechaSalida] datetime NULL,
    [TiempoTotal] bigint NULL,
    CONSTRAINT [PK_RegistroEntrada] PRIMARY KEY ([IdRegistroEntrada])
)
GO
CREATE TABLE [dbo].[Presentacion] (
    [IdPresentacion] uniqueidentifier NOT NULL,
    [Descripcion] nvarchar(80) NULL,
    [MostrarVentaEnSubTotal] bit NULL,
    [MostrarVentaEnModoTPV] bit NULL,
    [IntervaloEntreDiapositivas] int NULL,
    [PosicionDisplay] smallint NULL,
    [TransicionEntreDiapositivas] bit NULL,
    [ProporcionPantalla] smallint NULL,
    CONSTRAINT [PK_Presentacion] PRIMARY KEY ([IdPresentacion])
)
GO
ALTER TABLE [dbo].[Presentacion] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Diapositiva] (
    [IdDiapositiva] uniqueidentifier NOT NULL,
    [IdPresentacion] uniqueidentifier NULL,
    [Posicion] smallint NULL,
    [Imagen] varbinary(max) NULL,
    [OffsetImagenX] float NULL,
    [OffsetImagenY] float NULL,
    [TipoAjusteImagen] smallint NULL,
    [PathImagen] nvarchar(255) NULL,
    CONSTRAINT [PK_Diapositiva] PRIMARY KEY ([IdDiapositiva])
)
GO
ALTER TABLE [dbo].[Diapositiva] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Favorito] (
    [IdSeccion] int NOT NULL,
    [IdArticulo] int NOT NULL,
    [Posicion] smallint NULL,
    [IdEstilo] smallint NULL,
    CONSTRAINT [PK_Favorito] PRIMARY KEY ([IdSeccion], [IdArticulo])
)
GO
ALTER TABLE [dbo].[Favorito] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[ArticuloAutoservicio] (
    [IdArticulo] int NOT NULL,
    [Posicion] smallint NULL,
    [IdEstilo] smallint NULL,
    CONSTRAINT [PK_ArticuloAutoservicio] PRIMARY KEY ([IdArticulo])
)
GO
ALTER TABLE [dbo].[ArticuloAutoservicio] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[Stock] (
    [IdArticulo] int NOT NULL,
    [Unidades] decimal(14,4) NULL,
    CONSTRAINT [PK_Stock] PRIMARY KEY ([IdArticulo])
)
GO
ALTER TABLE [dbo].[Stock] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[TipoVenta] (
    [IdTipoVenta] int NOT NULL,
    [Descripcion] nvarchar(50) NULL,
    [Venta_ImprimirEtiqueta] bit NULL,
    [Venta_ImpresoraEtiqueta] smallint NULL,
    [Venta_FormatoEtiqueta] int NULL,
    [Total_ImprimirTiquet] bit NULL,
    [Total_ImpresoraTiquet] smallint NULL,
    [Total_FormatoTiquet] int NULL,
    [Total_ImprimirEtiqueta] bit NULL,
    [Total_ImpresoraEtiqueta] smallint NULL,
    [Total_FormatoEtiqueta] int NULL,
    [CobrarVenta] bit NULL,
    [IdFamiliaPorDefecto] int NULL,
    [ZoomArticulos] smallint NULL,
    [PosicionDisplay] smallint NULL,
    [AbrirCajon] bit NULL,
    CONSTRAINT [PK_TipoVenta] PRIMARY KEY ([IdTipoVenta])
)
GO
CREATE TABLE [dbo].[Lote] (
    [Lote] nvarchar(20) NOT NULL,
    [Orden] int NULL,
    CONSTRAINT [PK_Lote] PRIMARY KEY ([Lote])
)
GO
CREATE TABLE [dbo].[Caja] (
    [IdCaja] int NOT NULL,
    [Numero] int NULL,
    CONSTRAINT [PK_Caja] PRIMARY KEY ([IdCaja])
)
GO
CREATE TABLE [dbo].[SerieDocumento] (
    [Serie] nvarchar(12) NOT NULL,
    [SiguienteNumero] int NULL,
    [IsActiva] bit NULL,
    CONSTRAINT [PK_SerieDocumento] PRIMARY KEY ([Serie])
)
GO
CREATE TABLE [dbo].[Arqueo] (
    [IdArqueo] uniqueidentifier NOT NULL,
    [IdBalanza] uniqueidentifier NULL,
    [Numero] int NULL,
    [FechaInicio] datetime NULL,
    [FechaFin] datetime NULL,
    [IsFinalizado] bit NULL,
    [IsSincronizado] bit NULL,
    CONSTRAINT [PK_Arqueo] PRIMARY KEY ([IdArqueo])
)
GO
CREATE TABLE [dbo].[Documento] (
    [IdDocumento] int NOT NULL,
    [IdGlobal] uniqueidentifier NULL,
    [TipoDocumento] int NULL,
    [IdSeccion] int NULL,
    [NumeroTerminal] int NULL,
    [Numero] int NULL,
    [ImpuestosIncluidos] bit NULL,
    [IdUsuario] int NULL,
    [IdContacto] int NULL,
    [IdMoneda] int NULL,
    [IdArqueo] uniqueidentifier NULL,
    [Fecha] datetime NULL,
    [Hora] int NULL,
    [PorcentajeDescuento] money NULL,
    [TotalBruto] money NULL,
    [TotalDescuento] money NULL,
    [TotalImpuestos] money NULL,
    [TotalNeto] money NULL,
    [ImporteCambio] money NULL,
    [IdMonedaCambio] int NULL,
    [CotizacionCambio] decimal(18,4) NULL,
    [IsFinalizado] bit NULL,
    [IdDocumentoAbono] int NULL,
    [IdRegistroEntrada] uniqueidentifier NULL,
    [IdPlantilla] int NULL,
    [IsLocal] bit NULL,
    [IsSincronizado] bit NULL,
    [NumCopias] smallint NULL,
    [IdBalanza] uniqueidentifier NULL,
    [ModoTraining] bit NULL,
    [IsCancelado] bit NULL,
    [Serie] nvarchar(12) NULL,
    [NumeroSerie] int NULL,
    CONSTRAINT [PK_Documento] PRIMARY KEY ([IdDocumento])
)
GO
CREATE TABLE [dbo].[LineaDocumento] (
    [IdLineaDocumento] int NOT NULL,
    [IdDocumento] int NULL,
    [IdUsuario] int NULL,
    [IdArticulo] int NULL,
    [Descripcion] nvarchar(80) NULL,
    [IdImpuesto] int NULL,
    [Unidades] decimal(18,4) NULL,
    [Peso] decimal(18,4) NULL,
    [IsVentaPorPeso] bit NULL,
    [Tara] decimal(18,4) NULL,
    [PrecioDefecto] decimal(18,4) NULL,
    [Precio] decimal(18,4) NULL,
    [Descuento] decimal(18,4) NULL,
    [Importe] money NULL,
    [ImporteConImpuestos] decimal(18,4) NULL,
    [DtosLinea] decimal(18,4) NULL,
    [DtosLineaConImpuestos] decimal(18,4) NULL,
    [DtosCabecera] decimal(18,4) NULL,
    [DtosCabeceraConImpuestos] decimal(18,4) NULL,
    [IdFichaTrazabilidad] int NULL,
    [Lote] nvarchar(20) NULL,
    [Orden] int NULL,
    [IdLineaAbono] int NULL,
    [IdTransaction] bigint NULL,
    [PesoEscurrido] decimal(18,4) NULL,
    [IdBalanza] uniqueidentifier NULL,
    CONSTRAINT [PK_LineaDocumento] PRIMARY KEY ([IdLineaDocumento])
)
GO
CREATE TABLE [dbo].[ImpuestoDocumento] (
    [IdImpuestoDocumento] int NOT NULL,
    [IdDocumento] int NULL,
    [IdTipoImpuesto] int NULL,
    [BaseImponible] money NULL,
    [Porcentaje] decimal(18,4) NULL,
    [Importe] money NULL,
    CONSTRAINT [PK_ImpuestoDocumento] PRIMARY KEY ([IdImpuestoDocumento])
)
GO
CREATE TABLE [dbo].[MedioPagoDocumento] (
    [IdMedioPagoDocumento] int NOT NULL,
    [IdDocumento] int NULL,
    [IdMedioPago] int NULL,
    [IdMoneda] int NULL,
    [Cotizacion] decimal(18,4) NULL,
    [Importe] money NULL,
    [ImporteEnMonedaDocumento] money NULL,
    [SobrePago] money NULL,
    [IsPendiente] bit NULL,
    [IsBloqueado] bit NULL,
    [IdMonedaSobrePago] int NULL,
    [IdTransaccionElectronica] nvarchar(50) NULL,
    [Informacion] nvarchar(50) NULL,
    CONSTRAINT [PK_MedioPagoDocumento] PRIMARY KEY ([IdMedioPagoDocumento])
)
GO
CREATE TABLE [dbo].[DocumentoActivo] (
    [IdUsuario] int NOT NULL,
    [IdDocumento] int NULL,
    [IsBloqueado] bit NULL,
    [NumeroBalanza] int NULL,
    CONSTRAINT [PK_DocumentoActivo] PRIMARY KEY ([IdUsuario])
)
GO
ALTER TABLE [dbo].[DocumentoActivo] ENABLE CHANGE_TRACKING
GO
CREATE TABLE [dbo].[NumeracionDocumento] (
    [TipoDocumento] int NOT NULL,
    [IdSeccion] int NOT NULL,
    [NumeroTerminal] int NOT NULL,
    [Numero] int NULL,
    [IsBloqueado] bit NULL,
    CONSTRAINT [PK_NumeracionDocumento] PRIMARY KEY ([TipoDocumento], [IdSeccion], [NumeroTerminal])
)
GO
CREATE TABLE [dbo].[AcumuladoVentas] (
    [IdBalanza] uniqueidentifier NOT NULL,
    [TipoDocumento] int NOT NULL,
    [Fecha] datetime NOT NULL,
    [Importe] decimal(14,4) NULL,
    [Operaciones] int NULL,
    [Unidades] decimal(14,4) NULL,
    [Peso] decimal(14,4) NULL,
    CONSTRAINT [PK_AcumuladoVentas] PRIMARY KEY ([IdBalanza], [TipoDocumento], [Fecha])
)
GO
INSERT INTO [dbo].[Version] ([Version]) VALUES (1000)
GO
