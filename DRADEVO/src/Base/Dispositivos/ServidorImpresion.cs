using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows.Threading;

namespace DRADEVO.Base.Dispositivos
{
    /// <summary>
    /// Impresoras de Windows que usa la aplicación: la de etiquetas (PackingPrinter), la de tiquets
    /// (ReceiptPrinter) y la de informes externa (ExternalPrinter), por su nombre en Windows. Cada
    /// impresora se crea la primera vez que se pide y se vuelve a crear si cambia su nombre.
    /// </summary>
    public static class ServidorImpresion
    {
        private static string packingPrinter;
        private static string receiptPrinter;
        private static string externalPrinter;
        private static Impresora impresoraEtiquetas;
        private static Impresora impresoraTiquets;
        private static Impresora impresoraExterna;

        public static string PackingPrinter
        {
            get { return packingPrinter; }
            set
            {
                if (packingPrinter != value)
                {
                    packingPrinter = value;
                    impresoraEtiquetas = null;
                }
            }
        }

        public static string ReceiptPrinter
        {
            get { return receiptPrinter; }
            set
            {
                if (receiptPrinter != value)
                {
                    receiptPrinter = value;
                    impresoraTiquets = null;
                }
            }
        }

        public static string ExternalPrinter
        {
            get { return externalPrinter; }
            set
            {
                if (externalPrinter != value)
                {
                    externalPrinter = value;
                    impresoraExterna = null;
                }
            }
        }

        public static Impresora ImpresoraEtiquetas
        {
            get { return impresoraEtiquetas ?? (impresoraEtiquetas = CrearImpresora(packingPrinter)); }
        }

        public static Impresora ImpresoraTiquets
        {
            get { return impresoraTiquets ?? (impresoraTiquets = CrearImpresora(receiptPrinter)); }
        }

        public static Impresora ImpresoraExterna
        {
            get { return impresoraExterna ?? (impresoraExterna = CrearImpresora(externalPrinter)); }
        }

        /// <summary>
        /// Sin nombre, o sin cola de Windows con ese nombre, no hay impresora (null).
        /// </summary>
        private static Impresora CrearImpresora(string nombre)
        {
            if (string.IsNullOrEmpty(nombre))
                return null;
            return GetImpresoraLocal(nombre);
        }

        /// <summary>
        /// Cola de impresión local (o conexión) con ese nombre; null si no existe.
        /// </summary>
        public static PrintQueue GetLocalPrintQueue(string nombre)
        {
            try
            {
                return new LocalPrintServer().GetPrintQueue(nombre);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Cola de impresión publicada en otro equipo; null si no se encuentra.
        /// </summary>
        public static PrintQueue GetRemotePrintQueue(string nombre, string host)
        {
            try
            {
                return new PrintServer(@"\\" + host).GetPrintQueue(nombre);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Colas locales y conexiones de red del equipo, por nombre completo.
        /// </summary>
        public static Dictionary<string, PrintQueue> GetPrintQueues()
        {
            Dictionary<string, PrintQueue> colas = new Dictionary<string, PrintQueue>();
            EnumeratedPrintQueueTypes[] tipos = new EnumeratedPrintQueueTypes[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections };
            foreach (PrintQueue cola in new LocalPrintServer().GetPrintQueues(tipos))
            {
                colas[cola.FullName] = cola;
            }
            return colas;
        }

        /// <summary>
        /// Null si no hay una cola con ese nombre.
        /// </summary>
        public static Impresora GetImpresoraLocal(string nombre)
        {
            PrintQueue cola = GetLocalPrintQueue(nombre);
            if (cola == null)
                return null;
            return new Impresora(cola, GetDispatcher());
        }

        /// <summary>
        /// Null si Windows no tiene impresora por defecto.
        /// </summary>
        public static Impresora GetImpresoraPorDefecto()
        {
            PrintQueue cola;
            try
            {
                cola = LocalPrintServer.GetDefaultPrintQueue();
            }
            catch (Exception)
            {
                return null;
            }
            return new Impresora(cola, GetDispatcher());
        }

        /// <summary>
        /// El de la aplicación, aunque la impresora se pida desde otro hilo.
        /// </summary>
        private static Dispatcher GetDispatcher()
        {
            return System.Windows.Application.Current != null ? System.Windows.Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
        }

        public static ControlImpresion GetControlImpresion(Impresora impresora)
        {
            return new ControlImpresion(impresora);
        }
    }
}
