using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

// Controls belong to one thread, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TouchPanelControls_CS_NET5.Tests
{
    /// <summary>
    /// What a user's form and its user do: show a panel, raise input on a control, pump messages,
    /// and close the error box while reading what it showed.
    /// </summary>
    static class Ui
    {
        public static TableLayoutPanel ShowPanel(out Form form)
        {
            form = new Form { Width = 800, Height = 300 };
            TableLayoutPanel tlp = new TableLayoutPanel { Dock = DockStyle.Fill };
            form.Controls.Add(tlp);
            form.Show();
            return tlp;
        }

        public static void Raise(Control c, string onMethod, EventArgs e)
        {
            MethodInfo m = c.GetType().GetMethod(onMethod, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null);
            m.Invoke(c, new object[] { e });
            Application.DoEvents();
        }

        public static void Press(Control c) => Raise(c, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        public static void Release(Control c) => Raise(c, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
        public static void Key(Control c, Keys key) => Raise(c, "OnKeyDown", new KeyEventArgs(key));
        public static void KeyUp(Control c, Keys key) => Raise(c, "OnKeyUp", new KeyEventArgs(key));
        public static void EnterOn(Button b) => Raise(b, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.Return));

        public static void Pump(int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Runs the action and returns the text of every error box it showed, each closed at once.
        /// </summary>
        public static List<string> ErrorBoxes(Action action)
        {
            List<string> texts = new List<string>();
            System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
            closer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (text != null && f.Visible && !f.InvokeRequired)
                    {
                        texts.Add(f.Text + ":" + text.GetValue(f));
                        f.Close();
                    }
                }
            };
            closer.Start();
            try
            {
                action();
            }
            finally
            {
                closer.Stop();
            }
            return texts;
        }
    }
}
