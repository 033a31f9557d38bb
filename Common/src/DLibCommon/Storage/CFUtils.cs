namespace DLibCommon.Storage
{
    using System.IO;
    using DLibCommon.Storage.Streams;

    /// <summary>
    /// Opens compound files (the legacy ".exp" export files). Layout, after decryption with the
    /// file's password when it has one: the Int32 signature "CF01", the blocks' data, the footer
    /// (Int32 count, then per block its name, Int64 offset and Int32 length) and, last, the Int64
    /// offset of the footer.
    /// </summary>
    public static class CFUtils
    {
        public const int Signature = 0x31304643;

        public enum CFAccessMode
        {
            ReadOnly
        }

        public static ICompoundFile OpenFile(string path, CFAccessMode mode, string password)
        {
            MemoryStream content = new MemoryStream();
            using (Stream file = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (Stream plain = string.IsNullOrEmpty(password) ? file : new EncryptedStream(file, password))
                plain.CopyTo(content);
            content.Position = 0;
            return new CompoundFile(content);
        }

        private class CompoundFile : ICompoundFile
        {
            private readonly BinaryReader reader;

            public CompoundFile(MemoryStream content)
            {
                reader = new BinaryReader(content);
                Footer = new CFFooter();
                if (content.Length < 12 || reader.ReadInt32() != Signature)
                    throw new InvalidDataException("Not a compound file, or the password is wrong.");
                content.Position = content.Length - 8;
                content.Position = reader.ReadInt64();
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    Footer.BlocksInfos.Add(new CFBlockInfo() { Name = reader.ReadString(), Offset = reader.ReadInt64(), Length = reader.ReadInt32() });
            }

            public CFFooter Footer { get; private set; }

            public CFDataBlock ReadDataBlock(int index)
            {
                CFBlockInfo info = Footer.BlocksInfos[index];
                reader.BaseStream.Position = info.Offset;
                return new CFDataBlock() { Data = reader.ReadBytes(info.Length) };
            }

            public void CloseFile()
            {
                reader.Close();
            }
        }
    }
}
