/*
 * Two containers group TefParam settings: one per card kind and one for general terminal options.
 * Each constructor fills every property with its own new TefParam, so a freshly built instance has
 * no null setting and no setting shares an instance with another. Any property can still be
 * replaced or set to null later through its public setter.
 */
namespace DRADEVO.Base.Dispositivos
{
    public class TefParamInfoTarjetas
    {
        public TefParamInfoTarjetas()
            : base()
        {
            // Five separate instances are created, one for each card kind, so changing one card
            // kind's settings never affects another.
            this.Credito = new TefParam();
            this.Debito = new TefParam();
            this.EBT = new TefParam();
            this.LoyaltyCard = new TefParam();
            this.GiftCard = new TefParam();
        }

        public TefParam Credito { get; set; }
        public TefParam Debito { get; set; }
        public TefParam EBT { get; set; }
        public TefParam LoyaltyCard { get; set; }
        public TefParam GiftCard { get; set; }
    }

    public class TefParamInfoGeneral
    {
        public TefParamInfoGeneral()
            : base()
        {
            // Each of the fourteen general settings gets its own TefParam, and each
            // TefParamInfoGeneral object gets new ones, so no instances are shared between
            // settings or between objects.
            this.UsarInterficie = new TefParam();
            this.TimeOut = new TefParam();
            this.IdAplicacion = new TefParam();
            this.NivelTraza = new TefParam();
            this.Entrenamiento = new TefParam();
            this.ReciboCliente = new TefParam();
            this.ReciboComercio = new TefParam();
            this.Telecomanda = new TefParam();
            this.RevisarPropinas = new TefParam();
            this.PedirFirma = new TefParam();
            this.LimiteFirma = new TefParam();
            this.EntradaManual = new TefParam();
            this.PedirCVC = new TefParam();
            this.CobroParcial = new TefParam();
        }

        public TefParam UsarInterficie { get; set; }
        public TefParam TimeOut { get; set; }
        public TefParam IdAplicacion { get; set; }
        public TefParam NivelTraza { get; set; }
        public TefParam Entrenamiento { get; set; }
        public TefParam ReciboCliente { get; set; }
        public TefParam ReciboComercio { get; set; }
        public TefParam Telecomanda { get; set; }
        public TefParam RevisarPropinas { get; set; }
        public TefParam PedirFirma { get; set; }
        public TefParam LimiteFirma { get; set; }
        public TefParam EntradaManual { get; set; }
        public TefParam PedirCVC { get; set; }
        public TefParam CobroParcial { get; set; }
    }
}
