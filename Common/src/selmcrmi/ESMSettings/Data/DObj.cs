namespace selmcrmi.ESMSettings.Data
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// What the settings store keeps about one of its objects (a rule, a folder, ...) besides the object itself.
    /// </summary>
    public class DObj
    {
        /// <summary>
        /// Id of the object
        /// </summary>
        [XmlAttribute]
        public Guid Id;

        /// <summary>
        /// When the object was last saved (UTC)
        /// </summary>
        [XmlAttribute]
        public DateTime LastModTime;
    }
}
