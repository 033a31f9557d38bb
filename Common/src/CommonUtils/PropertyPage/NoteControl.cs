namespace CommonUtils.PropertyPage
{
    /// <summary>
    /// A note on a property page: a small image and its text (Title) beside it.
    /// </summary>
    public class NoteControl : PropertyPageHeader
    {
        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
