namespace DRADEVO.Base
{
    /// <summary>
    /// Ok is first and therefore 0, the default value of an unassigned field of this type.
    /// </summary>
    public enum TipoErrorRegistro
    {
        Ok,
        PasswordIncorrecto,
        UsuarioYaRegistrado,
        UsuarioNoRegistrado,
        UsuarioNoAsignadoSeccion
    }
}
