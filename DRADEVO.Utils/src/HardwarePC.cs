/*
 * Collects identifiers of the local machine through WMI queries and the .NET network interface
 * list. GetHardware fills an eight-slot array indexed by the constants below, in the order
 * Peticion.Devices uses. It also rebuilds the list of Ethernet and Wi-Fi adapter addresses; both
 * stay null until it has run once. A failed query is written to the console and leaves an empty
 * string, so collection continues.
 */
using System;
using System.Management.Instrumentation;
using System.Management;
using System.Net.NetworkInformation;
using System.Collections.Generic;

namespace DRADEVO.Utils
{
    public class HardwarePC
    {
        /// <summary>
        /// Indices into DevicesID; CrearPeticion copies slot i into Peticion.Devices[i], and
        /// Licencia.IsHardwareEquals treats slot 2 as the network card.
        /// </summary>
        public const int PROCESADOR = 0;
        public const int BIOS = 1;
        public const int TARJETA_RED = 2;
        public const int UUID = 3;
        public const int DISCO_DURO = 4;
        public const int SERIAL_SO = 5;
        public const int TARJETA_VIDEO = 6;
        public const int MEMORIA_FISICA_TOTAL = 7;

        private string[] FDevicesID;
        private List<string> FNetAdapters;

        public HardwarePC()
        {
            // One slot per constant above, all null until GetHardware runs.
            FDevicesID = new string[8];
        }

        public string[] DevicesID
        {
            get { return FDevicesID; }
        }

        public List<string> NetAdapters
        {
            get { return FNetAdapters; }
        }

        #region Obtener hardware
        public void GetHardware()
        {
            FDevicesID[PROCESADOR] = GetPropiedadWin32("Win32_Processor", "ProcessorId");
            FDevicesID[BIOS] = GetPropiedadWin32("Win32_BIOS", "SerialNumber");
            // NetAdapters gets every Ethernet and Wi-Fi address, while the TARJETA_RED slot gets
            // only the first Ethernet one.
            FNetAdapters = GetNetAdapters();
            List<string> ethernet = GetNetAdapters(NetworkInterfaceType.Ethernet);
            // Without an Ethernet adapter the slot keeps its earlier value, which is null on a
            // first call.
            if (ethernet.Count > 0) 
                FDevicesID[TARJETA_RED] = ethernet[0];
            FDevicesID[UUID] = GetPropiedadWin32("Win32_ComputerSystemProduct", "UUID");
            FDevicesID[DISCO_DURO] = GetPropiedadWin32("Win32_DiskDrive", "Signature");
            FDevicesID[SERIAL_SO] = GetPropiedadWin32("Win32_OperatingSystem", "SerialNumber");
            FDevicesID[TARJETA_VIDEO] = GetPropiedadWin32("Win32_VideoController", "PNPDeviceID");
            FDevicesID[MEMORIA_FISICA_TOTAL] = GetPropiedadWin32("Win32_OperatingSystem", "TotalVisibleMemorySize");
        }

        private string GetPropiedadWin32(string win32Clase, string propiedad)
        {
            return GetPropiedadWin32(win32Clase, propiedad, "");
        }

        /// <summary>
        /// Returns the trimmed value of the first object with a non-null propiedad, or an empty
        /// string when none has one or the query fails; the optional WHERE text is appended
        /// verbatim.
        /// </summary>
        private string GetPropiedadWin32(string win32Clase, string propiedad, string propiedadWhere)
        {
            string result = "";
            bool encontrado = false;
            string selectClausula = "SELECT " + propiedad + " FROM " + win32Clase;
            if (propiedadWhere != "")
                selectClausula += " WHERE " + propiedadWhere;
            ManagementObjectSearcher searcher1 = new ManagementObjectSearcher(selectClausula);
            try
            {
                foreach (ManagementObject managementObject in searcher1.Get())
                {
                    foreach (PropertyData data in managementObject.Properties)
                    {
                        if (data.Name == propiedad && data.Value != null)
                        {
                            result = data.Value.ToString().Trim();
                            encontrado = true;
                            break;
                        }
                    }
                    if (encontrado)
                        break;
                }
                searcher1.Dispose();
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Same query as GetPropiedadWin32, but collects the value of every returned object instead
        /// of stopping at the first.
        /// </summary>
        private List<string> GetPropiedadesWin32(string win32Clase, string propiedad, string propiedadWhere)
        {
            List<string> result= new List<string>();
            string selectClausula = "SELECT " + propiedad + " FROM " + win32Clase;
            if (propiedadWhere != "")
                selectClausula += " WHERE " + propiedadWhere;
            ManagementObjectSearcher searcher1 = new ManagementObjectSearcher(selectClausula);
            try
            {
                foreach (ManagementObject managementObject in searcher1.Get())
                {
                    foreach (PropertyData data in managementObject.Properties)
                    {
                        if (data.Name == propiedad && data.Value != null)
                        {
                            result.Add(data.Value.ToString().Trim());
                            break;
                        }
                    }
                }
                searcher1.Dispose();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Ethernet addresses come first, then Wi-Fi, each in the order the system lists the
        /// interfaces.
        /// </summary>
        private List<string> GetNetAdapters()
        {
            List<string> result = new List<string>();
            List<string> tarjetasEthernet = GetNetAdapters(NetworkInterfaceType.Ethernet);
            result.AddRange(tarjetasEthernet);
            List<string> tarjetasWifi = GetNetAdapters(NetworkInterfaceType.Wireless80211);
            result.AddRange(tarjetasWifi);
            return result;
        }

        /// <summary>
        /// Formats each matching MAC as colon-separated hex pairs and cuts the first 6 characters:
        /// a six-byte address gives 17 characters and keeps its last four octets. An adapter with
        /// no address bytes adds an empty string, and one that throws is skipped.
        /// </summary>
        private List<string> GetNetAdapters(NetworkInterfaceType interfaceType)
        {
            List<string> result = new List<string>();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in nics)
            {
                if (adapter.NetworkInterfaceType == interfaceType)
                {
                    try
                    {
                        PhysicalAddress address = adapter.GetPhysicalAddress();
                        byte[] bytes = address.GetAddressBytes();
                        if (bytes == null)
                            continue;
                        string mac = "";
                        for (int i = 0; i < bytes.Length; i++)
                        {
                            mac += bytes[i].ToString("X2");
                            if (i != bytes.Length - 1)
                            {
                                mac += ":";
                            }
                        }
                        if (mac.Length > 6)
                            mac = mac.Substring(6);
                        result.Add(mac);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            return result;
        }
        #endregion
    }
}
