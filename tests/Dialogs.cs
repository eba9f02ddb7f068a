using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Answers the modal dialogs (input boxes, message boxes) that an action opens, from a timer on
    /// the dialog's own message loop, as a user would; and reads the windows that it leaves open.
    /// </summary>
    static class Dialogs
    {
        /// <summary>Runs action; each modal dialog gets input typed into its text box, if it has
        /// one, and its OK button pressed. Returns the text that each dialog showed.</summary>
        public static List<string> Answer(System.Action action, params string[] inputs)
        {
            List<string> shown = new List<string>();
            List<Form> before = Application.OpenForms.Cast<Form>().ToList();
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && !before.Contains(f));
                    if (dialog == null) return;
                    before.Add(dialog);
                    FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    shown.Add(message != null ? (string)message.GetValue(dialog) : dialog.Controls.OfType<Label>().First().Text);
                    TextBox box = dialog.Controls.OfType<TextBox>().FirstOrDefault();
                    if (box != null) box.Text = inputs[shown.Count - 1];
                    Button ok = dialog.Controls.OfType<Button>().FirstOrDefault(b => b.Text == "OK");
                    if (ok != null) ok.PerformClick(); else dialog.Close();
                };
                timer.Start();
                action();
            }
            return shown;
        }

        /// <summary>Each window of type T left open: its text and the items that it lists; then
        /// closes it with its own button.</summary>
        public static List<string[]> Close<T>() where T : Form
        {
            List<string[]> windows = new List<string[]>();
            foreach (T window in Application.OpenForms.OfType<T>().ToList())
            {
                windows.Add(new[] { window.Controls.OfType<Label>().First().Text }
                    .Concat(window.Controls.OfType<ListBox>().First().Items.Cast<object>().Select(i => i.ToString())).ToArray());
                window.Controls.OfType<Button>().First(b => b.Text == "Close").PerformClick();
                Assert.True(window.IsDisposed);
            }
            return windows;
        }
    }
}
