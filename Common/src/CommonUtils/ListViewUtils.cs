namespace CommonUtils
{
    using System.Windows.Forms;

    /// <summary>
    /// Helpers for list views in details view: the images of the column headers (sort arrows).
    /// </summary>
    public static class ListViewUtils
    {
        /// <summary>
        /// The list's image list also gives the images of its column headers.
        /// </summary>
        public static void Initialize(ListView listView, ImageList images)
        {
            listView.SmallImageList = images;
        }

        public static void ClearHeaderImages(ListView listView)
        {
            foreach (ColumnHeader column in listView.Columns)
                column.ImageIndex = -1;
        }

        public static void SetHeaderImage(ColumnHeader column, int imageIndex)
        {
            column.ImageIndex = imageIndex;
        }
    }
}
