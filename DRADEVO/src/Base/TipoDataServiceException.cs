namespace DRADEVO.Base
{
    /// <summary>
    /// Values are implicit from 0, so inserting a member before UnknownException changes its
    /// number.
    /// </summary>
    public enum TipoDataServiceException
    {
        ConnectionNotAvailable,
        SellerDeleted,
        UnknownException,
        // Names the data service uses for the same kinds.
        ServidorNoDisponible = ConnectionNotAvailable,
        Generico = UnknownException
    }
}
