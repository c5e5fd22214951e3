namespace DRADEVO.Model
{
    /// <summary>
    /// Los distintos tipos de error de validacion del cliente
    /// </summary>
    public enum TipoErrorValidacionCliente
    {
        // El cliente no tiene nombre
        ClienteSinNombre,
        // El codigo de cliente no es un codigo válido
        CodigoClienteNoValido,
        // El codigo del cliente esta duplicado
        CodigoClienteDuplicado,
        // Names the other parts use for the same values.
        NombreVacio = ClienteSinNombre,
        CodigoVacio = CodigoClienteNoValido,
        CodigoRepetido = CodigoClienteDuplicado
    }

    /// <summary>
    /// Los distintos tipos de error de validacion del usuario
    /// </summary>
    public enum TipoErrorValidacionUsuario
    {
        // El usuario no tiene nombre
        UsuarioSinNombre,
        // El codigo de usuario no es un codigo válido
        CodigoUsuarioNoValido,
        // El codigo de usuario esta duplicado
        CodigoUsuarioDuplicado,
        // Names the other parts use for the same values.
        SinNombre = UsuarioSinNombre,
        CodigoIncorrecto = CodigoUsuarioNoValido,
        CodigosRepetidos = CodigoUsuarioDuplicado
    }

    /// <summary>
    /// Exception de Documento.
    /// </summary>
    public enum TipoExceptionDocumento
    {
        /// <summary>
        /// Linea con medio de pago bloqueada.
        /// </summary>
        LineaMedioPagoBloqueda
    }

    /// <summary>
    /// Tipos de Impresion TPV.
    /// </summary>
    public enum TipoImpresion
    {
        /// <summary>
        /// Values are implicit ordinals from zero, so reordering or inserting members changes their
        /// numbers.
        /// </summary>
        Tiquet,
        EtiquetaLinea,
        EtiquetaTotal
    }

    /// <summary>
    /// La lista de notificaciones
    /// </summary>
    public enum TipoNotificacionVenta
    {
        /// <summary>The article has price zero.</summary>
        PriceZero,
        /// <summary>The article has weight zero.</summary>
        WeightZero,
        /// <summary>The document is empty.</summary>
        DocumentIsEmpty,
        /// <summary>The printer is not configured.</summary>
        PrinterNotConfigured,
        /// <summary>The tiquet is not configured.</summary>
        TiquetNotConfigured,
        /// <summary>The etiqueta is not configured.</summary>
        EtiquetaNotConfigured,
        /// <summary>No hay etiquetas a Totalizar.</summary>
        NoHayEtiquetasATotalizar,
        /// <summary>Debe seleccionar una ficha técnica para la linea seleccionada.</summary>
        MustSelectFichaTrazabilidad,
        /// <summary>Error en la apertura del cajón.</summary>
        ErrorAperturaCajon,
        /// <summary>Excepcion en la comunicación con la bascula.</summary>
        ScaleException,
        /// <summary>El usuario no está autorizado para realizar la acción.</summary>
        ActionNotAuthorized,
        /// <summary>Esconde el popup de mensajes.</summary>
        HideMessagePopup,
        /// <summary>Existe una venta en curso en el  terminal.</summary>
        VentaEnCurso,
        /// <summary>Usuario borrado</summary>
        UsuarioBorrado,
        /// <summary>Artículo no encontrado</summary>
        ArticuloNoEncontrado,
        /// <summary>Se acaba de recuperar la conexion.</summary>
        ConnectionAvailable,
        /// <summary>Excepción del servicio de datos</summary>
        DataServiceException,
        /// <summary>El Servicio no ha podido realizar la ultima operación por un fallo en la impresora.</summary>
        ErrorImpresion,
        /// <summary>El Servicio no ha podido realizar la ultima operación por un fallo en el acceso a datos.</summary>
        ErrorAccesoDatos,
        /// <summary>El Servicio no ha podido realizar la ultima operación.</summary>
        ErrorNoPrevisto,
        /// <summary>Código de barras no encontrado.</summary>
        CodigoBarrasNoEncontrado,
        /// <summary>Evento en el inicio de impresión de copias.</summary>
        InicioImpresionCopias,
        /// <summary>Evento en el fin de impresión de copias.</summary>
        FinImpresionCopias,
        /// <summary>Evento cuando se detecta que se ha intentado editar un documento bloqueado.</summary>
        DocumentoBloqueado,
        /// <summary>Evento cuando no se pueden abonar las lineas.</summary>
        NoSePuedeAbonarLineas,
        /// <summary>Evento cuando se detecta que se ha intentado hacer un cambio con un medio de pago sin autorización.</summary>
        MedioPagoNoAdmiteCambio,
        /// <summary>Evento cuando se detecta que se ha intentado hacer una acción que necesita conexión.</summary>
        AccionNoPermitidaSinConexion,
        /// <summary>
        /// Members without summaries still take the next ordinals, so append new notices at the
        /// end.
        /// </summary>
        RefrescarFamilias,
        SerieNumeroNotDefined,
        /// <summary>
        /// Reordering any notice above shifts the numeric value of every notice after it.
        /// </summary>
        PesoDebajoMinimoPermitido,
        // Read by the sale screen; nothing in the model raises these yet.
        SinPermisoPVP,
        SinPermisoOffLineAbono,
        SinPermisoDescuento,
        SinPermisoImporte,
        CajonNoEncontrado,
        CajonEncontrado,
        // Names the sale screen reads for the notices above.
        SeleccionarFichaTrazabilidad = MustSelectFichaTrazabilidad,
        ErrorDataService_UsuarioBorrado = UsuarioBorrado,
        ErrorAccesoDataService = DataServiceException,
        ErrorCjon = ErrorAperturaCajon,
        ErrorInesperadoExceptionsNoGestionadas = ErrorNoPrevisto,
        ErrorImpresoraTiquetNoConfigurada = PrinterNotConfigured,
        ErrorImpresoraTiquetNoEncontrada = TiquetNotConfigured,
        ErrorImpresoraEtiquetaNoConfigurada = EtiquetaNotConfigured,
        DevolucionEfectivoNoAdminitido = MedioPagoNoAdmiteCambio,
        LecturaBalanzaIncorrecta = ScaleException,
        ErrorCodigoBarrasNoEncontrado = CodigoBarrasNoEncontrado,
        ErrorArticuloNoEncontradoCodigoBarras = ArticuloNoEncontrado,
        ErrorCabeceraSinLineas = DocumentIsEmpty,
        ErrorEstadoTeclado = ErrorAccesoDatos,
        SinPermisoOffLine = AccionNoPermitidaSinConexion,
        ImporteIncorrecto = PriceZero,
        PesoIncorrecto = WeightZero,
        NoHayEtiquetasPendientes = NoHayEtiquetasATotalizar,
        PermisoRestringido = ActionNotAuthorized,
        ErrorAddLineAbonoLineaAbonada = NoSePuedeAbonarLineas,
        AbonarSinDocumentoAbonable = NoSePuedeAbonarLineas,
        ErrorSerieComoNumeroDocumento = SerieNumeroNotDefined,
        ErrorPesoDebajoMinimo = PesoDebajoMinimoPermitido,
        RefreshFamilias = RefrescarFamilias
    }

    /// <summary>
    /// Los distintos tipos de excepciones al guardar un articulo
    /// </summary>
    public enum TypeEdicionArticuloException
    {
        /// <summary>
        /// Ordinals start at zero in declaration order, so add new errors only at the end.
        /// </summary>
        CanNotDeleteFamilia,
        CanNotDeleteSeccion,
        CodigoArticuloDuplicado,
        CodigoArticuloVacio,
        CodigoBarraDuplicado,
        FamiliaSinDescripcion,
        ReferenciaArticuloDuplicada,
        NoExisteTarifaDefecto,
        NoExisteMonedaDefecto,
        DescripcionArticuloVacia,
        /// <summary>
        /// Tare limits have two separate errors, one for packing and one for sale.
        /// </summary>
        TaraEnvasadoSobrepasada,
        TaraVentaSobrepasada
    }
}
