using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Sage.UI.AppShell;
using Sage.UI.AppShell.Host;
using Xunit;

// Windows Forms under Mono crashes the test host when tests run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class Ui
    {
        /// <summary>Runs the message loop until the condition holds (or three seconds pass).</summary>
        public static bool Pump(Func<bool> done)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < 3000)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return done();
        }

        /// <summary>A shown shell with the tabbed MDI view, as Example.Program joins them.</summary>
        public static ShellWindow Shell(Sage.UI.Themes.ITheme theme = null)
        {
            ShellWindow shell = new ShellWindow(7) { Theme = theme };
            shell.Show();
            shell.ShowView(new MDIContentWindow());
            Pump(() => Window(shell.View).Visible);
            return shell;
        }

        public static Form Window(IContentWindow window)
        {
            return (Form)Control.FromHandle(new IntPtr(window.GetWindow()));
        }

        public static T Find<T>(Control parent, string name = null) where T : Control
        {
            return All(parent).OfType<T>().First(c => name == null || c.Name == name);
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>Calls a control's protected On... method, as its window does for a user's input.</summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>Runs the action, closing the message box that it shows; gives the box's text.</summary>
        public static string DismissMessageBox(Action action)
        {
            string text = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"));
                if (box != null)
                {
                    text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                    timer.Stop();
                    box.Close();
                }
            };
            timer.Start();
            action();
            timer.Stop();
            return text;
        }
    }

    /// <summary>A content window whose window is a panel; it records what it hears.</summary>
    internal class ProbeWindow : IContentWindow, IContentWindowContainerEvents
    {
        public readonly List<string> Heard = new List<string>();
        public readonly Panel Panel = new Panel();
        private readonly string _id = Guid.NewGuid().ToString();

        public bool AllowClose = true;

        public string ID { get { return _id; } }
        public void Initialize(IAppShell appshell) { }
        public void InitializeWithArguments(IAppShell appshell, string arguments) { }
        public string GetName() { return "Probe"; }
        public string GetDocumentName() { return ""; }
        public int GetWindow() { return (int)Panel.Handle; }
        public int GetIcon() { return -1; }
        public void Show() { }
        public void Hide() { }
        public bool CanClose() { return AllowClose; }
        public bool CanHide() { return true; }
        public void Close() { Heard.Add("Close"); }
        public void OnLoad() { Heard.Add("OnLoad"); }
        public void OnUnload() { Heard.Add("OnUnload"); }
        public void OnActivate() { Heard.Add("OnActivate"); }
        public void OnDeactivate() { Heard.Add("OnDeactivate"); }
    }
}
