using System.Collections;
using System.Xml.Serialization;

namespace selmcrmi.DbStructure
{
    public enum LogType
    {
        Windows
    }

    /// <summary>
    /// A log that the monitor collects, such as Security, and the id that rules name it by.
    /// </summary>
    public class LogTableInfo
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string LogName { get; set; }
        [XmlAttribute] public LogType Type { get; set; }
    }

    public class DbStructureInfo
    {
        private ConfigurationFile m_config = ConfigurationFile.Load();

        public ArrayList GetLogTablesInfo(LogType type)
        {
            return new ArrayList(m_config.LogTables.FindAll(log => log.Type == type));
        }
    }
}
