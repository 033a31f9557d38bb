namespace DLibCommon.FilterEval
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text.RegularExpressions;
    using DLibCommon.Interfaces;
    using DLibCommon.Row;
    using Filtering;

    /// <summary>
    /// Tells whether a row matches a filter. A row matches when it matches every line; the
    /// lines' brackets group them and must balance. A null or empty filter matches every row.
    /// A line matches when the row has a value for its field and the value compares as the
    /// operator says: numbers and dates by value, text ignoring case. A value that cannot be read
    /// as the field's type matches nothing.
    /// </summary>
    public class FilterEvaluator
    {
        private readonly IDTable table;
        private List<FilterLine> lines = new List<FilterLine>();

        /// <summary>
        /// An evaluator for rows of the table; a line of a field the table lacks is left out
        /// </summary>
        public FilterEvaluator(IDTable table)
        {
            this.table = table;
        }

        /// <summary>
        /// Takes the filter; throws ArgumentException when its brackets do not balance
        /// </summary>
        public void Initialize(List<FilterLine> filter)
        {
            int open = 0;
            for (int i = 0; filter != null && i < filter.Count; i++)
            {
                open += filter[i].OpenedBracketsCount;
                if (filter[i].OpenedBracketsCount < 0 || filter[i].ClosedBracketsCount < 0 || (open -= filter[i].ClosedBracketsCount) < 0)
                    throw new ArgumentException(string.Format("Filter line {0} closes a bracket that is not open.", i + 1));
            }
            if (open != 0)
                throw new ArgumentException(string.Format("The filter leaves {0} bracket(s) open.", open));
            lines = (filter ?? new List<FilterLine>()).Where(line => table.Info.HasCol(line.FieldName)).ToList();
        }

        public bool IsMatch(DataRow row)
        {
            return lines.All(line => IsMatch(line, row.GetValue(line.FieldName)));
        }

        private static bool IsMatch(FilterLine line, DataValue value)
        {
            if (value == null)
                return false;
            string text = line.StringValue ?? string.Empty;
            switch (line.FieldOperator)
            {
                case FieldOperator.Equal:
                    return Compare(value.Value, text) == 0;
                case FieldOperator.GreaterThan:
                    return Compare(value.Value, text) > 0;
                case FieldOperator.LessThan:
                    return Compare(value.Value, text) < 0;
                case FieldOperator.Contains:
                    return value.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
                case FieldOperator.Like:
                    string pattern = "^" + Regex.Escape(text).Replace("%", ".*").Replace("_", ".") + "$";
                    return Regex.IsMatch(value.ToString(), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                case FieldOperator.InSet:
                    return text.Split(',').Any(item => Compare(value.Value, item.Trim()) == 0);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The order of the value and the text read as the value's type; null when the text
        /// cannot be read so
        /// </summary>
        private static int? Compare(object value, string text)
        {
            if (value is string)
                return string.Compare((string)value, text, StringComparison.OrdinalIgnoreCase);
            if (value is DateTime)
            {
                DateTime date;
                if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return null;
                return ((DateTime)value).CompareTo(date);
            }
            double number;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return null;
            return Convert.ToDouble(value, CultureInfo.InvariantCulture).CompareTo(number);
        }
    }
}
