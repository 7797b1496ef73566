/*
 * Describes rule sets and the folders they sit in, as read from the XML configuration, and looks
 * them up by id or by folder. ProfilesManager loads the configuration once when it is constructed
 * and answers every query from that copy; a rule set links to its folder through FolderId.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace selmcrmi.ProfilesSettings
{
    public class ProfilesSettings
    {
        public enum ProfileType
        {
            Windows,
            Syslog
        }
    }

    /// <summary>
    /// A rule set, held in a folder of rule sets of the same type.
    /// </summary>
    public class Profile
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public ProfilesSettings.ProfileType Type { get; set; }
        [XmlAttribute] public int FolderId { get; set; }
    }

    public class ProfileFolder
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
        [XmlAttribute] public ProfilesSettings.ProfileType Type { get; set; }
    }

    public class ProfilesManager
    {
        /// <summary>
        /// Loading here means a missing or malformed Configuration.xml throws from the constructor.
        /// </summary>
        private ConfigurationFile m_config = ConfigurationFile.Load();

        /// <summary>
        /// Null when no rule set has that id.
        /// </summary>
        public Profile GetProfileById(int id)
        {
            return m_config.Profiles.Find(profile => profile.Id == id);
        }

        public ProfileFolder GetFolderById(int id)
        {
            return m_config.ProfileFolders.Find(folder => folder.Id == id);
        }

        /// <summary>
        /// Returns the loaded list itself, so changes made to it show in later calls on this
        /// manager.
        /// </summary>
        public List<ProfileFolder> GetProfileFolders()
        {
            return m_config.ProfileFolders;
        }

        public List<Profile> GetProfiles(int folderId)
        {
            return m_config.Profiles.FindAll(profile => profile.FolderId == folderId);
        }
    }
}
