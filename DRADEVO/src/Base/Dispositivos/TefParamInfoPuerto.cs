/*
 * Wraps one TefParam for the port number, created in the constructor so it starts non-null.
 */
namespace DRADEVO.Base.Dispositivos
{
    public class TefParamInfoPuerto
    {       
        public TefParamInfoPuerto()
        {
            NumPuerto = new TefParam();
        }
        public TefParam NumPuerto { get; set; }

    }
}
