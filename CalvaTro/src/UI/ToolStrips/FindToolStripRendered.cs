namespace CalvaTro.UI.ToolStrips
{
    using System.Windows.Forms;

    /// <summary>
    /// Renderer of a page's find bar: flat, without the rounded border.
    /// </summary>
    public class FindToolStripRendered : ToolStripProfessionalRenderer
    {
        public FindToolStripRendered()
        {
            RoundedEdges = false;
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
        {
        }
    }
}
