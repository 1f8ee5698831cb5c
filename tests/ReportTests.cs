/*
 * Checks the report's overall layout. It runs MainForm.WriteReport through TestEnvironment into
 * text or HTML and matches fixed landmarks. It also drives the private WriteSimpleLine by
 * reflection to pin down its HTML escaping and line splitting. No fixture is used, so only parts
 * that don't depend on registry or SQL input are asserted.
 */
using System;
using System.Reflection;
using Xunit;

namespace CrmDiagTool2011.Tests
{
    public class ReportTests
    {
        [Fact]
        public void TextReport_StartsWithCentredTitle_AndCentresEachCategoryBetweenRules()
        {
            // Whole report in text form; sections that throw are caught inside WriteReport, so the
            // call returns normally.
            string text = TestEnvironment.Text(report => MainForm.WriteReport(report));
            // Splitting on NewLine with empty entries kept means blank lines keep their indexes.
            string[] lines = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            string rule = new string('=', 80);

            Assert.Equal(rule, lines[0]);
            Assert.Equal(string.Empty, lines[1]);
            // The 43-character title leaves 37 of 80 columns; 18 leading spaces centre it, with
            // the odd space dropped.
            Assert.Equal(new string(' ', 18) + "Microsoft Dynamics CRM 2011 Diagnostic File", lines[2]);
            Assert.StartsWith("Generated on ", lines[4].Trim());
            Assert.Equal(rule, lines[7]);
            // Category headers are centred the same way: "CRM Registry Keys" has 17 characters,
            // and (80 - 17) / 2 = 31.5, giving 31 leading spaces between two rules.
            Assert.Contains(rule + Environment.NewLine + new string(' ', 31) + "CRM Registry Keys" + Environment.NewLine + rule, text);
            Assert.Contains("Microsoft CRM 2011 Web Site Information", text);
        }

        [Fact]
        public void HtmlReport_PutsTheTableInsideTheTemplate()
        {
            string html = TestEnvironment.Html(report => MainForm.WriteReport(report));

            Assert.Contains("<style", html);
            // A leftover {0} would mean the template's placeholder was never replaced.
            Assert.DoesNotContain("{0}", html);
            int body = html.IndexOf("<body>");
            // The table must come after the body tag, not inside the head.
            Assert.True(html.IndexOf("<table", StringComparison.Ordinal) > body);
            Assert.Contains("class=\"fileHeader\">Microsoft Dynamics CRM 2011 Diagnostic File</td>", html);
            Assert.Contains("class=\"mainCategoryHeader\">SQL Server</td>", html);
            Assert.Contains("class=\"categoryHeader\">CRM Windows Services</td>", html);
        }

        [Fact]
        public void SimpleLine_InHtml_KeepsBlankRows_SplitsLongLines_AndBreaksOnCrLf()
        {
            // WriteSimpleLine is private, so it is looked up by name; every call here passes false
            // as its second argument.
            MethodInfo writeSimpleLine = typeof(FileInformationManager).GetMethod("WriteSimpleLine", BindingFlags.NonPublic | BindingFlags.Instance);
            string html = TestEnvironment.Html(report =>
            {
                // An empty line must still give a row, with &nbsp; as its content.
                writeSimpleLine.Invoke(report, new object[] { string.Empty, false });
                // 403 characters, expected as chunks of 200, 200 and 3 joined by <br/>, with the <
                // in the last chunk escaped to &lt;.
                writeSimpleLine.Invoke(report, new object[] { new string('a', 200) + new string('b', 200) + "c<d", false });
                // Only \r\n counts as a break; the lone \n before "three" stays in the cell as it
                // is.
                writeSimpleLine.Invoke(report, new object[] { "one\r\ntwo\nthree", false });
            });

            Assert.Contains(">&nbsp;</td>", html);
            Assert.Contains(">" + new string('a', 200) + "<br/>" + new string('b', 200) + "<br/>c&lt;d</td>", html);
            Assert.Contains(">one<br/>two\nthree</td>", html);
        }
    }
}
