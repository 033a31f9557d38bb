namespace NSESMSettings.NSAdvancedSettings.NSUsersAndGroups
{
    /// <summary>
    /// Users and groups settings, kept in Data\ESMSettings.xml under AdvancedSettings/UsersAndGroups.
    /// </summary>
    public static class O_UsersAndGroups
    {
        /// <summary>
        /// Name of the user who administers the events manager (receives its alerts); null when not set
        /// </summary>
        public static string EventsManagerAdministrator
        {
            get { return AdvancedSettingsFile.Read("UsersAndGroups/EventsManagerAdministrator"); }
        }
    }
}
