namespace DRADEVO.Base
{
    /// <summary>
    /// Holds only the settings shared by the terminal interfaces it implements, with no device
    /// logic of its own. Msr and PinPad stay null and the flags stay false until a caller assigns
    /// them.
    /// </summary>
    public class TefGenerico : ITef, ITefGenerico, ITefMsr, ITefPinPad, ITefVentaNegativa, ITefCloseBatch
    {
        #region ITefCommons implementation

        /// <summary>
        /// Nombre del dispositivo para exigir su uso a un terminal en concreto.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Manera de leer la tarjeta por parte del TEF.
        /// </summary>
        public EnumReadingCardMode ReadingCardMode
        {
            get;
            set;
        }

        /// <summary>
        /// Ejecución en segundo plano del TEF.
        /// </summary>
        public bool IsInBackground
        {
            get;
            set;
        }

        /// <summary>
        /// Indica si el cierre es por Z.
        /// </summary>
        public bool IsClosingBatchByZ
        {
            get;
            set;
        }

        /// <summary>
        /// Parámetros de configuración de la dll.
        /// </summary>
        public Dispositivos.TefParams ParametersDll
        {
            // Whatever assigns this object sets the parameters, so it is null until then.
            get;
            set;
        }

        /// <summary>
        /// Objeto para interactuar con una banda magnética.
        /// </summary>
        public IMsr Msr
        {
            get;
            set;
        }

        /// <summary>
        /// Objeto para interactuar con un pinpad.
        /// </summary>
        public IPinPad PinPad
        {
            get;
            set;
        }
        #endregion ITefCommons implementation	

        #region Operaciones

        // The generic terminal works through the library named in ParametersDll, which is not
        // part of this program: with no library loaded, every operation is refused.
        public TransactionResult SendSale(TransactionRequest request)
        {
            return SinLibreria();
        }

        public TransactionResult VoidSale(TransactionRequest request)
        {
            return SinLibreria();
        }

        public TransactionResult SendCredit(TransactionRequest request)
        {
            return SinLibreria();
        }

        public TransactionResult VoidCredit(TransactionRequest request)
        {
            return SinLibreria();
        }

        public TransactionResult DoBatchSettlement()
        {
            return SinLibreria();
        }

        private TransactionResult SinLibreria()
        {
            return new TransactionResult() { IsCaptured = false, Message = DRADEVO.Recursos.Strings.Get("sNoHayTefConfigurado") };
        }
        #endregion Operaciones
    }
}
