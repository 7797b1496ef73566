/*
 * Builds an HTML snapshot of the event-monitoring configuration. Main checks the license and
 * prepares a dated export folder. It then writes one page per Windows rule set under RuleSets,
 * followed by computers.html and one <name>-rules.html page per computer, and finally opens the
 * summary. Params reads the slash-style command line. The writers share static state: the
 * managers, the export and program folders, the license flag that switches on evaluation
 * truncation, and a log-table cache filled on first use. Each rules table turns a rule's Filter
 * lines into column text through the GetX helpers, which pick lines by SQL field name.
 */
using selmcrmi;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.IO;
using System.Configuration;
using System.Collections;
using System.Reflection;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using selmcrmi.UsersSettings;
using selmcrmi.FiltersSettings;
using selmcrmi.RulesSettings;
using selmcrmi.ProfilesSettings;
using selmcrmi.EvtScanStats;

namespace ExportRules
{
    /// <summary>
    /// Wraps the raw argument array. Every lookup is a case-insensitive prefix match, so
    /// "/target:x" and "/TARGET:x" both match, and the first matching argument wins.
    /// </summary>
    class Params
    {
        private string[] m_params;

        public Params(string[] parameters)
        {
            m_params = parameters;
        }

        /// <summary>
        /// Requires the colon, so a bare "/target" does not count as having the parameter.
        /// </summary>
        public bool HasParameter(string name)
        {
            name = '/' + name + ':';
            foreach (string p in m_params)
            {
                if (p.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Matches on the "/name" prefix only, so it also accepts "/name:value" and longer
        /// arguments such as "/names".
        /// </summary>
        public bool HasSimpleParam(string name)
        {
            name = '/' + name;
            foreach (string p in m_params)
            {
                if (p.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the text after "/name:" of the first match, e.g. "/target:C:\Out" gives
        /// "C:\Out". Returns an empty string when nothing matches, which is why Main checks
        /// HasParameter first.
        /// </summary>
        public string FetchParamValue(string name)
        {
            name = '/' + name + ':';
            foreach (string p in m_params)
            {
                if (p.IndexOf(name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return p.Substring(name.Length, p.Length - name.Length);
            }
            return "";
        }
    }

    /// <summary>
    /// All members are static, and the managers are created once when the type is first used, then
    /// shared by every report writer.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Null until CreateWindowsTableHeader first runs. It then holds the Windows log tables,
        /// and m_logsMap indexes them by Id so rule log ids can be turned into log names.
        /// </summary>
        static private ArrayList m_logs = null;
        static private Dictionary<int, LogTableInfo> m_logsMap;

        static private ComputersManager m_computersMgr = new ComputersManager();
        static private ProfilesManager m_profilesMgr = new ProfilesManager();
        static private EvtScanStatsManager m_evtScanStatsManager = new EvtScanStatsManager();

        static private string m_exportFolder;
        static private string m_programFolder;

        /// <summary>
        /// Stays false for evaluation licenses. While false, each table is capped at five rows and
        /// alternate rows are masked.
        /// </summary>
        static private bool m_licenceOk = false;

        static void Main(string[] args)
        {
            try
            {
                Licensing licensing = new Licensing();
                General.LicenseValidator licenseValidator = new General.LicenseValidator(licensing.LicenseKey);
                // Without the PCI feature the tool prints a message and stops. A license that
                // passes this check but is flagged as evaluation leaves m_licenceOk false.
                if (!licenseValidator.HasPCI)
                {
                    Console.WriteLine("Invalid product version!");
                    return;
                }
                m_licenceOk = !licenseValidator.IsEvaluation;

                Params param = new Params(args);
                m_programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                
                // "/target:<folder>" sets the parent folder for reports; otherwise a
                // "Configuration reports" folder beside the executable is used.
                if (param.HasParameter("target"))
                    m_exportFolder = param.FetchParamValue("target");
                else
                    m_exportFolder = Path.Combine(m_programFolder, "Configuration reports");

                if (!Directory.Exists(m_exportFolder))
                    Directory.CreateDirectory(m_exportFolder);

                // Reports go into a subfolder named with today's date in yyyy-MM-dd form, so runs
                // on different days never share a folder.
                m_exportFolder = Path.Combine(m_exportFolder, "Reports " + DateTime.Now.Date.ToString("yyyy-MM-dd"));

                // A second run on the same day moves the earlier folder aside under a unique name,
                // so the new folder always starts empty. GenerateBackupFolder reads
                // m_exportFolder, so this must follow the line above.
                if (Directory.Exists(m_exportFolder))
                    Directory.Move(m_exportFolder, GenerateBackupFolder());
                Directory.CreateDirectory(m_exportFolder);

                // The logo is copied beside the top-level pages because the logoAndTitle style
                // loads it by relative name. File.Copy throws if the source is absent, which ends
                // the run through the catch below.
                File.Copy(Path.Combine(m_programFolder, "Data", "Graphics", "GFI_EventsManager_logo-70.gif"), Path.Combine(m_exportFolder, "GFI_EventsManager_logo-70.gif"));

                string profilesFolder = Path.Combine(m_exportFolder, "RuleSets");
                Directory.CreateDirectory(profilesFolder);
                // Rule-set pages are written before the computer pages, which link into this
                // RuleSets folder by folder and profile name.
                ExportProfiles(profilesFolder, ProfilesSettings.ProfileType.Windows);

                GenerateComputersReport(m_exportFolder);

                // Launches IExplore.exe on the summary page, so that executable must be resolvable
                // on the machine.
                System.Diagnostics.Process.Start("IExplore.exe", Path.Combine(m_exportFolder, "computers.html"));
            }
            catch (Exception e)
            {
                // Any exception is only logged by its message. The export stops where it failed,
                // and files already written stay on disk.
                GfiLogging.GFILog.LogError("Unexpected exception: {0}", e.Message);
            }

        }

        public static void WriteComputersTableHeader(HtmlTextWriter writer)
        {
            writer.WriteLine("<thead><tr>");
            writer.WriteLine("<td>Computer name</td>");
            writer.WriteLine("<td>Group name</td>");
            writer.WriteLine("<td>Rule sets</td>");
            writer.WriteLine("<td>Last event scanned</td>");
            writer.WriteLine("<td>Scan interval (D.H:M:S)</td>");
            writer.WriteLine("<td>Enabled</td>");
            writer.WriteLine("</tr></thead>");
        }

        /// <summary>
        /// Writes computers.html with one row per computer and, for each row written, that
        /// computer's own rules page. OpenOrCreate does not truncate an existing file, but Main
        /// creates the folder fresh each run, so the file is new.
        /// </summary>
        public static void GenerateComputersReport(string folder)
        {
            FileStream fs = new FileStream(Path.Combine(folder, "computers.html"), FileMode.OpenOrCreate);
            TextWriter tw = new StreamWriter(fs);
            HtmlTextWriter writer = new HtmlTextWriter(tw);
			
            List<ComputerInfo> computers = m_computersMgr.GetAllComputers();
			writer.WriteLine("<html><head>" + CreateStyle() + "</head><body><table>");
            GenerateReportHeader(writer, "Monitored computers");
			WriteComputersTableHeader(writer);
			bool limitOutput = false;

			for (int i = 0; i < computers.Count; i++)
			{
			    // In evaluation mode, i = 0, 2 and 4 are masked, i = 1 and 3 are shown in full,
			    // and the loop stops at i = 5. At most five rows appear, two of them unmasked, and
			    // only those five computers get their own pages.
			    if (!m_licenceOk)
			    {
			        limitOutput = i % 2 == 0;
			        if (i == 5)
			            break;

			    }
				ComputerInfo comp = computers[i];
				// Resolved per row; GenerateComputerReport resolves the same list again for the
				// computer's own page.
				List<Profile> profiles = GetProfilesForComputer(comp);
				string profilesString = "";
				for (int j = 0; j < profiles.Count; j++)
				{
					profilesString += CreateProfileLink(profiles[j]);
					if (j < profiles.Count - 1)
						profilesString += ",";
				}

                writer.WriteLine("<tr><td>");
                // The href matches the file name GenerateComputerReport creates for this computer.
                string computerName = String.Format("<a href=\"{0}-rules.html\" target=\"_blank\">{0}</a>", comp.Name);
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : computerName);
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : m_computersMgr.GetGroup(comp.GroupId).Name);
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : profilesString);
                writer.WriteLine("</td><td>");

				// Each value is a scan time for one of the computer's logs; an empty dictionary
				// means the computer has never been scanned.
				Dictionary<string, uint> scanInfos = m_evtScanStatsManager.GetScanInfosForComputer(comp.Name);
				if (scanInfos.Count == 0)
				{
					writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : "Not scanned");
				}
				else
				{
					// Takes the newest of the per-log scan times. If that maximum is still 0, no
					// real scan happened and "Not scanned" is printed.
					uint scanTime = 0;
					foreach (uint value in scanInfos.Values)
					{
						if(value > scanTime)
							scanTime = value;
					}

					if (scanTime != 0)
					{
                        // Treats the value as seconds since the Unix epoch and adds the UTC offset
                        // in effect now, not the one at scan time. For example, 3600 prints as
                        // 01:00 on the epoch day plus the current offset.
                        DateTime time = new DateTime(1970, 1, 1).AddSeconds(scanTime) + TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                        writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : time.ToString());
					}
					else
					{
                        writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : "Not scanned");
					}
				}
                
                writer.WriteLine("</td><td>");
				// The interval comes from the computer's group, in seconds, and TimeSpan prints it
				// as d.hh:mm:ss. For example, 90000 prints as 1.01:00:00.
				int groupFrequency = m_computersMgr.GetGroup(comp.GroupId).ScanFrequency;
				TimeSpan ts = TimeSpan.FromSeconds(groupFrequency);

                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : ts.ToString());
                writer.WriteLine("</td><td>");

				// A computer counts as enabled only when both it and its group are enabled.
				if (comp.Enabled && m_computersMgr.GetGroup(comp.GroupId).Enabled)
				{
                    writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : "Yes");
				}
				else
				{
                    writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : "No");
				}
                writer.WriteLine("</td></tr>");


