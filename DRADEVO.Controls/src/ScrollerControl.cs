using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Control de scroll sobre un componente ScrollViewer
    /// </summary>
    public class ScrollerControl
    {
        #region Variables
        
        /// <summary>
        /// This is the largest overscroll, in px, past an edge.
        /// </summary>
        public const double SCROLL_EXTRA_VERTICAL = 30;
        public const double SCROLL_EXTRA_HORIZONTAL = 30;
        /// <summary>
        /// This is the drift in px allowed against a running stop animation before the drag takes
        /// over again.
        /// </summary>
        private const double ERROR_DESPLAZAMIENTO_ANIMACION_STOP = 22.5;

        private ScrollViewer scroll;
        private FrameworkElement panelAnimacion;
        private GestureControl gestureControl;
        private Point posicionExtraArrastre;
        private bool isVerticalScrollEnabled;
        private bool isHorizontalScrollEnabled;
        private bool isFastScrollEnabled;
        private bool isEfectoTopeVerticalEnabled;
        private bool isEfectoTopeHorizontalEnabled;
        private bool isScrollBidireccionalEnabled;
        private int idAnimacionStop;
        private int idAnimacionTopes;
        private int idAnimacionFastScroll;
        private int currentVelocidad;
        private double acumuladoEjeYAnimacionStopActiva;
        private double acumuladoEjeXAnimacionStopActiva;
        /// <summary>
        /// This caps how many viewports one flick may cover.
        /// </summary>
        public int MAX_VELOCIDAD_FAST_SCROLL = 3;

        private enum Direccion
        {
            Vertical,
            Horizontal
        }
        #endregion

        #region Constructores
        //Constructor
        public ScrollerControl(ScrollViewer scrollViewer)
        {
            scroll = scrollViewer;
            // Transforms are applied to the content present now, which must be a FrameworkElement
            // because the animation code uses panelAnimacion directly.
            panelAnimacion = scrollViewer != null ? scrollViewer.Content as FrameworkElement : null;
            gestureControl = new GestureControl();
            gestureControl.OnGestureCaptured += GestureControl_OnGestureCaptured;
            isVerticalScrollEnabled = true;
            isEfectoTopeVerticalEnabled = true;
            // By default vertical drag with its edge effect, fast scroll and animations are on,
            // and horizontal is off.
            IsFastScrollEnabled = true;
            IsAnimationEnabled = true;
            isHorizontalScrollEnabled = false;
            isEfectoTopeHorizontalEnabled = false;
            isScrollBidireccionalEnabled = true;

            // -1 marks that no stop or edge animation has been started.
            idAnimacionStop = -1;
            idAnimacionTopes = -1;
        }

        //Destructor
        ~ScrollerControl()
        {
            this.Dispose();
        }

        /// <summary>
        /// Método que realiza la eliminación del objeto actual.
        /// </summary>
        public void Dispose()
        {
            // After this, scroll and gestureControl are null, so the mouse and scroll methods can
            // no longer be used.
            this.scroll = null;
            if (gestureControl != null)
            {
                gestureControl.OnGestureCaptured -= GestureControl_OnGestureCaptured;
                gestureControl = null;
            }
        }

        #endregion
        #region Propiedades
        

        /// <summary>
        /// Indica si el scroll se esta produciendo.
        /// </summary>
        public bool IsScrolling
        {
            get
            {
                // This is true only while the transform on the content is the one started by the
                // last flick and has not reached 0,0. The bounce and the Scroll* moves do not
                // count.
                return this.IsExecutingAnimation(idAnimacionFastScroll);
            }
        }

        /// <summary>
        /// Indica si el scroll Vertical está habilitado o no.
        /// </summary>
        public bool IsVerticalScrollEnabled
        {
            get { return isVerticalScrollEnabled; }
            set { isVerticalScrollEnabled = value; }
        }

        /// <summary>
        /// Indica si el scroll Horizontal está habilitado o no.
        /// </summary>
        public bool IsHorizontalScrollEnabled
        {
            get { return isHorizontalScrollEnabled; }
            set { isHorizontalScrollEnabled = value; }
        }

        /// <summary>
        /// Indica si el fast scroll está habilitado o no.
        /// </summary>
        public bool IsFastScrollEnabled
        {
            get { return isFastScrollEnabled; }
            set { isFastScrollEnabled = value; }
        }

        /// <summary>
        /// Indica si el efecto aplicado a los topes de scroll Horizontal está habilitado o no.
        /// </summary>
        public bool IsEfectoTopeHorizontalEnabled
        {
            get { return isEfectoTopeHorizontalEnabled; }
            set { isEfectoTopeHorizontalEnabled = value; }
        }

        /// <summary>
        /// Indica si el efecto aplicado a los topes de scroll vertical está habilitado o no.
        /// </summary>
        public bool IsEfectoTopeVerticalEnabled
        {
            get { return isEfectoTopeVerticalEnabled; }
            set { isEfectoTopeVerticalEnabled = value; }
        }

        /// <summary>
        /// Habilita o no el scroll bidireccional.
        /// </summary>
        public bool IsScrollBidireccionalEnabled
        {
            get { return isScrollBidireccionalEnabled; }
            set { isScrollBidireccionalEnabled = value; }
        }

        /// <summary>
        /// Indica si el scroller está arrastrando en el eje Y en el extra de scroll (efecto tope)
        /// </summary>
        public bool IsExtraScrollingVerticalmente
        {
            get
            {
                // This is non-zero only between a drag into the overscroll and the next MouseUp or
                // ResetScroll.
                return posicionExtraArrastre.Y != 0;
            }
        }

        /// <summary>
        /// Indica si el scroller está arrastrando en el eje X en el extra de scroll (efecto tope)
        /// </summary>
        public bool IsExtraScrollingHorizontalmente
        {
            get
            {
                return posicionExtraArrastre.X != 0;
            }
        }

        /// <summary>
        /// Indica si se puede hacer scroll en el contenedor, debe haber contenido que no quepa en el viewport.
        /// </summary>
        public bool CanScroll
        {
            get
            {
                // Only enabled axes count here, unlike MouseDown, which looks at both.
                if (IsHorizontalScrollEnabled && IsVerticalScrollEnabled)
                    return scroll.ScrollableWidth > 0 || scroll.ScrollableHeight > 0;
                else if (IsHorizontalScrollEnabled)
                    return scroll.ScrollableWidth > 0;
                else if (IsVerticalScrollEnabled)
                    return scroll.ScrollableHeight > 0;
                else
                    return false;
            }
        }

        /// <summary>
        /// Indica si el scroll responderá a las animaciones
        /// </summary>
        public bool IsAnimationEnabled { get; set;}
        #endregion

        #region Métodos

        /// <summary>
        /// Evento MouseDown de captura de gestos del scroll, en este caso "PreviewMouseDown"
        /// Tiene que estar enganchado directamente al ScrollViewer que vamos a gestionar
        /// </summary>
        /// <param name="position">X,Y de la posición del touch</param>
        /// <returns></returns>
        public bool MouseDown(Point position)
        {
            // This reports whether the content overflows the viewport on either axis, whatever
            // axes are enabled. The touch reaches the gesture control either way.
            bool haConseguidoFoco = (scroll.ExtentWidth > scroll.ViewportWidth || scroll.ExtentHeight > scroll.ViewportHeight);
            gestureControl.MouseDown(position);
            return haConseguidoFoco;
        }

        /// <summary>
        /// Evento MouseMove de captura de gestos del scroll, en este caso "PreviewMouseMove"
        /// </summary>
        /// <param name="position">X,Y de la posición del touch</param>
        /// <returns></returns>
        public bool MouseMove(Point position)
        {
            bool a = gestureControl.MouseMove(position);
            return a;
        }

        /// <summary>
        /// Evento MouseUp de captura de gestos del scroll, en este caso "PreviewMouseUp"
        /// </summary>
        /// <param name="position">X,Y de la posición del touch</param>
        /// <returns></returns>
        public bool MouseUp(Point position)
        {
            bool isCapturado = false;
            // Extra on an axis whose edge effect is off is ignored, so no bounce runs for it.
            double posicionExtraX = isEfectoTopeHorizontalEnabled ? posicionExtraArrastre.X : 0;
            double posicionExtraY = isEfectoTopeVerticalEnabled ? posicionExtraArrastre.Y : 0;

            if (posicionExtraX != 0 || posicionExtraY != 0)
            {
                // Releasing inside the overscroll springs back from the current extra to 0 over
                // 1500 ms with 3.5 oscillations. Afterwards the gesture speed and currentVelocidad
                // are zeroed.
                idAnimacionTopes = RealizarAnimacionElastica(posicionExtraX, posicionExtraY, 1500, 3.5);
                isCapturado = gestureControl.MouseUp(position);
                gestureControl.ResetearContadorVelocidad();
                currentVelocidad = 0;
            }
            else
            {
                isCapturado = gestureControl.MouseUp(position);
            }

            // The overscroll always ends with the touch.
            posicionExtraArrastre.X = posicionExtraArrastre.Y = 0;
            return isCapturado;
        }

        /// <summary>
        /// Transformación que describe un scroll a los pies de página por scroll parcial y validaciones de fin de scroll o no scroll
        /// </summary>
        /// <param name="scroll">Distancia que se les repercute a los paneles relacionados</param>
        public void ScrollAbajo(double scroll)
        {
            if (!IsVerticalScrollEnabled) return;

            double extent = this.scroll.ExtentHeight;
            double viewPort = this.scroll.ViewportHeight;
            double scrollMaximo = extent - viewPort;
            double scrollRestante = scrollMaximo - this.scroll.VerticalOffset;

            if (scrollRestante > 0)
            {
                // The sign of the argument is ignored and the move stops at the bottom. For
                // example, with 100 px left a request of 250 moves 100 px over 600 ms. At the
                // bottom nothing happens.
                double scrollFinal = Math.Min(Math.Abs(scroll), scrollRestante);
                int duracion = scrollFinal > 150 ? 800 : 600;
                this.scroll.ScrollToVerticalOffset(this.scroll.VerticalOffset + scrollFinal);
                // The offset jumps at once and the translate eases from the moved distance back to
                // 0, so the move is seen as a glide.
                DesplazarEjes(0, 0, scrollFinal, 0, duracion);
            }
        }

        /// <summary>
        /// Transformación que describe un scroll a la cabecera de página por scroll parcial y validaciones de fin de scroll o no scroll
        /// </summary>
        /// <param name="scroll">Distancia que se les repercute a los paneles relacionados</param>
        public void ScrollArriba(double scroll)
        {
            if (!IsVerticalScrollEnabled) return;

            double extent = this.scroll.ExtentHeight;
            double viewPort = this.scroll.ViewportHeight;
            double scrollActual = this.scroll.VerticalOffset;

            if (scrollActual > 0)
            {
                // The move is limited by the current offset, so it stops at the top.
                double scrollFinal = Math.Min(Math.Abs(scroll), scrollActual);
                int duracion = scrollFinal > 150 ? 800 : 600;
                this.scroll.ScrollToVerticalOffset(this.scroll.VerticalOffset - scrollFinal);
                DesplazarEjes(0, 0, -scrollFinal, 0, duracion);
            }
        }

        /// <summary>
        /// Transformación que describe un scroll hacia la izquierda de página por scroll parcial y validaciones de fin de scroll o no scroll
        /// </summary>
        /// <param name="scroll">Distancia que se les repercute a los paneles relacionados</param>
        public void ScrollIzquierda(double scroll)
        {
            if (!IsHorizontalScrollEnabled) return;

            double extent = this.scroll.ExtentWidth;
            double viewPort = this.scroll.ViewportWidth;
            double scrollActual = this.scroll.HorizontalOffset;

            if (scrollActual > 0)
            {
                double scrollFinal = Math.Min(Math.Abs(scroll), scrollActual);
                int duracion = scrollFinal > 150 ? 800 : 600;
                this.scroll.ScrollToHorizontalOffset(this.scroll.HorizontalOffset - scrollFinal);
                DesplazarEjes(-scrollFinal, 0, 0, 0, duracion);
            }
        }

        /// <summary>
        /// Transformación que describe un scroll hacia la derecha de página por scroll parcial y validaciones de fin de scroll o no scroll
        /// </summary>
        /// <param name="scroll">Distancia que se les repercute a los paneles relacionados</param>
        public void ScrollDerecha(double scroll)
        {
            if (!IsHorizontalScrollEnabled) return;

            double extent = this.scroll.ExtentWidth;
            double viewPort = this.scroll.ViewportWidth;
            double scrollMaximo = extent - viewPort;
            double scrollRestante = scrollMaximo - this.scroll.HorizontalOffset;

            if (scrollRestante > 0)
            {
                double scrollFinal = Math.Min(Math.Abs(scroll), scrollRestante);
                // Times here are 600 ms above 150 px and 400 ms otherwise, shorter than the
                // vertical moves.
                int duracion = scrollFinal > 150 ? 600 : 400;
                this.scroll.ScrollToHorizontalOffset(this.scroll.HorizontalOffset + scrollFinal);
                DesplazarEjes(scrollFinal, 0, 0, 0, duracion);
            }
        }
        
        /// <summary>
        /// Vuelve a la posición inicial del scroller (elimina cualquier remanente de animación)
        /// </summary>
        public void ResetScroll()
        {
            // Any translate is dropped so nothing is left on top of the new offset, then the view
            // goes to the top-left corner.
            TranslateTransform t = this.panelAnimacion.RenderTransform as TranslateTransform;
            if (t != null)
            {
                t.Y = 0;
                t.X = 0;
                panelAnimacion.RenderTransform = null;
            }
            scroll.ScrollToTop();
            scroll.ScrollToLeftEnd();
            posicionExtraArrastre.X = posicionExtraArrastre.Y = 0;
            currentVelocidad = 0;
        }

        public void ScrollToVerticalOffset(double verticalOffset)
        {
            // ResetScroll also moves to the left end, so the horizontal offset ends at 0.
            this.ResetScroll();
            this.scroll.ScrollToVerticalOffset(verticalOffset);
        }

        public void ScrollToHorizontalOffset(double horizontalOffset)
        {
            // ResetScroll also moves to the top, so the vertical offset ends at 0.
            this.ResetScroll();
            this.scroll.ScrollToHorizontalOffset(horizontalOffset);
        }

        public void ScrollTo(double offsetHorizontal, double offsetVertical)
        {
            this.ResetScroll();
            this.scroll.ScrollToHorizontalOffset(offsetHorizontal);
            this.scroll.ScrollToVerticalOffset(offsetVertical);
        }
        #endregion

        #region Métodos privados

        private void GestureControl_OnGestureCaptured(object sender, GestureCapturedEventArgs e)
        {
            // && binds tighter than ||, so an active vertical overscroll always drops the X
            // movement and a horizontal one drops Y, even with bidirectional scroll on. With
            // bidirectional off the larger axis wins, and a tie goes to Y. Both tests use e's
            // original values, so zeroing one axis does not change the other test.
            double incrementoX = e.IncrementoX;
            double incrementoY = e.IncrementoY;

            // Desactivamos el scroll en la dirección que no nos interesa, así realizamos scroll bidireccional
            if (!isScrollBidireccionalEnabled && Math.Abs(e.IncrementoX) <= Math.Abs(e.IncrementoY) || posicionExtraArrastre.Y != 0)
            {
                incrementoX = 0;
            }

            if (!isScrollBidireccionalEnabled && Math.Abs(e.IncrementoY) < Math.Abs(e.IncrementoX) || posicionExtraArrastre.X != 0)
            {
                incrementoY = 0;
            }

            switch (e.GestureType)
            {
                case GestureControl.GestureType.Move:
                {
                    if (e.Velocidad <= 0)
                    {
                        // A plain drag only follows the finger when the last flick speed is 0 or
                        // the translate has settled at 0,0.
                        bool animationCompleted = this.IsAnimationCompleted();
                        // Si la ultima velocidad fue 0 o la animación ha acabado hacemos scroll a pelo
                        if (currentVelocidad == 0 || animationCompleted)
                        {
                            // Si no estamos haciendo una animación de Stop o nos hemos desplazado mucho nos vamos a dedo
                            if (!IsExecutingAnimation(idAnimacionStop) || Math.Abs(acumuladoEjeYAnimacionStopActiva) > ERROR_DESPLAZAMIENTO_ANIMACION_STOP || Math.Abs(acumuladoEjeXAnimacionStopActiva) > ERROR_DESPLAZAMIENTO_ANIMACION_STOP)
                            {
                                // This branch is reached when no stop animation runs, or when the
                                // drift kept against it passes ERROR_DESPLAZAMIENTO_ANIMACION_STOP
                                // on either axis. The speed is dropped so the next flick starts
                                // from its own value.
                                currentVelocidad = 0;
                                RealizarScroll(incrementoX, incrementoY);
                            }
                            else
                            {
                                // Si podemos seguir compensando el scroll de la animación Stop dejamos que se haga sin interrumpirla acumulando el error que llevamos   
                                acumuladoEjeYAnimacionStopActiva += incrementoY;
                                acumuladoEjeXAnimacionStopActiva += incrementoX;
                            }
                        }
                    }

                    if (e.Velocidad > 0)
                    {
                        // A flick discards any drift kept against a stop animation.
                        acumuladoEjeYAnimacionStopActiva = acumuladoEjeXAnimacionStopActiva = 0;
                        bool animationCompleted = this.IsAnimationCompleted();

                        // While a flick is still gliding, only a faster speed replaces the current
                        // one. After it settles, any speed is taken.
                        if (animationCompleted || e.Velocidad > currentVelocidad)
                            currentVelocidad = e.Velocidad;

                        RealizarFastScroll(incrementoX, incrementoY, currentVelocidad);
                    }
                }
                break;

                case GestureControl.GestureType.Stop:
                {
                    // RealizarStop reads currentVelocidad, so the speed must only be zeroed after
                    // it.
                    acumuladoEjeYAnimacionStopActiva = acumuladoEjeXAnimacionStopActiva = 0;
                    this.RealizarStop();
                    currentVelocidad = 0;
                }
                break;
            }
        }

        /// <summary>
        /// Realiza el scroll de drag and drop bidireccional.
        /// Controla los topes e introduce el efecto de los topes si está habilitado.
        /// </summary>
        /// <param name="incrementoX"></param>
        /// <param name="incrementoY"></param>
        private void RealizarScroll(double incrementoX, double incrementoY)
        {
            // These stay 0 when the edge effect is off or there is nothing to scroll, which puts
            // the translate back to 0.
            double posicionExtraY = 0;
            double posicionExtraX = 0;

            if (IsVerticalScrollEnabled)
            {
                // Controlamos el scroll del tope vertical con incremento.
                if (isEfectoTopeVerticalEnabled && scroll.ScrollableHeight > 0)
                {
                   if (scroll.VerticalOffset == 0 && incrementoY > 0)
                   {
                       // Overscroll only grows when the offset is exactly at an edge and the
                       // finger keeps pulling past it, capped at SCROLL_EXTRA_VERTICAL. For
                       // example, an extra of 20 plus a 15 px pull gives 30, not 35. A positive
                       // extra is the top edge and a negative one the bottom.
                       posicionExtraY = Math.Min(posicionExtraArrastre.Y + Math.Abs(incrementoY), SCROLL_EXTRA_VERTICAL);
                   }
                   else if (scroll.VerticalOffset == scroll.ScrollableHeight && incrementoY < 0)
                   {
                       posicionExtraY = Math.Max(posicionExtraArrastre.Y - Math.Abs(incrementoY), -SCROLL_EXTRA_VERTICAL);
                   }
                   else
                   {
                      // Away from the edges the extra is kept until MouseUp or ResetScroll clears
                      // it.
                      posicionExtraY = posicionExtraArrastre.Y;
                   }
                }

                // A positive increment (finger down) lowers the offset.
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - incrementoY);
            }

            if (IsHorizontalScrollEnabled)
            {
                // Controlamos el scroll del tope horizontal con incremento.
                if (isEfectoTopeHorizontalEnabled && scroll.ScrollableWidth > 0)
                {
                    if (scroll.HorizontalOffset == 0 && incrementoX > 0)
                    {
                        // This follows the same rule as the vertical edge: a positive extra is the
                        // left edge, a negative one the right, capped at SCROLL_EXTRA_HORIZONTAL.
                        posicionExtraX = Math.Min(posicionExtraArrastre.X + Math.Abs(incrementoX), SCROLL_EXTRA_HORIZONTAL);
                    }
                    else if (scroll.HorizontalOffset == scroll.ScrollableWidth && incrementoX < 0)
                    {
                        posicionExtraX = Math.Max(posicionExtraArrastre.X - Math.Abs(incrementoX), -SCROLL_EXTRA_HORIZONTAL);
                    }
                    else
                    {
                        posicionExtraX = posicionExtraArrastre.X;
                    }
                }
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset - incrementoX);
            }

            // With duration 0 the translate moves straight to the new extra. This replaces the
            // content's RenderTransform.
            DesplazarEjes(posicionExtraArrastre.X, posicionExtraX, posicionExtraArrastre.Y, posicionExtraY, 0);

            // Actualizamos las variables que indican el estado de scroll extra.
            posicionExtraArrastre.Y = posicionExtraY;
            posicionExtraArrastre.X = posicionExtraX;
        }
        
        /// <summary>
        /// Realiza el fast scroll
        /// </summary>
        /// <param name="incrementoX"></param>
        /// <param name="incrementoY"></param>
        /// <param name="velocidad"></param>
        private void RealizarFastScroll(double incrementoX, double incrementoY, int velocidad)
        {   
            if (isFastScrollEnabled)
            {
                Point puntoOffsetNoUsado = new Point();

                double scrollDistanceY = 0;
                double scrollDistanceX = 0;

                double scrollToY = 0;
                double scrollToX = 0;

                double animationDurationX = 0;
                double animationDurationY = 0;

                // These are read before CancelarScrollActivo moves the offset. That is why the
                // returned translate is subtracted from them to get the position after the cancel.
                double currentOffsetY = scroll.VerticalOffset;
                double currentOffsetX = scroll.HorizontalOffset;

                // Calculamos el offset del movimiento actual en progreso para cancelarlo, hay que restarlo al VerticalOffset del scroll.
                if (posicionExtraArrastre.Y == 0 && posicionExtraArrastre.X == 0)
                    puntoOffsetNoUsado = CancelarScrollActivo();

                // This gives 2200 ms at velocidad 1, 2800 at 2, and 3400 at 3 or more.
                double baseDuration = 2200 + (Math.Min(velocidad - 1, 2) * 600);

                if (isVerticalScrollEnabled && incrementoY != 0 && scroll.ScrollableHeight > 0)
                {
                    // A flick covers whole viewports, at most MAX_VELOCIDAD_FAST_SCROLL of them,
                    // plus the last finger delta, kept within 0..2600 px. Example: viewport 400,
                    // velocidad 2, incrementoY 50 → 850 px. With incrementoY -50 it is 750.
                    scrollDistanceY = Math.Max(0, (scroll.ViewportHeight * Math.Min(velocidad, MAX_VELOCIDAD_FAST_SCROLL) + incrementoY));
                    scrollDistanceY = Math.Min(scrollDistanceY, 2600);

                    // A finger moving down (positive increment) scrolls towards the top, so the
                    // distance becomes negative. Zero counts as downward.
                    scrollDistanceY = incrementoY >= 0 ? scrollDistanceY * -1 : scrollDistanceY;

                    // This is the room left towards the edge the flick heads for, measured from
                    // the position after the running flick was cancelled. scrollToY never passes
                    // that edge.
                    double maxOffset = scrollDistanceY < 0 ? currentOffsetY - puntoOffsetNoUsado.Y : (scroll.ExtentHeight - scroll.ViewportHeight) - (currentOffsetY - puntoOffsetNoUsado.Y);
                    scrollToY = scrollDistanceY < 0 ? -Math.Min(Math.Abs(scrollDistanceY), maxOffset) : Math.Min(scrollDistanceY, maxOffset);
                    
                    // Flicks that are not clamped get their duration from the speed table. When
                    // the edge cuts the distance short, the time is the same share of baseDuration
                    // as the distance kept. Example: distance 850, clamped to 340, velocidad 2,
                    // baseDuration 2800 → 340 / 850 × 2800 = 1120 ms.
                    animationDurationY = Math.Abs(scrollDistanceY) <= Math.Abs(scrollToY) ? GetDuracionFastScroll(scrollToY) : Math.Abs(scrollToY / (scrollDistanceY / baseDuration));
                }

                if (isHorizontalScrollEnabled && incrementoX != 0 && scroll.ScrollableWidth > 0)
                {
                    scrollDistanceX = Math.Max(0, (scroll.ViewportWidth * Math.Min(velocidad, MAX_VELOCIDAD_FAST_SCROLL) + incrementoX));
                    scrollDistanceX = Math.Min(scrollDistanceX, 2600);

                    scrollDistanceX = incrementoX >= 0 ? scrollDistanceX * -1 : scrollDistanceX;

                    double maxOffset = scrollDistanceX < 0 ? (scroll.HorizontalOffset - puntoOffsetNoUsado.X) : (scroll.ExtentWidth - scroll.ViewportWidth) - (currentOffsetX - puntoOffsetNoUsado.X);
                    scrollToX = scrollDistanceX < 0 ? -Math.Min(Math.Abs(scrollDistanceX), maxOffset) : Math.Min(scrollDistanceX, maxOffset);
                    
                    animationDurationX = Math.Abs(scrollDistanceX) <= Math.Abs(scrollToX) ? GetDuracionFastScroll(scrollToX) : Math.Abs(scrollToX / (scrollDistanceX / baseDuration));
                }

                // The real offset jumps to the target at once. The accelerated translate then
                // starts at scrollToX/Y and eases to 0, so the content is seen gliding from where
                // it was.
                this.scroll.ScrollToVerticalOffset(scroll.VerticalOffset + scrollToY - puntoOffsetNoUsado.Y);
                this.scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + scrollToX - puntoOffsetNoUsado.X);
                if (scrollToX != 0 || scrollToY != 0)
                {
                    // Both axes share one animation, so the longer duration is used and both
                    // finish together. A slow flick (velocidad 1 or less) gets exponent 6, against
                    // 1.2 for faster ones.
                    idAnimacionFastScroll = RealizarAnimacionAcelerada(scrollToX, scrollToY, Math.Max(animationDurationX, animationDurationY), velocidad <= 1 ? 6 : 1.2);
                }
            }
        }

        /// <summary>
        /// This reads currentVelocidad, not the velocity passed to RealizarFastScroll, and returns
        /// 0 when it is 0 or less. Speeds are 0.25 px/ms at 1, about 0.64 at 2 and about 0.76 at 3
        /// or more. For example, 850 px at velocidad 2 takes about 1322 ms.
        /// </summary>
        private double GetDuracionFastScroll(double espacio)
        {
            double resultado = 0;
            if (currentVelocidad <= 0)
                return resultado;

            switch (currentVelocidad)
            {
                case 1:
                    resultado = Math.Abs(espacio / 0.25);
                    break;
                case 2:
                    resultado = Math.Abs(espacio / (900 / 1400.0));
                    break;
                default:
                    resultado = Math.Abs(espacio / (1300 / 1700.0));
                    break;
            }
            return resultado;
        }
        /// <summary>
        /// Evento Stop del control de gestos
        /// Detectamos la cancelación de la animación de FastScroll y si estamos realizando un scroll (Animación activa cancelada 0,0) a baja velocidad realizamos una animación de stop.
        /// </summary>
        private void RealizarStop()
        {
            // This is checked before CancelarScrollActivo clears the transform. After that,
            // neither id could match.
            bool animacionesInvalidas = this.IsExecutingAnimation(idAnimacionTopes) ||
                                        this.IsExecutingAnimation(idAnimacionStop);

            var puntoOffsetNoUsado = new Point(0, 0);

            // Guardamos el estado actual, si el resultado de la cancelación de la animación es 0,0 es que realizabamos scroll a pelo 
            // y debemos hacer una pequeña animación de stop para hacer ver que se para el scroll.
            puntoOffsetNoUsado = CancelarScrollActivo();
            if (!animacionesInvalidas)
            {
                if (currentVelocidad >= 2)
                {
                    if (IsVerticalScrollEnabled && puntoOffsetNoUsado.Y != 0)
                    {
                    }

                    if (IsHorizontalScrollEnabled && puntoOffsetNoUsado.X != 0)
                    {
                    }
                }
            }   
        }

        /// <summary>
        /// Cancela el scroll activo y devuelve el Offset actual generado con el translate.
        /// </summary>
        /// <returns>Offset actual generado con el translate</returns>
        private Point CancelarScrollActivo()
        {
            // What is left of the translate is folded back into the real offset, so the content
            // stays where it is seen. Offset 500 with a Y translate of 120 becomes offset 380 and
            // translate 0. The returned point is that leftover translate, or 0,0 when nothing was
            // running.
            Point puntoOffsetNoUsado = new Point(0, 0);
            if (!this.IsAnimationCompleted())
            {
                // Si está ejecutandose un FastScroll cancelamos a dedo para tener el cuenta lo que hemos desplazado con la gestura.
                TranslateTransform t = this.panelAnimacion.RenderTransform as TranslateTransform;
                if (t != null)
                {
                    double offsetY = t.Y;
                    double offsetX = t.X;
                    double currentScrollOffsetY = this.scroll.VerticalOffset;
                    double currentScrollOffsetX = this.scroll.HorizontalOffset;
                    t.Y = 0;
                    t.X = 0;
                    this.scroll.ScrollToVerticalOffset(currentScrollOffsetY - offsetY);
                    this.scroll.ScrollToHorizontalOffset(currentScrollOffsetX - offsetX);
                    puntoOffsetNoUsado.X = offsetX;
                    puntoOffsetNoUsado.Y = offsetY;
                }
                panelAnimacion.RenderTransform = null;
            }
            return puntoOffsetNoUsado;
        }

        /// <summary>
        /// Añade al content un RenderTransform con un efecto acelerado.
        /// </summary>
        /// <param name="fromX">Offset desde's en eje X</param>
        /// <param name="fromY">Offset desde's en eje Y</param>
        /// <param name="duracion">Duración en milisegundos. Si la animación está despactivada el valor será cero</param>
        /// <param name="exponente">Intensidad de la curva</param>
        /// <returns>Identificador de la animación</returns>
        private int RealizarAnimacionAcelerada(double fromX, double fromY, double duracion, double exponente)
        {
            // With animations off the duration is 0, so the translate ends at 0 at once and the
            // content shows the final offset.
            if (!IsAnimationEnabled)
                duracion = 0;

            TranslateTransform t = new TranslateTransform();

            ExponentialDoubleAnimation verticalScrollAnimation = new ExponentialDoubleAnimation();
            verticalScrollAnimation.From = fromY;
            verticalScrollAnimation.To = 0;
            verticalScrollAnimation.Duration = TimeSpan.FromMilliseconds(duracion);
            verticalScrollAnimation.EdgeBehavior = ExponentialDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            verticalScrollAnimation.Power = exponente; // AÑADIMOS LA CURVA DE ACELERACIÓN PARA QUE SEA REFLEJO DE QUE DESACELERA


            ExponentialDoubleAnimation horizontalScrollAnimation = new ExponentialDoubleAnimation();
            horizontalScrollAnimation.From = fromX;
            horizontalScrollAnimation.To = 0;
            horizontalScrollAnimation.Duration = TimeSpan.FromMilliseconds(duracion);
            horizontalScrollAnimation.EdgeBehavior = ExponentialDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            horizontalScrollAnimation.Power = exponente; // AÑADIMOS LA CURVA DE ACELERACIÓN PARA QUE SEA REFLEJO DE QUE DESACELERA

            panelAnimacion.RenderTransform = t;

            t.BeginAnimation(TranslateTransform.XProperty, horizontalScrollAnimation);
            t.BeginAnimation(TranslateTransform.YProperty, verticalScrollAnimation);

            // The transform's hash code serves as the id. Compare it only with the transform
            // currently set on the content.
            return t.GetHashCode();
        }

        /// <summary>
        /// Añade al content un RenderTransform con un efecto elástico.
        /// </summary>
        /// <param name="fromX">Offset desde's en eje X</param>
        /// <param name="fromY">Offset desde's en eje Y</param>
        /// <param name="duration">Duración en milisegundos. Si la animación está despactivada el valor será cero</param>
        /// <param name="oscilations">Oscilaciones de la animación</param>
        /// <returns>Identificador de la animación</returns>
        private int RealizarAnimacionElastica(double fromX, double fromY, double duration, double oscilations)
        {
            if (!IsAnimationEnabled)
                duration = 0;

            TranslateTransform t = new TranslateTransform();

            ElasticDoubleAnimation verticalScrollAnimation = new ElasticDoubleAnimation();
            verticalScrollAnimation.From = fromY;
            verticalScrollAnimation.To = 0;
            verticalScrollAnimation.Duration = TimeSpan.FromMilliseconds(duration);
            verticalScrollAnimation.EdgeBehavior = ElasticDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            verticalScrollAnimation.Oscillations = oscilations;

            ElasticDoubleAnimation horizontalScrollAnimation = new ElasticDoubleAnimation();
            horizontalScrollAnimation.From = fromX;
            horizontalScrollAnimation.To = 0;
            horizontalScrollAnimation.Duration = TimeSpan.FromMilliseconds(duration);
            horizontalScrollAnimation.EdgeBehavior = ElasticDoubleAnimation.EdgeBehaviorEnum.EaseOut;
            horizontalScrollAnimation.Oscillations = oscilations;

            panelAnimacion.RenderTransform = t;

            t.BeginAnimation(TranslateTransform.XProperty, horizontalScrollAnimation);
            t.BeginAnimation(TranslateTransform.YProperty, verticalScrollAnimation);

            return t.GetHashCode();
        }

        /// <summary>
        /// Añade al content un RenderTransform que desplaza los ejes.
        /// </summary>
        /// <param name="iniX">Offset inicial en eje X</param>
        /// <param name="finX">Offset final en eje X</param>
        /// <param name="iniY">Offset inicial en eje Y</param>
        /// <param name="finY">Offset final en eje Y</param>
        /// <param name="duracion">Duración en milisegundos. Si la animación está despactivada el valor será cero</param>
        private void DesplazarEjes(double iniX, double finX, double iniY, double finY, double duracion)
        {
            if (!IsAnimationEnabled)
                duracion = 0;

            TranslateTransform t = new TranslateTransform();

            DoubleAnimation verticalScrollAnimation = new DoubleAnimation(iniY, finY, TimeSpan.FromMilliseconds(duracion));
            verticalScrollAnimation.AccelerationRatio = 0.3;
            verticalScrollAnimation.DecelerationRatio = 0.7;

            DoubleAnimation horizontalScrollAnimation = new DoubleAnimation(iniX, finX, TimeSpan.FromMilliseconds(duracion));
            horizontalScrollAnimation.AccelerationRatio = 0.3;
            horizontalScrollAnimation.DecelerationRatio = 0.7;

            panelAnimacion.RenderTransform = t;

            t.BeginAnimation(TranslateTransform.XProperty, horizontalScrollAnimation);
            t.BeginAnimation(TranslateTransform.YProperty, verticalScrollAnimation);
        }

        /// <summary>
        /// Comprueba si se está ejecutando la animación con el identificador determinado
        /// </summary>
        /// <param name="idAnimation">Identificador de la animación</param>
        /// <returns>True si se está ejecutando, False si no lo está o ha acabado la animación</returns>
        private bool IsExecutingAnimation(int idAnimation)
        {
            // Ids are hash codes of the TranslateTransform created for the animation. Only the
            // transform currently on the content can match, so starting any new animation, or
            // calling DesplazarEjes, makes earlier ids report false.
            bool result = false;
            TranslateTransform t = panelAnimacion.RenderTransform as TranslateTransform;
            if (t != null && !this.IsAnimationCompleted())
            {
                result = t.GetHashCode() == idAnimation;
            }
            return result;
        }

        /// <summary>
        /// Comprueba si se ha acabado una animación o si no hay ninguna animación en curso.
        /// </summary>
        /// <returns>True si ha acabado la animación o no hay animación. False si todavía está ejecutándose una animación.</returns>
        private bool IsAnimationCompleted()
        {
            // An animation counts as finished when the animated X and Y both read 0, or when no
            // TranslateTransform is set. A transform resting at 0,0 counts as finished.
            bool result = true;
            TranslateTransform t = panelAnimacion.RenderTransform as TranslateTransform;

            if (t != null)
            {
                double offsetY = (double)t.GetValue(TranslateTransform.YProperty);
                double offsetX = (double)t.GetValue(TranslateTransform.XProperty);
                result = offsetY == 0 && offsetX == 0;
            }
             
            return result;
        }
        #endregion 
    }
}
