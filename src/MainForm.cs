/*
 * Builds the diagnostic report from a small dialog. The click handler checks that at least one
 * format is chosen, then creates one FileInformationManager with both format flags. It fills the
 * report through WriteReport, shows any section errors, and then offers one save dialog per chosen
 * format. WriteReport runs a fixed, ordered list of section calls against that single report
 * object, so the report's content follows the list's order. The same report instance holds both
 * formats, and each is taken out afterwards with GetBytes. WriteReport is static and internal, and
 * the tests call it directly with their own report.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace CrmDiagTool2011
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            // Builds the two check boxes and the button, and wires the button's Click to
            // generateButton_Click; both check boxes start checked.
            InitializeComponent();
        }

        /// <summary>
        /// Writes every section of the report in order, with a main category header before each
        /// region. Some sections let their exceptions through; those are collected, and the
        /// sections after them are still written.
        /// </summary>
        internal static IList<Exception> WriteReport(FileInformationManager report)
        {
            // Header calls are wrapped in lambdas because they take an argument; the other entries
            // are method groups bound to this report. Each header sits just before its region's
            // sections, so moving an entry moves its output into another region.
            Action[] sections = new Action[]
            {
                () => report.WriteMainCategoryHeader("CRM Server"),
                report.WriteCrmSvcInformation,
                report.WriteCrmRegistryKeys,
                report.WriteCrmInstalledFiles,
                report.WriteCrmLogsAndTraceFiles,
                report.WriteCrmGacFiles,
                () => report.WriteMainCategoryHeader("System"),
                report.WriteServerHotfixRegistryKeys,
                report.WriteServerDotNetFrameworkInfo,
                report.WriteServerIPConfigSlashAll,
                report.WriteServerSystemInformation,
                report.WriteServerEnvironmentVariables,
                report.WriteServerTCPIPParametersKeys,
                report.WriteServerBootConfigurationDataInfo,
                () => report.WriteMainCategoryHeader("Active Directory"),
                report.WriteAdGroupsMembershipInfo,
                () => report.WriteMainCategoryHeader("SQL Server"),
                report.WriteSDKAllUsersInfo,
                report.WriteSDKAllPluginsInfo,
                report.WriteSQLServerInformation,
                report.WriteSQLDeploymentPropertiesTable,
                report.WriteSQLConfigSettingsTable,
                report.WriteSQLServerTable,
                report.WriteSQLBuildVersionTable,
                report.WriteOrganizationTable,
                report.WriteCRMOrgDbSQLInformation,
                () => report.WriteMainCategoryHeader("IIS"),
                report.WriteIisBindings,
                report.WriteIisAppPools,
                report.WriteIisAuthentications
            };

            // Exceptions are kept in section order; an empty list means every entry returned
            // normally.
            List<Exception> errors = new List<Exception>();
            foreach (Action section in sections)
            {
                // Each entry is isolated, headers included: a throw ends only that entry, and the
                // next one appends after whatever the failing one had already written.
                try
                {
                    section();
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }
            return errors;
        }

        private void generateButton_Click(object sender, EventArgs e)
        {
            // With neither format chosen there is nothing to save, so no report is built.
            if (!textReportCheckBox.Checked && !htmlReportCheckBox.Checked)
            {
                MessageBox.Show(this, "Choose a report format: text, HTML or both.", this.Text);
                return;
            }

            // One report object gathers both formats at once; each flag turns on one output.
            FileInformationManager report = new FileInformationManager(textReportCheckBox.Checked, htmlReportCheckBox.Checked);
            // Sections run synchronously on the UI thread, so the window stays under the wait
            // cursor and takes no input until all of them have returned.
            Cursor = Cursors.WaitCursor;
            IList<Exception> errors = WriteReport(report);
            Cursor = Cursors.Default;
            // Errors are shown before any save dialog, so the user knows the saved file may be
            // partial. With two failures, the box shows the lead sentence followed by each Message
            // on its own line.
            if (errors.Count > 0)
            {
                string messages = "These sections stopped with an error; the report keeps what was written before it:" +
                    Environment.NewLine + string.Join(Environment.NewLine, errors.Select(ex => ex.Message).ToArray());
                MessageBox.Show(this, messages, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Text is offered first, then HTML; cancelling one dialog skips only that format.
            if (textReportCheckBox.Checked)
            {
                SaveReport(report, true, "Text report (*.txt)|*.txt", "CrmDiagReport.txt");
            }
            if (htmlReportCheckBox.Checked)
            {
                SaveReport(report, false, "HTML report (*.htm)|*.htm", "CrmDiagReport.htm");
            }
        }

        /// <summary>
        /// Asks for a target path with the given filter and suggested name. On OK it writes one
        /// format: text set to true picks the text output, and false picks the HTML output.
        /// </summary>
        private void SaveReport(FileInformationManager report, bool text, string filter, string fileName)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = filter;
                dialog.FileName = fileName;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // WriteAllBytes replaces any existing file at the chosen path.
                    File.WriteAllBytes(dialog.FileName, report.GetBytes(text));
                }
            }
        }
    }
}