                // Spacer rows go between computers but not after the last one.
                if (i < computers.Count - 1)
                    writer.WriteLine("<tr><td colspan=\"6\">&nbsp;</td></tr>");

                GenerateComputerReport(folder, comp);
			}
            writer.WriteLine("</table>");
            
			
			if (!m_licenceOk)
			{
               writer.WriteLine("<span class=\"evaluationWarning\">You are running Fabrikam EventWatch in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full.</span>");
			}
            writer.WriteLine("</body></html>");
            writer.Close();
        }

        /// <summary>
        /// Uses the group's rule sets when WindowsEventsInheritSettings is set, otherwise the
        /// computer's own list. Ids whose profile is missing or not a Windows profile are dropped,
        /// so the result can be empty.
        /// </summary>
        private static List<Profile> GetProfilesForComputer(ComputerInfo computer)
        {
            List<int> profileIds;
            if (computer.WindowsEventsInheritSettings)
            {
                profileIds = m_computersMgr.getProfilesIdsForGroup(m_computersMgr.GetGroup(computer.GroupId));
            }
            else
            {
                profileIds = m_computersMgr.GetProfilesIdsForComputer(computer);
            }
            List<Profile> result = new List<Profile>();
            foreach (int id in profileIds)
            {
                Profile profile = m_profilesMgr.GetProfileById(id);
                if (profile != null && profile.Type == ProfilesSettings.ProfileType.Windows)
                    result.Add(profile);
            }
            return result;
        }

        private static void GenerateReportHeader(HtmlTextWriter writer, string text)
        {
            writer.WriteLine("<div class=\"logoAndTitle\">" + text + "</div><hr />");
        }

        /// <summary>
        /// Writes &lt;computer name&gt;-rules.html with one titled rules table per applied rule
        /// set. The evaluation cap applies per table, not across the whole page.
        /// </summary>
        private static void GenerateComputerReport(string folder, ComputerInfo computer)
        {
            Console.WriteLine("Generating report for computer " + computer.Name);

            RulesManager rulesMgr = new RulesManager();

            List<Profile> appliedProfiles = GetProfilesForComputer(computer);
			
            FileStream fs = new FileStream(Path.Combine(folder, computer.Name + "-rules.html"), FileMode.OpenOrCreate);
            TextWriter tw = new StreamWriter(fs);
            HtmlTextWriter writer = new HtmlTextWriter(tw);

            writer.WriteLine("<html><head>" + CreateStyle() + "</head><body>");
            GenerateReportHeader(writer, "Rule sets for computer '" + computer.Name + "'");

            foreach (Profile profile in appliedProfiles)
            {
                List<RuleInfo> rules = rulesMgr.GetRulesForProfile(profile.Id);
                GenerateTableForProfile(profile, writer, rules, true);
                writer.WriteBreak();
            }
			
			if (!m_licenceOk)
			{
                 writer.WriteLine("<span class=\"evaluationWarning\">You are running Fabrikam EventWatch in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full.</span>");
			}

            writer.WriteLine("</body></html>");
            writer.Close();
        }

        /// <summary>
        /// Creates one subfolder per profile folder of the requested type and writes a page for
        /// each of its profiles. Only the Windows type produces pages; any other type leaves the
        /// created folders empty.
        /// </summary>
        public static void ExportProfiles(string folder, ProfilesSettings.ProfileType type)
        {
            List<ProfileFolder> folders = m_profilesMgr.GetProfileFolders();

            foreach (ProfileFolder fold in folders)
            {
                if (fold.Type == type)
                {
                    // The folder name is used as-is here and in CreateProfileLink, so the written
                    // paths and the links agree.
                    string newFolder = Path.Combine(folder, fold.Name);
                    Directory.CreateDirectory(newFolder);

                    List<Profile> profiles = m_profilesMgr.GetProfiles(fold.Id);

                    foreach (Profile profile in profiles)
                        if (type == ProfilesSettings.ProfileType.Windows)
                            WindowsProfileToHtml(newFolder, profile, fold);
                }
            }
        }

        /// <summary>
        /// Besides writing the two-row header, this fills the shared log cache on its first call.
        /// GenerateTableForProfile reads m_logsMap only after calling this, so the header must stay
        /// ahead of the rows.
        /// </summary>
        private static void CreateWindowsTableHeader(HtmlTextWriter writer)
        {
            if (m_logs == null)
            {
                DbStructureInfo dbInfo = new DbStructureInfo();
                m_logs = dbInfo.GetLogTablesInfo(LogType.Windows);
                m_logsMap = new Dictionary<int, LogTableInfo>();
                foreach (LogTableInfo log in m_logs)
                    m_logsMap[log.Id] = log;
            }

            writer.WriteLine("<thead><tr>");
            writer.WriteLine("<td rowspan=\"2\" class=\"ruleName\">Rule name</td>");
            writer.WriteLine("<td rowspan=\"2\" class=\"importance\">Importance</td>");
            writer.WriteLine("<td rowspan=\"2\" class=\"logfiles\">Logfile monitored</td>");
            // The three single columns plus six condition and three action sub-columns give the 12
            // columns that the spacer row's colspan in GenerateTableForProfile assumes.
            writer.WriteLine("<td colspan=\"6\" class=\"conditions\">Conditions</td>");
            writer.WriteLine("<td colspan=\"3\" class=\"actions\">Actions</td>");
            writer.WriteLine("</tr>");
            writer.WriteLine("<tr>");
            writer.WriteLine("<td>Event ids</td>");
            writer.WriteLine("<td>Source</td>");
            writer.WriteLine("<td>Category</td>");
            writer.WriteLine("<td>User</td>");
            writer.WriteLine("<td>Type</td>");
            writer.WriteLine("<td>Advanced</td>");
            writer.WriteLine("<td>Archive</td>");
            writer.WriteLine("<td>Mailto</td>");
            writer.WriteLine("<td>Threshold</td>");
            writer.WriteLine("</tr></thead>");
        }

        /// <summary>
        /// Writes &lt;profile name&gt;.html inside the profile folder's directory. It copies the
        /// logo there once, so the relative CSS background also resolves from that subfolder.
        /// </summary>
        public static void WindowsProfileToHtml(string folder, Profile profile, ProfileFolder profileFolder)
        {
            Console.WriteLine("Generating report for ruleset " + profile.Name);

            if (!File.Exists(Path.Combine(folder, "GFI_EventsManager_logo-70.gif")))
                File.Copy(Path.Combine(m_programFolder, "Data", "Graphics", "GFI_EventsManager_logo-70.gif"), Path.Combine(folder, "GFI_EventsManager_logo-70.gif"));


            RulesManager rulesMgr = new RulesManager();

            List<RuleInfo> rules = rulesMgr.GetRulesForProfile(profile.Id);

            // sanitize the profiles name from '/'
            profile.Name = SanitizeString(profile.Name);

            // The sanitized name is written back onto this Profile instance. CreateProfileLink
            // applies the same mapping, so its links match these file names.
            FileStream fs = new FileStream(Path.Combine(folder, profile.Name + ".html"), FileMode.OpenOrCreate);
            TextWriter tw = new StreamWriter(fs);
            HtmlTextWriter writer = new HtmlTextWriter(tw);


            writer.WriteLine("<html><head>" + CreateStyle() + "</head><body>");
            GenerateReportHeader(writer, "Rules for profile '" + profile.Name + "'");

            GenerateTableForProfile(profile, writer, rules, false);
			
			if (!m_licenceOk)
			{
                writer.WriteLine("<span class=\"evaluationWarning\">You are running Fabrikam EventWatch in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full.</span>");
			}

            writer.WriteLine("</body></html>");
            writer.Close();
        }

        /// <summary>
        /// Writes one rules table with one 12-column row per rule, capped and masked in evaluation
        /// mode as in GenerateComputersReport. writeProfileName adds a title above the table for
        /// the per-computer pages.
        /// </summary>
        private static void GenerateTableForProfile(Profile profile, HtmlTextWriter writer, List<RuleInfo> rules, bool writeProfileName)
        {
            if (writeProfileName)
            {
                writer.WriteLine("<div class=\"profileName\">Rules for profile '" + profile.Name + "'</div>");
                writer.WriteBreak();
            }

            writer.WriteLine("<table>");
            CreateWindowsTableHeader(writer);
            // Importance is looked up through the events.pc_alert_level field mapping and then
            // turned into text through the selmcrmi module's resource strings.
            FieldValuesInfo fieldsValues = new FieldValuesInfo();
            ResStrings resStrings = new ResStrings();
            resStrings.SetModule("selmcrmi");
			bool limitOutput = false;
            for (int i = 0; i < rules.Count; i++)
            {
			    if (!m_licenceOk)
			    {
			        limitOutput = i % 2 == 0;
			        if (i == 5)
			            break;

			    }
                RuleInfo rule = rules[i];
                writer.WriteLine("<tr><td class=\"ruleName\">");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : rule.Name);
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : resStrings.GetString(fieldsValues.GetText("events.pc_alert_level", rule.Importance)));


                string logfiles = "";
                // Maps each log id to its name through the cache filled by
                // CreateWindowsTableHeader and joins the names with semicolons. An id absent from
                // the cache throws KeyNotFoundException.
                for (int j = 0; j < rule.EventsLogs.Count; j++)
                {
                    logfiles += m_logsMap[rule.EventsLogs[j]].LogName;
                    if (j < rule.EventsLogs.Count - 1)
                        logfiles += ";";
                }
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : logfiles);
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : GetEventIDS(rule.Filter));
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : GetSource(rule.Filter));
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : GetCategory(rule.Filter));
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : GetUser(rule.Filter));
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : GetType(rule.Filter));
                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : CreateFilterExpression(rule.Filter));

                // Without an action profile, the archive and mail cells are written as a fixed
                // "No" and "Nobody", even on masked evaluation rows.
                if (rule.ActionProfile != null)
                {
                    writer.WriteLine("</td><td>");
                    writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : (rule.ActionProfile.Archive ? "Yes" : "No"));


                    writer.WriteLine("</td><td>");
                    writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : GetEmailUsersAndGroupsList(rule.ActionProfile));
                }
                else
                {
                    writer.WriteLine("</td><td>No</td><td>Nobody");
                }

                writer.WriteLine("</td><td>");
                writer.WriteLine(limitOutput ? "<span class=\"evaluationWarning\">Limited output</span>" : (rule.EnableThreshold ? "Enabled" : "Disabled"));
                writer.WriteLine("</td></tr>");

                // Same spacer rule as the computers table, spanning all 12 columns.
                if (i < rules.Count - 1)
                    writer.WriteLine("<tr><td colspan=\"12\">&nbsp;</td></tr>");
            }
            writer.WriteLine("</table>");
        }

        /// <summary>
        /// Lists group names, then user names, separated by commas, skipping ids that resolve to
        /// null. Returns "Nobody" only when notification is off; when it is on but no names
        /// resolve, the result is an empty string.
        /// </summary>
        public static string GetEmailUsersAndGroupsList(ActionProfile actProfile)
        {
            if (actProfile.SendEmailNotification)
            {
                UsersManager usersMgr = new UsersManager();

                List<string> nameList = new List<string>();
                foreach (int id in actProfile.EmailNotificationGroups)
                {
                    Group group = usersMgr.GetGroupById(id);
                    if (group != null)
                        nameList.Add(group.Name);
                }

                foreach (int id in actProfile.EmailNotificationUsers)
                {
                    User user = usersMgr.GetUserById(id);
                    if (user != null)
                        nameList.Add(user.Name);

                }

                string users = "";
                for (int i = 0; i < nameList.Count; i++)
                {
                    users += nameList[i];
                    if (i < nameList.Count - 1)
                        users += ",";
                }
                return users;
            }
            return "Nobody";
        }

        /// <summary>
        /// Rebuilds a readable expression from the filter lines: brackets, field, operator enum
        /// name and quoted value. For example, one line with one bracket on each side, field
        /// EVENTID, operator Equal and value 100 gives (EVENTID Equal "100").
        /// </summary>
        public static string CreateFilterExpression(Filter filter)
        {
            string expr = "";
            for (int i = 0; i < filter.Lines.Count; i++)
            {
                FilterLine filterLine = filter.Lines.GetAt(i);
                // Padding on the right adds the opening brackets just before this line's field is
                // appended.
                expr = expr.PadRight(expr.Length + filterLine.OpenBracketsCount, '(');

                // Extended lines show their FieldName; all other lines show their SQL column name.
                if (filterLine.IsExtended)
                    expr += filterLine.FieldName;
                else
                    expr += filterLine.SqlFieldName;

                expr += " " + filterLine.FieldOperator.ToString() + " ";

                expr += "\"" + filterLine.Value + "\"";
                expr = expr.PadRight(expr.Length + filterLine.ClosedBracketsCount, ')');
                // A line's link operator joins it to the next line, so the last line's operator is
                // never printed.
                if (i < filter.Lines.Count - 1)
                    expr += " " + filterLine.LineLinkOperator.ToString() + " ";
            }
            return expr;
        }

        /// <summary>
        /// Summarises EVENTID lines, matched case-insensitively. Equal adds the value, Less adds
        /// value minus 1, and More adds value plus 1 followed by a dash. Other operators are
        /// ignored, and a non-numeric Less or More value throws FormatException.
        /// </summary>
        public static string GetEventIDS(Filter filter)
        {
            string result = "";
            for (int i = 0; i < filter.Lines.Count; ++i)
            {
                FilterLine filterLine = filter.Lines.GetAt(i);
                if (String.Compare("EVENTID", filterLine.SqlFieldName, true) == 0)
                {
                    if (filterLine.FieldOperator == FieldOperator.Equal)
                    {
                        result += filterLine.Value + ",";
                    }

                    if (filterLine.FieldOperator == FieldOperator.Less)
                    {
                        result += (int.Parse(filterLine.Value) - 1) + ",";
                    }

                    if (filterLine.FieldOperator == FieldOperator.More)
                    {
                        result += (int.Parse(filterLine.Value) + 1) + "-";
                    }
                }
            }

            // Drops the final separator, comma or dash. For example, More 100 then Less 200 gives
            // "101-199", and a lone More 100 gives just "101". With no matching lines the result
            // is "All".
            if (result.Length > 0)
            {
                result = result.Remove(result.Length - 1);
                return result;
            }
            else
                return "All";
        }

        /// <summary>
        /// Joins the values of every SOURCE line with commas, whatever their operator, or returns
        /// "All" when there are none.
        /// </summary>
        public static string GetSource(Filter filter)
        {
            string result = "";
            for (int i = 0; i < filter.Lines.Count; ++i)
            {
                FilterLine filterLine = filter.Lines.GetAt(i);
                if (String.Compare("SOURCE", filterLine.SqlFieldName, true) == 0)
                {
                    result += filterLine.Value + ",";
                }
            }

            if (result.Length > 0)
            {
                result = result.Remove(result.Length - 1);
                return result;
            }
            else
                return "All";
        }

        /// <summary>
        /// Same scheme as GetSource for USERNAME lines.
        /// </summary>
        public static string GetUser(Filter filter)
        {
            string result = "";
            for (int i = 0; i < filter.Lines.Count; ++i)
            {
                FilterLine filterLine = filter.Lines.GetAt(i);
                if (String.Compare("USERNAME", filterLine.SqlFieldName, true) == 0)
                {
                    result += filterLine.Value + ",";
                }
            }

            if (result.Length > 0)
            {
                result = result.Remove(result.Length - 1);
                return result;
            }
            else
                return "All";
        }

        /// <summary>
        /// Like GetSource but for TYPE lines. Each value is parsed as an int, mapped through the
        /// events.type field mapping and turned into text through the resource strings. A
        /// non-numeric value throws FormatException.
        /// </summary>
        public static string GetType(Filter filter)
        {
            FieldValuesInfo fieldsValues = new FieldValuesInfo();
            ResStrings resStrings = new ResStrings();
            resStrings.SetModule("selmcrmi");

            string result = "";
            for (int i = 0; i < filter.Lines.Count; ++i)
            {
                FilterLine filterLine = filter.Lines.GetAt(i);
                if (String.Compare("TYPE", filterLine.SqlFieldName, true) == 0)
                {
                    result += resStrings.GetString(fieldsValues.GetText("events.type", int.Parse(filterLine.Value))) + ",";
                }
            }

            if (result.Length > 0)
            {
                result = result.Remove(result.Length - 1);
                return result;
            }
            else
                return "All";
        }

        /// <summary>
        /// Same scheme as GetSource for CATEGORY lines.
        /// </summary>
        public static string GetCategory(Filter filter)
        {
            string result = "";
            for (int i = 0; i < filter.Lines.Count; ++i)
            {
                FilterLine filterLine = filter.Lines.GetAt(i);
                if (String.Compare("CATEGORY", filterLine.SqlFieldName, true) == 0)
                {
                    result += filterLine.Value + ",";
                }
            }

            if (result.Length > 0)
            {
                result = result.Remove(result.Length - 1);
                return result;
            }
            else
                return "All";
        }


        /// <summary>
        /// Replaces both slash kinds with '-', so a name like "a/b\c" yields the single file name
        /// "a-b-c".
        /// </summary>
        private static string SanitizeString(string str)
        {
            return str.Replace('/', '-').Replace('\\', '-');
        }

        /// <summary>
        /// Relies on m_exportFolder already holding the dated path. The random GUID suffix keeps
        /// repeated same-day runs from colliding.
        /// </summary>
        private static string GenerateBackupFolder()
        {
            return m_exportFolder + "_old_" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Builds the relative link from computers.html to
        /// RuleSets\&lt;folder&gt;\&lt;profile&gt;.html, matching the paths ExportProfiles and
        /// WindowsProfileToHtml write. The link text shows the folder and profile name.
        /// </summary>
        private static string CreateProfileLink(Profile profile)
        {
            string name = SanitizeString(profile.Name);
            ProfileFolder folder = m_profilesMgr.GetFolderById(profile.FolderId);
            name = folder.Name + "\\" + name;

            name = string.Format("<a href=\"RuleSets\\{0}.html\" target=\"_blank\">{0}</a>", name);

            return name;
        }

        /// <summary>
        /// The stylesheet is embedded inline in every page. logoAndTitle loads the logo by relative
        /// name, which is why each output folder gets its own copy.
        /// </summary>
        private static string CreateStyle()
        {
            string css = "<style>";
            css += "thead{font-family: tahoma;font-size: 12px;font-weight: bold;text-align:center;}";
            css += "table{font-family: tahoma;font-size: 12px;width:100%;border-width:1px;border-style:solid;border-collapse:collapse}";
            css += "td{border-width:1px;border-style:solid;}";
            css += "tr{border-width:1px;border-style:solid;}";
            css += "hr{height:1px;border-width:1p;border-style:solid;color:#000000}";
            css += ".ruleName{width:150px}";
            css += ".importance{}";
            css += ".logfiles{}";
            css += ".conditions{}";
            css += ".actions{}";
            css += ".logoAndTitle{text-align:right;background-image:url(GFI_EventsManager_logo-70.gif);background-repeat:no-repeat;font-family: tahoma;font-size: 22px;font-weight: bold;height:40px}";
            css += ".profileName{font-family: tahoma;font-size: 14px;font-weight: bold;text-align:center;}";
            css += ".evaluationWarning{ font-family: tahoma;font-size: 12px; color:red }";
            css += "</style>";

            return css;
        }
    }
}
