/*
 * Registration outcomes: five distinct values with Ok as 0, followed by aliases that reuse those
 * values.
 */
namespace DRADEVO.Base
{
    public enum TipoErrorRegistro
    {
        Ok,
        PasswordIncorrecto,
        UsuarioYaRegistrado,
        UsuarioNoRegistrado,
        UsuarioNoAsignadoSeccion,
        // Names the other parts use for the same values.
        REGISTRADO = Ok,
        noError = Ok,
        EXISTE_ENTRADA_ACTIVA = UsuarioYaRegistrado,
        NO_EXISTE_ENTRADA_ACTIVA = UsuarioNoRegistrado,
        passwordIncorrecto = PasswordIncorrecto,
        PasswordNoValido = PasswordIncorrecto,
        usuarioSinSeccion = UsuarioNoAsignadoSeccion,
        /// <summary>
        /// This shares UsuarioNoAsignadoSeccion's value, so a switch cannot list both names as
        /// separate cases.
        /// </summary>
        UsuarioSinAccesoMostrador = UsuarioNoAsignadoSeccion
    }
}
