using System.ComponentModel;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    /// <summary>
    /// Represents a link on the NavigationPanel.
    /// </summary>
    [ToolboxItem(false)]
    public class ActionLinkLabel : LinkLabel
    {
        /// <summary>
        /// Gets or sets a value that indicates if the link
        /// starts a group of links.
        /// </summary>
        public bool StartsGroup
        {
            get
            {
                return this.startsGroup;
            }
            set
            {
                this.startsGroup = value;
            }
        }

        /// <summary>
        /// Defaults to false; the label only stores the flag.
        /// </summary>
        bool startsGroup;
    }
}
