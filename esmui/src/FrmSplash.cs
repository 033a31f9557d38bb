namespace esmui
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shown while the console loads its configuration. The framework makes the main window its
    /// owner and then builds the menu through the main window's handle: Windows creates that
    /// handle for an owned window, Mono does not, so the splash creates it when it loads.
    /// </summary>
    class FrmSplash : Form
    {
        public FrmSplash(string productName)
        {
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.Font = new Font(FontFamily.GenericSansSerif, 14f, FontStyle.Bold);
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = productName + "\nloading...";
            this.Controls.Add(label);
            this.BackColor = Color.White;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.ControlBox = false;
            this.Size = new Size(420, 160);
        }

        protected override void OnLoad(System.EventArgs e)
        {
            if (Owner != null && !Owner.IsHandleCreated)
                Owner.Handle.ToString();
            base.OnLoad(e);
        }
    }
}
