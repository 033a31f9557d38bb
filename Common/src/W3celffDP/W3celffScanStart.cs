namespace W3celffDP
{
    using System;

    /// <summary>
    /// An order to collect the W3C extended log files of one machine.
    /// </summary>
    [Serializable]
    public class W3celffScanStart
    {
        public string ComputerName;
        public string JobId;
    }
}
