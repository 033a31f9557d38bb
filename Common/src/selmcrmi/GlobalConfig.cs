namespace selmcrmi
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Settings of the installation as the service reads them.
    /// </summary>
    public class GlobalConfig
    {
        /// <summary>
        /// The data folder, the same as Config.DataFolder
        /// </summary>
        public string DataFolder
        {
            get { return Config.DataFolder; }
        }

        /// <summary>
        /// Today at the time of day when the daily digests go out (setting General.TimeToSendDigests, "HH:mm")
        /// </summary>
        public static DateTime TimeToSendDigests
        {
            get { return DateTime.Today + TimeSpan.Parse(Nvps.Get("General.TimeToSendDigests", "08:00"), CultureInfo.InvariantCulture); }
        }
    }
}
