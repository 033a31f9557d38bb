namespace Filtering
{
    /// <summary>
    /// One condition of a filter: field, operator and value, with the brackets opened before it
    /// and closed after it. The lines of a filter must all match.
    /// </summary>
    public class FilterLine
    {
        public string FieldName { get; set; }

        public FieldOperator FieldOperator { get; set; }

        public FieldType FieldType { get; set; }

        public string StringValue { get; set; }

        public int OpenedBracketsCount { get; set; }

        public int ClosedBracketsCount { get; set; }
    }
}
