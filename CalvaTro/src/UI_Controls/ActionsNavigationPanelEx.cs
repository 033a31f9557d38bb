namespace CalvaTro.UI_Controls
{
    using System.Drawing;
    using System.Windows.Forms;
    using CalvaTro.UI;

    /// <summary>
    /// An actions navigation panel with an image at the end of its title.
    /// </summary>
    public class ActionsNavigationPanelEx : ActionsNavigationPanel
    {
        public Image Image
        {
            get { return this.labelTitle.Image; }
            set
            {
                this.labelTitle.Image = value;
                this.labelTitle.ImageAlign = ContentAlignment.MiddleRight;
            }
        }
    }
}
