namespace selmcrmi.ProfilesSettings
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using MiscUtils.Object;

    /// <summary>
    /// The store of the action profiles, kept in Data\ActionProfiles.xml. Every call reads the file,
    /// so the console and the processing service see the last saved state. The members are static;
    /// an instance may be made as well.
    /// </summary>
    public class ProfilesManager
    {
        private static readonly object _lock = new object();

        private static string FilePath
        {
            get { return Path.Combine(Config.DataFolder, "ActionProfiles.xml"); }
        }

        private static List<ActionProfile> Load()
        {
            lock (_lock)
            {
                return ObjectUtils.ObjectFromXMLFileOrNew<List<ActionProfile>>(FilePath, "ActionProfiles");
            }
        }

        private static void Save(List<ActionProfile> profiles)
        {
            lock (_lock)
                ObjectUtils.ObjectToXMLFile(FilePath, profiles, "ActionProfiles");
        }

        /// <summary>
        /// All profiles, in the order they were added
        /// </summary>
        public static List<ActionProfile> GetActionProfiles()
        {
            return Load();
        }

        /// <summary>
        /// The profile with that Id, or null
        /// </summary>
        public static ActionProfile GetActionProfileById(Guid id)
        {
            return Load().Find(p => p.Id == id);
        }

        /// <summary>
        /// The profile with that name (case ignored), or null
        /// </summary>
        public static ActionProfile GetActionProfileByName(string name)
        {
            return Load().Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Stores a new profile; one without an Id gets a new one
        /// </summary>
        public static void AddActionProfile(ActionProfile profile)
        {
            lock (_lock)
            {
                if (profile.Id == Guid.Empty)
                    profile.Id = Guid.NewGuid();
                List<ActionProfile> profiles = Load();
                profiles.Add(profile);
                Save(profiles);
            }
        }

        /// <summary>
        /// Replaces the stored profile of the same Id
        /// </summary>
        public static void UpdateActionProfile(ActionProfile profile)
        {
            lock (_lock)
            {
                List<ActionProfile> profiles = Load();
                int index = profiles.FindIndex(p => p.Id == profile.Id);
                if (index < 0)
                    throw new ArgumentException("No action profile has the Id " + profile.Id);
                profiles[index] = profile;
                Save(profiles);
            }
        }
    }
}
