/*
 * Drives a serial port through two background threads. One thread polls for incoming bytes and
 * raises OnEntradaDatos with them as ASCII text; the other drains a queue of byte arrays filled by
 * the Escribir overloads. Abrir applies the line settings (defaults when the baud rate is below
 * 1), opens the port only if the OS lists its name, and starts both threads. Cerrar sets stop
 * flags and closes the port, but while writes are queued it only marks the port to close once the
 * queue empties. Queued writes reopen a closed port by themselves, and failures to open, close,
 * read or write are reported through OnError rather than thrown.
 */
using System.Text;
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;
using DRADEVO.Base.Informes;

namespace DRADEVO.Base.Dispositivos
{
    public class PuertoSerie : Puerto
    {
        #region Miembros

        private const int BITS_POR_SEGUNDO = 9600; //Bits por segundo por defecto
        private const int BITS_DE_DATOS = 8; //Bits de datos por defecto
        private const System.IO.Ports.Parity PARIDAD = System.IO.Ports.Parity.None;
        private const System.IO.Ports.StopBits BITS_PARADA = System.IO.Ports.StopBits.One;
        private const string NOMBRE_PUERTO = "COM1"; //Nombre del puerto por defecto
        /// <summary>
        /// Milliseconds each thread sleeps between passes of its loop.
        /// </summary>
        private const int PERIODO_LEER = 100;
        private const int PERIODO_ESCRIBIR = 100;

        /// <summary>
        /// When set, the write thread calls Cerrar the first time it finds the queue empty,
        /// clearing the flag first.
        /// </summary>
        private bool FAutoCerrarPuerto;
        private int FBitsPorSegundo;
        private int FBitsDeDatos;
        private System.IO.Ports.Parity FParidad;
        private System.IO.Ports.StopBits FBitsParada;
        private SerialPort FConexion;
        /// <summary>
        /// Stop requests. The read loop checks its flag between bytes and after each poll; the
        /// write loop checks its flag once per pass.
        /// </summary>
        private bool FFinalizarThreadLeer;
        private bool FFinalizarThreadEscribir;
        /// <summary>
        /// Pending writes in FIFO order. Enqueue and Dequeue lock on the queue itself because
        /// callers and the write thread use it at the same time.
        /// </summary>
        private Queue<byte[]> FColaDatosEscribir;

        #endregion

        #region Eventos

        public event EntradaDatosEventHandler OnEntradaDatos;
        public event EventHandler OnDatosEnviados;
        public override event ErrorDispositivoEventHandler OnError;

        #endregion

        #region Constructor

        public PuertoSerie()
        {
            this.Conexion = new SerialPort();
            this.FColaDatosEscribir = new Queue<byte[]>();

            this.Conexion.WriteTimeout = 15000; //QUINCE SEGUNDOS
            this.Conexion.ReadTimeout = 15000;
        }

        #endregion

        #region Propiedades

        public int BitsPorSegundo
        {
            get { return this.FBitsPorSegundo; }
            set { this.FBitsPorSegundo = value; }
        }

        public int BitsDeDatos
        {
            get { return this.FBitsDeDatos; }
            set { this.FBitsDeDatos = value; }
        }

        public System.IO.Ports.Parity Paridad
        {
            get { return this.FParidad; }
            set { this.FParidad = value; }
        }

        public System.IO.Ports.StopBits BitsParada
        {
            get { return this.FBitsParada; }
            set { this.FBitsParada = value; }
        }

        public SerialPort Conexion
        {
            get { return this.FConexion; }
            set { this.FConexion = value; }
        }

        #endregion


        #region Métodos

