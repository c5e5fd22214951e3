/*
 * Turns single characters typed into card-entry fields into a CreditCardInfo. Before a swipe is
 * detected, each character is appended to the manual field named by the sender. Once a start
 * sentinel or format code arrives, characters are collected in a stripe buffer instead. The end
 * sentinel then parses the buffer with CreditCard.GetCardInfo and replaces CardInfo.
 */
using DRADEVO.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace DRADEVO.Model
{
    public class ModelEntradaNumeroTarjeta : NotifyPropertyClass, IModelEntradaNumeroTarjeta
    {
        #region Fields

        /// <summary>
        /// bandaMagnetica accumulates raw stripe characters between a start and an end sentinel.
        /// isSwipedCard switches input from manual entry to stripe capture.
        /// </summary>
        private StringBuilder bandaMagnetica;
        private CreditCardInfo cardInfo;
        private bool isSwipedCard;

        #endregion

        #region Constructors

        public ModelEntradaNumeroTarjeta()
        {            
            bandaMagnetica = new StringBuilder();
        }

        #endregion
        
        #region Properties

        public CreditCardInfo CardInfo
        {
            get
            {
                return cardInfo;
            }
            set
            {
                cardInfo = value;
                SendPropertyChanged("CardInfo");
            }
        }

        #endregion

        #region Events

        public event EventHandler<EventArgs> OnCardCaptured;

        #endregion

        #region Methods
               
        /// <summary>
        /// Valida los datos de entrada de la tarjeta de crédito
        /// </summary>
        /// <param name="caracter"></param>
        /// <param name="textoTextBox"></param>
        public void ControlLecturaTarjetaCredito(object sender, string caracter, string textoTextBox)
        {
            // Manual entry applies only while no swipe has started and the character is not the
            // track 1 start sentinel. The character goes to the field matching the sender's
            // control Name; senders with any other name drop it.
            if (!isSwipedCard && caracter != CreditCard.StartSentinelTrak1.ToString())
            {
                #region No Lectuta Banda Magnetica

                switch ((sender as FrameworkElement).Name)
                {
                    case "ENumeroTarjeta":
                            // Card number digits are also appended to the stripe buffer, so they
                            // come before any stripe data parsed later.
                            CardInfo.CreditCardNumber += caracter;
                            bandaMagnetica.Append(caracter);
                            return;

                    case "EMonth":
                            cardInfo.ExpirationMonth += caracter;
                            return;

                    case "EYear":
                            cardInfo.ExpirationYear += caracter;
                            return;
                }

                return;

                #endregion

            }

            //Si existe una tarjeta se pasa la banda y se comienza directamente el trak1( de no ser así no entraba).
            if (caracter == CreditCard.StartSentinelTrak1.ToString() || caracter == CreditCard.FormatCode.ToString() || caracter == CreditCard.StartSentinelTrak2.ToString())
            {
                // No path in this method resets isSwipedCard, so every later character skips the
                // manual branch.
                isSwipedCard = true;
                bandaMagnetica.Append(caracter);                         
                return;
            }

            if (caracter == CreditCard.EndSentinel.ToString())
            {
                // Assigning through the property raises PropertyChanged for "CardInfo", so bound
                // views pick up the parsed card.
                CardInfo = CreditCard.GetCardInfo(bandaMagnetica.ToString());
                // The buffer is emptied so the next swipe is parsed on its own.
                bandaMagnetica.Remove(0, bandaMagnetica.Length);
                return;
            }

            // Any other character during a swipe is part of the stripe data and is buffered until
            // the end sentinel arrives.
            bandaMagnetica.Append(caracter);            
        }


        private void SendOnCardCaptured()
        {
            if (OnCardCaptured != null)
            {
                OnCardCaptured(this, new EventArgs());
            }
        }        

        #endregion
    }
}
