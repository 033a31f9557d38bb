namespace selmcrmi
{
    /// <summary>
    /// The product's texts, grouped by module (the program or library that shows them).
    /// </summary>
    public class ResStrings
    {
        /// <summary>
        /// the module whose texts this object gives
        /// </summary>
        public string Module { get; private set; }

        public void SetModule(string module)
        {
            Module = module;
        }
    }
}
