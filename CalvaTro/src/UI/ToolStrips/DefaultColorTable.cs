using System.Drawing;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// The colours used when the desktop theme is not one with its own table.
    /// </summary>
    public class DefaultColorTable : IColorTable
    {
        public Color BorderDark { get { return SystemColors.ControlDark; } }
        public Color BorderLight { get { return SystemColors.ControlLightLight; } }
        public Color BackgroundBegin { get { return SystemColors.ControlLightLight; } }
        public Color BackgroundEnd { get { return SystemColors.Control; } }
        public Color SelectedBegin { get { return SystemColors.Window; } }
        public Color SelectedEnd { get { return SystemColors.GradientInactiveCaption; } }
    }
}
