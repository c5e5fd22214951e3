using System;
using DRADEVO.Base;

namespace DRADEVO.Entities
{
    /// <summary>
    /// Clase que representa la configuración del Peso en la aplicación
    /// </summary>
    public class ConfiguracionPeso : Entidad
    {
        #region Propiedades

        /// <summary>
        /// Valor de división del peso
        /// </summary>
        public short DecimalesPeso { get; set; }

        /// <summary>
        /// Starts at 1 so the scale labels show a step of 1 until a value is loaded.
        /// </summary>
        private short escalonPeso = 1;
        /// <summary>
        /// Escalón del Peso
        /// </summary>
        public short EscalonPeso
        {
            get { return escalonPeso; }
            set
            {
                // A step of 10 has no larger step to pair with, so it forces a single interval,
                // which keeps EtiquetaEscala from printing "10/10".
                escalonPeso = value;

                if (escalonPeso == 10)
                {
                    NumeroMultiIntervalos = 1;
                }
            }
        }

        /// <summary>
        /// 1 - 2, 2 - 5, 5 - 10
        /// </summary>
        private short EscalonPeso2
        {
            get
            {
                switch (EscalonPeso)
                {
                    case 1:
                        return 2;
                    case 2:
                        return 5;
                    case 5:
                        return 10;
                    default:
                        return EscalonPeso;
                }
            }
        } 

        private short numeroMultiIntervalos = 1;
        /// <summary>
        /// Indica el número de intervalos del Peso [1 o 2]
        /// </summary>
        public short NumeroMultiIntervalos
        {
            set 
            {
                if (value > 2)
                {
                    numeroMultiIntervalos = 2;
                }
                else if (value < 1)
                {
                    numeroMultiIntervalos = 1;
                }
                else
                {
                    numeroMultiIntervalos = value;
                }

                SendPropertyChanged("NumeroMultiIntervalos");
            }
            get { return numeroMultiIntervalos; }
        }

        /// <summary>
        /// Valor de división para el Multi-intervalo 1, 2, 5,...
        /// </summary>
        public short DivisionMultiIntervalo { get; set; }

        /// <summary>
        /// Peso mínimo del producto
        /// </summary>
        public short PesoMinimo { get; set; }

        /// <summary>
        /// Etiqueta que representa el escalón de la escala de pesaje.
        /// </summary>
        public string EtiquetaEscala
        {
            get 
            {
                // With two intervals both steps are shown, e.g. a step of 2 gives "e = 2/5".
                if (NumeroMultiIntervalos == 1)
                {
                    return string.Format("e = {0}", EscalonPeso);
                }
                else
                {
                    return string.Format("e = {0}/{1}", EscalonPeso, EscalonPeso2);
                }
            }
        }
        
        /// <summary>
        /// Etiqueta que representa el peso mínimo de la escala de pesaje.
        /// </summary>
        public string EtiquetaPesoMinimo 
        {
            get
            {
                // The minimum weight shown is never below the step. With a step of 2 and
                // PesoMinimo 0 on two intervals, the label reads "2/5 g".
                short valor1 = Math.Max(EscalonPeso, PesoMinimo);
                if (NumeroMultiIntervalos == 1)
                {
                    return string.Format("{0} g", valor1);
                }
                else
                {
                    short valor2 = Math.Max(EscalonPeso2, PesoMinimo);

                    return string.Format("{0}/{1} g", valor1, valor2);
                }
            } 
        }

        /// <summary>
        /// Etiqueta que representa el peso máximo de la escala de pesaje.
        /// </summary>
        public string EtiquetaPesoMaximo 
        {
            get
            {
                // Integer division truncates toward zero. A step of 2 with DivisionMultiIntervalo
                // 3000 gives 6 kg, and with 1500 it gives 3 kg, not 3.5.
                int valor1 = (EscalonPeso * DivisionMultiIntervalo) / 1000;
                if (NumeroMultiIntervalos == 1)
                {
                    return string.Format("{0} kg", valor1);
                }
                else
                {
                    int valor2 = (EscalonPeso2 * DivisionMultiIntervalo) / 1000;

                    return string.Format("{0}/{1} kg", valor1, valor2);                
                }
            }
        }
        #endregion
    }
}
