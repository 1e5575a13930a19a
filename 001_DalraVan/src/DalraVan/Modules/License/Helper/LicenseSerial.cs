/*
 * Builds the device id for licensing from the first physical disk that reports a serial number.
 * WMI's Win32_DiskDrive class is queried, and the serial is passed through HandyControl's
 * EncryptStringBase64.
 */
using System;
using System.IO;
using System.Management;
using static HandyControl.Tools.Extension.CryptographyExtension;

namespace DalraVan.Modules.License.Helper
{
    public class LicenseSerial
    {
        public static string getSerial()
        {
            string dalraVanPath = AppDomain.CurrentDomain.BaseDirectory;
            string driveLetter = Path.GetPathRoot(dalraVanPath);

            // The drive root is passed on, but the serial comes from the physical disk query.
            return GetDriveSerialNumber(driveLetter);
        }

        // شماره سریال پی سی
        public static string GetDriveSerialNumber(string driveLetter)
        {
            return GetPhysicalDriveSerial();
        }

        // شماره سریال پی سی
        public static string GetPhysicalDriveSerial()
        {
            ManagementObjectSearcher searcher = new("SELECT * FROM Win32_DiskDrive");
            string serial = "";

            // Disks are taken in the order WMI returns them. The first serial that is non-empty
            // after trimming wins; if none has one, serial stays empty.
            foreach (ManagementObject drive in searcher.Get())
            {
                serial = drive["SerialNumber"]?.ToString()?.Trim() ?? "";
                if (serial.Length > 0)
                {
                    break;
                }
            }

            return EncryptStringBase64(serial);
        }

        /// <summary>
        /// Returns a fixed Persian placeholder for a null or empty name. Otherwise it returns the
        /// SHA-256 of the UTF-8 name as 64 lowercase hex characters.
        /// </summary>
        private static string GetUniqueNetworkDriveID(string? providerName)
        {
            if (string.IsNullOrEmpty(providerName))
                return "نامشخص";

            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                byte[] hashBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(providerName));
                var sb = new System.Text.StringBuilder();
                foreach (var b in hashBytes)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
