namespace CalvaTro
{
    /// <summary>
    /// Kind of a bottom note, weakest first.
    /// </summary>
    public enum BottomNoteType
    {
        Information,
        Warning,
        Error
    }
}
