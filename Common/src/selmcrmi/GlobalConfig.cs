namespace selmcrmi
{
    /// <summary>
    /// The product's settings as an object; its data folder is Config.DataFolder.
    /// </summary>
    public class GlobalConfig
    {
        public string DataFolder
        {
            get { return Config.DataFolder; }
        }
    }
}
