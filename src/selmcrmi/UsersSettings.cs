using System.Xml.Serialization;

namespace selmcrmi.UsersSettings
{
    public class User
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
    }

    public class Group
    {
        [XmlAttribute] public int Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
    }

    public class UsersManager
    {
        private ConfigurationFile m_config = ConfigurationFile.Load();

        /// <summary>
        /// Null when no user group has that id.
        /// </summary>
        public Group GetGroupById(int id)
        {
            return m_config.UserGroups.Find(group => group.Id == id);
        }

        /// <summary>
        /// Null when no user has that id.
        /// </summary>
        public User GetUserById(int id)
        {
            return m_config.Users.Find(user => user.Id == id);
        }
    }
}
