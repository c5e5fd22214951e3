// Stand-in for the scale's device library (EPELSA): the enumerations and codes the parts use.
// Names that the parts use for the same thing share one value.
namespace EPELSA
{
    /// <summary>
    /// Sale type of the item loaded in the scale. The weighed names (Weighing, Kilos, Weight,
    /// ByWeight, Free) are one type, and the unit names (Units, Unit, ByUnits, Pre) another.
    /// </summary>
    public enum SaleType
    {
        Weighing = 0,
        Kilos = Weighing,
        Weight = Weighing,
        ByWeight = Weighing,
        Free = Weighing,
        Units = 1,
        Unit = Units,
        ByUnits = Units,
        Pre = Units,
        Units_IVA1 = 2,
        Units_IVA2 = 3,
        PriceValue_Weight = 4,
        PriceValue_Units = 5,
    }

    /// <summary>
    /// Error codes of the scale. The names the parts use for the same fault share one value.
    /// </summary>
    public enum TypeScaleError
    {
        None = 0,
        WErrorMin,
        ScaleIsNotEnabled = WErrorMin,
        W02_PesoDebajoMinimoRequerido,
        LessThanMinimumWeight = W02_PesoDebajoMinimoRequerido,
        NetWeight_TooLow = W02_PesoDebajoMinimoRequerido,
        W03_ExistePeso,
        W09_ExisteTaraNumerica,
        CannotRemoveNumericTare = W09_ExisteTaraNumerica,
        W10_ErrorEjecucionFuncion,
        HardwareError = W10_ErrorEjecucionFuncion,
        W11_ErrorEscrituraPuerto,
        W12_ErrorLecturaPuerto,
        W13_NoSeHaPodidoCerrarPuerto,
        W14_NoSeHaPodidoAbrirPuerto,
        W15_ErrorModeloInterno,
        W16_ExisteVenta,
        W19_ErrorInsertTransaction,
        DataBaseError = W19_ErrorInsertTransaction,
        W19_PortExecutingOtherFunction,
        W20_EstadoBalanzaIncorrecto,
        W20_BalanzaOcupada,
        W21_TimeOut,
        ServiceIsNotAvailable = W21_TimeOut,
        W22_TimeOut,
        W23_Desconocido,
        WX_W24_ExistePesoPero_HayTaraPesada,
        W25_ErrorCrucePorCero,
        w26_TaraMomentoCero,
        W27_PesoInestable,
        W28_ExisteAccionBit20EnAltoEnProgreso,
        W29_AccionRequiereExistenciaTara,
        NoExistsTare = W29_AccionRequiereExistenciaTara,
        W30_HacerTaraConPesoCero,
        W31_ValorTaraSuperaMaximimoPermitido,
        W32_TaraNoMultipleStep,
        IncorrectTareValue = W32_TaraNoMultipleStep,
        W33_PasswordSATNoValido,
        WrongPassword = W33_PasswordSATNoValido,
        W34_PesoExcesivoParaHacerCero,
        W35_PesoAjusteDemasiadoPequeño,
        W36_PesoAjusteNoMultiplo500,
        W37_PesoNegativo,
        W38_PesoFueraRango,
        OutOfScaleRange = W38_PesoFueraRango,
        W39_FuncionEnviadaFueraPlazo,
        W40_NoSeCumplenRequisitosEnviarIdSATAutorizado,
        W41_RequisitosRealizarCeroAjusteIncorrectos,
        W42_EnvioOrdenModoIncorrecto,
        W43_FuncionEjecutadaAltaResolucionActiva,
        W44_CheckSumE2PROMErronea,
        W45_ExisteOrdenAcumularPendiente,
        W46_SeEstaEjecutandoProcesoPrecintoElectronico,
        W47_DispositivoImpresionActivo,
        W48_GananciaActualDistintaMomentoArranque,
        W49_PrecioOrImporteErroneo,
        W50_CantidadErronea,
        W51_PesoNoHaVariado,
        W52_PesoNoGeneraImporte,
        W53_ArgumentoIncorrecto,
        W54_PrecintoElectronicoNoSuperado,
        W55_PrecioDistintoCero,
        W56_ImporteDistintoCero,
        W57_PesoCero,
        NoWeightRecorded = W57_PesoCero,
        WeightZero = W57_PesoCero,
        WeightIsZero = W57_PesoCero,
        WeightNotCero = W57_PesoCero,
        W58_AjusteCeroNoRealizado,
        W59_CeroArranqueNoRealizado,
        W60_TiempoPenalizacion,
        W61_RespuestaModuloClaveIncorrecto,
        InvalidKey = W61_RespuestaModuloClaveIncorrecto,
        W62_CheckSumGranTotalErroneo,
        W63_NumeroParametroIncorrecto,
        W64_NumeroBloqueIncorrecto,
        W65_NoHayMasParametros,
        W66_AntesEscrituraParametroNoSeHaRealizadoLectura,
        W67_ValorParametroIncorrecto,
        W68_ErrorEscribirParametro,
        W69_FuncionIgnorada,
        W70_TipoParametroIncorrecto,
        W71_SintaxisTextoIncorrecta,
        W72_SintaxisTextoIncorrecta,
        W73_TextoYaAsignado,
        W74_TiempoEsperaAgotado,
        WX_VentaNoAcumulada,
        NoPriceLoaded,
        PriceZero = NoPriceLoaded,
        PriceIsZero = NoPriceLoaded,
        PriceNotCero = NoPriceLoaded,
    }

    public enum TypeBeep
    {
        Ok,
        Error,
        Warning,
    }

    public enum TypeMemoryRemove
    {
        Transactions,
    }

    public enum CurrencyPosition
    {
        NoDisplayed,
    }

    /// <summary>
    /// Parts of the display that can be clicked. The weight area shows the units of a unit-sold
    /// item, so Unit (read by the inventory) is that same area, read by the sale as Weight.
    /// </summary>
    public enum DisplayPart
    {
        Weight,
        Price,
        Unit = Weight,
    }

    /// <summary>
    /// Checks made by SystemTest at start, each shown on the splash.
    /// </summary>
    public enum TestType
    {
        CompareChecksum,
        ScaleAccess,
        ScaleVersion,
        ScaleCalibration,
        DatabaseAccess,
    }

    /// <summary>
    /// Capacity codes of ScaleConfiguration.Capacity and Configuration.Capacity (index 0 to 9, the
    /// same index that HelperInfoEscalon reads).
    /// </summary>
    public static class TypeCapacity
    {
        public const int Capacity_15 = 0;
        public const int Capacity_30 = 1;
        public const int Capacity_30_X_2 = 2;
        public const int Capacity_60 = 3;
        public const int Capacity_60_x_2 = 4;
        public const int Capacity_1_5 = 5;
        public const int Capacity_3 = 6;
        public const int Capacity_6 = 7;
        public const int Capacity_6_2 = 8;
        public const int Capacity_15_5 = 9;
    }

    /// <summary>
    /// Selling mode codes of ScaleConfiguration.ModeSold; 0 is the immediate mode.
    /// </summary>
    public static class TypeSellingMode
    {
        public const int Fast = 1;
        public const int Slow = 2;
        public const int VerySlow = 3;
    }
}
