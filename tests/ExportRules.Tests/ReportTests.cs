/*
 * Drives the report export end to end against the sample configuration and checks the HTML it
 * writes. The checks cover which rule set pages exist and what they hold, whether every link in
 * the computers overview points at a written file, the per-computer rows and pages, and how
 * evaluation mode cuts the output. Each test gets a fresh temporary folder from Export, which sets
 * the program's private static state by reflection before writing.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using ExportRules;
using selmcrmi.ProfilesSettings;
using Xunit;

namespace ExportRules.Tests
{
    /// <summary>
    /// Starts behind the licence check: sets what Main sets after a passed check, then writes the
    /// reports from the shipped sample configuration as Main does.
    /// </summary>
    public class ReportTests
    {
        private static string Export(bool licenceOk)
        {
            // The private statics m_programFolder and m_licenceOk are set by reflection; this
            // state is shared, so the assembly's tests run one at a time.
            typeof(Program).GetField("m_programFolder", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, AppDomain.CurrentDomain.BaseDirectory);
            typeof(Program).GetField("m_licenceOk", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, licenceOk);
            // A new GUID-named folder for each call keeps tests from seeing each other's output.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, "RuleSets"));
            // Rule set pages are written before the overview, since the link check later expects
            // every linked page to exist.
            Program.ExportProfiles(Path.Combine(folder, "RuleSets"), ProfilesSettings.ProfileType.Windows);
            Program.GenerateComputersReport(folder);
            return folder;
        }

        private static string Row(string html, string computer)
        {
            // Takes the text from a computer's link to the end of its table row; a name absent
            // from the page gives -1, and the next IndexOf call then throws.
            int start = html.IndexOf(">" + computer + "</a>");
            return html.Substring(start, html.IndexOf("</tr>", start) - start);
        }

        private static int Count(string text, string part)
        {
            // Regex.Escape makes parts such as "RuleSets\" match literally; matches are counted
            // without overlap.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void RuleSetPagesOfWindowsFolderOnly()
        {
            string ruleSets = Path.Combine(Export(true), "RuleSets");

            Assert.Equal(new[] { "Windows rule sets" }, Array.ConvertAll(Directory.GetDirectories(ruleSets), Path.GetFileName));
            string folder = Path.Combine(ruleSets, "Windows rule sets");
            string[] files = Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
            // GetFiles gives no set order, so the names are sorted ordinally before comparing.
            Array.Sort(files, StringComparer.Ordinal);
            Assert.Equal(new[] { "GFI_EventsManager_logo-70.gif", "Security-Logon.html", "System health.html" }, files);
            string page = File.ReadAllText(Path.Combine(folder, "Security-Logon.html"));
            Assert.Contains("Logon success", page);
            Assert.Contains("Log cleared", page);
            Assert.Contains("Critical", page);
            Assert.Contains("Security;System", page);
            Assert.DoesNotContain("evaluation mode", page);
        }

        [Fact]
        public void ComputersOverviewAndPagesWhereTheLinksPoint()
        {
            string folder = Export(true);
            string html = File.ReadAllText(Path.Combine(folder, "computers.html"));

            // Backslashes in hrefs become slashes so that Path.Combine resolves them off Windows
            // too.
            foreach (Match link in Regex.Matches(html, "href=\"([^\"]+)\""))
                Assert.True(File.Exists(Path.Combine(folder, link.Groups[1].Value.Replace('\\', '/'))), link.Value);

            string srv01 = Row(html, "SRV01");
            Assert.Contains("Servers", srv01);
            Assert.Contains("href=\"RuleSets\\Windows rule sets\\Security-Logon.html\"", srv01);
            Assert.DoesNotContain("Network devices", srv01);
            // The expected time is the Unix seconds counted from the epoch, shifted by the local
            // zone's current UTC offset and printed in the current culture's format.
            DateTime latest = new DateTime(1970, 1, 1).AddSeconds(1765003600) + TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            Assert.Contains(latest.ToString(), srv01);
            // This is TimeSpan text in days.hours:minutes:seconds form; for example, 90061 seconds
            // prints like this.
            Assert.Contains("1.01:01:01", srv01);
            Assert.Contains("Yes", srv01);

            string ws01 = Row(html, "WS01");
            Assert.Contains("Workstations", ws01);
            Assert.Equal(1, Count(ws01, "RuleSets\\"));
            Assert.Contains("System health", ws01);
            Assert.Contains("01:00:00", ws01);
            Assert.Contains("No", ws01);

            string srv02 = Row(html, "SRV02");
            Assert.Contains("Not scanned", srv02);
            Assert.Contains("No", srv02);

            string srv01Page = File.ReadAllText(Path.Combine(folder, "SRV01-rules.html"));
            Assert.Equal(1, Count(srv01Page, "class=\"profileName\""));
            Assert.Contains("Logon success", srv01Page);
            string ws01Page = File.ReadAllText(Path.Combine(folder, "WS01-rules.html"));
            Assert.Equal(1, Count(ws01Page, "class=\"profileName\""));
            Assert.Contains("Rules for profile 'System health'", ws01Page);
            Assert.Contains("Service errors", ws01Page);
        }

        [Fact]
        public void EvaluationModeCutsAndMasksEveryTable()
        {
            string folder = Export(false);

            string page = File.ReadAllText(Path.Combine(folder, "RuleSets", "Windows rule sets", "Security-Logon.html"));
            // Captures each rule-name cell up to the end of its line, since . stops at a newline.
            MatchCollection names = Regex.Matches(page, "<tr><td class=\"ruleName\">\\s*(.+)");
            Assert.Equal(5, names.Count);
            // Rows 0, 2 and 4 are masked, while rows 1 and 3 keep their names.
            for (int i = 0; i < 5; i += 2)
                Assert.Contains("Limited output", names[i].Groups[1].Value);
            Assert.Equal("Logon failures", names[1].Groups[1].Value.Trim());
            Assert.Equal("Audit policy", names[3].Groups[1].Value.Trim());
            Assert.Contains("evaluation mode", page);

            string html = File.ReadAllText(Path.Combine(folder, "computers.html"));
            Assert.Contains(">WS01</a>", html);
            Assert.DoesNotContain(">SRV01</a>", html);
            Assert.DoesNotContain(">SRV02</a>", html);
            Assert.Contains("evaluation mode", html);
        }
    }
}
