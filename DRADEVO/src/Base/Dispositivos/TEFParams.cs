/*
 * Holds TEF parameters: a flag for showing the serial port selector, and a TefParamInfo grouped
 * into General, Comercio, Puerto, Impresora, Comprobante, LectorTarjetas and Tarjetas sections.
 */
namespace DRADEVO.Base.Dispositivos
{
    public class TefParams
    {
        public bool IsSerialPortSelectorVisible { get; set; }

        public TefParamInfo Info { get; set; }

        public class TefParamInfo
        {
            /// <summary>
            /// Creates every section up front, so a new TefParamInfo has no null section until a
            /// caller assigns one.
            /// </summary>
            public TefParamInfo()
            {
                General = new TefParamInfoGeneral();
                Comercio = new TefParamInfoComercio();
                Puerto = new TefParamInfoPuerto();
                Impresora = new TefParamInfoImpresora();
                Comprobante = new TefParamInfoComprobante();
                LectorTarjetas = new TefParamInfoLectorTarjetas();
                Tarjetas = new TefParamInfoTarjetas();
            }
            public TefParamInfoGeneral General { get; set; }
            public TefParamInfoComercio Comercio { get; set; }
            public TefParamInfoPuerto Puerto { get; set; }
            public TefParamInfoImpresora Impresora { get; set; }
            public TefParamInfoComprobante Comprobante { get; set; }
            public TefParamInfoLectorTarjetas LectorTarjetas { get; set; }
            public TefParamInfoTarjetas Tarjetas { get; set; }            
        }
    }
}
