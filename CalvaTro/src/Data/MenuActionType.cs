namespace CalvaTro.Data
{
    /// <summary>
    /// What a menu item does when clicked.
    /// </summary>
    internal enum MenuActionType
    {
        None,
        Select,
        Call,
        Execute,
        Exit
    }
}
