using System;
using System.Collections.Generic;
using System.Drawing;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// A colour table read from text such as "BorderDark=#6F9DD9;BorderLight=#FFFFFF;..." (one
    /// pair for each colour of IColorTable); the theme tables are kept so in the resources.
    /// </summary>
    public class CustomColorTable : IColorTable
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void Load(string table)
        {
            foreach (string pair in table.Split(new char[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split('=');
                if (parts.Length == 2)
                    colors[parts[0].Trim()] = ColorTranslator.FromHtml(parts[1].Trim());
            }
        }

        public Color BorderDark { get { return colors["BorderDark"]; } }
        public Color BorderLight { get { return colors["BorderLight"]; } }
        public Color BackgroundBegin { get { return colors["BackgroundBegin"]; } }
        public Color BackgroundEnd { get { return colors["BackgroundEnd"]; } }
        public Color SelectedBegin { get { return colors["SelectedBegin"]; } }
        public Color SelectedEnd { get { return colors["SelectedEnd"]; } }
    }
}
