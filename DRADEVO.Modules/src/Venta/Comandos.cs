namespace DRADEVO.Modules.Venta
{
    /// <summary>
    /// Names RegionInventario uses for the scale keypad's commands (ComandosMenuTecladoBalanza).
    /// </summary>
    public static class Comandos
    {
        public static class Perifericos
        {
            public const short Cero = ComandosMenuTecladoBalanza.CMD_CEROINICIAL;
            public const short Tara = ComandosMenuTecladoBalanza.CMD_TARA;
            public const short TaraNumerica = ComandosMenuTecladoBalanza.CMD_TNUMERICA;
            public const short SinTara = ComandosMenuTecladoBalanza.CMD_QUITARTARA;
            public const short BuscarArticulo = ComandosMenuTecladoBalanza.CMD_BUSQUEDAARTICULO;
            // The price/PLU/code/units button: the inventory moves the focus to the field it selects.
            public const short BuscarPLU = ComandosMenuTecladoBalanza.CMD_PRECIO_PLU_CODIGO_UNIDADES;
            // Commands this keypad does not have; enabling or disabling them changes nothing.
            public const short Precio = -1;
            public const short MenosUnoTimes = -2;
            public const short FijarPLU = -3;
        }
    }
}
