namespace UpdaterLib
{
    using System;

    /// <summary>
    /// Settings of the automatic update, kept in Data\AutoUpdate\autoUpdateConfig.xml.
    /// </summary>
    [Serializable]
    public class AutoUpdateConfiguration
    {
    }
}
