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
        CodigoClienteDuplicado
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
        CodigoUsuarioDuplicado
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
}
