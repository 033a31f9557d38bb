namespace Filtering
{
    /// <summary>
    /// How a filter line compares a field with its value.
    /// </summary>
    public enum FieldOperator
    {
        Equal,
        GreaterThan,
        LessThan,
        /// <summary>
        /// The field's text holds the value (case ignored)
        /// </summary>
        Contains,
        /// <summary>
        /// The value is a pattern: % any text, _ one character (case ignored)
        /// </summary>
        Like,
        /// <summary>
        /// The value is a comma separated list; the field equals one of its items
        /// </summary>
        InSet
    }
}
