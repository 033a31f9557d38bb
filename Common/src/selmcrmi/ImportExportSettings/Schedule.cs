namespace selmcrmi.ImportExportSettings
{
    using System;

    /// <summary>
    /// When the data maintenance runs: from StartDate, every Interval hours, in the hours that TimeFrame allows
    /// (see NormalOpTimeEncoder).
    /// </summary>
    public class Schedule
    {
        public DateTime StartDate;
        public string TimeFrame;
        public int Interval;
    }
}
