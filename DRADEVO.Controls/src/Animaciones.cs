using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Animación de From a To cuyo avance sigue una curva exponencial: con EaseOut arranca rápido y
    /// frena al final (el scroll que desacelera); Power marca lo pronunciado de la curva.
    /// </summary>
    public class ExponentialDoubleAnimation : DoubleAnimationBase
    {
        public enum EdgeBehaviorEnum { EaseIn, EaseOut, EaseInOut }

        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double?), typeof(ExponentialDoubleAnimation));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double?), typeof(ExponentialDoubleAnimation));
        public static readonly DependencyProperty EdgeBehaviorProperty = DependencyProperty.Register("EdgeBehavior", typeof(EdgeBehaviorEnum), typeof(ExponentialDoubleAnimation), new PropertyMetadata(EdgeBehaviorEnum.EaseIn));
        public static readonly DependencyProperty PowerProperty = DependencyProperty.Register("Power", typeof(double), typeof(ExponentialDoubleAnimation), new PropertyMetadata(2.0));

        public double? From { get { return (double?)GetValue(FromProperty); } set { SetValue(FromProperty, value); } }
        public double? To { get { return (double?)GetValue(ToProperty); } set { SetValue(ToProperty, value); } }
        public EdgeBehaviorEnum EdgeBehavior { get { return (EdgeBehaviorEnum)GetValue(EdgeBehaviorProperty); } set { SetValue(EdgeBehaviorProperty, value); } }
        public double Power { get { return (double)GetValue(PowerProperty); } set { SetValue(PowerProperty, value); } }

        protected override double GetCurrentValueCore(double defaultOriginValue, double defaultDestinationValue, AnimationClock animationClock)
        {
            double from = From ?? defaultOriginValue;
            double to = To ?? defaultDestinationValue;
            double t = animationClock.CurrentProgress ?? 0;
            double avance;
            switch (EdgeBehavior)
            {
                case EdgeBehaviorEnum.EaseOut:
                    avance = 1 - EaseIn(1 - t);
                    break;
                case EdgeBehaviorEnum.EaseInOut:
                    avance = t < 0.5 ? EaseIn(t * 2) / 2 : 1 - EaseIn((1 - t) * 2) / 2;
                    break;
                default:
                    avance = EaseIn(t);
                    break;
            }
            return from + (to - from) * avance;
        }

        private double EaseIn(double t)
        {
            return Power == 0 ? t : (Math.Exp(Power * t) - 1) / (Math.Exp(Power) - 1);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ExponentialDoubleAnimation();
        }
    }

    /// <summary>
    /// Animación de From a To que oscila como un muelle: con EaseOut rebasa el destino y vuelve
    /// Oscillations veces, cada vez menos, hasta quedar en To (el rebote en los topes del scroll).
    /// </summary>
    public class ElasticDoubleAnimation : DoubleAnimationBase
    {
        public enum EdgeBehaviorEnum { EaseIn, EaseOut, EaseInOut }

        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double?), typeof(ElasticDoubleAnimation));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double?), typeof(ElasticDoubleAnimation));
        public static readonly DependencyProperty EdgeBehaviorProperty = DependencyProperty.Register("EdgeBehavior", typeof(EdgeBehaviorEnum), typeof(ElasticDoubleAnimation), new PropertyMetadata(EdgeBehaviorEnum.EaseOut));
        public static readonly DependencyProperty OscillationsProperty = DependencyProperty.Register("Oscillations", typeof(double), typeof(ElasticDoubleAnimation), new PropertyMetadata(3.0));

        public double? From { get { return (double?)GetValue(FromProperty); } set { SetValue(FromProperty, value); } }
        public double? To { get { return (double?)GetValue(ToProperty); } set { SetValue(ToProperty, value); } }
        public EdgeBehaviorEnum EdgeBehavior { get { return (EdgeBehaviorEnum)GetValue(EdgeBehaviorProperty); } set { SetValue(EdgeBehaviorProperty, value); } }
        public double Oscillations { get { return (double)GetValue(OscillationsProperty); } set { SetValue(OscillationsProperty, value); } }

        protected override double GetCurrentValueCore(double defaultOriginValue, double defaultDestinationValue, AnimationClock animationClock)
        {
            double from = From ?? defaultOriginValue;
            double to = To ?? defaultDestinationValue;
            double t = animationClock.CurrentProgress ?? 0;
            double avance;
            switch (EdgeBehavior)
            {
                case EdgeBehaviorEnum.EaseIn:
                    avance = 1 - EaseOut(1 - t);
                    break;
                case EdgeBehaviorEnum.EaseInOut:
                    avance = t < 0.5 ? (1 - EaseOut(1 - t * 2)) / 2 : 0.5 + EaseOut(t * 2 - 1) / 2;
                    break;
                default:
                    avance = EaseOut(t);
                    break;
            }
            return from + (to - from) * avance;
        }

        private double EaseOut(double t)
        {
            return 1 - Math.Cos(2 * Math.PI * Oscillations * t) * Math.Pow(1 - t, 2);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new ElasticDoubleAnimation();
        }
    }
}