        public override bool Abrir(string NombrePuerto)
        {
            bool BResultado = false;

            this.NombrePuerto = NombrePuerto;

            // When the port is already open, nothing is reconfigured and false is returned; only
            // NombrePuerto is updated.
            if (this.Estado != enumEstadoPuerto.Abierto)
            {
                // A baud rate below 1, such as 0 on a fresh instance, counts as unconfigured. All
                // four line settings are then reset to defaults, including any data bits, parity
                // or stop bits set separately.
                if (this.BitsPorSegundo < 1) this.ValoresPorDefecto();

                // XOnXOff flow control and raised DTR and RTS lines are applied on every open and
                // can't be changed through the properties.
                this.Conexion.Handshake = System.IO.Ports.Handshake.XOnXOff;
                this.Conexion.DtrEnable = true;
                this.Conexion.RtsEnable = true;
                this.Conexion.PortName = NombrePuerto; //Nombre del puerto
                this.Conexion.BaudRate = this.BitsPorSegundo; //Bits por segundo del puerto por defecto
                this.Conexion.DataBits = this.BitsDeDatos; //Bits de datos por defecto de la balanza
                this.Conexion.StopBits = this.BitsParada; //Bits de parada por defecto de la balanza
                this.Conexion.Parity = this.Paridad; //Paridad por defecto de la balanza
                // SerialPort only accepts a new ReadBufferSize while closed, so it is set before
                // Open.
                this.Conexion.ReadBufferSize = 10000;

                try
                {
                    // Checking the OS port list first makes a missing port return false quietly
                    // instead of throwing from Open and raising OnError.
                    if (this.ExistePuerto(this.Conexion.PortName))
                    {
                        this.Conexion.Open(); //Abrimos la conexión
                        this.Estado = enumEstadoPuerto.Abierto;
                        // Stop requests left by an earlier Cerrar are for the old threads, which
                        // leave once they are no longer HiloLeer and HiloEscribir.
                        this.FFinalizarThreadLeer = false;
                        this.FFinalizarThreadEscribir = false;

                        //Iniciamos el thread para leer el puerto
                        this.HiloLeer = new Thread(this.Leer);
                        // Background threads let the process exit while these loops are still
                        // running.
                        this.HiloLeer.IsBackground = true;
                        this.HiloLeer.Start();

                        //Iniciamos el thread para escribir
                        this.HiloEscribir = new Thread(this.Escribir);
                        this.HiloEscribir.IsBackground = true;
                        this.HiloEscribir.Start();

                        BResultado = true;
                    }
                    else
                    {
                        BResultado = false;
                    }
                }
                catch (Exception e)
                {
                    if (this.OnError != null)
                        this.OnError(this, new ErrorDispositivoEventArgs("sPuertoSerie " + NombrePuerto, e.Message));
                    BResultado = false;
                }
            }

            return BResultado;
        }

