namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Shows a dialog modally and works it from inside its modal loop: each form that opens (the dialog,
    /// the message boxes and dialogs it opens) goes to the handler once. Message boxes are recorded in
    /// Messages and answered with Answer.
    /// </summary>
    internal sealed class Ui
    {
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.OK;
        readonly HashSet<Form> seen = new HashSet<Form>();

        public DialogResult Show(Form dialog, Action<Form> handler)
        {
            DialogResult result = DialogResult.None;
            Run(() => result = dialog.ShowDialog(), handler);
            return result;
        }

        /// <summary>
        /// Runs the action; each form it opens goes to the handler, from the message loop
        /// </summary>
        public void Run(Action action, Action<Form> handler)
        {
            seen.UnionWith(OpenForms());
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in new List<Form>(OpenForms()))
                {
                    if (!form.Visible || !seen.Add(form))
                        continue;
                    if (form.GetType().FullName.Contains("MessageBox"))
                    {
                        Messages.Add(Texts(form));
                        form.DialogResult = Answer;
                    }
                    else
                        form.BeginInvoke(handler, form);   // outside the tick, so the timer goes on in the dialogs it opens
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
        }

        /// <summary>
        /// The control of that name inside the parent
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        static IEnumerable<Form> OpenForms()
        {
            foreach (Form form in Application.OpenForms)
                yield return form;
        }

        static string Texts(Form box)
        {
            string texts = "";
            foreach (FieldInfo field in box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (field.FieldType == typeof(string))
                    texts += field.GetValue(box) + "|";
            return texts;
        }
    }
}
