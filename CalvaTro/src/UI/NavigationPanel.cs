namespace CalvaTro.UI
{
    using System.Drawing;
    using System.Windows.Forms;
    using System.Resources;
    using System.ComponentModel;
    using CalvaTro.UI.ToolStrips;


    /// <summary>
    /// Represents a titled navigation panel.
    /// </summary>
    [Designer(typeof(System.Windows.Forms.Design.ParentControlDesigner))]
    public partial class NavigationPanel : UserControl
    {
        private int titleSetCount = 0;

        public NavigationPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the title of the navigation panel.
        /// </summary>
        [Localizable(true)]
        public string Title
        {
            get
            {
                return this.labelTitle.Text;
            }

            set
            {
                this.labelTitle.Text = value;
                titleSetCount++;
            }
        }

        /// <summary>
        /// Resizes the inner components.
        /// </summary>
        private void NavigationPanel_SizeChanged(object sender, System.EventArgs e)
        {
            // Keeps a 24 px margin, so a 200 px panel gives a 176 px separator.
            this.separationPanel.Width = (this.Width - 24);
        }

        /// <summary>
        /// Draws the separationPanel.
        /// </summary>
        private void separationPanel_Paint(object sender, PaintEventArgs e)
        {
            // The colour table is read on every paint, so a theme change shows on the next
            // repaint. Only the invalidated area is filled.
            using (SolidBrush brush = new SolidBrush(DisplayInformation.ColorTable.BorderDark))
            {
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
            }
        }
    }
}