        /// <summary>
        /// Compares names case-insensitively against GetPortNames, so "com3" matches "COM3".
        /// </summary>
        public bool ExistePuerto(String portName)
        {
            foreach (String sPort in System.IO.Ports.SerialPort.GetPortNames())
            {
                if (sPort.ToUpper() == portName.ToUpper())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Stores the settings and then delegates. A baud rate below 1 makes Abrir replace all four
        /// settings with defaults.
        /// </summary>
        public bool Abrir(string NombrePuerto, int BitsPorSegundo, int BitsDeDatos, StopBits BitsParada, Parity Paridad)
        {
            this.NombrePuerto = NombrePuerto;
            this.BitsPorSegundo = BitsPorSegundo;
            this.BitsDeDatos = BitsDeDatos;
            this.BitsParada = BitsParada;
            this.Paridad = Paridad;

            return Abrir(NombrePuerto);
        }

        public override bool Cerrar()
        {
            bool BResultado = false;

            // Pending writes postpone the close: only the auto-close flag is set, the port stays
            // open and false is returned. The write thread calls Cerrar again once the queue is
            // empty.
            if (this.FColaDatosEscribir.Count > 0)
            {
                this.FAutoCerrarPuerto = true;
            }
            else
            {
                try
                {
                    // These flags ask both threads to leave their loops. Abrir clears them
                    // before it starts new threads, so those are not stopped at once.
                    this.FFinalizarThreadLeer = true;
                    this.FFinalizarThreadEscribir = true;
                    this.Conexion.Close();
                    this.Estado = enumEstadoPuerto.Cerrado;
                    BResultado = true;
                }
                catch (Exception e)
                {
                    if (this.OnError != null)
                        this.OnError(this, new ErrorDispositivoEventArgs("PuertoSerie " + this.NombrePuerto,
                                                                         e.Message));
                    BResultado = false;
                }
            }


            return BResultado;
        }

        /// <summary>
        /// Body of the read thread. It returns at once if the port isn't open. Otherwise it polls
        /// every PERIODO_LEER ms, drains all available bytes with 10 ms pauses between bursts, then
        /// raises OnEntradaDatos once for the whole chunk.
        /// </summary>
        public override void Leer()
        {
            var arrLeido = new byte[0];

            if (!this.Conexion.IsOpen)
                return;

            while (true)
            {
                try
                {
                    while (Conexion.IsOpen && Conexion.BytesToRead > 0)
                    {
                        Proceso = enumProcesoPuerto.Leyendo;

                        while (Conexion.BytesToRead > 0)
                        {
                            HelperNumerico.AddBytesToArray(ref arrLeido, new byte[] {(byte) Conexion.ReadByte()});

                            if (this.FFinalizarThreadLeer)
                                break;
                        }
                        // Bytes that arrive during this pause join the same chunk instead of
                        // starting a new event.
                        Thread.Sleep(10);

                        if (this.FFinalizarThreadLeer)
                            break;
                    }

                    // With no OnEntradaDatos handler attached, the bytes stay in arrLeido and keep
                    // accumulating until a handler is added.
                    if (arrLeido.Length > 0 && this.OnEntradaDatos != null)
                    {
                        var destinationArray = new byte[arrLeido.Length];
                        Array.Copy(arrLeido, destinationArray, arrLeido.Length);
                        // arrLeido is reset before the handler runs, so bytes read later start a
                        // fresh chunk.
                        arrLeido = new byte[0];
                        // Encoding.ASCII turns any byte above 127 into '?'.
                        this.OnEntradaDatos(this, new EntradaDatosEventArgs(Encoding.ASCII.GetString(destinationArray)));
                    }

                    Proceso = enumProcesoPuerto.Esperando;
                    Thread.Sleep(PERIODO_LEER);

                    // A thread that is no longer HiloLeer exits even if the stop flag was cleared
                    // by a later Abrir, because Abrir has started a newer thread to replace it.
                    if (this.FFinalizarThreadLeer || this.HiloLeer != Thread.CurrentThread)
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // Errors don't end the loop: the thread reports through OnError and keeps
                    // polling.
                    if (this.OnError != null)
                        this.OnError(this, new ErrorDispositivoEventArgs("PuertoSerie", e.Message));
                }
            }
        }

        public override void Escribir(string datos, bool autoCerrarPuerto)
        {
            // Text is encoded as ASCII, so any character outside that range is sent as '?'.
            Escribir(Encoding.ASCII.GetBytes(datos), autoCerrarPuerto);
        }

        public override void Escribir(int caracterAscii, bool autoCerrarPuerto)
        {
            // Convert.ToByte throws OverflowException for values outside 0 to 255, before anything
            // is queued.
            var bytes = new[] {Convert.ToByte(caracterAscii)};
            Escribir(bytes, autoCerrarPuerto);
        }

        public override void Escribir(byte[] datos, bool autoCerrarPuerto)
        {
            // The latest call overwrites the flag, so a later write passing false cancels an
            // earlier auto-close request.
            this.FAutoCerrarPuerto = autoCerrarPuerto;

            lock (this.FColaDatosEscribir)
            {
                this.FColaDatosEscribir.Enqueue(datos);
            }
            // A closed port is reopened with the last NombrePuerto and stored settings, and the
            // new write thread then sends the queued data.
            if (Estado == enumEstadoPuerto.Cerrado)
                Abrir(NombrePuerto);
        }

        /// <summary>
        /// Takes at most one array per pass and sleeps PERIODO_ESCRIBIR ms after each pass, so
        /// queued arrays go out roughly one every 100 ms.
        /// </summary>
        private void Escribir()
        {
            do
            {
                bool hayDatos = false;
                byte[] arrDatos = null;
                // Only the dequeue is locked. The write itself runs outside the lock, so callers
                // can keep queuing while Write blocks for up to the 15-second timeout.
                lock (this.FColaDatosEscribir)
                {
                    if (this.FColaDatosEscribir.Count > 0)
                    {
                        arrDatos = this.FColaDatosEscribir.Dequeue();
                        hayDatos = true;
                    }
                }
                if (hayDatos)
                {

                    if (Estado == enumEstadoPuerto.Cerrado)
                    {
                        // If reopening fails, OnError gets "NoEscribirPuerto" and the dequeued
                        // array is not sent.
                        bool abierto = Abrir(NombrePuerto);
                        if (!abierto)
                        {
                            if (OnError != null)
                                OnError(this, new ErrorDispositivoEventArgs("PuertoSerie", "NoEscribirPuerto"));
                        }
                    }
                    if (this.Estado == enumEstadoPuerto.Abierto)
                    {
                        this.Proceso = enumProcesoPuerto.Escribiendo;
                        try
                        {
                            this.Conexion.Write(arrDatos, 0, arrDatos.Length);
                        }
                        catch (Exception)
                        {
                            if (this.OnError != null)
                                this.OnError(this, new ErrorDispositivoEventArgs("PuertoSerie",
                                                                                 "NoEscribirPuerto"));
                        }
                        this.Proceso = enumProcesoPuerto.Esperando;

                        if (this.OnDatosEnviados != null)
                            this.OnDatosEnviados(this, new EventArgs());
                    }
                }
                else
                {
                    if (FAutoCerrarPuerto)
                    {
                        // The flag is cleared before Cerrar runs, so Cerrar sees an empty queue,
                        // really closes the port and sets the stop flag that ends this loop.
                        FAutoCerrarPuerto = false;
                        Cerrar();
                    }
                }
                Thread.Sleep(PERIODO_ESCRIBIR);
            } while (!this.FFinalizarThreadEscribir && this.HiloEscribir == Thread.CurrentThread);
        }

        /// <summary>
        /// Sets 9600 baud, 8 data bits, no parity and one stop bit; the port name is left as given.
        /// </summary>
        private void ValoresPorDefecto()
        {
            this.BitsPorSegundo = BITS_POR_SEGUNDO;
            this.BitsDeDatos = BITS_DE_DATOS;
            this.Paridad = PARIDAD;
            this.BitsParada = BITS_PARADA;
        }

        #endregion
    }
}
