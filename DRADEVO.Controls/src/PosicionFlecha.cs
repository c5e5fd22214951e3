namespace DRADEVO.Controls
{
    /// <summary>
    /// Lado del globo por el que sale la flecha y su altura o anchura en ese lado.
    /// </summary>
    public enum PosicionFlecha
    {
        IzdaArriba,
        IzdaCentro,
        IzdaAbajo,
        DchaArriba,
        DchaCentro,
        DchaAbajo,
        ArribaCentro,
        AbajoCentro,
        // Names the other parts use for the same values.
        Arriba = ArribaCentro,
        Abajo = AbajoCentro,
        ArribaDcha = DchaArriba,
        ArribaDerecha = DchaArriba,
        AbajoDcha = DchaAbajo,
        ArribaIzquierda = IzdaArriba,
        UpLeft = IzdaArriba,
        Superior = ArribaCentro,
        Inferior = AbajoCentro,
        DownCenter = AbajoCentro,
        Derecha = DchaCentro,
        // RegionPopupLoteOrden's name for the side arrow that RegionPopupEntrarNumero calls Derecha.
        Repos = DchaCentro,
        // RegionFichaArticulo's names: the edge the arrow sits on, then where along it.
        Arriba_Centro_Derecha = ArribaCentro,
        Arriba_Centro_Izquierda = ArribaCentro,
        Izquierda_Centrado_Arriba = IzdaArriba,
        Izquierda_Centrado_Abajo = IzdaAbajo
    }
}
