using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using selmcrmi.EvtScanStats;
using selmcrmi.ProfilesSettings;
using selmcrmi.RulesSettings;
using selmcrmi.UsersSettings;

namespace selmcrmi
{
    /// <summary>
    /// The product's configuration, read from Data/Configuration.xml beside the program. Each
    /// manager loads it as it is created and answers from it.
    /// </summary>
    [XmlRoot("Configuration")]
    public class ConfigurationFile
    {
        static private XmlSerializer m_serializer = new XmlSerializer(typeof(ConfigurationFile));

        public static string DataFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
        }

        public static ConfigurationFile Load()
        {
            using (FileStream fs = File.OpenRead(Path.Combine(DataFolder, "Configuration.xml")))
                return (ConfigurationFile)m_serializer.Deserialize(fs);
        }

        [XmlAttribute] public string LicenseKey { get; set; }
        [XmlElement("Group")] public List<GroupInfo> Groups { get; set; } = new List<GroupInfo>();
        [XmlElement("Computer")] public List<ComputerInfo> Computers { get; set; } = new List<ComputerInfo>();
        [XmlElement("ProfileFolder")] public List<ProfileFolder> ProfileFolders { get; set; } = new List<ProfileFolder>();
        [XmlElement("Profile")] public List<Profile> Profiles { get; set; } = new List<Profile>();
        [XmlElement("Rule")] public List<RuleInfo> Rules { get; set; } = new List<RuleInfo>();
        [XmlElement("UserGroup")] public List<Group> UserGroups { get; set; } = new List<Group>();
        [XmlElement("User")] public List<User> Users { get; set; } = new List<User>();
        [XmlElement("LogTable")] public List<LogTableInfo> LogTables { get; set; } = new List<LogTableInfo>();
        [XmlElement("ScanInfo")] public List<ScanInfo> ScanInfos { get; set; } = new List<ScanInfo>();
    }

    public class Licensing
    {
        private string m_licenseKey = ConfigurationFile.Load().LicenseKey;

        public string LicenseKey { get { return m_licenseKey; } }
    }

    public class FieldValuesInfo
    {
        /// <summary>
        /// The id under which the module's strings hold the text of a field's value, for example
        /// "events.type.4" for the Information event type.
        /// </summary>
        public string GetText(string field, int value)
        {
            return field + "." + value;
        }
    }

    /// <summary>
    /// A module's texts, read from Data/module.txt beside the program: one "id=text" a line.
    /// </summary>
    public class ResStrings
    {
        private Dictionary<string, string> m_strings = new Dictionary<string, string>();

        public void SetModule(string module)
        {
            m_strings.Clear();
            foreach (string line in File.ReadAllLines(Path.Combine(ConfigurationFile.DataFolder, module + ".txt")))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                    m_strings[line.Substring(0, separator)] = line.Substring(separator + 1);
            }
        }

        /// <summary>
        /// An id that the module does not hold is returned as it is.
        /// </summary>
        public string GetString(string id)
        {
            string text;
            return m_strings.TryGetValue(id, out text) ? text : id;
        }
    }
}
