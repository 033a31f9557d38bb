namespace MiscUtils.Cmd
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Command-line parameters: "-name=value" gives a parameter with a value, a bare "-name" a
    /// simple (flag) parameter. Names are matched without regard to case.
    /// </summary>
    public class Params
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> simpleParams = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Params(string[] args)
        {
            foreach (string arg in args)
            {
                string text = arg.StartsWith("-") ? arg.Substring(1) : arg;
                int separator = text.IndexOf('=');
                if (separator > 0)
                    values[text.Substring(0, separator)] = text.Substring(separator + 1);
                else if (text.Length > 0)
                    simpleParams.Add(text);
            }
        }

        /// <summary>
        /// True when the parameter was given with a value
        /// </summary>
        public bool HasParameter(string name)
        {
            return values.ContainsKey(name);
        }

        /// <summary>
        /// The value of the parameter, or null when it was not given
        /// </summary>
        public string FetchParamValue(string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// True when the flag was given without a value
        /// </summary>
        public bool HasSimpleParam(string name)
        {
            return simpleParams.Contains(name);
        }

        /// <summary>
        /// Decodes a value that a caller encoded for the command line (Base64 of its UTF-8 text),
        /// e.g. the XML of a list.
        /// </summary>
        public string DecodeParam(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
