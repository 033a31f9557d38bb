namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using DLibCommon;
    using DLibCommon.Storage;
    using DLibCommon.Storage.Streams;
    using DLibM;
    using Xunit;

    public class DLibMTests
    {
        const string Descriptions = "cols:7;bookmark,i;DESCRIPTION_ID,i;EVENT_ID,i;DESCRIPTION,s;SOURCE_HASH,s;TEMPLATE,s;FLAGS,i;OS_VERSION,s~;~"
            + "rows:2;r:1,7;4624;\"An account was logged on; id %1\";ab12;\"\";0;6.1;r:2,8;4625;\"Logon \\\"failed\\\" for C:\\\\x\";cd34;t;0;6.1";

        const string Security = "cols:6;bookmark,i;EVENT_ID,i;DESCRIPTION_ID,i;DATE,d;TIME,d;COMPUTER,s;SYS_TAGS,s~;~"
            + "rows:3;r:1,4624;7;2020-05-01;10:00:00;DC1;\"%@01@HOST1~01~%%@02@S-1-5-18~02~%\";r:2,4625;8;2020-05-02;11:30:00;DC2;\"%@01@HOST2~01~%\";r:3,1;2;3";

        [Fact]
        public void ExpBlocksParseQuotedValuesAndEscapesAndDropShortRows()
        {
            List<List<string>> rows = Processor.ProcessDataBlock(Descriptions);
            Assert.Equal(2, rows.Count);
            Assert.Equal("DESCRIPTION~;~An account was logged on; id %1", rows[0][2]);
            Assert.Equal("TEMPLATE~;~", rows[0][4]);
            Assert.Equal("DESCRIPTION~;~Logon \"failed\" for C:\\x", rows[1][2]);
            Assert.Equal("OS_VERSION~;~6.1", rows[1][6]);
            Assert.Equal(2, Processor.ProcessDataBlock(Security).Count);
        }

        /// <summary>writes a legacy export file: blocks of UTF-16 text in a compound file, encrypted with the password</summary>
        static void WriteExp(string file, string password, params string[] namesAndBlocks)
        {
            MemoryStream plain = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(plain);
            writer.Write(CFUtils.Signature);
            List<long> offsets = new List<long>();
            for (int i = 0; i < namesAndBlocks.Length; i += 2)
            {
                offsets.Add(plain.Position);
                writer.Write(Encoding.Unicode.GetBytes(namesAndBlocks[i + 1]));
            }
            long footer = plain.Position;
            writer.Write(offsets.Count);
            for (int i = 0; i < offsets.Count; i++)
            {
                writer.Write(namesAndBlocks[2 * i]);
                writer.Write(offsets[i]);
                writer.Write(Encoding.Unicode.GetByteCount(namesAndBlocks[2 * i + 1]));
            }
            writer.Write(footer);
            using (Stream stream = new EncryptedStream(File.Create(file), password))
                plain.WriteTo(stream);
        }

        /// <summary>writes an older-format database, tables given as name, columns "name:TypeCode", rows: values of those types</summary>
        static void WriteV1(string file, params object[] tables)
        {
            using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
            {
                writer.Write(tables.Length / 3);
                for (int t = 0; t < tables.Length; t += 3)
                {
                    string[] columns = (string[])tables[t + 1];
                    object[][] rows = (object[][])tables[t + 2];
                    writer.Write((string)tables[t]);
                    writer.Write(columns.Length);
                    foreach (string column in columns)
                    {
                        writer.Write(column.Split(':')[0]);
                        writer.Write((int)Enum.Parse(typeof(TypeCode), column.Split(':')[1]));
                    }
                    writer.Write((long)rows.Length);
                    foreach (object[] row in rows)
                    {
                        foreach (object value in row)
                        {
                            byte[] bytes = value is string ? ByteConverter.ToByteArray((string)value) : value is int ? ByteConverter.ToByteArray((int)value)
                                : value is byte ? ByteConverter.ToByteArray((byte)value) : value is long ? ByteConverter.ToByteArray((long)value) : ByteConverter.ToByteArray((DateTime)value);
                            writer.Write(bytes.Length);
                            writer.Write(bytes);
                        }
                        writer.Write(0);
                    }
                }
            }
        }
    }
}
