namespace MiscUtils.Object
{
    using System.IO;
    using System.IO.Compression;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml.Serialization;

    /// <summary>
    /// Turns objects into bytes or XML text and back.
    /// </summary>
    public static class ObjectUtils
    {
        /// <summary>
        /// serializes a [Serializable] object and compresses it with deflate
        /// </summary>
        public static byte[] CompressObj(object obj)
        {
            using (MemoryStream buffer = new MemoryStream())
            {
                using (DeflateStream deflate = new DeflateStream(buffer, CompressionMode.Compress, true))
                    new BinaryFormatter().Serialize(deflate, obj);
                return buffer.ToArray();
            }
        }

        /// <summary>
        /// the object that CompressObj turned into these bytes
        /// </summary>
        public static object UncompressObj(byte[] data)
        {
            using (DeflateStream deflate = new DeflateStream(new MemoryStream(data), CompressionMode.Decompress))
                return new BinaryFormatter().Deserialize(deflate);
        }

        public static T ObjectFromXMLStr<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static string ObjectToXMLStr(object obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                return writer.ToString();
            }
        }
    }
}
