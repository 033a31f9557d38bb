namespace DLibCommon.Meta
{
    using System.Collections.Generic;

    /// <summary>
    /// The columns of a table, by column number: the fixed (standard) columns first, then the
    /// dynamic ones.
    /// </summary>
    public class DColInfoList : List<DColInfo>
    {
        private readonly int numFixedCols;

        internal DColInfoList(IEnumerable<DColInfo> columns, int numFixedCols)
            : base(columns)
        {
            this.numFixedCols = numFixedCols;
        }

        /// <summary>
        /// The fixed columns that every table of its kind has
        /// </summary>
        public List<DColInfo> StandardColumns
        {
            get { return GetRange(0, numFixedCols); }
        }
    }
}
