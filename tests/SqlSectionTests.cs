/*
 * Tests the SQL Server sections against a server process that SqlServerFixture starts and loads
 * from stubs/data. The fixture picks a free loopback port and rewrites the data files so every
 * connection string points at that port. It then adds an extra organization, starts
 * stubs/sqlserver.py with the port and data folder, and waits for it to report that it is
 * listening. Finally it stores a configdb connection string under the CRM server key. The tests
 * compare the sections' text output with rows built by Row and Pair, which produce the two padded
 * layouts the tests expect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CrmDiagTool2011.Helpers;
using Xunit;

namespace CrmDiagTool2011.Tests
{
    /// <summary>
    /// The SQL Server stand-in on a free loopback port, loaded with a copy of stubs/data whose
    /// Organization rows point at that port, plus an organization whose database is missing.
    /// configdb in Mono's registry points at it.
    /// </summary>
    public sealed class SqlServerFixture : IDisposable
    {
        /// <summary>
        /// Unique per fixture; Dispose removes it together with its contents.
        /// </summary>
        private readonly string data = Path.Combine(Path.GetTempPath(), "crmdiag-sql-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;

        public SqlServerFixture()
        {
            // Port 0 lets the OS choose a free port; the listener is stopped at once so the server
            // process can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Directory.CreateDirectory(data);
            foreach (string file in Directory.GetFiles(Path.Combine(TestEnvironment.RepositoryRoot, "stubs", "data"), "*.sql"))
            {
                File.WriteAllText(Path.Combine(data, Path.GetFileName(file)), File.ReadAllText(file).Replace("127.0.0.1,1433", "127.0.0.1," + port));
            }
            // This row gives the organization sections a second entry, and
            // FailingOrganization_EndsInTheErrorRow expects a login failure for user zeta on it.
            File.AppendAllText(Path.Combine(data, "MSCRM_CONFIG.sql"), "INSERT INTO Organization (UniqueName, ConnectionString) VALUES ('Zeta', " +
                "'Provider=SQLOLEDB;Data Source=127.0.0.1," + port + ";Initial Catalog=Zeta_MSCRM;User ID=zeta;Password=CrmReport2011');");

            // python3 gets the script path, the port and the data folder; the paths are quoted so
            // any spaces in them survive.
            ProcessStartInfo startInfo = new ProcessStartInfo("python3", "\"" + Path.Combine(TestEnvironment.RepositoryRoot, "stubs", "sqlserver.py") + "\" " + port + " \"" + data + "\"");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            server = Process.Start(startInfo);
            // ReadLine blocks until the server prints its first line, so no test connects before
            // the server listens; any other first line fails the fixture.
            Assert.StartsWith("listening", server.StandardOutput.ReadLine());
            // configdb is the connection string for the MSCRM_CONFIG database, on the same port.
            TestEnvironment.SetValue(Utilities.ServerRegKeyPath, "configdb",
                "Data Source=127.0.0.1," + port + ";Initial Catalog=MSCRM_CONFIG;User ID=crmreport;Password=CrmReport2011");
        }

        public void Dispose()
        {
            // Removes the whole server key, configdb included.
            TestEnvironment.DeleteKey(Utilities.ServerRegKeyPath);
            // Kill is followed by WaitForExit, so the process has ended before its data folder is
            // deleted.
            server.Kill();
            server.WaitForExit();
            Directory.Delete(data, true);
        }
    }

    public class SqlSectionTests : IClassFixture<SqlServerFixture>
    {
        /// <summary>
        /// Taking the fixture makes xUnit start the server once before this class's tests and stop
        /// it after the last one.
        /// </summary>
        public SqlSectionTests(SqlServerFixture sqlServer)
        {
        }

        /// <summary>
        /// Dotted layout: the key is padded with dots to 40 characters, then ": " follows. For
        /// example, Row("Major", "5") gives Major, 35 dots and ": 5".
        /// </summary>
        private static string Row(string key, string value)
        {
            return key.PadRight(40, '.') + ": " + value;
        }

        /// <summary>
        /// Spaced layout: the name, a colon, then spaces so the value starts 51 characters in. At
        /// least one space is kept, so the 54-character two-activities label gets just one.
        /// </summary>
        private static string Pair(string name, string value)
        {
            return name + ":" + new string(' ', Math.Max(50 - name.Length, 1)) + value;
        }

        [Fact]
        public void Users_AreListedForEachOrganization()
        {
            string text = TestEnvironment.Text(report => report.WriteSDKAllUsersInfo());

            // Each organization's users follow its >> header as Row pairs of domain account and
            // name.
            Assert.Contains(">>\tContoso" + Environment.NewLine + Row(@"CONTOSO\administrator", "Administrator"), text);
            Assert.Contains(Row(@"CONTOSO\jsmith", "John Smith"), text);
        }

        [Fact]
        public void CustomPlugins_AreWrittenAsATree_WithEachAssemblyAndPluginOnce()
        {
            string text = TestEnvironment.Text(report => report.WriteSDKAllPluginsInfo());
            // Keeps only the first organization's part, up to the Zeta header.
            string contoso = text.Substring(0, text.IndexOf(">>\tZeta"));

            // Exactly one Assembly line: the assembly is written once even though it holds two
            // plugin types and several steps.
            Assert.Single(contoso.Split('\n'), line => line.StartsWith("Assembly:"));
            // The tree order is: assembly fields, then each plugin type's Name and Entity Type
            // Code, then each step's Name, Message, Stage, Mode and Supported Deployment, with the
            // next step following directly.
            Assert.Contains(Pair("Assembly", "Contoso.Plugins") + Environment.NewLine + Pair("sourcetype", "Database") + Environment.NewLine +
                Pair("isworkflowactivity", "No") + Environment.NewLine + Pair("version", "1.0.0.0") + Environment.NewLine +
                Pair("Name", "Contoso.Plugins.AccountNumber") + Environment.NewLine + Pair("Entity Type Code", "account") + Environment.NewLine +
                Pair("Name", "AccountNumber: Create of account") + Environment.NewLine + Pair("Message", "Create") + Environment.NewLine +
                Pair("Stage", "20") + Environment.NewLine + Pair("Mode", "Synchronous") + Environment.NewLine +
                Pair("Supported Deployment", "Server Only") + Environment.NewLine + Pair("Name", "AccountNumber: Update of account"), contoso);
            // The plugin type's name is written once, not once per step.
            Assert.Single(contoso.Split('\n'), line => line.Contains("Contoso.Plugins.AccountNumber"));
            Assert.Contains(Pair("Name", "Contoso.Plugins.ContactAudit") + Environment.NewLine + Pair("Entity Type Code", "contact"), contoso);
            // Built-in assemblies are left out; only custom ones are listed.
            Assert.DoesNotContain("Microsoft.Crm.ObjectModel", contoso);
        }

        [Fact]
        public void SqlServerInformation_ComesFromTheServer()
        {
            string text = TestEnvironment.Text(report => report.WriteSQLServerInformation());

            Assert.Contains(Pair("SQL Server Name", "CRMSQL01"), text);
            Assert.Contains(Pair("SQL Server Default Collation", "Latin1_General_CI_AI"), text);
            Assert.Contains(Pair("SQL Server Cluster?", "0"), text);
            // These values come from the server's replies, built from the data loaded from
            // stubs/data.
            Assert.Contains(Pair("SQL Server Max Degree Of Parallelism (run_value)", "4"), text);
        }

        [Fact]
        public void DeploymentProperties_ShowEachPropertysValue()
        {
            string text = TestEnvironment.Text(report => report.WriteSQLDeploymentPropertiesTable());

            Assert.Contains(Row("ADRootDomainScope", "DC=contoso,DC=local"), text);
            Assert.Contains(Row("AggregateQueryRecordLimit", "50000"), text);
        }

        [Fact]
        public void ConfigSettings_ShowEachColumn()
        {
            string text = TestEnvironment.Text(report => report.WriteSQLConfigSettingsTable());

            Assert.Contains(Row("AsyncItemsInMemoryHigh", "2000"), text);
        }

        [Fact]
        public void ServerTable_GroupsColumnsUnderEachServer()
        {
            string text = TestEnvironment.Text(report => report.WriteSQLServerTable());

            Assert.Contains(">>\tCRMAPP01", text);
            Assert.Contains(Row("Version", "5.0.9690.1992"), text);
        }

        [Fact]
        public void BuildVersion_IsShownForEachOrganization()
        {
            string text = TestEnvironment.Text(report => report.WriteSQLBuildVersionTable());

            Assert.Contains(">>\tContoso" + Environment.NewLine + Row("Major", "5"), text);
            Assert.Contains(Row("Build", "9690"), text);
        }

        [Fact]
        public void OrganizationTable_GroupsColumnsUnderEachOrganization()
        {
            string text = TestEnvironment.Text(report => report.WriteOrganizationTable());

            Assert.Contains(">>\tContoso", text);
            Assert.Contains(Row("DatabaseName", "Contoso_MSCRM"), text);
        }

        [Fact]
        public void OrganizationSettings_ShowTrackingPreview_AndYesNoMinutesKilobytesAndCodeLabels()
        {
            // Raw settings are expected as readable values: Yes/No for flags, plain numbers for
            // minutes and kilobytes, and names for coded choices such as Currency Code.
            string text = TestEnvironment.Text(report => report.WriteCRMOrgDbSQLInformation());

            Assert.Contains(Pair("Tracking token preview", "CRM:000010001"), text);
            // This 48-character name gets 2 padding spaces from Pair.
            Assert.Contains(Pair("Number of digits for incremental message counter", "4"), text);
            Assert.Contains(Pair("Share reassigned entities with original owner", "No"), text);
            Assert.Contains(Pair("Track e-mails sent between CRM users as two activities", "Yes"), text);
            Assert.Contains(Pair("Promote incoming e-mail every", "15"), text);
            Assert.Contains(Pair("Send pending CRM e-mail every", "1"), text);
            Assert.Contains(Pair("Maximum file size (in kilobytes)", "5120"), text);
            Assert.Contains(Pair("Display currencies by using", "Currency Code"), text);
            Assert.Contains(Pair("Custom Menus and Toolbars", "First Name Middle Initial Last Name"), text);
            Assert.Contains(Pair("Schema Name Preview", "new_entity"), text);
        }

        [Fact]
        public void FailingOrganization_EndsInTheErrorRow()
        {
            // The Zeta organization's login is rejected by the server, so its part is expected to
            // hold only the Error row.
            string text = TestEnvironment.Text(report => report.WriteCRMOrgDbSQLInformation());

            string zeta = text.Substring(text.IndexOf(">>\tZeta"));
            // The line right after the Zeta header must begin with Error:, so nothing was written
            // for that organization before the failure.
            Assert.StartsWith("Error:", zeta.Substring(zeta.IndexOf(Environment.NewLine) + Environment.NewLine.Length));
            // The Error row carries the server's login failure message.
            Assert.Contains("Login failed for user 'zeta'", zeta);
        }
    }
}
