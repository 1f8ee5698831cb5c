/*
 * Builds a diagnostic report for a CRM 2011 server as plain text, as an HTML table, or both,
 * gathering registry keys, folders and files, Windows services, system facts, Active Directory
 * groups, SQL query results and IIS settings. The constructor creates a StringBuilder and an
 * HtmlTable only for the formats requested and writes the title at once. Every later writer
 * appends to whichever buffer exists, checking the same two flags. The internal category writers
 * each start with a category header and pass their data through shared private writers such as
 * WritePair, WriteSimpleLine and the collection writers. Callers run the category writers in the
 * order the sections should appear, then call GetBytes to get the finished text or the HTML page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Web;
using System.Collections;
using Microsoft.Win32;
using System.Diagnostics;
using CrmDiagTool2011.Helpers;
using System.Data;
using System.Data.OleDb;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;

namespace CrmDiagTool2011
{
    /// <summary>
    /// An instance holds both output buffers for one report. Nothing here clears sb or table, so
    /// every call adds to the same report.
    /// </summary>
    class FileInformationManager
    {
        /// <summary>
        /// Every writer reads this flag before touching sb. Treat it as fixed after construction,
        /// because sb is created only when the constructor sees it set.
        /// </summary>
        public bool GenerateTextFile { get; set; }
        /// <summary>
        /// Every writer reads this flag before touching table. Like the text flag, it must not be
        /// switched on later, since table is created only in the constructor.
        /// </summary>
        public bool GenerateHtmlFile { get; set; }

        /// <summary>
        /// Text buffer, null when text output was not requested. Its headers and rule lines are
        /// laid out for an 80-column width.
        /// </summary>
        private StringBuilder sb;
        /// <summary>
        /// The single report table. Full-width rows use one cell with ColSpan 2, and pair rows hold
        /// a name cell and a value cell, so every row spans two columns.
        /// </summary>
        private HtmlTable table;

        /// <summary>
        /// Creates only the buffers for the requested formats. With both flags false the writers
        /// append nothing, although the category writers still query their helpers.
        /// </summary>
        public FileInformationManager(bool generateText, bool generateHtml)
        {
            GenerateTextFile = generateText;
            GenerateHtmlFile = generateHtml;

            if (GenerateTextFile)
            {
                this.sb = new StringBuilder();
            }

            if (GenerateHtmlFile)
            {
                this.table = new HtmlTable();
                this.table.CellSpacing = 0;
                this.table.CellPadding = 0;
                this.table.Style["border"] = "solid 1px #A5ACB5";
            }
            // Written here so the title is always the first content in both outputs, ahead of any
            // category a caller adds.
            WriteFileHeader();
        }

        //convert to bytearray of string (useful for export form a file)
        public byte[] GetBytes(bool text)
        {
            // With text true this returns the StringBuilder contents encoded as UTF-8. It needs
            // the text format to have been enabled, since sb is null otherwise.
            if (text)
            {
                return new UTF8Encoding(true).GetBytes(sb.ToString());
            }
            else
            {

                // The page template is an embedded resource. If it is not found the stream is
                // null, and the StreamReader constructor then throws ArgumentNullException.
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("CrmDiagTool2011.report.htm");

                // Disposing the reader also closes the resource stream it wraps.
                using (StreamReader sr = new StreamReader(stream))
                {
                    using (StringWriter writer = new StringWriter())
                    {
                        // The whole table is rendered to markup in one pass, so this belongs after
                        // all category writers have finished.
                        table.RenderControl(new HtmlTextWriter(writer));
                        string content = writer.ToString();
                        string report = sr.ReadToEnd();
                        // Replace, not string.Format, inserts the table: every literal "{0}" in
                        // the template is substituted, and any other braces, such as those in
                        // style rules, are left alone.
                        return new UTF8Encoding(true).GetBytes(report.Replace("{0}", content));
                    }
                }
            }
        }

        /// <summary>
        /// Escapes the XML special characters one after another and returns a new string, leaving
        /// the argument unchanged.
        /// </summary>
        private string ReplaceXmlChars(string text)
        {
            string str = text;
            // The ampersand must be escaped first. Otherwise the entities produced by the later
            // replacements would be escaped again, turning "<" into "&amp;lt;" instead of "&lt;".
            str = str.Replace("&", "&amp;");
            str = str.Replace("<", "&lt;");
            str = str.Replace(">", "&gt; ");
            str = str.Replace("\"", "&quot;");
            str = str.Replace("'", "&#39;");
            return str;
        }

        ///Check for a root installation,
        ///if it's not then CRM Web logged in from another rootPath 
        /// - you cannot DETECT the CRM ROOT MSCRMWebSiteInstallDir,
        ///so we have to manually have to add the list menu only in this case
        private bool IsWebSiteListNeeded()
        {
            // IndexOf with a string argument is case-sensitive, so a path that holds the folder
            // name in other casing, such as "crmweb", does not match.
            int crmWebIndex = RegistryHelper.MSCRMWebSiteInstallDir.IndexOf("CRMWeb");
            // Returns true only when the web site install directory does not contain the substring
            // "CRMWeb". WriteCrmInstalledFiles then scans that directory as well as the main
            // install directory.
            if (crmWebIndex == -1)
            {
                return true;
            }
            return false;
        }

        #region CRM Server SQL

        private string ToFullName(string value)
        {
            // Passes the value through unchanged, so the Name Format pair shows the raw stored
            // FullNameConventionCode.
            return value;
        }

        #region isv.config
        private string ToIsvClientList(string value)
        {
            // Maps codes "0" through "7" to name-order labels. Any other string, including null,
            // reaches default and is returned as it is.
            switch (value)
            {
                case "0":
                    return "Last Name, First Name";
                case "1":
                    return "First Name Last Name";
                case "2":
                    return "Last Name, First Name Middle Initial";
                case "3":
                    return "First Name Middle Initial Last Name";
                case "4":
                    return "Last Name, First Name Middle Name";
                case "5":
                    return "First Name Middle Name Last Name";
                case "6":
                    return "Last Name First Name";
                case "7":
                    return "Last NameFirst Name";
                default:
                    return value;
            }
        }
        #endregion

        private string ToCurrDisplay(string value)
        {
            // Two known codes map to labels. Anything else, including an empty string or null, is
            // returned unchanged.
            switch (value)
            {
                case "0":
                    return "Currency Symbol";
                case "1":
                    return "Currency Code";
                default:
                    return value;
            }
        }

        private string ToYesNo(string value)
        {
            try
            {
                // Any value other than exactly "0", including null, an empty string or "00",
                // reports Yes.
                if (value != "0")
                    return "Yes";
                else
                    return "No";
            }
            catch
            {
                return "<Invalid>";
            }

        }

        private string ToMin(string value)
        {
            try
            {
                // Convert.ToInt32 returns 0 for null, so a missing value shows 0. Text that is not
                // an integer, or that exceeds the Int32 range, throws, and the catch returns the
                // original text.
                int i = Convert.ToInt32(value);
                // Integer division by 60000 truncates: 300000 gives 5 and 90000 gives 1, never a
                // fraction.
                i = i / 60000;
                return i.ToString();
            }
            catch
            {
                return value;
            }
        }
        private string ToKB(string value)
        {
            try
            {
                // Null converts to 0. Non-numeric or out-of-range text throws, and the catch
                // returns it unchanged.
                int i = Convert.ToInt32(value);
                // Truncating division by 1024: 5242880 gives 5120, and anything under 1024 gives
                // 0.
                i = i / 1024;
                return i.ToString();
            }
            catch
            {
                return value;
            }
        }
        #endregion

        //=======================================================================
        #region File & Category & Header Writing
        //=======================================================================
        private void WriteFileHeader()
        {
            // Called only from the constructor. The text header carries the title and the
            // generation date, while the HTML header row carries the title alone.
            string title = "Microsoft Dynamics CRM 2011 Diagnostic File";
            //Write it page with center align
            if (GenerateTextFile)
            {
                // Rule lines are 80 '=' characters, the same width the centering arithmetic below
                // assumes.
                this.sb.AppendLine(string.Empty.PadLeft(80, '='));
                this.sb.AppendLine();
                // Centering: this title has 43 characters, so pad is (80 - 43) / 2 = 18, and
                // PadLeft to 61 adds exactly 18 leading spaces. An odd remainder is dropped, which
                // leaves the text half a column left of center.
                int pad = (80 - title.Length) / 2;
                this.sb.AppendLine(title.PadLeft(pad + title.Length, ' '));
                this.sb.AppendLine();
                // ToLongDateString follows the current culture, so the wording of the date depends
                // on the machine's regional settings.
                string generatedOn = "Generated on " + DateTime.Now.ToLongDateString();
                pad = (80 - generatedOn.Length) / 2;
                this.sb.AppendLine(generatedOn.PadLeft(pad + generatedOn.Length, ' '));
                this.sb.AppendLine();
                this.sb.AppendLine();
                this.sb.AppendLine(string.Empty.PadLeft(80, '='));
            }

            if (GenerateHtmlFile)
            {
                HtmlTableCell tc = new HtmlTableCell();
                tc.ColSpan = 2;
                //apply the css file
                tc.Attributes["class"] = "fileHeader";
                // The title is HTML-encoded before it goes into InnerHtml. Encoding of caller text
                // is the rule throughout this class; the only raw markup in the table is <br/> and
                // &nbsp; added by the writers themselves.
                tc.InnerHtml = HttpUtility.HtmlEncode(title);
                HtmlTableRow tr = new HtmlTableRow();
                tr.Cells.Add(tc);
                this.table.Rows.Add(tr);

            }
        }


        /// <summary>
        /// Differs from WriteCategoryHeader in its class name and in having no text counterpart:
        /// calling it leaves the text report unchanged.
        /// </summary>
        public void WriteMainCategoryHeader(string text)
        {
            if (GenerateHtmlFile)
            {
                HtmlTableCell tc = new HtmlTableCell();
                tc.ColSpan = 2;
                tc.Attributes["class"] = "mainCategoryHeader";
                tc.InnerHtml = HttpUtility.HtmlEncode(text);
                HtmlTableRow tr = new HtmlTableRow();
                tr.Cells.Add(tc);
                this.table.Rows.Add(tr);
            }
        }

        private void WriteCategoryHeader(string text)
        {
            if (GenerateTextFile)
            {
                this.sb.AppendLine(string.Empty.PadLeft(80, '='));
                // Uses the same centering as the file header. "CRM Registry Keys" has 17
                // characters, so pad is 31 and the line is 48 characters wide. For text longer
                // than 80 characters pad turns negative, but pad + Length still exceeds zero and
                // stays below Length, so PadLeft returns such text unpadded instead of throwing.
                int pad = (80 - text.Length) / 2;
                this.sb.AppendLine(text.PadLeft(pad + text.Length, ' '));
                this.sb.AppendLine(string.Empty.PadLeft(80, '='));
            }

            if (GenerateHtmlFile)
            {
                HtmlTableCell tc = new HtmlTableCell();
                tc.ColSpan = 2;
                tc.Attributes["class"] = "categoryHeader";
                tc.InnerHtml = HttpUtility.HtmlEncode(text);
                HtmlTableRow tr = new HtmlTableRow();
                tr.Cells.Add(tc);
                this.table.Rows.Add(tr);
            }
        }

        private void WriteHeader(string text)
        {
            if (GenerateTextFile)
            {
                // In text, group headers are marked with ">>" and a tab, unlike category headers,
                // which sit between rule lines.
                this.sb.AppendLine(">>\t" + text);
            }

            if (GenerateHtmlFile)
            {
                HtmlTableCell tc = new HtmlTableCell();
                tc.ColSpan = 2;
                tc.Attributes["class"] = "header";
                tc.InnerHtml = HttpUtility.HtmlEncode(text);
                HtmlTableRow tr = new HtmlTableRow();
                tr.Cells.Add(tc);
                this.table.Rows.Add(tr);
            }
        }

        private void WriteSimpleLine(string text, bool EncodeHtml)
        {
            if (GenerateTextFile)
            {
                // The text output takes the line exactly as given, at any length and with its
                // embedded line breaks.
                this.sb.AppendLine(text);
            }

            if (GenerateHtmlFile)
            {
                HtmlTableCell tc = new HtmlTableCell();
                tc.ColSpan = 2;
                // A null or empty line becomes a non-breaking space, so the blank row keeps its
                // height. Callers pass an empty string to write separator rows.
                if (string.IsNullOrEmpty(text))
                {
                    tc.InnerHtml = "&nbsp;";
                }
                else
                {
                    // Long HTML lines are cut into 200-character pieces joined by <br/>, and each
                    // piece is encoded separately. A 450-character line gives pieces of 200, 200
                    // and 50. A line of exactly 400 characters loops twice, leaves rest empty and
                    // ends with a trailing <br/>.
                    if (text.Length > 200)
                    {
                        string rest = text;
                        string piece = string.Empty;
                        while (rest.Length >= 200)
                        {
                            piece = rest.Substring(0, 200);
                            rest = rest.Remove(0, 200);
                            tc.InnerHtml = tc.InnerHtml + HttpUtility.HtmlEncode(piece) + "<br/>";
                        }
                        tc.InnerHtml = tc.InnerHtml + HttpUtility.HtmlEncode(rest);
                    }
                    else
                    {
                        // Formatting with "{0}" yields the text itself, which is then encoded.
                        tc.InnerHtml = HttpUtility.HtmlEncode(string.Format(CultureInfo.InvariantCulture, "{0}", text));
                    }
                }
                // HtmlEncode leaves carriage returns and line feeds untouched, so Windows line
                // breaks survive encoding and become <br/> here. This keeps multi-line command
                // output readable as separate lines in the HTML cell.
                if (tc.InnerHtml.Contains("\r\n"))
                {
                    tc.InnerHtml = tc.InnerHtml.Replace("\r\n", "<br/>");
                }
                HtmlTableRow tr = new HtmlTableRow();
                tr.Cells.Add(tc);
                this.table.Rows.Add(tr);
            }

        }

        //Write a 2 cols row lines
        private void WritePair(string name, object value)
        {
            // The value is formatted with the invariant culture in both outputs, so dates and
            // numbers look the same on every machine. A null value formats as an empty string. An
            // Exception value prints its full ToString text, including type, message and stack
            // trace.
            if (GenerateTextFile)
            {
                //align Right
                int pad = Math.Max(50 - name.Length, 1);
                // pad is 50 minus the name length, with a minimum of 1. "Computer Name" (13
                // characters) gets 37 spaces after the colon, so its value starts in column 52,
                // while any name of 49 or more characters gets a single space.
                string padding = new string(' ', pad);
                string str = string.Format(CultureInfo.InvariantCulture, "{0}:{1}{2}", name, padding, value);
                this.sb.AppendLine(str);
            }

            if (GenerateHtmlFile)
            {
                HtmlTableCell tc1 = new HtmlTableCell();
                // Name and value go into separate cells, so the HTML report needs none of the
                // space padding used in text.
                tc1.InnerHtml = HttpUtility.HtmlEncode(string.Format(CultureInfo.InvariantCulture, "{0}", name));

                HtmlTableCell tc2 = new HtmlTableCell();
                tc2.InnerHtml = HttpUtility.HtmlEncode(string.Format(CultureInfo.InvariantCulture, "{0}", value));

                HtmlTableRow tr = new HtmlTableRow();
                tr.Cells.Add(tc1);
                tr.Cells.Add(tc2);
                this.table.Rows.Add(tr);
            }
        }

        //write a pair data with a specific html padding
        private void WritePair(string name, object value, int htmlPadding)
        {
            // The text output is identical to the two-argument overload. htmlPadding only indents
            // the name cell in HTML, so nesting built with this overload, as in WriteDataTable,
            // shows only in the HTML report.
            if (GenerateTextFile)
            {
                //align Right
                int pad = Math.Max(50 - name.Length, 1);
                string padding = new string(' ', pad);
                string str = string.Format(CultureInfo.InvariantCulture, "{0}:{1}{2}", name, padding, value);
                this.sb.AppendLine(str);
            }

            if (GenerateHtmlFile)
            {
                HtmlTableCell tc1 = new HtmlTableCell();
                tc1.InnerHtml = HttpUtility.HtmlEncode(name);
                //apply the padding for display
                tc1.Style["padding-left"] = htmlPadding + "px";

                HtmlTableCell tc2 = new HtmlTableCell();
                tc2.InnerHtml = HttpUtility.HtmlEncode(string.Format(CultureInfo.InvariantCulture, "{0}", value));

                HtmlTableRow tr = new HtmlTableRow();
                tr.Cells.Add(tc1);
                tr.Cells.Add(tc2);
                this.table.Rows.Add(tr);
            }
        }
        #endregion
        //=======================================================================

        private void WriteSimpleCollection(IDictionary<string, string> dc, string strDisplay, int iPaddingOption)
        {
            // strDisplay is a composite format with {0} for the key and {1} for the value. The key
            // is first padded with dots to iPaddingOption characters, so "Name" with 10 becomes
            // "Name......", and longer keys are not cut. This formatting uses the current culture,
            // unlike WritePair. The HTML rows use neither strDisplay nor the padding and put key
            // and value in separate cells.
            if (GenerateTextFile)
            {
                foreach (KeyValuePair<string, string> kvp in dc)
                {
                    this.sb.AppendLine(string.Format(strDisplay, kvp.Key.PadRight(iPaddingOption, '.'), kvp.Value));
                }
            }

            if (GenerateHtmlFile)
            {
                foreach (KeyValuePair<string, string> kvp in dc)
                {
                    HtmlTableCell tc1 = new HtmlTableCell();
                    tc1.InnerHtml = HttpUtility.HtmlEncode(kvp.Key);

                    HtmlTableCell tc2 = new HtmlTableCell();
                    tc2.InnerHtml = HttpUtility.HtmlEncode(string.Format(CultureInfo.InvariantCulture, "{0}", kvp.Value));

                    HtmlTableRow tr = new HtmlTableRow();
                    tr.Cells.Add(tc1);
                    tr.Cells.Add(tc2);
                    this.table.Rows.Add(tr);
                }
            }
        }

        /// <summary>
        /// Writes one group per outer key: a header from WriteHeader in both outputs, then one row
        /// or line per inner pair in the dictionary's enumeration order. Only the text output gets
        /// a blank line after each group; HTML groups follow one another directly.
        /// </summary>
        private void WriteComplexCollection(string headerText, IDictionary<string, Dictionary<string, string>> collection, string strDisplay, int iPaddingOption)
        {
            //Main Loop contain Headers, for instance Organizations "myOrganizations"
            // for each "myOrganizations", you enter a dictionary..
            foreach (string groupName in collection.Keys)
            {
                //Organization
                WriteHeader(groupName);
                //organization dictionary
                if (GenerateHtmlFile)
                {
                    // The inner dictionary is looked up once per output, so with both formats
                    // enabled every pair is written twice, once to each buffer.
                    foreach (KeyValuePair<string, string> item in collection[groupName])
                    {
                        HtmlTableCell tc1 = new HtmlTableCell();
                        tc1.InnerHtml = HttpUtility.HtmlEncode(item.Key);

                        HtmlTableCell tc2 = new HtmlTableCell();
                        tc2.InnerHtml = HttpUtility.HtmlEncode(string.Format(CultureInfo.InvariantCulture, "{0}", item.Value));

                        HtmlTableRow tr = new HtmlTableRow();
                        tr.Cells.Add(tc1);
                        tr.Cells.Add(tc2);
                        this.table.Rows.Add(tr);
                    }
                }

                //Organization
                if (GenerateTextFile)
                {
                    foreach (KeyValuePair<string, string> item in collection[groupName])
                    {
                        this.sb.AppendLine(string.Format(strDisplay, item.Key.PadRight(iPaddingOption, '.'), item.Value));
                    }

                    this.sb.AppendLine(string.Empty);
                }
            }

        }

        /// <summary>
        /// In text, each key becomes one line of five values: the key padded to 10, array elements
        /// 0 to 2 padded with dots to 40, 17 and 5, then element 3 unpadded. Arrays shorter than
        /// four elements throw IndexOutOfRangeException there. HTML instead writes the key as a
        /// header and every element, however many there are, on its own row with an empty first
        /// cell, followed by a blank row.
        /// </summary>
        private void WriteArrayCollection(IDictionary<string, string[]> dc, string strDisplay)
        {
            if (GenerateTextFile)
            {
                foreach (KeyValuePair<string, string[]> kvp in dc)
                {
                    this.sb.AppendLine(string.Format(strDisplay, kvp.Key.PadRight(10, '.'), kvp.Value[0].PadRight(40, '.'), kvp.Value[1].PadRight(17, '.'), kvp.Value[2].PadRight(5, '.'), kvp.Value[3]));
                }
            }
            if (GenerateHtmlFile)
            {
                foreach (string key in dc.Keys)
                {
                    this.WriteHeader(key);
                    foreach (string element in dc[key])
                    {
                        HtmlTableCell tc1 = new HtmlTableCell();
                        tc1.InnerHtml = "&nbsp;";

                        HtmlTableCell tc2 = new HtmlTableCell();
                        tc2.InnerHtml = HttpUtility.HtmlEncode(string.Format(CultureInfo.InvariantCulture, "{0}", element));

                        HtmlTableRow tr = new HtmlTableRow();
                        tr.Cells.Add(tc1);
                        tr.Cells.Add(tc2);
                        this.table.Rows.Add(tr);
                    }
                    this.WriteSimpleLine(string.Empty, false);
                }
            }
        }


        //=======================================================================
        #region Registry Key
        //=======================================================================

        internal void WriteRegistryKey(RegistryKey regKey)
        {
            // OpenSubKey returns null for a missing path, so callers can pass its result straight
            // in and get no rows for an absent key.
            if (regKey == null)
            {
                return;
            }

            Dictionary<string, string> keysList = new Dictionary<string, string>();

            //Write RegistryKeys
            foreach (String keyName in regKey.GetValueNames())
            {
                // Each label joins the key's full path and the value name, as in KEY[Name], and
                // the unnamed default value gives empty brackets. Value names are unique within
                // one key, so each label is distinct and Add does not meet a duplicate.
                string valueLabel =
                        string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}[{1}]",
                        regKey.ToString(), keyName);
                // ToString on array values, such as multi-string or binary data, yields the
                // array's type name rather than its contents.
                keysList.Add(valueLabel, regKey.GetValue(keyName).ToString());
            }

            //display keys sorted
            List<string> sortedList = keysList.Keys.ToList();
            // The values of a key are written in sorted label order. Its subkeys follow after all
            // of its values, in the order GetSubKeyNames returns them.
            sortedList.Sort();
            foreach (string key in sortedList)
            {
                this.WritePair(key, keysList[key]);
            }

            //Explore SubKeys
            foreach (string subkeyName in regKey.GetSubKeyNames())
            {
                // The recursion walks the whole tree below the starting key, depth first. A subkey
                // the account may not read makes OpenSubKey throw, which ends the walk and is
                // reported by the calling category writer. A subkey that no longer exists comes
                // back null and is skipped.
                RegistryKey subKey = regKey.OpenSubKey(subkeyName);
                try
                {
                    WriteRegistryKey(subKey);
                }
                finally
                {
                    // Each subkey is closed after its branch is written, even when that branch
                    // throws, so open handles never exceed the depth of the current path.
                    if (subKey != null)
                        subKey.Dispose();
                }
            }
        }

        #endregion
        #region Directory
        //=======================================================================


        internal void WriteFiles(DirectoryInfo directoryInfo, string filter, bool writeContent, bool includeSubDir, bool displayDirInfo)
        {

            //exit if the directory doesn't exist
            if (!directoryInfo.Exists)
                return;

            //recursive method ...

            if (includeSubDir)
            {
                // Subdirectories are written before this directory's own label and files, so the
                // deepest folders appear first and the starting folder comes last. An access error
                // from GetDirectories is not caught here and ends the whole walk, which the caller
                // reports as an error pair.
                foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
                {
                    WriteFiles(subDirectoryInfo, filter, writeContent, includeSubDir, displayDirInfo);
                }
            }

            if (displayDirInfo)
            {
                if (GenerateTextFile)
                {
                    // The text label is padded with dots to line up with the 50-column name width.
                    // The HTML label needs no padding. Each label goes to its own output only.
                    this.sb.AppendLine("[>ROOT Directory currently scanned...............]: " + directoryInfo.FullName);
                }

                if (GenerateHtmlFile)
                {
                    // The label goes in the first cell and the folder path in the second, the same
                    // layout as a WritePair row.
                    HtmlTableRow tr = new HtmlTableRow();
                    tr.Cells.Add(new HtmlTableCell { InnerHtml = HttpUtility.HtmlEncode(">ROOT Directory currently scanned") });
                    tr.Cells.Add(new HtmlTableCell { InnerHtml = HttpUtility.HtmlEncode(directoryInfo.FullName) });
                    this.table.Rows.Add(tr);
                }
            }

            // GetFiles lists every file, and the filter is applied in code as a case-insensitive
            // prefix of the file name only, not the path. With "Microsoft.Crm." a file named
            // microsoft.crm.x.dll passes and other.dll does not. A null or empty filter keeps
            // every file.
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                string path = fileInfo.FullName;

                if (string.IsNullOrEmpty(filter) ||
                    fileInfo.Name.StartsWith(filter, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // Any exception while building this row is swallowed. The file then gets
                        // no pair row, though its contents may still be written below.
                        FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(path);

                        // Invariant formatting fixes the layout of the Modified date. A file
                        // without version data formats its FileVersion as an empty string.
                        string value =
                           string.Format(System.Globalization.CultureInfo.InvariantCulture,
                               "Version:{0} Length:{1} Modified:{2} Patched:{3} Language:{4}",
                               versionInfo.FileVersion,
                               fileInfo.Length,
                               fileInfo.LastWriteTime,
                               versionInfo.IsPatched,
                               versionInfo.Language);

                        // The full path is the name, so a path of 49 or more characters gets the
                        // one-space minimum before the value in text.
                        this.WritePair(path, value);
                    }
                    catch { }

                    if (writeContent)
                    {
                        // The HTML report never includes file contents, only a placeholder row, which
                        // the text report does not get.
                        if (GenerateHtmlFile)
                        {
                            HtmlTableRow tr = new HtmlTableRow();
                            tr.Cells.Add(new HtmlTableCell { InnerHtml = HttpUtility.HtmlEncode("Content of files not displayed in HTML report") });
                            tr.Cells.Add(new HtmlTableCell());
                            this.table.Rows.Add(tr);
                        }

                        //StandardRead failed due to platform tracing
                        if (GenerateTextFile)
                        {
                            try
                            {
                                // The file is decoded as ASCII, so bytes above 127 show up as
                                // question marks. ReadAllText fails when another process holds the
                                // file open for writing without sharing, as the existing comment
                                // notes for platform tracing, which leads to the fallback below.
                                string contents = File.ReadAllText(fileInfo.FullName, Encoding.ASCII);

                                this.sb.AppendLine(contents);
                            }
                            catch (Exception ex)
                            {
                                //allow shared reading for platform tracing.
                                try
                                {
                                    // This error goes through WritePair, so it also reaches the
                                    // HTML report, even though HTML shows no file contents.
                                    WritePair("Error", ex);
                                    this.sb.AppendLine("---------The end of this file will probably not be displayed Please STOP Platform tracing and try generate the report once again.---------");
                                    this.sb.AppendLine("----------------------------------Begin Read----------------------------------");
                                    // FileShare.ReadWrite lets the open succeed while another
                                    // process keeps writing. Lines are read until Peek reports the
                                    // end, so the copy holds only what was written up to that
                                    // moment.
                                    StreamReader sr = new StreamReader(File.Open(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.ASCII);
                                    while (sr.Peek() > -1)
                                    {
                                        this.sb.AppendLine(sr.ReadLine());
                                    }
                                    sr.Close();
                                    this.sb.AppendLine("----------------------------------End Read----------------------------------");
                                }
                                catch (Exception ex1)
                                {
                                    // If the shared open fails too, a second error pair is written
                                    // and the loop continues with the next file.
                                    WritePair("Error", ex1);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes a header, the name, the logon identity and the status for four CRM services in a
        /// fixed order, with blank rows between them. A single try covers all four, so the first
        /// helper that throws drops the later services and adds one error pair.
        /// </summary>
        internal void WriteCrmSvcInformation()
        {
            WriteCategoryHeader("CRM Windows Services");
            try
            {
                WriteHeader(RegistryHelper.MSCRMAsyncSvcDisplayName);
                WritePair("Name", Utilities.MSCRMAsyncSvcName);
                WritePair("Identity", RegistryHelper.MSCRMAsyncSvcLogonInfo);
                WritePair("Status", ProcessHelper.MSCRMAsyncSvcStatus);
                WriteSimpleLine("", false);
                WriteHeader(RegistryHelper.MSCRMAsyncSvcMaintDisplayName);
                WritePair("Name", Utilities.MSCRMAsyncMaintSvcName);
                WritePair("Identity", RegistryHelper.MSCRMAsyncSvcMaintLogonInfo);
                WritePair("Status", ProcessHelper.MSCRMAsyncMaintSvcStatus);
                WriteSimpleLine(string.Empty, false);
                WriteHeader(RegistryHelper.MSCRMSandBoxSvcDisplayName);
                WritePair("Name", Utilities.MSCRMSandBoxSvcName);
                WritePair("Identity", RegistryHelper.MSCRMSandBoxSvcLogonInfo);
                WritePair("Status", ProcessHelper.MSCRMSandboxSvcStatus);
                WriteSimpleLine(string.Empty, false);
                WriteHeader(RegistryHelper.MSCRMUnzipSvcDisplayName);
                WritePair("Name", Utilities.MSCRMUnzipSvcName);
                WritePair("Identity", RegistryHelper.MSCRMUnzipSvcLogonInfo);
                WritePair("Status", ProcessHelper.MSCRMUnzipSvcStatus);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteCrmRegistryKeys()
        {
            // < Writing Report key > CRM Registry Keys
            WriteCategoryHeader("CRM Registry Keys");
            try
            {
                // When the key is absent OpenSubKey returns null. using accepts null, and
                // WriteRegistryKey returns at once, so the category shows only its header.
                using (Microsoft.Win32.RegistryKey regKeyCRM = Registry.LocalMachine.OpenSubKey(Utilities.ServerRegKeyPath))
                {
                    WriteRegistryKey(regKeyCRM);
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteCrmInstalledFiles()
        {
            // < Writing Report key > CRM Installed FIles
            WriteCategoryHeader("CRM Installed Files");
            // Both scans recurse into subfolders, write folder labels and leave out file contents.
            // A null or empty MSCRMInstallDir makes the DirectoryInfo constructor throw, and the
            // catch then writes an error instead of any file rows.
            try
            {
                //check empty var, because sometimes file are not installed bad intall,uninstall
                WriteFiles(new DirectoryInfo(RegistryHelper.MSCRMInstallDir), null, false, true, true);

                // if virtual dir, then the report will aggregate webfolder files in the same list

                if (IsWebSiteListNeeded())
                {
                    // This separator goes to the text report only. In HTML the web site files
                    // follow the install files directly, marked only by their folder label rows.
                    if (GenerateTextFile)
                    {
                        this.sb.AppendLine("----------------CRM Web Installed Files----------------");
                    }
                    WriteFiles(new DirectoryInfo(RegistryHelper.MSCRMWebSiteInstallDir), null, false, true, true);
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteCrmLogsAndTraceFiles()
        {
            // < Writing Report key > CRM Logs & Platform Traces
            WriteCategoryHeader("CRM Logs & Platform Traces");
            // Both log folders are read without subfolders and with contents, so every file
            // directly inside them is copied into the text report, while HTML gets a placeholder
            // row per file. ApplicationData resolves for the account running this code, so the UI
            // logs are only that user's.
            try
            {
                //Platform Logs
                DirectoryInfo TraceLogs = new DirectoryInfo(Path.Combine(RegistryHelper.MSCRMInstallDir, "Trace"));
                WriteFiles(TraceLogs, null, true, false, true);

                //UI Logs
                DirectoryInfo UILogs = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Microsoft\MSCRM\Logs"));
                WriteFiles(UILogs, null, true, false, true);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }
        internal void WriteCrmGacFiles()
        {
            // < Writing Report key > CRM GAC FIles
            WriteCategoryHeader("CRM GAC Files");
            // The Windows folder is taken as the parent of the system directory, so
            // C:\Windows\System32 leads to C:\Windows\assembly. Subfolders are walked, files are
            // kept by name prefix and no folder label rows are written.
            try
            {
                //fetch the parent type, normally it is system32 but if C: drive is full, it can be installed to another back-up drive in this case env var % won't match
                string systemDirRoot = new DirectoryInfo(Environment.SystemDirectory).Parent.FullName;
                DirectoryInfo gacdirinfo = new DirectoryInfo(System.IO.Path.Combine(systemDirRoot, @"assembly"));
                //Exclude non-crm assembly by specifying CRM namespace convention as search filter
                WriteFiles(gacdirinfo, "Microsoft.Crm.", false, true, false);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }
        #endregion
        #region WMI/ System Informations
        //=======================================================================

        internal void WriteServerHotfixRegistryKeys()
        {
            // < Writing Report key > CRM Hotfixes Information
            WriteCategoryHeader("CRM Server Hotfix(es) Installed");
            // Uses the same pattern as the CRM registry keys: an absent hive gives a category
            // header with no rows.
            try
            {
                using (Microsoft.Win32.RegistryKey regKeyHF = Registry.LocalMachine.OpenSubKey(Utilities.ServerHotfixHive))
                {
                    WriteRegistryKey(regKeyHF);
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteServerDotNetFrameworkInfo()
        {
            // No catch here: an exception from the helper property reaches the caller, and the
            // category keeps only its header.
            WriteCategoryHeader(".Net Framework Information");
            // The helper's text is written as a single line, and its Windows line breaks become
            // <br/> in HTML.
            WriteSimpleLine(ProcessHelper.AspNetVersionsInstalled, false);
        }

        internal void WriteServerIPConfigSlashAll()
        {
            //IPCONFIG /ALL
            WriteCategoryHeader("IPCONFIG /ALL");
            try
            {
                // Long command output goes through WriteSimpleLine, which splits HTML lines at 200
                // characters and turns Windows line breaks into <br/>.
                WriteSimpleLine(ProcessHelper.IPConfigSlashAll, false);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteServerSystemInformation()
        {
            //System Information
            WriteCategoryHeader("System Information");
            try
            {
                MemoryStatus memStatus = new MemoryStatus();
                // The native call fills memStatus, so it must run before the memory pairs below
                // read its fields.
                NativeMethods.GlobalMemoryStatusEx(memStatus);

                WritePair("Date", DateTime.Now);
                WritePair("Computer Name", SystemInformation.ComputerName);
                WritePair("Computer System Product Name", WMIHelper.ComputerSystemProductName);
                WritePair("Mother Board Manufacturer", WMIHelper.MotherBoardManufacturer);
                WritePair("Is it a DC", WMIHelper.IsDomainControler);
                WritePair("Domain Name", SystemInformation.UserDomainName);
                WritePair("User Domain Name", Environment.UserDomainName);
                WritePair("User Name", Environment.UserName);
                WritePair("Operating System Version", Environment.OSVersion);
                WritePair("Operating System Language", WMIHelper.OSLanguage);
                WritePair(".NET Framework", Environment.Version);
                WritePair("Processor Count", Environment.ProcessorCount);
                WritePair("Processor Speed (MHz)", SystemHealth.ProcessorSpeed);
                WritePair("System Directory", Environment.SystemDirectory);
                WritePair("Application Data Directory", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                WritePair("Program Files Directory", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
                WritePair("Connected", WMIHelper.Network);
                WritePair("Boot Mode", SystemInformation.BootMode);
                WritePair("Battery Charge", SystemInformation.PowerStatus.BatteryChargeStatus);
                WritePair("Battery Life %", SystemInformation.PowerStatus.BatteryLifePercent);
                WritePair("Power Status", SystemInformation.PowerStatus.PowerLineStatus);
                WritePair("Monitor Height", SystemInformation.PrimaryMonitorSize.Height);
                WritePair("Monitor Width", SystemInformation.PrimaryMonitorSize.Width);
                WritePair("Terminal Server Session", SystemInformation.TerminalServerSession);
                WritePair("Memory Load %", memStatus.dwMemoryLoad);
                // Byte counts are divided by 1048576 (1024 × 1024) before the cast to int, so
                // 17179869184 bytes shows as 16384 megabytes, truncated toward zero.
                WritePair("Total Physical Memory (Megs)", (int)(memStatus.ullTotalPhys / 1048576));
                WritePair("Total Virtual Memory (Megs)", (int)(memStatus.ullTotalVirtual / 1048576));
                WritePair("Available Virtual Memory (Megs)", (int)(memStatus.ullAvailVirtual / 1048576));

                // The drive entries follow as pairs named by drive root, such as C:\, each with
                // the helper's free-space value.
                WriteSimpleLine("Free Disk Space (Megs):", false);
                foreach (string logicalDrive in Environment.GetLogicalDrives())
                {
                    WritePair(logicalDrive, SystemHealth.GetFreeDiskSpace(logicalDrive));
                }

                // Name resolution can throw. The pairs already written then stay in the report,
                // followed by the error pair, with no aliases or addresses.
                string hostName = System.Net.Dns.GetHostName();
                WritePair("Host Name", hostName);
                System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(hostName);

                // An empty Aliases array writes no Alias rows. Every resolved address, IPv4 or
                // IPv6, gets its own IP Address row.
                foreach (string hostAlias in host.Aliases)
                {
                    WritePair("Alias", hostAlias);
                }
                foreach (System.Net.IPAddress ip in host.AddressList)
                {
                    WritePair("IP Address", ip.ToString());
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteServerEnvironmentVariables()
        {
            // < Writing Report key > CRM Environment Variables
            WriteCategoryHeader("Environment Variables");
            try
            {
                // GetEnvironmentVariables returns a Hashtable, so the variables appear in no
                // guaranteed order.
                foreach (DictionaryEntry de in Environment.GetEnvironmentVariables())
                {
                    // WritePair encodes its value for HTML and pads it for text. In HTML only,
                    // semicolon-separated values such as PATH then get a line break per part.
                    WritePair(de.Key.ToString(), de.Value.ToString());
                    if (GenerateHtmlFile)
                    {
                        // This replaces the value cell of the row WritePair just added, so it
                        // relies on WritePair adding exactly one two-cell row. Each part is
                        // encoded separately: "C:\A;C:\B" becomes "C:\A<br/>C:\B", and a trailing
                        // semicolon leaves an empty last part, which ends the cell with <br/>.
                        this.table.Rows[this.table.Rows.Count - 1].Cells[1].InnerHtml = string.Join("<br/>", de.Value.ToString().Split(';').Select(part => HttpUtility.HtmlEncode(part)));
                    }
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteServerTCPIPParametersKeys()
        {
            // < Writing Report key > < END > TCP/IP Parameters Keys
            WriteCategoryHeader("TCP/IP Parameters Registry Keys");
            try
            {
                // An absent key writes no rows, as in the other registry categories.
                using (Microsoft.Win32.RegistryKey regKeyTCPIP = Registry.LocalMachine.OpenSubKey(Utilities.TCPIPParametersKey))
                {
                    WriteRegistryKey(regKeyTCPIP);
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteServerBootConfigurationDataInfo()
        {
            //Boot Configuration Data
            try
            {
                WriteCategoryHeader("Boot Configuration Data");
                try
                {
                    // The helper's output is written as a single line and is broken at its Windows
                    // line breaks in HTML.
                    WriteSimpleLine(ProcessHelper.BootConfigurationData, false);
                }
                catch (Exception ex)
                {
                    WritePair("Error", ex);
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }
        #endregion
        //=======================================================================
        #region Active Directory

        /// <summary>
        /// Fetch Information from Active Directory Assuming that we are working with Windows Server 2008 
        /// and have AD management Tools installed,
        /// </summary>
        internal void WriteAdGroupsMembershipInfo()
        {
            WriteCategoryHeader("Active Directory Groups");
            // The four groups are written in a fixed order. Each set of helper properties is
            // evaluated as arguments before WriteAdOneADGroupInfo runs, so an exception there
            // bypasses that method's catch and lands here, dropping the remaining groups. Failures
            // while writing one group stay within that group.
            try
            {
                //Add CRM ADGroups
                WriteAdOneADGroupInfo(Utilities.DisplayADPrivUserGroupProperty, ADHelper.PrivUserGroupDN, ADHelper.PrivUserGroupMembership);
                WriteAdOneADGroupInfo(Utilities.DisplayADPrivReportingGroupProperty, ADHelper.PrivReportingGroupDN, ADHelper.PrivReportingGroupMemberShip);
                WriteAdOneADGroupInfo(Utilities.DisplayADSQLAccessGroupProperty, ADHelper.SQLAccessGroupDN, ADHelper.SQLAccessGroupMemberShip);
                WriteAdOneADGroupInfo(Utilities.DisplayADReportingGroupProperty, ADHelper.ReportingGroupDN, ADHelper.ReportingGroupMemberShip);

            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteAdOneADGroupInfo(string ADGroupDisplayString, IDictionary<string, string> ADGroupDN, IDictionary<string, string> ADGroupMembers)
        {
            try
            {
                // ADGroupDN must contain the key "distinguishedName". Without it the lookup throws
                // KeyNotFoundException and this group gets only an error pair. The DN becomes the
                // group header, followed by member pairs formatted with ADGroupDisplayString and
                // keys dotted out to 33 characters in text.
                WriteHeader(ADGroupDN["distinguishedName"]);
                WriteSimpleCollection(ADGroupMembers, ADGroupDisplayString, 33);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }
        #endregion
        //=======================================================================
        #region MSCRM SQL Server Tables

        internal void WriteSDKAllUsersInfo()
        {
            // < Writing Report key > < START > Users Informations
            WriteCategoryHeader("Users Information");
            try
            {
                // Organizations follow the key order of the connection string dictionary, each
                // with a header, its user pairs and a blank row. The catch sits outside the loop,
                // so one failing organization ends the category and later organizations are not
                // written.
                foreach (string org in OLEDBHelper.OrganizationDatabaseConnectionString.Keys)
                {
                    WriteHeader(org);
                    WriteSimpleCollection(OLEDBHelper.GetOrganizationUsersDictionnary(org), Utilities.DisplayWMIProperties, 40);
                    WriteSimpleLine(string.Empty, false);
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }
        internal void WriteSDKAllPluginsInfo()
        {
            // < Writing Report key > < START > Custom Plugin Information
            WriteCategoryHeader("Custom Plugins");
            try
            {
                // Uses the same per-organization layout as the users category, with plugin rows
                // laid out by WriteDataTable. A failure likewise stops the loop for all later
                // organizations.
                foreach (string org in OLEDBHelper.OrganizationDatabaseConnectionString.Keys)
                {
                    WriteHeader(org);

                    DataTable dt = OLEDBHelper.GetOrganizationPluginsDictionnary(org);

                    WriteDataTable(dt, Utilities.DisplayWMIProperties, 40);

                    WriteSimpleLine(string.Empty, false);
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        /// <summary>
        /// Rows are expected to be ordered by assembly, then plugin name, then entity code. Each of
        /// these is written only when it differs from the previous row or its parent is new, which
        /// forms a tree indented by 10, 20, 30 and 40 pixels in HTML.
        /// </summary>
        private void WriteDataTable(DataTable dataTable, string strDisplay, int iPaddingOption)
        {
            // These three hold the previous row's value at each level and start empty, so the
            // first row writes its assembly block. DBNull converts to an empty string, so a first
            // row with no assembly name matches the start value and gets no Assembly block.
            string assemblyname = string.Empty;
            string name = string.Empty;
            string primaryobjecttypecode = string.Empty;

            foreach (DataRow row in dataTable.Rows)
            {
                if (row["assemblyname"].ToString() != assemblyname)
                {
                    assemblyname = row["assemblyname"].ToString();
                    // Resetting the lower levels forces them to print again under a new parent. If
                    // assembly A ends with plugin P and assembly B also starts with P, the Name
                    // row for P still appears under B.
                    name = string.Empty;
                    primaryobjecttypecode = string.Empty;

                    WritePair("Assembly", assemblyname);
                    // Every column read here must exist in the table. A missing column name makes
                    // the DataRow indexer throw ArgumentException, and the caller writes an error
                    // pair.
                    WritePair("sourcetype", row["sourcetypename"].ToString(), 10);
                    WritePair("isworkflowactivity", row["isworkflowactivityname"].ToString(), 10);
                    WritePair("version", row["version"].ToString(), 10);
                }

                if (row["name"].ToString() != name)
                {
                    name = row["name"].ToString();
                    primaryobjecttypecode = string.Empty;
                    WritePair("Name", name, 10);
                }

                if (row["primaryobjecttypecode"].ToString() != primaryobjecttypecode)
                {
                    primaryobjecttypecode = row["primaryobjecttypecode"].ToString();
                    WritePair("Entity Type Code", primaryobjecttypecode, 20);
                }

                // Step details are written for every row, so each table row yields at least five
                // pairs, indented 30 and 40 pixels in HTML.
                WritePair("Name", row["stepname"].ToString(), 30);
                WritePair("Message", row["sdkmessageidname"].ToString(), 40);
                WritePair("Stage", row["stage"].ToString(), 40);
                WritePair("Mode", row["modename"].ToString(), 40);
                WritePair("Supported Deployment", row["supporteddeploymentname"].ToString(), 40);
            }
        }

        internal void WriteSQLServerInformation()
        {
            try
            {
                // < Writing Report key > < START > SQL Server Information
                WriteCategoryHeader("SQL Server General Information");


                // Every query uses the configuration database connection. The first one that
                // throws stops the rest and adds one error pair labelled "Error " with a trailing
                // space.
                WritePair("SQL Server Name", OLEDBHelper.DBReadOne(OLEDBHelper.ConfigurationDataBaseConnection, Utilities.SQLQ_SQLSERVERNAME));
                WritePair("SQL Server Language", OLEDBHelper.DBReadOne(OLEDBHelper.ConfigurationDataBaseConnection, Utilities.SQLQ_SQLSERVERLANGUAGE));
                WritePair("SQL Server Default Collation", OLEDBHelper.DBReadOne(OLEDBHelper.ConfigurationDataBaseConnection, Utilities.SQLQ_SQLSERVERCOLLATION));
                WritePair("SQL Server Version", OLEDBHelper.DBReadOne(OLEDBHelper.ConfigurationDataBaseConnection, Utilities.SQLQ_SQLSERVERVERSION));
                WritePair("SQL Server Level", OLEDBHelper.DBReadOne(OLEDBHelper.ConfigurationDataBaseConnection, Utilities.SQLQ_SQLSERVERSPLEVEL));
                WritePair("SQL Server Cluster?", OLEDBHelper.DBReadOne(OLEDBHelper.ConfigurationDataBaseConnection, Utilities.SQLQ_SQLSERVERISCLUSTER));
                WritePair("SQL Server Max Degree Of Parallelism (run_value)", OLEDBHelper.DBReadOne(OLEDBHelper.ConfigurationDataBaseConnection, Utilities.SQLQ_SQLSERVERMAXDEGREEOFPARALLELISM, 4));

            }
            catch (Exception ex)
            {
                WritePair("Error ", ex);
            }
        }

        internal void WriteSQLDeploymentPropertiesTable()
        {
            // < Writing Report key > < START > CRM SQL DeploymentProperties Table Informations
            WriteCategoryHeader("SQL: DeploymentProperties Table Information [MSCRM_CONFIG]");
            try
            {
                // The dictionary pairs are written with their keys dotted out to 40 characters in
                // text. An exception from the helper leaves only the header and an error pair.
                WriteSimpleCollection(OLEDBHelper.GetDeploymentPropertiesDictionnary(), Utilities.DisplayWMIProperties, 40);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteSQLConfigSettingsTable()
        {
            // < Writing Report key > < START > CRM SQL ConfigSettings Table Informations
            WriteCategoryHeader("SQL: ConfigSettings Table Information [MSCRM_CONFIG]");
            try
            {
                // Uses the same layout as the DeploymentProperties category, for the
                // ConfigSettings dictionary.
                WriteSimpleCollection(OLEDBHelper.GetConfigSettingsDictionnary(), Utilities.DisplayWMIProperties, 40);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteSQLServerTable()
        {
            // < Writing Report key > SQL: Server Table Information [MSCRM_CONFIG]
            WriteCategoryHeader("SQL: Server Table Information [MSCRM_CONFIG]");
            // Each server becomes a header with its own property rows, through
            // WriteComplexCollection.
            try
            {
                //complex will display several OrgNames.. with dictionnaries inside
                WriteComplexCollection("Server Name", OLEDBHelper.GetServerDictionnary(), Utilities.DisplayWMIProperties, 40);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }
        internal void WriteSQLBuildVersionTable()
        {
            // < Writing Report key > < START > CRM SQL Build Version Table Informations
            WriteCategoryHeader("SQL: BuildVersion Table Information");
            try
            {
                // Organizations are visited in the key order of the connection string dictionary,
                // each followed by a blank row. A failure ends the loop for all later
                // organizations.
                foreach (string org in OLEDBHelper.OrganizationDatabaseConnectionString.Keys)
                {
                    WriteHeader(org);
                    WriteSimpleCollection(OLEDBHelper.GetBuildVersionDictionnary(org), Utilities.DisplayWMIProperties, 40);
                    WriteSimpleLine(string.Empty, false);
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        internal void WriteOrganizationTable()
        {
            //complex will display several OrgNames.. with dictionnaries inside
            // < Writing Report key > SQL: Organization Table Informations <START> 
            WriteCategoryHeader("SQL: Organization Table Information [MSCRM_CONFIG]");
            try
            {
                // Each organization in the configuration database becomes one group of property
                // pairs under its own header.
                WriteComplexCollection("Organization Name", OLEDBHelper.GetOrganizationDictionnary(), Utilities.DisplayWMIProperties, 40);
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }

        //Collects SQL Organization Base table information (SQL connection)
        internal void WriteCRMOrgDbSQLInformation()
        {
            WriteCategoryHeader("CRM Organization SQL Information");
            try
            {
                //for each Organization connection string...
                foreach (string org in OLEDBHelper.OrganizationDatabaseConnectionString.Keys)
                {
                    WriteHeader(org); //Org Name
                    // Every value below is looked up by a fixed key. One missing key throws
                    // KeyNotFoundException, which the catch outside the loop turns into a single
                    // error pair, ending this organization and all later ones.
                    IDictionary<string, string> dc = OLEDBHelper.GetOrganizationBaseDictionnary(org);//Get The OLEDB dictionnary
                    //Display SQLQueries for this Organization
                    //System Settings -> General
                    WriteSimpleLine("[System Setting -> General Tab]", false);
                    //Set the Fullname format	FullNameConventionCode
                    WriteSimpleLine("Set the full-name format", false);
                    WritePair("Name Format", ToFullName(dc["FullNameConventionCode"]));
                    //Set the precision of the default currency	PricingDecimalPrecision
                    WriteSimpleLine("Set the currency precision that is used for pricing throughout the system", false);
                    WritePair("Pricing Decimal Precision", dc["PricingDecimalPrecision"]);
                    //Share records with previous owner	ShareToPreviousOwnerOnAssign
                    WriteSimpleLine("Set whether entities are shared with the original owner", false);
                    WritePair("Share reassigned entities with original owner", ToYesNo(dc["ShareToPreviousOwnerOnAssign"]));
                    //Block attachments with these extensions
                    WriteSimpleLine("Set blocked file extensions for attachments", false);
                    // The blocked extension list is written as one line, which is split into
                    // 200-character pieces in HTML.
                    WriteSimpleLine(dc["BlockedAttachments"], false);
                    //Display currencies by using
                    WriteSimpleLine("Set the currency display option", false);
                    WritePair("Display currencies by using", ToCurrDisplay(dc["CurrencyDisplayOption"]));
                    WriteSimpleLine("", false);

                    //System Settings->E-Mail
                    WriteSimpleLine("[System Setting -> E-Mail Tab]", false);
                    //Prefix TrackingPrefix
                    //Track e-mails sent between CRM users as two activities	IgnoreInternalEmail
                    WriteSimpleLine("Configure e-Mail correlation", false);
                    WritePair("Prefix", dc["TrackingPrefix"]);
                    //Deployment base tracking number = TrackingTokenIdBase 
                    WritePair("Deployment base tracking number", dc["TrackingTokenIdBase"]);
                    WritePair("Number of digits for user numbers", dc["TrackingTokenIdDigits"]);
                    //TrackingTokenIdDigits  MaximumTrackingNumber
                    WritePair("Number of digits for incremental message counter", dc["MaximumTrackingNumber"].Length);
                    // The preview is assembled from zero runs. A TrackingTokenIdDigits of "3"
                    // gives "000". A MaximumTrackingNumber of "9999" is four characters long,
                    // which gives three zeros. With the prefix "CRM:" the preview becomes "CRM:" +
                    // "000" + "1" + "000" + "1" = "CRM:00010001".
                    string organizationTracking = new string('0', Convert.ToInt32(dc["TrackingTokenIdDigits"]));
                    // An empty MaximumTrackingNumber makes the count -1, which throws
                    // ArgumentOutOfRangeException. A non-numeric TrackingTokenIdDigits throws
                    // FormatException on the line above. Either one ends the category through the
                    // outer catch.
                    string messageCounter = new string('0', dc["MaximumTrackingNumber"].Length - 1);
                    // TrimEnd drops any trailing semicolons from the stored prefix before the
                    // digits are appended.
                    WritePair("Tracking token preview", dc["TrackingPrefix"].TrimEnd(';') + organizationTracking + "1" + messageCounter + "1");
                    WriteSimpleLine("Set tracking options for e-mails between CRM users", false);
                    WritePair("Track e-mails sent between CRM users as two activities", ToYesNo(dc["IgnoreInternalEmail"]));
                    WriteSimpleLine("Set E-mail form options", false);
                    WritePair("Use secure frames to restrict e-mail message content", ToYesNo(dc["RenderSecureIFrameForEmail"]));
                    WritePair("Allow messages with unresolved e-mail recipients to be sent", ToYesNo(dc["AllowUnresolvedPartiesOnEmailSend"]));
                    WriteSimpleLine("Set file size limit for attachments", false);
                    // Shown through ToKB, so the stored value is divided by 1024 and truncated.
                    WritePair("Maximum file size (in kilobytes)", ToKB(dc["MaxUploadFileSize"]));
                    WriteSimpleLine("", false);
                    //system settings->Marketing
                    WriteSimpleLine("[System Setting -> Marketing Tab]", false);
                    WriteSimpleLine("Set wether direct e-mail through mail merge is enabled in campaigns", false);
                    WritePair("Enable Direct E-mail via Mail Merge", ToYesNo(dc["AllowMarketingEmailExecution"]));
                    WriteSimpleLine("Set wether campaign responses are created for incoming campaign activity e-mail (Available only if E-mail tracking is enabled)", false);
                    WritePair("Create campaign responses for incoming e-mail", ToYesNo(dc["AllowAutoResponseCreation"]));
                    WriteSimpleLine("Set the auto-unsuscribe options (Available only if E-mail tracking is enabled", false);
                    WritePair("Set \"Do Not Send Marketing Material\" option when unsubscribe e-mail is received", ToYesNo(dc["AllowAutoUnsubscribe"]));
                    WritePair("Send acknowledgement to customers when they unsuscribe", ToYesNo(dc["AllowAutoUnsubscribeAcknowledgement"]));
                    WritePair("Template for Acknowledgement E-mail", dc["AcknowledgementTemplateId"]);
                    WriteSimpleLine("", false);

                    //system settingsc-> Customization
                    WriteSimpleLine("[System Setting -> Customization Tab]", false);
                    WriteSimpleLine("Set the schema-name prefix to use for custom entities and attributes.", false);
                    WritePair("Prefix", dc["SchemaNamePrefix"]);
                    // The preview only appends "_entity" to the stored prefix.
                    WritePair("Schema Name Preview", dc["SchemaNamePrefix"] + "_entity");
                    WriteSimpleLine("Custom Menus and Toolbars", false);
                    WriteSimpleLine("Select the clients that will display custom buttons and menu items configured in ISV.Config.", false);
                    WriteSimpleLine("Show custom menus and toolbars in these clients: [Outlook Laptop Client|Outlook Workstation Client|Web Client]", false);
                    // ISVIntegrationCode values "0" to "7" are shown as labels by ToIsvClientList,
                    // and any other value appears raw.
                    WritePair("Custom Menus and Toolbars", ToIsvClientList(dc["ISVIntegrationCode"]));
                    WriteSimpleLine("Application Mode", false);
                    WriteSimpleLine("Choose whether Microsoft CRM should display browser address, tool or menu bars. When Application Mode is on these areas of the browser will be hidden", false);
                    WritePair("Application Mode", ToYesNo(dc["IsAppMode"]));
                    WriteSimpleLine("", false);
                    //system settingsc-> outlook
                    WriteSimpleLine("[System Setting -> Outlook Tab]", false);
                    WriteSimpleLine("Set e-mail promotion options for Microsoft Dynamics CRM client for Outlook", false);
                    // This stored count goes through ToYesNo, so any value other than "0" reads
                    // Yes.
                    WritePair("Perform checks as new e-mail is received", ToYesNo(dc["TagMaxAggressiveCycles"]));
                    // Polling periods go through ToMin: a stored 300000 shows as 5, and a
                    // non-numeric value is shown as stored.
                    WritePair("Promote incoming e-mail every", ToMin(dc["TagPollingPeriod"]));
                    WritePair("Send pending CRM e-mail every", ToMin(dc["EmailSendPollingPeriod"]));
                    WriteSimpleLine("Set wether users can schedule synchronization in the Microsoft Dynamics CRM client for Outlook", false);
                    WritePair("Users can schedule synchronization", ToYesNo(dc["AllowOutlookScheduledSyncs"]));
                    WritePair("Minimum Time between synchronizations", ToMin(dc["MinOutlookSyncInterval"]));
                    WriteSimpleLine("Set wether users can update their local data in the background in Microsoft Dynamics CRM client for Outlook", false);
                    WritePair("Users can schedule background local data synchronization", ToYesNo(dc["AllowOfflineScheduledSyncs"]));
                    WritePair("Minimum Time between local data synchronizations", ToMin(dc["MinOfflineSyncInterval"]));
                    WriteSimpleLine("Set schedule for address book synchronization in Microsoft Dynamics CRM client for Outlook", false);
                    WritePair("Users can schedule background address book synchronization", ToYesNo(dc["AllowAddressBookSyncs"]));
                    WritePair("Minimum Time between address book synchronizations", ToMin(dc["MinAddressBookSyncInterval"]));
                }
            }
            catch (Exception ex)
            {
                WritePair("Error", ex);
            }
        }
        #endregion
        //=======================================================================
        #region IIS
        //=======================================================================

        internal void WriteIisBindings()
        {
            WriteCategoryHeader("Bindings Information of All Web Sites");
            //each binding array holds 0-site name,1-IP,2-port,3-host header
            IDictionary<string, Dictionary<string, string>> collection = new Dictionary<string, Dictionary<string, string>>();
            // Each site's array supplies the group name from element 0 and three pairs from
            // elements 1 to 3. An array with fewer than four elements throws
            // IndexOutOfRangeException, and two entries with the same element 0 make Add throw
            // ArgumentException. This method has no catch, so either error reaches the caller
            // after the category header is already written.
            foreach (string webSite in IISHelper.GetCrmWebSrvBindings4AllWebSites.Keys)
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();

                headers.Add("IP Address", IISHelper.GetCrmWebSrvBindings4AllWebSites[webSite][1]);
                headers.Add("Port", IISHelper.GetCrmWebSrvBindings4AllWebSites[webSite][2]);
                headers.Add("Host header", IISHelper.GetCrmWebSrvBindings4AllWebSites[webSite][3]);
                collection.Add(IISHelper.GetCrmWebSrvBindings4AllWebSites[webSite][0], headers);
            }
            // Padding 0 leaves the keys unpadded in text, so only the format string separates each
            // key from its value.
            WriteComplexCollection("WebSite", collection, Utilities.DisplayWMIProperties, 0);
        }

        internal void WriteIisAppPools()
        {
            WriteCategoryHeader("Application Pools List and Identity Information");
            // No catch here: a failure while building the app pool collection reaches the caller.
            // Keys are dotted out to 40 characters in text.
            WriteSimpleCollection(IISHelper.GetCrmWebSrvAppPoolsListCollection, Utilities.DisplayAppPoolCollection, 40);
        }

        internal void WriteIisAuthentications()
        {
            WriteCategoryHeader("Microsoft CRM 2011 Web Site Information");
            try
            {
                // Each pair is labelled with the site's metabase path and a property name in
                // brackets. The root, image folder and static folder labels extend that path with
                // their own suffixes.
                WritePair(RegistryHelper.MSCRMWebSiteMetabasePath_ADSIFormat + " [" + Utilities.IISPROP_NTAuthenticationProviders + "]", IISHelper.CrmWebSiteNTAutenticationProviders);
                string rootPath = RegistryHelper.MSCRMWebSiteMetabasePath_ADSIFormat + Utilities.IISPATH_RootMetabasePath;
                WritePair(rootPath + " [" + Utilities.IISPROP_AuthFlags + "]", IISHelper.CrmWebSiteRootAuthflagsTEXT);
                string imgsFolderPath = RegistryHelper.MSCRMWebSiteMetabasePath_ADSIFormat + Utilities.IISPATH_ImgsVDirMetabasePath;
                WritePair(imgsFolderPath + " [" + Utilities.IISPROP_AuthFlags + "]", IISHelper.CrmWebSiteImgsFolderAuthFlagsTEXT);
                string staticFolderPath = RegistryHelper.MSCRMWebSiteMetabasePath_ADSIFormat + Utilities.IISPATH_StaticVDirMetabasePath;
                WritePair(staticFolderPath + " [" + Utilities.IISPROP_AuthFlags + "]", IISHelper.CrmWebSiteStaticFolderAuthFlagsTEXT);
            }
            catch (Exception ex)
            {
                // Only the exception message is written here, under the label "Error :", not the
                // full exception text used by the other categories.
                WritePair("Error :", ex.Message);
            }
        }
        #endregion
        //=======================================================================
    }
}
