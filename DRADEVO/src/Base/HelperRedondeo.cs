/*
 * Extension method that rounds a decimal to the nearest multiple of 5 in the last of the given
 * number of decimal places.
 */
using System;

namespace DRADEVO.Base
{
    public static class HelperRedondeo
    {
        public static decimal RoundTo5(this decimal value, int numeroDecimales)
        {
            decimal Resultado = 0.0M;
            decimal valorRedondeadobajo;
            decimal valorRedondeadoAlto;
            decimal multiplicador = (decimal)Math.Pow(10, numeroDecimales);

            // With 2 decimals, 1.23 scales to 123 and truncates down to 120, so the candidates are
            // 1.20 and 1.25, and 1.25 is nearer. On an equal distance the first candidate,
            // valorRedondeadobajo, wins: 1.225 gives 1.20. Scaled values outside the int range
            // throw OverflowException at the cast.
            if (value >= 0)
            {
                valorRedondeadobajo = ((decimal)((int)(value * multiplicador) / 5 * 5));
                valorRedondeadoAlto = valorRedondeadobajo + 5;
            }
            else
            {
                valorRedondeadoAlto = ((decimal)((int)(value * multiplicador) / 5 * 5));
                valorRedondeadobajo = valorRedondeadoAlto - 5;
            }

            valorRedondeadobajo = valorRedondeadobajo / multiplicador;
            valorRedondeadoAlto = valorRedondeadoAlto / multiplicador;

            if ((Math.Abs(Math.Abs(value) - Math.Abs(valorRedondeadobajo)) <= Math.Abs(Math.Abs(value) - Math.Abs(valorRedondeadoAlto))))
                Resultado = valorRedondeadobajo;
            else
                Resultado = valorRedondeadoAlto;

            return Resultado;
        }
    }
}
