// Stand-in for the scale's device library (EPELSA): the checks made at start (library checksum,
// scale access, firmware version, calibration and the transaction store), each shown on the
// splash.
using System;
using System.IO;
using System.Security.Cryptography;

namespace EPELSA
{
    /// <summary>
    /// The splash on which SystemTest shows its checks.
    /// </summary>
    public interface ISplash
    {
        FirmwareInfo FirmwareInfo { get; set; }
        string LibraryChecksum { get; set; }
        string PortInfo { get; set; }
        string FirmwareVersion { get; set; }
        string ScaleCalibration { get; set; }
        string DatabaseConnection { get; set; }
        event EventHandler OnClose;
        void CheckTest(TestType testType, bool result);
        void InitializationCompleted();
    }

    public class SystemTest
    {
        public SystemTest(IScale scale, ISplash splash, Configuration configuration)
        {
            this.Scale = scale;
            this.Splash = splash;
            this.Configuration = configuration;
        }

        public IScale Scale { get; private set; }
        public ISplash Splash { get; private set; }
        public Configuration Configuration { get; private set; }
        public bool IsCorrectChecksum { get; private set; }
        public bool IsCorrectVersion { get; private set; }

        public event EventHandler OnSystemTestFinished;

        /// <summary>
        /// Runs the checks on the calling thread and then raises OnSystemTestFinished.
        /// </summary>
        public void ExecuteTests()
        {
            // The stand-in is no certified library: its checksum is shown, and never matches.
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(typeof(SystemTest).Assembly.Location))
                Splash.LibraryChecksum = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            IsCorrectChecksum = false;
            Splash.CheckTest(TestType.CompareChecksum, IsCorrectChecksum);

            Configuration configuration = this.Configuration ?? new Configuration();
            Splash.PortInfo = string.Format("{0} {1}", configuration.Port, configuration.Bauds);
            int port, bauds;
            int.TryParse((configuration.Port ?? "").ToUpper().Replace("COM", ""), out port);
            int.TryParse(configuration.Bauds, out bauds);
            Scale.Initialize(port, bauds);
            Splash.CheckTest(TestType.ScaleAccess, Scale.IsConnected);

            FirmwareInfo firmware = Scale.GetFirmwareInfo();
            Splash.FirmwareInfo = firmware;
            Splash.FirmwareVersion = firmware.Ok ? firmware.FirmwareVersion : "";
            IsCorrectVersion = firmware.Ok && !string.IsNullOrEmpty(firmware.FirmwareVersion);
            Splash.CheckTest(TestType.ScaleVersion, IsCorrectVersion);

            CalibrateInfo calibracion = Scale.IsCalibrated();
            bool isCalibrated = calibracion.Ok && calibracion.IsCalibrated;
            Splash.ScaleCalibration = isCalibrated ? "Calibrated" : "Not calibrated";
            Splash.CheckTest(TestType.ScaleCalibration, isCalibrated);

            bool isConnected = new TransactionService().TestConnection();
            Splash.DatabaseConnection = isConnected ? "Connected" : "Not connected";
            Splash.CheckTest(TestType.DatabaseAccess, isConnected);

            Splash.InitializationCompleted();
            if (OnSystemTestFinished != null)
                OnSystemTestFinished(this, EventArgs.Empty);
        }
    }
}
