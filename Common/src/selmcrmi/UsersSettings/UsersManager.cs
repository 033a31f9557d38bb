namespace selmcrmi.UsersSettings
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MiscUtils.Object;

    /// <summary>
    /// Reads the users of the product from Data\users.xml.
    /// </summary>
    public class UsersManager
    {
        private readonly List<User> users;

        public UsersManager()
        {
            users = Load(UsersFilePath);
        }

        /// <summary>
        /// The file that holds the users
        /// </summary>
        public static string UsersFilePath
        {
            get { return Path.Combine(Config.DataFolder, "users.xml"); }
        }

        /// <summary>
        /// A missing file means there are no users.
        /// </summary>
        private static List<User> Load(string path)
        {
            return ObjectUtils.ObjectFromXMLFileOrNew<List<User>>(path, "Users");
        }

        /// <summary>
        /// Returns null when no user has this id.
        /// </summary>
        public User GetUserById(int id)
        {
            return users.Find(delegate(User u) { return u.Id == id; });
        }

        /// <summary>
        /// Names match ignoring case, as account names do. Returns null when no user has this name.
        /// </summary>
        public User GetUserByName(string name)
        {
            return users.Find(delegate(User u) { return string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase); });
        }
    }
}
