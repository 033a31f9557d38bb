namespace Filtering
{
    using System.Collections.Generic;

    /// <summary>
    /// The filter lines of a rule.
    /// </summary>
    public class Filter
    {
        private List<FilterLine> lines = new List<FilterLine>();

        public List<FilterLine> Lines
        {
            get { return lines; }
            set { lines = value; }
        }

        /// <summary>
        /// A copy whose lines can be edited without touching this filter
        /// </summary>
        public Filter Clone()
        {
            Filter copy = new Filter();
            foreach (FilterLine line in Lines)
                copy.Lines.Add(new FilterLine
                {
                    FieldName = line.FieldName,
                    FieldOperator = line.FieldOperator,
                    FieldType = line.FieldType,
                    StringValue = line.StringValue,
                    OpenedBracketsCount = line.OpenedBracketsCount,
                    ClosedBracketsCount = line.ClosedBracketsCount
                });
            return copy;
        }
    }
}
