/*
 * Declares what a page can ask of its host: status bar text and progress, a bottom note bar with a
 * click handler, objects shared under string keys, requests sent to one page or broadcast to all,
 * page lookup and selection, and main-menu item state. A page reaches it through IPage.Framework.
 */
using System;
using System.Windows.Forms;
using CalvaTro.UI;

namespace CalvaTro
{
    /// <summary>
    /// What pages see of the host: status bar, bottom note, shared objects, requests between pages
    /// and the main menu.
    /// </summary>
    public interface IFramework
    {
        ServicesManager ServicesManager { get; }

        void SetStatusBar(string text, int progress, bool marquee);
        void SetStatusBarEx(string text, Byte section);
        void SetStatusBarSaveImage(bool visible);

        void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler handler);
        void HideBottomNoteBar();
        void GetBottomNoteBarInfo(out bool Visible, out string Text, out BottomNoteType Type);

        void SetSharedObject(string key, object value);
        object GetSharedObject(string key);

        object SendRequest(string senderId, string recipientId, string method, bool bringToFront, params object[] list);
        /// <summary>
        /// Same as the overload above, with an extra loadPlugin flag placed before the request
        /// arguments.
        /// </summary>
        object SendRequest(string senderId, string recipientId, string method, bool bringToFront, bool loadPlugin, params object[] list);
        void BroadcastRequest(string senderId, string method, params object[] list);

        void SelectPage(string id);
        Control FindPage(string id);
        PageControl FindPagePart(string id);

        void SetMenuItemState(string id, bool enabled, bool visible);
        void RefreshMainFormTitle();
        string LoadString(string name);
    }
}
