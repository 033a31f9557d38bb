namespace CalvaTro
{
    /// <summary>
    /// What the framework needs to know about the product that hosts it.
    /// </summary>
    public interface IProductInformation
    {
        /// <summary>product name, also the main window title</summary>
        string Name { get; }

        /// <summary>folder of the product's settings, with toolcfg_frameworkConfig.xml</summary>
        string DataPath { get; }

        /// <summary>install folder; plugin dlls are relative to it</summary>
        string HomePath { get; }

        /// <summary>installed build number</summary>
        int BuildNumber { get; }

        /// <summary>product code the update server knows the product by</summary>
        string AutocheckId { get; }

        /// <summary>language code sent to the update server</summary>
        string LanguageId { get; }

        /// <summary>where a newer build is downloaded</summary>
        string DownloadLocation { get; }
    }
}
