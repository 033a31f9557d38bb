namespace CommonUtils.Wizard
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A wizard: its pages one at a time above the Back, Next and Cancel buttons. Next leaves the
    /// page through its CloseFromNext (which may keep the wizard on it) and shows the next page
    /// through its ShowFromNext; Next on the last page, or on a finish page, closes the form with OK.
    /// Cancel closes it with Cancel.
    /// </summary>
    public class Wizard : UserControl
    {
        private const int ButtonsHeight = 46;

        public Button btnBack;
        public Button btnNext;
        public Button btnCancel;

        private readonly Stack<WizardPage> _history = new Stack<WizardPage>();
        private WizardPage _current;
        private bool _backEnabled = true;
        private bool _nextEnabled = true;
        private bool _cancelEnabled = true;
        private bool _isDisableButtons;

        public Wizard()
        {
            Pages = new List<WizardPage>();
            btnBack = NewButton("< &Back", 3);
            btnNext = NewButton("&Next >", 2);
            btnCancel = NewButton("Cancel", 1);
            Controls.AddRange(new Control[] { btnBack, btnNext, btnCancel });
            btnBack.Click += (s, e) => Back();
            btnNext.Click += (s, e) => Next();
            btnCancel.Click += (s, e) => Close(DialogResult.Cancel);
        }

        /// <summary>
        /// The pages in the order Next goes through them
        /// </summary>
        public List<WizardPage> Pages { get; private set; }

        public bool BackEnabled
        {
            get { return _backEnabled; }
            set { _backEnabled = value; UpdateButtons(); }
        }

        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set { _nextEnabled = value; UpdateButtons(); }
        }

        public bool CancelEnabled
        {
            get { return _cancelEnabled; }
            set { _cancelEnabled = value; UpdateButtons(); }
        }

        /// <summary>
        /// All three buttons are disabled
        /// </summary>
        public bool IsDisableButtons
        {
            get { return _isDisableButtons; }
            set { _isDisableButtons = value; UpdateButtons(); }
        }

        /// <summary>
        /// Leaves the current page forward: to the next page, or, from the last one, closes with OK
        /// </summary>
        public void Next()
        {
            if (_current == null)
                return;
            int index = Pages.IndexOf(_current);
            bool finish = _current.IsFinishPage || index == Pages.Count - 1;
            PageEventArgs e = new PageEventArgs(finish ? null : Pages[index + 1]);
            _current.OnCloseFromNext(e);
            if (e.Page == _current)
                return;
            if (e.Page == null)
            {
                Close(DialogResult.OK);
                return;
            }
            _history.Push(_current);
            ShowPage(e.Page);
            e.Page.OnShowFromNext();
        }

        /// <summary>
        /// Goes back to the page shown before
        /// </summary>
        public void Back()
        {
            if (_history.Count > 0)
                ShowPage(_history.Pop());
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (_current == null && Pages.Count > 0)
                ShowPage(Pages[0]);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            foreach (WizardPage page in Pages)
                page.Bounds = new Rectangle(0, 0, Width, Height - ButtonsHeight);
            int left = Width - 8;
            foreach (Button button in new[] { btnCancel, btnNext, btnBack })
            {
                left -= button.Width + (button == btnNext ? 12 : 0);
                button.Location = new Point(left, Height - ButtonsHeight + 12);
                left -= 4;
            }
            base.OnLayout(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - ButtonsHeight, Width, Height - ButtonsHeight);
        }

        private static Button NewButton(string text, int tabIndex)
        {
            Button button = new Button();
            button.Text = text;
            button.Size = new Size(75, 23);
            button.TabIndex = 100 + tabIndex;
            button.UseVisualStyleBackColor = true;
            return button;
        }

        private void ShowPage(WizardPage page)
        {
            _current = page;
            foreach (WizardPage p in Pages)
                p.Visible = p == page;
            page.BringToFront();
            PerformLayout();
            UpdateButtons();
            page.SelectNextControl(page, true, true, true, true);
        }

        private void UpdateButtons()
        {
            bool last = _current != null && (_current.IsFinishPage || Pages.IndexOf(_current) == Pages.Count - 1);
            btnNext.Text = last ? "&Finish" : "&Next >";
            btnBack.Enabled = !_isDisableButtons && _backEnabled && _history.Count > 0;
            btnNext.Enabled = !_isDisableButtons && _nextEnabled;
            btnCancel.Enabled = !_isDisableButtons && _cancelEnabled;
        }

        private void Close(DialogResult result)
        {
            Form form = FindForm();
            if (form != null)
                form.DialogResult = result;
        }
    }
}
