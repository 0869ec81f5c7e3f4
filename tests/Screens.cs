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

        public static T Find<T>(Control screen, string name) where T : Control
        {
            return (T)screen.Controls.Find(name, true)[0];
        }

        public static string Error(Control screen)
        {
            return screen.Controls.Find("lblError", true)[0].Text;
        }

        /// <summary>Pumps the window's messages until the condition holds or ten seconds pass.</summary>
        public static void WaitFor(Func<bool> until)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
