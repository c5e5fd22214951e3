// Stand-in for the scale's device library (EPELSA): the results the scale functions return.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EPELSA
{
    /// <summary>
    /// Result of a scale function: Ok unless the scale gave an error.
    /// </summary>
    public class ResultFunction
    {
        public ResultFunction()
        {
            this.Ok = true;
        }

        public ResultFunction(TypeScaleError error)
        {
            this.Ok = false;
            this.Error = error;
        }

        public ResultFunction(ResultFunction result)
        {
            this.Ok = result.Ok;
            this.Error = result.Error;
        }

        public bool Ok { get; set; }

        public TypeScaleError Error { get; set; }

        /// <summary>
        /// The name of the error, empty when Ok.
        /// </summary>
        public string ErrorMessage
        {
            get { return this.Ok ? "" : this.Error.ToString(); }
        }
    }

    public class TareResult : ResultFunction
    {
        public TareResult()
        {
        }

        /// <summary>
        /// A tare accepted by the scale; zero means no tare.
        /// </summary>
        public TareResult(decimal tare)
        {
            this.Tare = tare;
            this.ExistsTare = tare != 0;
        }

        public decimal Tare { get; set; }
        public bool ExistsTare { get; set; }
        public bool IsFixedTare { get; set; }
        public bool IsNumericTare { get; set; }
    }

    /// <summary>
    /// A sale registered by the scale.
    /// </summary>
    public class Transaction
    {
        public int IdTransaction { get; set; }
        public int IdItem { get; set; }
        public int IdSeller { get; set; }
        public DateTime Date { get; set; }
        public decimal Price { get; set; }
        public int Units { get; set; }
        public decimal Weight { get; set; }
        public decimal Tare { get; set; }
        public decimal Import { get; set; }
    }

    public class SaleResult : ResultFunction
    {
        public SaleResult(ResultFunction result)
            : base(result)
        {
        }

        public SaleResult(TypeScaleError error)
            : base(error)
        {
        }

        /// <summary>
        /// A sale that failed with an exception.
        /// </summary>
        public SaleResult(Exception exception)
            : base(TypeScaleError.W23_Desconocido)
        {
            this.Exception = exception;
        }

        public Transaction Transaction { get; set; }

        public Exception Exception { get; private set; }
    }

    public class PasswordResult : ResultFunction
    {
        public bool IsValidPassword { get; set; }
        public bool IsValidKey { get; set; }
        public string RandomKey { get; set; }
    }

    public class CalibrateInfo : ResultFunction
    {
        public bool IsCalibrated { get; set; }
        public decimal CalibrateWeight { get; set; }
    }

    public class FirmwareInfo : ResultFunction
    {
        public string FirmwareVersion { get; set; }
        public DateTime FirmwareDate { get; set; }
        public string LastAccessPassword { get; set; }
        public DateTime LastAccessDate { get; set; }
        public int AccessCount { get; set; }
    }

    public class ResultDateTime : ResultFunction
    {
        public ResultDateTime(ResultFunction result)
            : base(result)
        {
        }

        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// Grand totals kept by the scale, read from its "name: value;" text.
    /// </summary>
    public class GrandTotalResult : ResultFunction
    {
        public GrandTotalResult()
        {
            this.Totals = new Dictionary<string, decimal>();
        }

        /// <summary>
        /// Amounts (names ending in "Amnt.") come in units of the last decimal and are scaled by
        /// decimalPoint; counts and masses are kept as given. Start_Date and End_Date give the
        /// period as dd/MM/yy_:HH:mm:ss.
        /// </summary>
        public void ParseDataGrandTotal(string data, int decimalPoint)
        {
            this.Totals.Clear();
            foreach (string par in data.TrimStart(':').Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int i = par.IndexOf(':');
                if (i < 0)
                    continue;
                string nombre = par.Substring(0, i).Trim();
                string valor = par.Substring(i + 1).Trim();
                if (nombre == "Start_Date" || nombre == "End_Date")
                {
                    DateTime fecha = DateTime.ParseExact(valor, "dd/MM/yy_:HH:mm:ss", CultureInfo.InvariantCulture);
                    if (nombre == "Start_Date")
                        this.StartDate = fecha;
                    else
                        this.EndDate = fecha;
                    continue;
                }
                decimal numero = decimal.Parse(valor, CultureInfo.InvariantCulture);
                if (nombre.EndsWith("Amnt."))
                    numero = numero / (decimal)Math.Pow(10, decimalPoint);
                this.Totals[nombre] = numero;
            }
        }

        public Dictionary<string, decimal> Totals { get; private set; }
        public DateTime StartDate { get; private set; }
        public DateTime EndDate { get; private set; }
    }

    /// <summary>
    /// The item loaded in the scale; IdItem -1 means none.
    /// </summary>
    public class ItemScale
    {
        public ItemScale()
        {
            this.IdItem = -1;
            this.Description = "";
        }

        public int IdItem { get; set; }
        public string Description { get; set; }
        public bool IsPrice100g { get; set; }
        public int Price { get; set; }
        public int Units { get; set; }
        public SaleType SaleType { get; set; }

        public bool IsAssigned
        {
            get { return this.IdItem != -1; }
        }
    }

    /// <summary>
    /// State flags of the scale display.
    /// </summary>
    public class DisplayFlags
    {
        public bool HayPesoCero { get; set; }
        public bool HayPesoEstable { get; set; }
        public bool HayTara { get; set; }
        public bool IsTaraFija { get; set; }
        public bool IsTaraNumerica { get; set; }
        public bool HayAccionEnProgreso { get; set; }
        public bool IsProductoNoPesado { get; set; }
        public bool IsModoAltaResolucion { get; set; }
        public bool IsPrecioPorKg { get; set; }
        public bool IsModoVenta { get; set; }
    }

    /// <summary>
    /// One reading of the scale display. A reading starts as from an enabled, connected scale.
    /// </summary>
    public class DisplayInfo : ResultFunction
    {
        public DisplayInfo()
        {
            this.IsEnabled = true;
            this.IsConnected = true;
            this.Flags = new DisplayFlags();
            this.Description = "";
        }

        public DisplayFlags Flags { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsConnected { get; set; }
        public bool IsInService { get; set; }
        public bool IsItemFixed { get; set; }
        public bool DoingZero { get; set; }
        public bool HightWeight { get; set; }
        public bool LowWeight { get; set; }
        public decimal Weight { get; set; }
        public decimal Tara { get; set; }
        public decimal Price { get; set; }
        public decimal Import { get; set; }
        public int Units { get; set; }
        public string Description { get; set; }
    }
}
