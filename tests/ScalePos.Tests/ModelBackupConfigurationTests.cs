using System;
using System.IO;
using DRADEVO.Model;
using Xunit;

namespace ScalePos.Tests.Model
{
    public class ModelBackupConfigurationTests : IDisposable
    {
        private static readonly string Fichero = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration.xml");

        public ModelBackupConfigurationTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            File.Delete(Fichero);
            File.Delete(Fichero + ".bak");
        }

        [Fact]
        public void LostScaleSettingsComeBackFromTheBackupAndDefaultsNeverOverwriteIt()
        {
            var backup = new BackupConfiguration();
            var config = new EPELSA.Configuration { Port = "COM3", Capacity = 2 };
            config.Save();
            backup.Backup(config);
            Assert.True(backup.ExistsBackup());

            // The settings file is lost: the program writes the factory settings again.
            var defecto = new EPELSA.Configuration();
            defecto.Save();
            backup.Backup(defecto);
            Assert.True(backup.IsDefaultConfiguration(defecto));

            backup.Restore();
            var restaurada = new EPELSA.Configuration();
            restaurada.Load();
            Assert.Equal("COM3", restaurada.Port);
            Assert.Equal(2, restaurada.Capacity);
        }

        [Fact]
        public void AnyChangedSettingMakesTheConfigurationNotDefault()
        {
            var backup = new BackupConfiguration();
            Assert.True(backup.IsDefaultConfiguration(null));
            Assert.False(backup.IsDefaultConfiguration(new EPELSA.Configuration { IsConnectedToServer = true }));
            Assert.False(backup.IsDefaultConfiguration(new EPELSA.Configuration { MaxMonthsTransactions = 6 }));
            Assert.False(backup.IsDefaultConfiguration(new EPELSA.Configuration { CurrencyInitials = "$" }));
        }
    }
}
