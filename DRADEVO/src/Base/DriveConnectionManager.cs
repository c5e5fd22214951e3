using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;

namespace DRADEVO.Base
{
    /// <summary>
    /// Avisa cuando se conecta o se desconecta una unidad (p. ej. una memoria USB). Revisa las
    /// unidades disponibles cada segundo en el hilo que lo crea, de modo que los manejadores corren
    /// en ese hilo.
    /// </summary>
    public class DriveConnectionManager : IDisposable
    {
        public event EventHandler<DriveConnectionChangedEventArgs> DriveConnectionChanged;

        private DispatcherTimer timer;
        private HashSet<char> unidades;

        public DriveConnectionManager()
        {
            unidades = GetUnidades();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += new EventHandler(timer_Tick);
            timer.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            HashSet<char> actuales = GetUnidades();
            foreach (char unidad in actuales)
            {
                if (!unidades.Contains(unidad))
                    SendDriveConnectionChanged(unidad, true);
            }
            foreach (char unidad in unidades)
            {
                if (!actuales.Contains(unidad))
                    SendDriveConnectionChanged(unidad, false);
            }
            unidades = actuales;
        }

        private static HashSet<char> GetUnidades()
        {
            HashSet<char> result = new HashSet<char>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name.Length > 0)
                    result.Add(char.ToUpper(drive.Name[0]));
            }
            return result;
        }

        private void SendDriveConnectionChanged(char unidad, bool isConnected)
        {
            if (DriveConnectionChanged != null)
                DriveConnectionChanged(this, new DriveConnectionChangedEventArgs(unidad, isConnected));
        }

        public void Dispose()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Tick -= timer_Tick;
                timer = null;
            }
        }
    }

    /// <summary>
    /// Unidad (letra) que se ha conectado o desconectado.
    /// </summary>
    public class DriveConnectionChangedEventArgs : EventArgs
    {
        public DriveConnectionChangedEventArgs(char unidad, bool isConnected)
        {
            Unidad = unidad;
            IsConnected = isConnected;
        }

        public char Unidad { get; private set; }
        public bool IsConnected { get; private set; }
    }
}
