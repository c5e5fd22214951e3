using System;
using System.Windows;

namespace DRADEVO.Controls
{
    /// <summary>
    /// Reconoce los gestos de arrastre sobre una pantalla táctil a partir de las posiciones de
    /// MouseDown, MouseMove y MouseUp. Mientras se arrastra avisa de cada desplazamiento (Move con
    /// Velocidad 0); al soltar rápido avisa de un lanzamiento (Move con Velocidad 1, 2, 3... que
    /// crece con cada lanzamiento seguido); al tocar de nuevo avisa de Stop.
    /// </summary>
    public class GestureControl
    {
        public enum GestureType
        {
            Move,
            Stop
        }

        // Píxeles que hay que mover el dedo para que deje de ser una pulsación
        private const double UMBRAL_DESPLAZAMIENTO = 10;
        // Píxeles por milisegundo al soltar a partir de los que el gesto es un lanzamiento
        private const double UMBRAL_VELOCIDAD = 0.5;
        // Milisegundos entre lanzamientos para que se acumule la velocidad
        private const double INTERVALO_LANZAMIENTOS = 1000;

        private bool isPressed;
        private bool isGesture;
        private Point posicionInicial;
        private Point posicionAnterior;
        private DateTime tiempoAnterior;
        private Point incrementoAnterior;
        private double msIncrementoAnterior;
        private DateTime tiempoUltimoLanzamiento = DateTime.MinValue;
        private int contadorVelocidad;

        public event GestureCapturedEventHandler OnGestureCaptured;

        public void MouseDown(Point position)
        {
            isPressed = true;
            isGesture = false;
            posicionInicial = posicionAnterior = position;
            tiempoAnterior = DateTime.Now;
            incrementoAnterior = new Point();
            msIncrementoAnterior = 0;
            SendGestureCaptured(GestureType.Stop, 0, 0, 0);
        }

        /// <summary>
        /// Devuelve si el movimiento es ya un gesto de arrastre.
        /// </summary>
        public bool MouseMove(Point position)
        {
            if (!isPressed)
                return false;

            if (!isGesture && (Math.Abs(position.X - posicionInicial.X) > UMBRAL_DESPLAZAMIENTO ||
                               Math.Abs(position.Y - posicionInicial.Y) > UMBRAL_DESPLAZAMIENTO))
            {
                isGesture = true;
            }

            if (isGesture)
            {
                DateTime ahora = DateTime.Now;
                incrementoAnterior = new Point(position.X - posicionAnterior.X, position.Y - posicionAnterior.Y);
                msIncrementoAnterior = (ahora - tiempoAnterior).TotalMilliseconds;
                posicionAnterior = position;
                tiempoAnterior = ahora;
                SendGestureCaptured(GestureType.Move, incrementoAnterior.X, incrementoAnterior.Y, 0);
            }

            return isGesture;
        }

        /// <summary>
        /// Devuelve si la pulsación fue un gesto (y no un simple toque).
        /// </summary>
        public bool MouseUp(Point position)
        {
            bool wasGesture = isGesture;
            isPressed = false;
            isGesture = false;

            if (wasGesture)
            {
                double dx = position.X - posicionAnterior.X;
                double dy = position.Y - posicionAnterior.Y;
                double ms = (DateTime.Now - tiempoAnterior).TotalMilliseconds;
                if (dx == 0 && dy == 0)
                {
                    // Sin movimiento desde el último MouseMove: se toma el último tramo
                    dx = incrementoAnterior.X;
                    dy = incrementoAnterior.Y;
                    ms += msIncrementoAnterior;
                }

                double velocidad = Math.Sqrt(dx * dx + dy * dy) / Math.Max(ms, 1);
                if (velocidad >= UMBRAL_VELOCIDAD)
                {
                    DateTime ahora = DateTime.Now;
                    contadorVelocidad = (ahora - tiempoUltimoLanzamiento).TotalMilliseconds <= INTERVALO_LANZAMIENTOS ? contadorVelocidad + 1 : 1;
                    tiempoUltimoLanzamiento = ahora;
                    SendGestureCaptured(GestureType.Move, dx, dy, contadorVelocidad);
                }
                else
                {
                    contadorVelocidad = 0;
                }
            }

            return wasGesture;
        }

        /// <summary>
        /// El siguiente lanzamiento empieza de nuevo con velocidad 1.
        /// </summary>
        public void ResetearContadorVelocidad()
        {
            contadorVelocidad = 0;
            tiempoUltimoLanzamiento = DateTime.MinValue;
        }

        private void SendGestureCaptured(GestureType gestureType, double incrementoX, double incrementoY, int velocidad)
        {
            if (OnGestureCaptured != null)
            {
                OnGestureCaptured(this, new GestureCapturedEventArgs(gestureType, incrementoX, incrementoY, velocidad));
            }
        }
    }

    public class GestureCapturedEventArgs : EventArgs
    {
        public GestureCapturedEventArgs(GestureControl.GestureType gestureType, double incrementoX, double incrementoY, int velocidad)
        {
            GestureType = gestureType;
            IncrementoX = incrementoX;
            IncrementoY = incrementoY;
            Velocidad = velocidad;
        }

        public GestureControl.GestureType GestureType { get; private set; }
        public double IncrementoX { get; private set; }
        public double IncrementoY { get; private set; }
        public int Velocidad { get; private set; }
    }
}
