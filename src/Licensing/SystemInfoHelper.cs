/*
 * Gathers facts about this machine: firmware and disk serials through WMI, the OS version, user,
 * machine name and processor count from the environment, and the public address from a web service
 * whose URL is an embedded string. It also appends timestamped lines to a log file in the temp
 * folder, named by another embedded string. The ref-filling methods report status as an int
 * instead of throwing.
 */
using System;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Threading.Tasks;

namespace Licensing
{
    public static class SystemInfoHelper
    {
        /// <summary>
        /// One client is shared by all calls instead of being created per request.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public static void WriteLogEntry(string text)
        {
            string path = Path.Combine(Path.GetTempPath(), EmbeddedStringTable.ReadInternedString(0));
            File.AppendAllText(path, DateTime.Now.ToString("O") + " " + text + Environment.NewLine);
        }

        // Machine and disk serials through WMI; 0 when read, 1 when WMI can't be had (as off Windows).
        public static int ReadSystemIdentity(ref string machineSerial, ref string diskSerial)
        {
            try
            {
                machineSerial = ReadFirst("SELECT SerialNumber FROM Win32_BIOS");
                // If this query throws after the first one succeeded, machineSerial keeps its new
                // value while 1 is returned.
                diskSerial = ReadFirst("SELECT SerialNumber FROM Win32_DiskDrive");
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        private static string ReadFirst(string query)
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject item in searcher.Get())
                {
                    // Only the first result is used; a null property becomes an empty string, and
                    // a query with no results returns string.Empty.
                    return Convert.ToString(item["SerialNumber"]).Trim();
                }
            }
            return string.Empty;
        }

        public static int ReadDetailedSystemInfo(ref string osVersion, ref string userName, ref string machineName, ref string processorCount)
        {
            osVersion = Environment.OSVersion.VersionString;
            userName = Environment.UserName;
            machineName = Environment.MachineName;
            processorCount = Environment.ProcessorCount.ToString();
            return 0;
        }

        // This machine's address as the address echo service answers it.
        public static async Task<string> GetPublicIpAsync()
        {
            return (await Client.GetStringAsync(EmbeddedStringTable.ReadInternedString(40))).Trim();
        }
    }
}
