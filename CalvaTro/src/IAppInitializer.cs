namespace CalvaTro
{
    /// <summary>
    /// The product's own start-up work, run once the main window is shown.
    /// </summary>
    public interface IAppInitializer
    {
        void RunInitialization(IFramework framework);
    }
}
