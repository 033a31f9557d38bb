using System.Drawing;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// The colours the console's strips and panels are drawn with, after the desktop theme.
    /// </summary>
    public interface IColorTable
    {
        /// <summary>borders and separator lines</summary>
        Color BorderDark { get; }

        /// <summary>the light edge of raised parts</summary>
        Color BorderLight { get; }

        /// <summary>top of a strip's background</summary>
        Color BackgroundBegin { get; }

        /// <summary>bottom of a strip's background</summary>
        Color BackgroundEnd { get; }

        /// <summary>top of a selected or hovered item</summary>
        Color SelectedBegin { get; }

        /// <summary>bottom of a selected or hovered item</summary>
        Color SelectedEnd { get; }
    }
}
