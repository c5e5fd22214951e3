/*
 * Groups five TefParam entries for a printer, NomImpresora and four Sec values, each created empty
 * in the constructor so callers can set their Valor without first checking for null.
 */
namespace DRADEVO.Base.Dispositivos
{
    public class TefParamInfoImpresora
    {
        public TefParamInfoImpresora()
        {
            NomImpresora = new TefParam();
            SecInicio = new TefParam();
            SecFinal = new TefParam();
            SecResaltado = new TefParam();
            SecNormal = new TefParam();
        }

        public TefParam NomImpresora { get; set; }
        public TefParam SecInicio { get; set; }
        public TefParam SecFinal { get; set; }
        public TefParam SecResaltado { get; set; }
        public TefParam SecNormal { get; set; }
    }
}
