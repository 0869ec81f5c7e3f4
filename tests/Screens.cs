using System;
using System.Threading;
using System.Windows.Forms;
using fax.Ui;

namespace DorroLor.Tests
{
    /// <summary>Drives the program's screens as a user would: shown in a window, typed into, clicked.</summary>
    public static class Screens
    {
        /// <summary>Shows the screen in a window, lets it run until it ends, and gives its result.</summary>
        public static UcResult Run(ucBaseControl screen, Action<ucBaseControl> act, Func<ucBaseControl, bool> until = null)
        {
            Form form = new Form();
            form.Controls.Add(screen);
            form.Show();
            act(screen);
            WaitFor(() => screen.IsDisposed || (until != null && until(screen)));
            return screen.UcReturn;
        }

        public static void Type(Control screen, string name, string text)
        {
            screen.Controls.Find(name, true)[0].Text = text;
        }

        public static void Click(Control screen, string name)
        {
            ((Button)screen.Controls.Find(name, true)[0]).PerformClick();
        }

        /// <summary>Raises a control's event as the user's action would, e.g. OnClick.</summary>
        public static void Raise(Control control, string method, EventArgs args = null)
        {
            args = args ?? EventArgs.Empty;
            control.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }

        /// <summary>Presses and clicks a control that is not a button.</summary>
        public static void Press(Control control)
        {
            Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Raise(control, "OnClick");
        }

        public static T Find<T>(Control screen, string name) where T : Control
        {
            return (T)screen.Controls.Find(name, true)[0];
        }

        public static string Error(Control screen)
        {
            return screen.Controls.Find("lblError", true)[0].Text;
        }

        /// <summary>Pumps the window's messages until the condition holds or the seconds pass.</summary>
        public static void WaitFor(Func<bool> until, int seconds = 10)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
