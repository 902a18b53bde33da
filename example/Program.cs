/*
 * Runs the shell window that Start builds, showing the page named by the first argument or
 * page.html beside the program. Start themes the tab panel and registers one icon that both tasks
 * share. The view, the tasks and the snapin are added once the window is shown, and the view comes
 * first, since OpenTask hands each window to it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Sage.UI.AppShell;
using Sage.UI.AppShell.Host;

namespace Example
{
    /// <summary>
    /// Does the shell's part: makes the shell stand-in and the tabbed MDI view, then opens a web
    /// page tab, a form tab and, beside the view, a snapin made from XML.
    /// </summary>
    public static class Program
    {
        public const string SnapinXml = "<Snapins><Snapin Assembly=\"Example\" Type=\"Example.ExampleSnapin\" /></Snapins>";

        [STAThread]
        public static void Main(string[] args)
        {
            string page = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "page.html");
            Application.Run(Start(page));
        }

        public static ShellWindow Start(string page)
        {
            ShellTheme theme = new ShellTheme();
            // The values must have the types that TabPanelTheme casts them to: Color, a string and
            // a bool.
            theme["TabPanel.BackColor"] = Color.LightSteelBlue;
            theme["TabPanel.TabStyle"] = "3D";
            theme["TabPanel.ActiveTabColor"] = Color.White;
            theme["TabPanel.TabForeColor"] = Color.Navy;
            theme["TabPanel.ShowIconsInTabs"] = true;
            ShellWindow shell = new ShellWindow(1) { Theme = theme };
            int icon = shell.ImageManager.AddIconToImageList("task", SystemIcons.Application.Handle);

            shell.Shown += delegate
            {
                shell.ShowView(new MDIContentWindow());
                shell.OpenTask(new ShellTask("web", "Web Page", icon), new WebBrowserContentWindow(), page);
                // A null argument makes OpenTask call Initialize rather than
                // InitializeWithArguments.
                shell.OpenTask(new ShellTask("notes", "Notes", icon), new NotesWindow(), null);
                SnapinWindow snapin = new SnapinWindow(shell, SnapinXml) { Dock = DockStyle.Right, Width = 200 };
                shell.Controls.Add(snapin);
            };
            return shell;
        }
    }
}
