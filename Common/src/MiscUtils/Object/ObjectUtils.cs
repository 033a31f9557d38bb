namespace MiscUtils.Object
{
    using System;
    using System.Collections.Generic;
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
        /// Serializes a [Serializable] object and compresses it with deflate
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
        /// The object that CompressObj turned into these bytes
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

        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// The serializer of the type under that root element (the type's own when root is null), made once
        /// </summary>
        private static XmlSerializer Serializer(Type type, string root)
        {
            lock (serializers)
            {
                string id = type.AssemblyQualifiedName + "|" + root;
                XmlSerializer serializer;
                if (!serializers.TryGetValue(id, out serializer))
                    serializers[id] = serializer = root == null ? new XmlSerializer(type) : new XmlSerializer(type, new XmlRootAttribute(root));
                return serializer;
            }
        }

        /// <summary>
        /// The object kept as XML in that file, under the root element named root (the type's own when null)
        /// </summary>
        public static T ObjectFromXMLFile<T>(string path, string root = null)
        {
            using (StreamReader reader = new StreamReader(path))
                return (T)Serializer(typeof(T), root).Deserialize(reader);
        }

        /// <summary>
        /// As ObjectFromXMLFile; a missing file gives a new T
        /// </summary>
        public static T ObjectFromXMLFileOrNew<T>(string path, string root = null) where T : new()
        {
            return File.Exists(path) ? ObjectFromXMLFile<T>(path, root) : new T();
        }

        /// <summary>
        /// Writes the object as XML to that file, under the root element named root (the type's own when null)
        /// </summary>
        public static void ObjectToXMLFile<T>(string path, T obj, string root = null)
        {
            using (StreamWriter writer = new StreamWriter(path))
                Serializer(typeof(T), root).Serialize(writer, obj);
        }
    }
}
