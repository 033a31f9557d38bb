namespace selmcrmi
{
    using System;

    /// <summary>
    /// The hours of a week when an operation may run, encoded as 42 hex digits: six per day from Monday to
    /// Sunday, the 24 bits of a day from hour 0 (highest bit) to hour 23. "FFFFFF" allows a whole day.
    /// </summary>
    public class NormalOpTimeEncoder
    {
        private readonly int[] days = new int[7];

        public NormalOpTimeEncoder(string timeFrame)
        {
            for (int day = 0; day < 7; day++)
                days[day] = Convert.ToInt32(timeFrame.Substring(day * 6, 6), 16);
        }

        /// <summary>
        /// True when the operation may run in this hour (day 0 is Monday, hour 0 to 23)
        /// </summary>
        public bool this[int day, int hour]
        {
            get { return ((days[day] >> (23 - hour)) & 1) == 1; }
        }
    }
}
