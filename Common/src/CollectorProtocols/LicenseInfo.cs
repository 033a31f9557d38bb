namespace CollectorProtocols
{
    using System;

    /// <summary>
    /// The licence limits the service hands to the collectors ("SetLicensingInfo"), and the machines over
    /// those limits that the collectors answer ("GetNotification").
    /// </summary>
    [Serializable]
    public class LicenseInfo
    {
        public string licenseKey;
        public int serverNo;
        public int workstationNo;
        /// <summary>
        /// Names of the machines over the limit, comma separated
        /// </summary>
        public string machineList;
    }
}
