using System.Drawing;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// The colours the console's strips and panels are drawn with, after the desktop theme.
    /// </summary>
    public interface IColorTable
    {
        /// <summary>
        /// Borders and separator lines
        /// </summary>
        Color BorderDark { get; }

        /// <summary>
        /// The light edge of raised parts
        /// </summary>
        Color BorderLight { get; }

        /// <summary>
        /// Top of a strip's background
        /// </summary>
        Color BackgroundBegin { get; }

        /// <summary>
        /// Bottom of a strip's background
        /// </summary>
        Color BackgroundEnd { get; }

        /// <summary>
        /// Top of a selected or hovered item
        /// </summary>
        Color SelectedBegin { get; }

        /// <summary>
        /// Bottom of a selected or hovered item
        /// </summary>
        Color SelectedEnd { get; }
    }
}
