namespace selmcrmi.DataStructure
{
    /// <summary>
    /// The header of one W3C text log: its format version, the software that wrote it and its file.
    /// </summary>
    public class W3CTags
    {
        public string Version { get; set; }

        public string Software { get; set; }

        public string FileName { get; set; }
    }
}
