/*
 * Tests the CRM server and system sections one at a time against an install built by
 * CrmServerFixture. The fixture creates registry values under the server key, the four service
 * keys, and a temporary folder holding a bin file, a trace log and a web page. xUnit builds the
 * fixture once for the class and disposes of it after the last test. Tests that alter the registry
 * or the folder put the values back themselves, so later tests see the fixture as it was built.
 * Programs the sections start are found through the stubs folder that TestEnvironment puts first
 * on PATH.
 */
using System;
using System.IO;
using System.Net;
using CrmDiagTool2011.Helpers;
using Xunit;

namespace CrmDiagTool2011.Tests
{
    /// <summary>
    /// A CRM server's registry keys, service keys and install folder, made in Mono's registry and
    /// a temporary folder, and removed afterwards.
    /// </summary>
    public sealed class CrmServerFixture : IDisposable
    {
        /// <summary>
        /// A fresh folder per fixture; the N format gives 32 hex digits without hyphens, so
        /// separate runs never share a folder.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "crmdiag-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// This one array drives both the service keys made here and the ones removed in Dispose,
        /// which keeps the two in step.
        /// </summary>
        public readonly string[] Services = { Utilities.MSCRMAsyncSvcName, Utilities.MSCRMAsyncMaintSvcName, Utilities.MSCRMSandBoxSvcName, Utilities.MSCRMUnzipSvcName };

