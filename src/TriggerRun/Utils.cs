/*
 * Collects machine identity data and hashes text for the launcher. CreateMD5 turns a string into
 * an uppercase hex digest, and the Get* methods read network, WMI and DeviceId data about the
 * local machine. The methods share no state, so they can be called in any order. Error handling
 * differs: the three WMI searcher methods swallow every exception and return what they had
 * gathered so far, GetProcessor returns the ManagementException text, and the rest let exceptions
 * reach the caller.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using DeviceId;

namespace TriggerRun
{
    class Utils
    {
        /// <summary>
        /// Encodes the input as ASCII, so every non-ASCII character becomes '?' before hashing.
        /// Each of the 16 hash bytes is then written as two uppercase hex digits, giving a
        /// 32-character string; for example, a byte of 10 becomes "0A".
        /// </summary>
        public static string CreateMD5(string input)
        {
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] bytes = Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(bytes);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns the body of a remote HTTP service exactly as received, including any trailing
        /// newline. Network failures surface to the caller as WebException.
        /// </summary>
        public static string GetIPAddress()
        {
            var externalIP = (new WebClient()).DownloadString("http://icanhazip.com");
            return externalIP;
        }

        /// <summary>
        /// Busca o endereço mac do dispositivo
        /// </summary>
        public static string GetMacAddress()
        {
            // Takes the first interface whose status is Up, in the order the system lists them.
            // PhysicalAddress.ToString gives the hex digits with no separators.
            var macAddr = (
                from nic in NetworkInterface.GetAllNetworkInterfaces()
                where nic.OperationalStatus == OperationalStatus.Up
                select nic.GetPhysicalAddress().ToString()
            ).FirstOrDefault();

            // Splits the first twelve characters into six pairs, so "001A2B3C4D5E" becomes
            // "00-1A-2B-3C-4D-5E". Any characters after the twelfth stay unchanged.
            string pattern = @"(.{2})(.{2})(.{2})(.{2})(.{2})(.{2})";
            string replacement = "$1-$2-$3-$4-$5-$6";

            var formatedMacAddress = Regex.Replace(macAddr, pattern, replacement);

            return formatedMacAddress;
        }

        /// <summary>
        /// Gera o identificador do dispositivo
        /// </summary>
        public static string GetMacID()
        {
            // Achar o ID físico, não mudam facilmente
            var builder = new DeviceIdBuilder()
                .AddProcessorId()
                .AddMotherboardSerialNumber()
                .AddSystemDriveSerialNumber();

            // Combines the processor id, motherboard serial and system drive serial through the
            // DeviceId library's formatter, so the result changes if any of those three components
            // changes.
            var deviceId = builder.ToString();

            return deviceId;
        }

        /// <summary>
        /// Connects to the local machine's root\cimv2 namespace by machine name and binds directly
        /// to the Win32_BaseBoard instance keyed by Tag "Base Board". Connection and lookup errors
        /// are not caught here.
        /// </summary>
        public static string GetMacMotherboard()
        {
            string result = string.Empty;

            ManagementScope scope = new ManagementScope(string.Format(@"\\{0}\root\cimv2", Environment.MachineName));
            scope.Connect();

            ManagementPath p = new ManagementPath("Win32_BaseBoard.Tag=\"Base Board\"");
            ManagementObject mo = new ManagementObject(scope,p,new ObjectGetOptions());

            PropertyDataCollection properties = mo.Properties;
            foreach(PropertyData property in properties)
            {
                // Convert.ToString turns a null SerialNumber into an empty string, and the result
                // also stays empty if the property is absent.
                if(property.Name == "SerialNumber")
                {
                    result = Convert.ToString(property.Value);
                }
            }

            return result;
        }

        public static string GetProcessor()
        {
            // Only the last processor returned by the query is kept, because each pass of the loop
            // overwrites both values.
            ManagementObjectSearcher mos = new ManagementObjectSearcher(@"root\CIMV2", @"SELECT * FROM Win32_Processor");

            object description = "";
            object processorId = "";

            try
            {
                foreach (ManagementObject queryObj in mos.Get())
                {
                    description = queryObj["Caption"];
                    processorId = queryObj["ProcessorId"];
                }

                // Joins caption and processor id with a hyphen and removes every space; for
                // example, caption "x86 Family 6" and id "ABC" give "x86Family6-ABC".
                return string.Format("{0}-{1}", description, processorId).Replace(" ", "");
            }
            catch(ManagementException mex)
            {
                // A WMI failure returns the exception message in place of an identifier, and the
                // caller receives it as an ordinary string.
                return mex.Message;
            }
        }

        /// <summary>
        /// Busca o id físico da placa mãe do dispositivo
        /// </summary>
        public static string GetMacMotherboardID()
        {
            string motherboardId = "";

            try
            {
                ManagementObjectSearcher _managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                foreach (ManagementObject queryObj in _managementObjectSearcher.Get())
                {
                    // The last board returned wins. A null SerialNumber makes ToString throw, and
                    // the catch then returns the value gathered so far, which is empty on the
                    // first item.
                    motherboardId = queryObj["SerialNumber"].ToString();
                }
                return motherboardId;
            }
            catch (Exception)
            {
                return motherboardId;
            }
        }

        /// <summary>
        /// Busca o número de série da bios do dispositivo
        /// </summary>
        public static string GetBiosID()
        {
            string biosId = "";

            try
            {
                ManagementObjectSearcher _managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Bios");
                foreach (ManagementObject queryObj in _managementObjectSearcher.Get())
                {
                    // Same pattern as the motherboard query: the last BIOS wins, and any exception
                    // returns the value collected before it.
                    biosId = queryObj["SerialNumber"].ToString();
                }
                return biosId;
            }
            catch (Exception)
            {
                return biosId;
            }
        }

        /// <summary>
        /// Busca o número de identificação do sistema do computador
        /// </summary>
        public static string GetComputerSystemID()
        {
            string computerSystemId = "";

            try
            {
                ManagementObjectSearcher _managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystemProduct");
                foreach (ManagementObject queryObj in _managementObjectSearcher.Get())
                {
                    // Same pattern again, reading IdentifyingNumber from
                    // Win32_ComputerSystemProduct.
                    computerSystemId = queryObj["IdentifyingNumber"].ToString();
                }
                return computerSystemId;
            }
            catch (Exception)
            {
                return computerSystemId;
            }
        }
    }
}
