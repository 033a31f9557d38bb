namespace esmui
{
    using System;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using CalvaTro;
    using CalvaTro.Exceptions;
    using Logger;

    /// <summary>
    /// Starts the management console.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            ResourceManager resources = new ResourceManager("esmui.Properties.Resources", typeof(Program).Assembly);
            try
            {
                FormApplication<ProductInformation> application = new FormApplication<ProductInformation>();
                application.ResourceManager = resources;
                AppInitializer initializer = new AppInitializer();
                application.ApplicationInitializer = initializer;
                // the first page is selected before the main window is shown, so the rights are handed over before Run too
                initializer.RunInitialization(application.Framework);
                application.MainFormIcon = (Icon)resources.GetObject("iconConsole");
                application.MainFormSize = new Size(1000, 700);
                application.MinMainFormSize = new Size(640, 480);
                application.SplashScreen = new FrmSplash(new ProductInformation().Name);
                application.CheckForNewerBuilds = true;
                application.Run();
            }
            catch (InstanceAlreadyRunningException)
            {
                // the running console has been brought to the front
                LANDETROLog.LogInfo("The console is already running.");
            }
            catch (FailedToInitializeException)
            {
                MessageBox.Show(resources.GetString("MsgFailedToInitialize"), new ProductInformation().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
