/*
 * Metadata for one page or part: its id, parent id, caption and icon.
 */
using System.Drawing;

namespace CalvaTro.Data
{
    internal class BasicPageData
    {
        #region Fields
        //basic
        public string ID;
        public string ParentID;
        public string Caption;
        public Icon Icon;
        #endregion
    }
}
