/*
 * Lists Bluetooth serial ports and writes them to BTSerialPorts.txt in the working directory, one
 * "name, COMn" line each. Main calls GetBluetoothPort, which queries WMI for all Win32_PnPEntity
 * devices and keeps those with one fixed class GUID and a DeviceID of at least four '&' fields.
 * For each kept device it takes a hex address from the last DeviceID field and passes it to
 * GetBluetoothRegistryName, which reads a display name from the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using System.Text.RegularExpressions;

namespace BTSerialPorts
{
    class Program
    {
        static void Main(string[] args) {
            string[] btserialports = GetBluetoothPort();
            // The file is overwritten on each run, and an empty result gives an empty file.
            using (var output = new System.IO.StreamWriter("BTSerialPorts.txt")) {
                foreach (string s in btserialports) {
                    output.WriteLine(s);
                }

            }


        }
        public static string[] GetBluetoothPort(){
            Regex regex = new Regex(@"(COM\d+)");
            List<string> btserialports = new List<string>();
            ManagementObjectSearcher mosearcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
            foreach (ManagementObject device in mosearcher.Get()) {
                string name = device["Name"] as string;
                string guid = device["ClassGuid"] as string;
                string devid = device["DeviceID"] as string;

                if (guid != null && devid != null && String.Equals(guid, "{4d36e978-e325-11ce-bfc1-08002be10318}", StringComparison.InvariantCulture)) {
                    // first determine whether it's a serial port at all

                    string[] devid_parts = devid.Split('&');
                    if (devid_parts.Length >= 4) {
                        // Only the text before the first '_' of the last field is used, e.g.
                        // "001A7DDA7113_C00000000" gives "001A7DDA7113".
                        string[] lastfield_parts = devid_parts[devid_parts.Length - 1].Split('_');
                        string hexaddr = lastfield_parts[0];

                        Match m;
                        string portname = "";
                        // A null or COM-less name leaves portname empty, so the entry ends in ",
                        // ".
                        m = regex.Match(name ?? "");
                        if (m.Success) {
                            portname = m.Groups[1].ToString();
                        }

                        // sanity-check the hex address
                        if (UInt64.TryParse(hexaddr, System.Globalization.NumberStyles.HexNumber, null, out ulong addr) && addr != 0) {
                            string dec = GetBluetoothRegistryName(hexaddr);

                            // An entry is added even when no registry name was found, e.g. ",
                            // COM5".
                            btserialports.Add(dec +", " +portname);
                        }
                    }
                }
            }
            return btserialports.ToArray();
        }

        public static string GetBluetoothRegistryName(string address) {
            string dec = "";
            string registry_path = @"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices";
            string key = String.Format(@"{0}\{1}", registry_path, address);
            using (Microsoft.Win32.RegistryKey dev = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key)) {
                if (dev != null) {
                    byte[] name8 = dev.GetValue("Name") as byte[];
                    if (name8 != null) {
                        dec = Encoding.ASCII.GetString(name8);
                        // Drops the last decoded character of the stored byte value.
                        dec = dec.Substring(0, dec.Length - 1);
                    }
                }
            }
            // Empty when the key or its Name value is missing.
            return dec;
        }
    }
}
