namespace DLibCommon.Storage
{
    using System.Collections.Generic;

    /// <summary>
    /// The list of blocks at the end of a compound file.
    /// </summary>
    public class CFFooter
    {
        public List<CFBlockInfo> BlocksInfos { get; } = new List<CFBlockInfo>();
    }

    /// <summary>
    /// One block of a compound file: its name, and where its data lies in the file.
    /// </summary>
    public class CFBlockInfo
    {
        public string Name { get; set; }

        public long Offset { get; set; }

        public int Length { get; set; }
    }

    public class CFDataBlock
    {
        public byte[] Data { get; set; }
    }
}
