/*
 * Scroll control contract: a step size in IncrementoScroll, and moves up, down and to the top.
 */
using System;

namespace DRADEVO.Base.Informes
{
    public interface IScrollControl
    {
        Double IncrementoScroll { get; set; }

        void ScrollArriba();
        void ScrollAbajo();
        void ScrollTop();
    }
}