        public CrmServerFixture()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Server", "bin"));
            Directory.CreateDirectory(Path.Combine(Root, "Server", "Trace"));
            Directory.CreateDirectory(Path.Combine(Root, "Web"));
            // The six-byte content is what the installed-files test checks as Length:6.
            File.WriteAllText(Path.Combine(Root, "Server", "bin", "Microsoft.Crm.Platform.Server.dll"), "server");
            // Holds the line that the logs test expects in the text output and must not find in
            // the HTML output.
            File.WriteAllText(Path.Combine(Root, "Server", "Trace", "CRMAPP01-Platform.log"), "Crm Exception: Message: trace line");
            File.WriteAllText(Path.Combine(Root, "Web", "default.aspx"), "web");
            // The install dir points at Server, whose bin and Trace folders hold the files above;
            // the web path is a sibling folder outside Server.
            TestEnvironment.SetValue(Utilities.ServerRegKeyPath, "CRM_Server_InstallDir", Path.Combine(Root, "Server"));
            TestEnvironment.SetValue(Utilities.ServerRegKeyPath, "WebSitePath", Path.Combine(Root, "Web"));
            foreach (string service in Services)
            {
                // Each service key gets a display name, which the section prints in its >> header,
                // and an account, which it prints as Identity.
                TestEnvironment.SetValue(Utilities.ServicesRegKeyPath + @"\" + service, "DisplayName", "Display " + service);
                TestEnvironment.SetValue(Utilities.ServicesRegKeyPath + @"\" + service, "ObjectName", @"NT AUTHORITY\NetworkService");
            }
        }

        public void Dispose()
        {
            // DeleteSubKeyTree with false ignores keys that are missing.
            TestEnvironment.DeleteKey(Utilities.ServerRegKeyPath);
            foreach (string service in Services)
            {
                TestEnvironment.DeleteKey(Utilities.ServicesRegKeyPath + @"\" + service);
            }
            // Deletes the whole temporary tree recursively.
            Directory.Delete(Root, true);
        }
    }

    public class ServerSectionTests : IClassFixture<CrmServerFixture>
    {
        /// <summary>
        /// Kept only for Root, which is used to build expected paths.
        /// </summary>
        private readonly CrmServerFixture server;

        public ServerSectionTests(CrmServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void CrmServices_ShowDisplayNameIdentityAndStatusFromSc()
        {
            // Runs only the services section; each service's status line is expected to read
            // STOPPED.
            string text = TestEnvironment.Text(report => report.WriteCrmSvcInformation());

            // "Name" has 4 characters, so it is padded with 46 spaces to 50; Identity (8) gets 42
            // spaces and Status (6) gets 44.
            Assert.Contains(">>\tDisplay MSCRMAsyncService$maintenance" + Environment.NewLine + "Name:" + new string(' ', 46) + "MSCRMAsyncService$maintenance", text);
            Assert.Contains("Identity:" + new string(' ', 42) + @"NT AUTHORITY\NetworkService", text);
            Assert.Contains("Status:" + new string(' ', 44) + "STOPPED", text);
            // No Error row means all four service keys were found.
            Assert.DoesNotContain("Error", text);
        }

        [Fact]
        public void CrmRegistryKeys_ListEveryValueWithItsKeyPath()
        {
            string text = TestEnvironment.Text(report => report.WriteCrmRegistryKeys());

            // Compared ignoring case; each value is shown as the key path, the value name in
            // brackets, and then a colon.
            Assert.Contains(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MSCRM[CRM_Server_InstallDir]:", text, StringComparison.OrdinalIgnoreCase);
            Assert.Contains(Path.Combine(server.Root, "Web"), text);
        }

        [Fact]
        public void InstalledFiles_ListWebFilesOnTheirOwnOnlyWhenTheWebPathLacksCrmWeb()
        {
            string separate = TestEnvironment.Text(report => report.WriteCrmInstalledFiles());
            // Moves the web path under Server\CRMWeb, where the section is expected to skip the
            // separate web listing. The path is restored at once, so later tests see the fixture's
            // value.
            TestEnvironment.SetValue(Utilities.ServerRegKeyPath, "WebSitePath", Path.Combine(server.Root, "Server", "CRMWeb"));
            string inside = TestEnvironment.Text(report => report.WriteCrmInstalledFiles());
            TestEnvironment.SetValue(Utilities.ServerRegKeyPath, "WebSitePath", Path.Combine(server.Root, "Web"));

            // Each file is listed as its full path and a colon, followed by details such as
            // Length:6 for the six-byte dll.
            Assert.Contains(Path.Combine(server.Root, "Server", "bin", "Microsoft.Crm.Platform.Server.dll") + ":", separate);
            Assert.Contains("Length:6 ", separate);
            Assert.Contains("----------------CRM Web Installed Files----------------", separate);
            Assert.Contains(Path.Combine(server.Root, "Web", "default.aspx"), separate);
            Assert.DoesNotContain("CRM Web Installed Files", inside);
            Assert.DoesNotContain("default.aspx", inside);
        }

        [Fact]
        public void LogsAndTraces_ShowContentInText_AndAPlaceholderInHtml()
        {
            string text = TestEnvironment.Text(report => report.WriteCrmLogsAndTraceFiles());
            // The same section runs in both formats: file names appear in each, but trace content
            // appears only in text.
            string html = TestEnvironment.Html(report => report.WriteCrmLogsAndTraceFiles());

            Assert.Contains("Crm Exception: Message: trace line", text);
            Assert.Contains("CRMAPP01-Platform.log", html);
            Assert.Contains("<td>Content of files not displayed in HTML report</td>", html);
            Assert.DoesNotContain("trace line", html);
        }

        [Fact]
        public void FilesFilter_IsACaseInsensitiveNamePrefix()
        {
            // An upper-case file name shows that the prefix match ignores case; the file is
            // removed before asserting, so the fixture folder is left unchanged.
            File.WriteAllText(Path.Combine(server.Root, "Web", "MICROSOFT.CRM.Sdk.dll"), "sdk");
            // Scans Root with the prefix microsoft.crm.; the two expected files sit in different
            // subfolders, Web and Server\bin, so the scan must descend into subdirectories.
            string text = TestEnvironment.Text(report => report.WriteFiles(new DirectoryInfo(server.Root), "microsoft.crm.", false, true, false));
            File.Delete(Path.Combine(server.Root, "Web", "MICROSOFT.CRM.Sdk.dll"));

            Assert.Contains("MICROSOFT.CRM.Sdk.dll", text);
            Assert.Contains("Microsoft.Crm.Platform.Server.dll", text);
            Assert.DoesNotContain("default.aspx", text);
            Assert.DoesNotContain("ROOT Directory", text);
        }

        [Fact]
        public void MissingServiceKeyOrInstallFolder_EndsInTheSectionsErrorRow_AndTheReportGoesOn()
        {
            string unzipKey = Utilities.ServicesRegKeyPath + @"\" + Utilities.MSCRMUnzipSvcName;
            // Removes the unzip service key and the install dir value, runs the full report, and
            // restores both before any assert, so a failing assert can't leave the fixture broken
            // for later tests.
            TestEnvironment.DeleteKey(unzipKey);
            TestEnvironment.DeleteValue(Utilities.ServerRegKeyPath, "CRM_Server_InstallDir");
            string text = TestEnvironment.Text(report => MainForm.WriteReport(report));
            TestEnvironment.SetValue(Utilities.ServerRegKeyPath, "CRM_Server_InstallDir", Path.Combine(server.Root, "Server"));
            TestEnvironment.SetValue(unzipKey, "DisplayName", "Display " + Utilities.MSCRMUnzipSvcName);
            TestEnvironment.SetValue(unzipKey, "ObjectName", @"NT AUTHORITY\NetworkService");

            // Starts from the sandbox service's header; the unzip service comes next, and its
            // missing key is expected to show as the Error row after the sandbox status.
            string services = text.Substring(text.IndexOf(">>\tDisplay MSCRMSandboxService"));
            Assert.StartsWith("Error:", services.Substring(services.IndexOf("STOPPED") + 9));
            string files = text.Substring(text.IndexOf("CRM Installed Files"));
            // Without an install dir, the installed-files section is expected to end in an Error
            // row before CRM Logs starts.
            Assert.Contains("Error:", files.Substring(0, files.IndexOf("CRM Logs")));
            // Later parts still run: the registry section lists WebSitePath, and the System
            // region's IPCONFIG /ALL follows.
            Assert.Contains("[WebSitePath]:", text);
            Assert.Contains("IPCONFIG /ALL", text);
        }

        [Fact]
        public void IPConfig_ShowsThisHostAndItsInterfaces()
        {
            string text = TestEnvironment.Text(report => report.WriteServerIPConfigSlashAll());

            // The host name line must carry this machine's own name, and the loopback interface
            // must be listed.
            Assert.Contains("Host Name . . . . . . . . . . . . : " + Dns.GetHostName(), text);
            Assert.Contains("IPv4 Address. . . . . . . . . . . : 127.0.0.1", text);
        }

        [Fact]
        public void EnvironmentVariables_AreListed_WithSemicolonsSplitInHtml()
        {
            // Set at process level, so the section reads it; clearing it with null afterwards
            // deletes it.
            Environment.SetEnvironmentVariable("CRMDIAG_TEST_LIST", "first;second");
            string text = TestEnvironment.Text(report => report.WriteServerEnvironmentVariables());
            string html = TestEnvironment.Html(report => report.WriteServerEnvironmentVariables());
            Environment.SetEnvironmentVariable("CRMDIAG_TEST_LIST", null);

            // In text, the 17-character name and its colon are followed by 33 spaces and then the
            // raw value. In HTML there is one row whose value cell breaks at each semicolon.
            Assert.Contains("CRMDIAG_TEST_LIST:" + new string(' ', 33) + "first;second", text);
            Assert.Contains("<td>CRMDIAG_TEST_LIST</td><td>first<br/>second</td>", html);
        }

        [Fact]
        public void BootConfigurationData_ShowsTheRunningBootEntry()
        {
            string text = TestEnvironment.Text(report => report.WriteServerBootConfigurationDataInfo());

            Assert.Contains("identifier              {current}", text);
            // The entry must contain the kernel command line from /proc/cmdline, so this test
            // needs a system that has that file, such as Linux.
            Assert.Contains(File.ReadAllText("/proc/cmdline").Trim(), text);
        }
    }
}
