using System.Windows.Forms;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// A button of the main bar, drawn as a tab by TabToolStripRenderer.
    /// </summary>
    public class TabStripButton : ToolStripButton
    {
        /// <summary>
        /// The tab has been selected at least once
        /// </summary>
        public bool TabSelected { get; set; }
    }
}
