/*
 * Wraps one TefParam for the device identifier, created in the constructor so it starts non-null.
 */
namespace DRADEVO.Base.Dispositivos
{
    public class TefParamInfoLectorTarjetas
    {

        public TefParamInfoLectorTarjetas()
        {
            IdDispositivo = new TefParam();
        }

        public TefParam IdDispositivo { get; set; }
    }
}
