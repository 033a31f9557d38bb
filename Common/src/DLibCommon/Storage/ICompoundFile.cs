namespace DLibCommon.Storage
{
    /// <summary>
    /// An open compound file: named data blocks, listed in its footer.
    /// </summary>
    public interface ICompoundFile
    {
        CFFooter Footer { get; }

        /// <summary>
        /// The data of the block at that place in Footer.BlocksInfos
        /// </summary>
        CFDataBlock ReadDataBlock(int index);

        void CloseFile();
    }
}
