/*
 * Declares P/Invoke entry points into dllTpvpcLatente.dll, each returning an int status. No
 * CharSet is given, so string arguments are marshalled as ANSI.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DRADEVO.Base
{
    public class TpvImport
    {
        [DllImport("dllTpvpcLatente.dll")]
        public static extern int fnDllIniTpvpcLatente(string cComercio, string cTerminal, string cClaveFirma, string cConfPuerto, string cVersion);
        /// <summary>
        /// cXMLResp receives the response text, and iTamMaxResp is the most characters the library
        /// may write. The StringBuilder must be created with at least that capacity before the
        /// call, which applies to every function here taking such a pair.
        /// </summary>
        [DllImport("dllTpvpcLatente.dll")]
        public static extern int fnDllOperPinPad(string cImporte,string cFactura,string cTipoOper,  StringBuilder cXMLResp, int iTamMaxResp);
        [DllImport("dllTpvpcLatente.dll")]
        public static extern int fnDllOperComContable(string cNumPedido,string cRTSOriginal,string cImporte,string cFactura,string cTipoOper, StringBuilder cXMLResp, int iTamMaxResp);
        [DllImport("dllTpvpcLatente.dll")]
        public static extern int fnDllOperConsulta(string cNumPedido,string cRTS,string cFactura,string cFechaIni, string cFechaFin,string cTipo, string cResultado, string cNumPagina, StringBuilder cXMLResp, int iTamMaxResp);
        [DllImport("dllTpvpcLatente.dll")]
        public static extern int fnDLLTrataOpcionesPago(string cOpcionPago, StringBuilder cXMLResp, int iTamMaxResp);
        [DllImport("dllTpvpcLatente.dll")]
        public static extern int fnDllParaTpvpcLatente();
    }
}
