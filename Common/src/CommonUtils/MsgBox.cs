namespace CommonUtils
{
    using System;
    using System.Media;
    using System.Windows.Forms;

    /// <summary>
    /// Message boxes of the console, titled with the main window's caption.
    /// </summary>
    public static class MsgBox
    {
        public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(text, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            string caption = Application.OpenForms.Count > 0 ? Application.OpenForms[0].Text : Application.ProductName;
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }

        /// <summary>
        /// The system's warning sound (the type is the sound's kind; every kind gives the default beep)
        /// </summary>
        public static void MessageBeep(int type)
        {
            try
            {
                SystemSounds.Beep.Play();
            }
            catch (Exception ex)
            {
                Logger.LANDETROLog.LogExceptionAsWarning(ex);
            }
        }
    }
}
