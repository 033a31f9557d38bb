namespace CalvaTro
{
    /// <summary>
    /// What the framework needs to know about the product that hosts it.
    /// </summary>
    public interface IProductInformation
    {
        /// <summary>
        /// Product name, also the main window title
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Folder of the product's settings, with toolcfg_frameworkConfig.xml
        /// </summary>
        string DataPath { get; }

        /// <summary>
        /// Install folder; plugin dlls are relative to it
        /// </summary>
        string HomePath { get; }

        /// <summary>
        /// Installed build number
        /// </summary>
        int BuildNumber { get; }

        /// <summary>
        /// Product code the update server knows the product by
        /// </summary>
        string AutocheckId { get; }

        /// <summary>
        /// Language code sent to the update server
        /// </summary>
        string LanguageId { get; }

        /// <summary>
        /// Where a newer build is downloaded
        /// </summary>
        string DownloadLocation { get; }
    }
}
