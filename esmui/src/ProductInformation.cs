namespace esmui
{
    using CalvaTro;

    /// <summary>
    /// The management console as the framework sees it.
    /// </summary>
    public class ProductInformation : IProductInformation
    {
        public string Name
        {
            get { return "Events Manager Console"; }
        }

        public string DataPath
        {
            get { return selmcrmi.Config.DataFolder; }
        }

        public string HomePath
        {
            get { return UpdaterLib.Configuration.HomeFolder; }
        }

        public int BuildNumber
        {
            get { return 1200; }
        }

        public string AutocheckId
        {
            get { return "ESM"; }
        }

        public string LanguageId
        {
            get { return "en"; }
        }

        public string DownloadLocation
        {
            get { return "http://software.updates.example/download/esm"; }
        }
    }
}
