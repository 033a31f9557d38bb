namespace CommonUtils
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The rights of one user: for each key (such as "Options.AutoUpdate") a set of right bits
    /// (1 read, 2 write, 4 delete).
    /// </summary>
    public class UserRightsPolicy
    {
        /// <summary>
        /// One right of the policy.
        /// </summary>
        public class Right
        {
            [XmlAttribute("key")]
            public string Key;

            [XmlAttribute("value")]
            public int Value;
        }

        [XmlElement("Right")]
        public List<Right> Rights = new List<Right>();

        /// <summary>
        /// The right bits for the key; a key the policy does not name grants nothing.
        /// </summary>
        public int GetRightPolicy(string key)
        {
            Right right = Rights.Find(delegate(Right r) { return r.Key == key; });
            return right == null ? 0 : right.Value;
        }
    }
}
