using System.Collections.Generic;
using System.Xml.Serialization;

namespace selmcrmi.ComputersSettings
{
    /// <summary>
    /// A group of monitored computers, scanned every ScanFrequency seconds.
    /// </summary>
    public class GroupInfo
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public int ScanFrequency { get; set; }
        [XmlAttribute] public bool Enabled { get; set; }
        [XmlElement("ProfileId")] public List<int> ProfileIds { get; set; } = new List<int>();
    }

    /// <summary>
    /// A monitored computer. Its own rule sets apply unless it inherits its group's.
    /// </summary>
    public class ComputerInfo
    {
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public int GroupId { get; set; }
        [XmlAttribute] public bool Enabled { get; set; }
        [XmlAttribute] public bool WindowsEventsInheritSettings { get; set; }
        [XmlElement("ProfileId")] public List<int> ProfileIds { get; set; } = new List<int>();
    }

    public class ComputersManager
    {
        private ConfigurationFile m_config = ConfigurationFile.Load();

        public List<ComputerInfo> GetAllComputers()
        {
            return m_config.Computers;
        }

        /// <summary>
        /// Null when no group has that id.
        /// </summary>
        public GroupInfo GetGroup(int groupId)
        {
            return m_config.Groups.Find(group => group.Id == groupId);
        }

        public List<int> getProfilesIdsForGroup(GroupInfo group)
        {
            return group.ProfileIds;
        }

        public List<int> GetProfilesIdsForComputer(ComputerInfo computer)
        {
            return computer.ProfileIds;
        }
    }
}
