/*
 * A ComboBox whose entries are Item objects, each drawn as the profile name followed by its
 * actions in brackets, in grey unless the row is selected. The Items property hides the base
 * collection behind a typed wrapper that casts on every read. OnDrawItem makes the same cast.
 * OnDrawItem is only called when the host sets DrawMode to an owner-draw value.
 */
namespace CommonUtils
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A drop-down list of action profiles: each item shows the profile's name and, in grey beside it,
    /// the actions the profile takes.
    /// </summary>
    public class ActionsCombo : ComboBox
    {
        /// <summary>
        /// An action profile as the list shows it. An item with an empty ID stands for no stored profile.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Text starts empty rather than null, so ToString and the measuring in OnDrawItem get
            /// a string for a new item.
            /// </summary>
            public string Text = "";
            public Guid ID;
            public bool Archive;
            public bool SendEmail;
            public bool SendNetMessage;
            public bool SendSMS;
            public bool RunFile;
            public bool SendSNMP;
            public bool ScanComp;
            public bool RunChecks;

            /// <summary>
            /// The names of the actions the profile takes, comma separated
            /// </summary>
            public string ActionsText
            {
                get
                {
                    // The order of the checks fixes the order of the names: Archive and SendSMS
                    // set give "archive, SMS". No flags give an empty string, which OnDrawItem
                    // treats as nothing to show.
                    List<string> actions = new List<string>();
                    if (Archive) actions.Add("archive");
                    if (SendEmail) actions.Add("e-mail");
                    if (SendNetMessage) actions.Add("net message");
                    if (SendSMS) actions.Add("SMS");
                    if (RunFile) actions.Add("run file");
                    if (SendSNMP) actions.Add("SNMP trap");
                    if (ScanComp) actions.Add("scan computer");
                    if (RunChecks) actions.Add("run checks");
                    return string.Join(", ", actions.ToArray());
                }
            }

            /// <summary>
            /// The base ComboBox shows this text in its edit part and in rows it draws itself.
            /// </summary>
            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>
        /// The items of the list, typed.
        /// </summary>
        public class ItemCollection
        {
            /// <summary>
            /// This wraps the base collection rather than copying it, so every change goes straight
            /// to the list shown.
            /// </summary>
            private readonly ComboBox.ObjectCollection _items;

            internal ItemCollection(ComboBox.ObjectCollection items)
            {
                _items = items;
            }

            public int Count
            {
                get { return _items.Count; }
            }

            public Item this[int index]
            {
                // The cast is unchecked: an object that is not an Item, added through base.Items,
                // throws InvalidCastException here.
                get { return (Item)_items[index]; }
            }

            public int Add(Item item)
            {
                return _items.Add(item);
            }

            public void Insert(int index, Item item)
            {
                _items.Insert(index, item);
            }

            public void Clear()
            {
                _items.Clear();
            }
        }

        private readonly ItemCollection _items;

        public ActionsCombo()
        {
            // base.Items is the inherited collection, which the new Items property below hides.
            _items = new ItemCollection(base.Items);
        }

        public new ItemCollection Items
        {
            get { return _items; }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            // Index is -1 when there is no item to draw; then only the background and focus
            // rectangle are drawn.
            if (e.Index >= 0 && e.Index < base.Items.Count)
            {
                Item item = (Item)base.Items[e.Index];
                Size size = TextRenderer.MeasureText(e.Graphics, item.Text, e.Font);
                TextRenderer.DrawText(e.Graphics, item.Text, e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                string actions = item.ActionsText;
                if (actions.Length > 0)
                {
                    // The actions start 4 pixels after the measured name. With bounds at left 0
                    // and 200 wide, a 120-wide name gives a rectangle at 124, 76 wide. Math.Max
                    // keeps the width from going negative, and EndEllipsis cuts an over-long list.
                    Rectangle rest = new Rectangle(e.Bounds.Left + size.Width + 4, e.Bounds.Top, Math.Max(0, e.Bounds.Width - size.Width - 4), e.Bounds.Height);
                    // On a selected row the actions use the same colour as the name; otherwise
                    // they use the system grey text colour.
                    Color color = (e.State & DrawItemState.Selected) != 0 ? e.ForeColor : SystemColors.GrayText;
                    TextRenderer.DrawText(e.Graphics, "(" + actions + ")", e.Font, rest, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
