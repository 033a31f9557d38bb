namespace landetro.NSM2012.Core
{
    using selmcrmi;

    /// <summary>
    /// The configuration the service provider hands to its users.
    /// </summary>
    public class ConfigurationObject
    {
        private readonly GlobalConfig globalConfig = new GlobalConfig();

        public GlobalConfig GlobalConfig
        {
            get { return globalConfig; }
        }
    }
}
