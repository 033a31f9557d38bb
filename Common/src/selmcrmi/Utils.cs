namespace selmcrmi
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Lists shown as one line of text: items joined by ", ".
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The items joined by ", " (one item gives the item itself)
        /// </summary>
        public static string StringArrayToString(List<string> items)
        {
            return items == null ? "" : string.Join(", ", items.ToArray());
        }

        /// <summary>
        /// The comma separated items of the text, trimmed, empty ones left out
        /// </summary>
        public static List<string> StringToStringArray(string text)
        {
            List<string> items = new List<string>();
            foreach (string item in (text ?? "").Split(','))
                if (item.Trim().Length > 0)
                    items.Add(item.Trim());
            return items;
        }
    }
}
