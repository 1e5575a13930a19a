using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Modules.Network.Classes
{
    /// <summary>
    /// A database server found on the local network: its address and what answers there.
    /// </summary>
    public class NetworkServerInfo
    {
        public string title;
        public string description;
    }

    /// <summary>
    /// Where the database is: this machine (loopback or one of its own addresses) or a server on the
    /// local network, found by trying the MySQL port of each address of this machine's subnet.
    /// </summary>
    public static class NetworkHelper
    {
        public const int mysqlPort = 3306;
        public const int ftpPort = 21;

        public static bool isLoopback(string? ip)
        {
            if (string.IsNullOrWhiteSpace(ip)) return false;
            if (ip.Trim().Equals("localhost", StringComparison.OrdinalIgnoreCase)) return true;
            return IPAddress.TryParse(ip.Trim(), out var address) && IPAddress.IsLoopback(address);
        }

        public static void fixLoopbackSetting()
        {
            SettingLocalModel.set("network_db_ip", "127.0.0.1");
        }

        /// <summary>
        /// The database is on this machine when no host is set, the host is a loopback address, or
        /// it is one of this machine's own addresses.
        /// </summary>
        public static bool isLocalDb()
        {
            string? ip = SettingLocalModel.get("network_db_ip");
            if (string.IsNullOrWhiteSpace(ip) || isLoopback(ip)) return true;
            return RestApi.ApiServer.LocalIPv4().Contains(ip.Trim());
        }

        public static string localIp()
        {
            return RestApi.ApiServer.LocalIPv4().FirstOrDefault() ?? "127.0.0.1";
        }

        /// <summary>
        /// Finds a server and stores it as the database and FTP host; "" when none answers.
        /// </summary>
        public static string findAutoIp(int limit)
        {
            string ip = findServer(limit, null);
            if (ip == "") return "";
            SettingLocalModel.set("network_db_ip", ip);
            SettingLocalModel.set("network_ftp_ip", ip);
            SettingLocalModel.setBool("network_status", true);
            return ip;
        }

        /// <summary>
        /// The first other address of the subnet whose MySQL port answers; "" when none does.
        /// </summary>
        public static string findServer(int limit, Action<string>? log)
        {
            return scanServers(limit, log).Select(s => s.title).FirstOrDefault() ?? "";
        }

        /// <summary>
        /// Tries hosts 1..limit of this machine's /24 subnet (this machine left out) on the MySQL port.
        /// </summary>
        public static List<NetworkServerInfo> scanServers(int limit, Action<string>? log)
        {
            string own = localIp();
            string prefix = own.Substring(0, own.LastIndexOf('.') + 1);
            var found = new List<NetworkServerInfo>();
            Parallel.For(1, Math.Min(limit, 254) + 1, new ParallelOptions { MaxDegreeOfParallelism = 32 }, i =>
            {
                string ip = prefix + i;
                if (ip == own || !isPortOpen(ip, mysqlPort)) return;
                log?.Invoke("سرور پیدا شد: " + ip);
                var info = new NetworkServerInfo { title = ip, description = "MySQL: " + mysqlPort + (isPortOpen(ip, ftpPort) ? " ، FTP: " + ftpPort : "") };
                lock (found) found.Add(info);
            });
            return found.OrderBy(s => s.title).ToList();
        }

        public static bool isPortOpen(string ip, int port, int timeout = 300)
        {
            try
            {
                using var client = new TcpClient();
                return client.ConnectAsync(ip, port).Wait(timeout) && client.Connected;
            }
            catch
            {
                return false;
            }
        }
    }
}
