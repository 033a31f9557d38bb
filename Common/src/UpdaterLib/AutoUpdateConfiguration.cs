namespace UpdaterLib
{
    using System;

    /// <summary>
    /// Settings of the automatic update, kept in Data\AutoUpdate\autoUpdateConfig.xml.
    /// </summary>
    [Serializable]
    public class AutoUpdateConfiguration
    {
        /// <summary>
        /// How often the updater looks for updates
        /// </summary>
        public enum UpdateInterval
        {
            once_a_day,
            once_a_week
        }

        public UpdateInterval Interval;
        public bool CheckUpdatesAutomatically;
        public bool InstallUpdatesAutomatically;
        public bool OnlyNotify;
        public bool ShowMessagesInTheApplication;

        /// <summary>
        /// Mail the administrator about updates, through the server below
        /// </summary>
        public bool SendAlertsToAdministrator;
        public string UpdatesNotificationServerName;
        public string UpdatesNotificationServerPort;
        public string UpdatesNotificationEmailFrom;
        public string UpdatesNotificationSenderName;
        public string UpdatesNotificationEmailTo;

        /// <summary>
        /// Download through a proxy; the user name and password are kept encrypted (EncryptionModule.Encrypter)
        /// </summary>
        public bool UseProxy;
        public string ProxyHost;
        public int ProxyPort;
        public bool ProxyAuthentication;
        public string ProxyUserName;
        public string ProxyPassword;

        /// <summary>
        /// The product the updates are for: its signature in the branding
        /// </summary>
        public string GetProductCode()
        {
            return new Branding().GetProperty("ProductSignature");
        }
    }
}
