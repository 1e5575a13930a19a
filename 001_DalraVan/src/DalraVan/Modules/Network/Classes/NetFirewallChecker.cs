/*
 * Keeps inbound Windows Firewall allow rules in place for the locally installed database and FTP
 * services, and on request for an API port. buildRules picks port rules and program rules from the
 * installed services and the executables found on disk. isRuleOk checks each rule by name through
 * the firewall COM policy, falling back to netsh. fix deletes and re-adds every rule in a single
 * cmd run, elevated when needed, then re-checks them all. checkAll skips all of this when the
 * stored rules version matches and every rule already checks out. Status text goes out through
 * callbackProcess.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Modules.Network.Classes
{
    /// <summary>
    /// A rule is either a TCP port rule or a program rule. port is used only when program is empty,
    /// because isProgram decides which netsh add command fix builds.
    /// </summary>
    public class NetFirewallRule
    {
        public string name;
        public int port;
        public string program;

        public bool isProgram => !string.IsNullOrEmpty(program);
    }

    public class NetFirewallChecker
    {
        public static readonly string[] mysqlPrograms = {
            @"C:\MariaDB\bin\mysqld.exe"
        };

        public static readonly string[] ftpPrograms = {
            @"C:\Program Files\FileZilla Server\filezilla-server.exe",
            @"C:\Program Files (x86)\FileZilla Server\filezilla-server.exe"
        };

        /// <summary>
        /// Changing this value makes checkAll rebuild the rules on the next start, even if every
        /// rule already checks out.
        /// </summary>
        public const string rulesVersion = "1";
        public const string versionKey = "firewall_rules_version";

        /// <summary>
        /// This is optional; when it is null, status messages are dropped.
        /// </summary>
        public static Action<string>? callbackProcess;

        public static void checkAll()
        {
            // Major version 6 and above have advfirewall and the FwPolicy2 COM object.
            if (Environment.OSVersion.Version.Major < 6) return;

            var rules = buildRules();
            if (rules.Count == 0) return;

            // اگر ورژن درست بود فقط چک می‌کنیم (سریع، بدون acommand)
            if (SettingLocalModel.get(versionKey) == rulesVersion &&
                rules.All(isRuleOk))
            {
                return; // همه چیز آماده است
            }

            // ورژن قدیمی یا رول ناقص → اولین تنظیم واقعی فایروال
            setLabelProcess("در حال تنظیم فایروال");
            // The version is stored before fix runs. A failed run is still retried later, because
            // the isRuleOk check is part of the skip condition.
            SettingLocalModel.set(versionKey, rulesVersion);
            if (fix(rules)) return;

            setLabelProcess("تنظیم فایروال انجام نشد");
        }

        /// <summary>
        /// Unlike checkAll, this records the version only after fix has succeeded. It returns false
        /// when no service is installed.
        /// </summary>
        public static bool setup()
        {
            var rules = buildRules();
            if (rules.Count == 0) return false;
            if (!fix(rules)) return false;
            SettingLocalModel.set(versionKey, rulesVersion);
            return true;
        }

        // ─── ساخت لیست رول ───
        public static List<NetFirewallRule> buildRules()
        {
            // For example, with both services installed, the MariaDB exe present and no FileZilla
            // exe, this yields three rules: the database port, the database program and the ftp
            // port.
            var rules = new List<NetFirewallRule>();

            if (NetServiceChecker.isInstalled(NetServiceChecker.mysqlServiceNames))
            {
                rules.Add(new NetFirewallRule { name = "amlak database", port = 3306 });
                string? mysqlExe = findProgram(mysqlPrograms);
                if (mysqlExe != null)
                    rules.Add(new NetFirewallRule { name = "amlak database server", program = mysqlExe });
            }

            if (NetServiceChecker.isInstalled(NetServiceChecker.ftpServiceNames))
            {
                rules.Add(new NetFirewallRule { name = "amlak ftp", port = 21 });
                string? ftpExe = findProgram(ftpPrograms);
                if (ftpExe != null)
                    rules.Add(new NetFirewallRule { name = "amlak ftp server", program = ftpExe });
            }

            return rules;
        }

        public static bool ensureApiPort(int port)
        {
            if (Environment.OSVersion.Version.Major < 6) return false;
            var rule = new NetFirewallRule { name = "amlak api", port = port };
            // Only the name "amlak api" is checked, so an existing rule with that name counts as
            // open whatever port it holds.
            if (isRuleOk(rule)) return true; // سریع بدون acommand
            setLabelProcess("در حال باز کردن پورت API روی فایروال");
            return fix(new List<NetFirewallRule> { rule });
        }

        protected static string? findProgram(string[] paths)
        {
            // Returns the first path that exists on disk, or null when none does.
            return paths.FirstOrDefault(File.Exists);
        }

        // ─── چک هر رول: COM اول، اگر خطا داد netsh ───
        public static bool isRuleOk(NetFirewallRule rule)
        {
            // Null means COM could not be used at all. A definite true or false from COM is final.
            bool? comResult = isRuleOkByCom(rule.name);
            if (comResult.HasValue)
                return comResult.Value;

            return isRuleOkByNetsh(rule.name);
        }

        // COM: سریع و بدون process spawn
        protected static bool? isRuleOkByCom(string name)
        {
            try
            {
                Type? t = Type.GetTypeFromProgID("HNetCfg.FwPolicy2");
                if (t == null) return null;
                dynamic? policy = Activator.CreateInstance(t);
                // Returns false, not null, so a failed activation does not fall back to netsh.
                if (policy == null) return false;
                dynamic? rule;
                try
                {
                    // Item throws when no rule has this name, and that case is treated as a
                    // missing rule.
                    rule = policy.Rules.Item(name);
                }
                catch (Exception)
                {
                    return false;
                }
                if (rule == null) return false;
                if (!(bool)rule.Enabled) return false;
                // In the firewall API, Action 1 is allow and Direction 1 is inbound, so the rule
                // must be an enabled inbound allow rule.
                return (int)rule.Action == 1 && (int)rule.Direction == 1;
            }
            catch (Exception)
            {
                // COM موجود نیست یا دسترسی نداره → REGISTRY_E_KEY_CANT_WRITE / UnauthorizedAccess
                // null برمی‌گردیم تا از netsh fallback استفاده بشه
                return null;
            }
        }

        protected static bool isRuleOkByNetsh(string name)
        {
            try
            {
                var p = new Process
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "netsh",
                        Arguments = $"advfirewall firewall show rule name=\"{name}\" dir=in",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true
                    }
                };

                p.Start();
                // Both streams are drained before WaitForExit so the child does not stall on a
                // full pipe. The exit code is 0 when an inbound rule with that name exists; its
                // action and enabled state are not checked.
                p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // ─── تنظیم فایروال با netsh (نیاز به ADMIN) ───
        public static bool fix(List<NetFirewallRule> rules)
        {
            var commands = new List<string>();

            // This removes every inbound rule bound to each program path, whatever its name. Each
            // distinct path is handled once.
            foreach (string path in rules.Where(x => x.isProgram).Select(x => x.program!).Distinct()) {
                commands.Add($"netsh advfirewall firewall delete rule name=all dir=in program=\"{path}\" >nul 2>&1");
            }

            foreach (NetFirewallRule rule in rules)
            {
                // Deleting by name before adding means a rerun replaces the rule instead of adding
                // a duplicate. Output is discarded because the delete fails when the rule does not
                // exist.
                commands.Add($"netsh advfirewall firewall delete rule name=\"{rule.name}\" >nul 2>&1");

                if (rule.isProgram)
                {
                    commands.Add($"netsh advfirewall firewall add rule name=\"{rule.name}\" dir=in action=allow enable=yes program=\"{rule.program}\"");
                }
                else
                {
                    commands.Add($"netsh advfirewall firewall add rule name=\"{rule.name}\" dir=in action=allow enable=yes protocol=TCP localport={rule.port}");
                }
            }

            // Joining with " & " runs every command even after one fails, and a single elevation
            // covers them all. run does not report command failures, so the re-check decides the
            // result.
            if (!run(string.Join(" & ", commands))) return false;
            return rules.All(isRuleOk);
        }

        // ─── اجرای هر دستور فقط یک بار با ADMIN ───
        protected static bool run(string command)
        {
            try
            {
                var si = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = "/C " + command,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                // When the process is not elevated, the runas verb with shell execute raises a UAC
                // prompt. A declined prompt throws, and the catch turns that into false.
                if (NetFtpMysql.IsRunningAsAdministrator())
                {
                    si.UseShellExecute = false;
                }
                else
                {
                    si.UseShellExecute = true;
                    si.Verb = "runas";
                }

                using Process? p = Process.Start(si);
                if (p == null) return false;
                // The 60-second wait's outcome is ignored: once the process has started, this
                // returns true.
                p.WaitForExit(60000);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected static void setLabelProcess(string message)
        {
            callbackProcess?.Invoke(message);
        }
    }
}
