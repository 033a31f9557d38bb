using System.Drawing;

namespace CalvaTro
{
    /// <summary>
    /// A page shown by the framework: a container of pages or a plugin page.
    /// </summary>
    public interface IPage
    {
        string Caption { get; set; }
        IFramework Framework { get; set; }
        Icon Icon { get; set; }
        string ID { get; set; }
        string MainPageCaption { get; set; }
        string MainPageId { get; set; }

        /// <summary>
        /// -1 when the page has no splitter
        /// </summary>
        int SplitterPosition { get; set; }
        string ToolTipText { get; set; }

        bool ContainsPagePart(string id);
        void OnLeave();
        void OnSelect();
        void SelectPagePart(string id);
    }
}
