namespace Filtering
{
    /// <summary>
    /// How a filter line's value is read. None: as the type of the field it is compared with.
    /// </summary>
    public enum FieldType
    {
        None
    }
}
