using System.Collections.Generic;
using System.Xml.Serialization;
using selmcrmi.FiltersSettings;

namespace selmcrmi.RulesSettings
{
    /// <summary>
    /// What a rule does with a matching event. Email notification goes to the listed user groups
    /// and users, by id.
    /// </summary>
    public class ActionProfile
    {
        [XmlAttribute] public bool Archive { get; set; }
        [XmlAttribute] public bool SendEmailNotification { get; set; }
        [XmlElement("Group")] public List<int> EmailNotificationGroups { get; set; } = new List<int>();
        [XmlElement("User")] public List<int> EmailNotificationUsers { get; set; } = new List<int>();
    }

    /// <summary>
    /// A rule of a rule set: the events of the logs in EventsLogs that match Filter. ActionProfile
    /// is null for a rule without actions.
    /// </summary>
    public class RuleInfo
    {
        [XmlAttribute] public int ProfileId { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public int Importance { get; set; }
        [XmlAttribute] public bool EnableThreshold { get; set; }
        [XmlElement("Log")] public List<int> EventsLogs { get; set; } = new List<int>();
        public Filter Filter { get; set; } = new Filter();
        public ActionProfile ActionProfile { get; set; }
    }

    public class RulesManager
    {
        private ConfigurationFile m_config = ConfigurationFile.Load();

        public List<RuleInfo> GetRulesForProfile(int profileId)
        {
            return m_config.Rules.FindAll(rule => rule.ProfileId == profileId);
        }
    }
}
