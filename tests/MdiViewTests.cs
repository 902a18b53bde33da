/*
 * Tests the tabbed MDI view that a shell shows as its main content. Each test builds a shown
 * shell, either through Ui.Shell or through the example program, and opens content windows into
 * it. It then pumps the message loop until tabs appear and checks tab text, sizing, icons,
 * activation order, closing, theming and the tab context menu. Open adds a ProbeWindow, whose
 * Heard list records each container callback the view makes, so tests can assert on the order of
 * those callbacks. Each test closes its shell at the end.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sage.UI.AppShell;
using Sage.UI.AppShell.Host;
using Syncfusion.Windows.Forms.Tools;
using Telerik.WinControls.UI;
using Xunit;

namespace Tests
{
    public class MdiViewTests
    {
        private static MDITabPanel Tabs(ShellWindow shell)
        {
            // Ui.Find walks the view's form depth first and takes the first MDITabPanel it meets,
            // so this assumes the view holds just one tab panel.
            return Ui.Find<MDITabPanel>(Ui.Window(shell.View));
        }

        /// <summary>
        /// The third ShellTask argument is the icon index, so -1 opens the tab with no icon, and
        /// the null passed to OpenTask means the window gets no arguments.
        /// </summary>
        private static ProbeWindow Open(ShellWindow shell, string name)
        {
            ProbeWindow probe = new ProbeWindow();
            shell.OpenTask(new ShellTask(name, name, -1), probe, null);
            // The wait lasts up to three seconds and ends once a tab exists and the probe has
            // heard OnLoad, so callers can assert on the tab straight away.
            Ui.Pump(() => Tabs(shell).TabCount > 0 && probe.Heard.Contains("OnLoad"));
            return probe;
        }

        [Fact]
        public void ExampleOpensTheWebAndFormTabsBesideTheSnapin()
        {
            // The page file is expected beside the test assembly, and the full path string must
            // match the address box text exactly.
            string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "page.html");
            ShellWindow shell = Example.Program.Start(page);
            shell.Show();
            // Opening both windows and filling the address box only happen as the message loop
            // runs, so the test pumps until both are done before asserting.
            Ui.Pump(() => shell.OpenWindows.Count == 2 && Ui.Find<RadDropDownList>(shell).Text == page);

            Assert.Equal(new[] { "Web Page", "Notes" }, Tabs(shell).TabPages.Cast<TabPage>().Select(p => p.Text));
            Assert.Equal(page, Ui.Find<RadDropDownList>(shell).Text);
            // The snapin is found as a SnapinWindow elsewhere in the shell, not among the two tabs
            // checked above.
            Assert.IsType<Example.ExampleSnapin>(Ui.Find<SnapinWindow>(shell).ContainedSnapin);
            Assert.Equal(Strings.WhatIsThis, shell.ToolStrip.Items[1].Text);
            shell.Close();
            // Closing the shell is expected to dispose it, not merely hide it.
            Assert.True(shell.IsDisposed);
        }

        [Fact]
        public void ShellEmbedsShowsAndHidesTheView()
        {
            ShellWindow shell = Ui.Shell();
            MDIContentWindow view = shell.View;
            Form window = Ui.Window(view);

            // The view's window handle belongs to an MDIWindow that is embedded as a child control
            // rather than a top-level form, and it is sized to its parent's client area.
            Assert.IsType<MDIWindow>(window);
            Assert.False(window.TopLevel);
            Assert.True(window.Visible);
            Assert.Equal(window.Parent.ClientSize, window.Size);
            view.Hide();
            Assert.False(window.Visible);
            Assert.Equal(Strings.MDIContentWindow, view.GetName());
            // The MDI view refuses to close, and it rejects argument initialization with a fixed
            // message.
            Assert.False(view.CanClose());
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => view.InitializeWithArguments(shell, "x"));
            Assert.Equal(Strings.InitializeWithArgumentsNotSupportedOnMDIContentWindow, e.Message);
            shell.Close();
        }

        [Fact]
        public void AddingOpensOneTabAWindowThatFillsIt()
        {
            ShellWindow shell = Ui.Shell();
            ProbeWindow probe = Open(shell, "A&B");
            // The probe's panel is reparented into a child form, and that form is what the tab
            // shows.
            Form child = (Form)probe.Panel.Parent;

            // A single ampersand in the task name is doubled in the tab text, so it is drawn
            // literally instead of marking a mnemonic key.
            Assert.Equal("A&&B", Tabs(shell).TabPages[0].Text);
            Assert.Equal(child.ClientRectangle, probe.Panel.Bounds);
            // Resizing the child form checks that the panel keeps filling it after the first
            // layout too.
            child.Size = new Size(300, 200);
            Assert.Equal(child.ClientRectangle, probe.Panel.Bounds);

            ProbeWindow plain = new ProbeWindow();
            // The icon index comes from the image manager, and the child form's Icon must be the
            // very object that the icon store returns for that index.
            int icon = shell.ImageManager.AddIconToImageList("icon", SystemIcons.Information.Handle);
            shell.View.AddContentWindow(new ShellTask("p", "Plain", icon), plain);
            Ui.Pump(() => Tabs(shell).TabCount == 2);
            Assert.Equal("Plain", Tabs(shell).SelectedTab.Text);
            Assert.Same(((IIconStore)shell.ImageManager).IconGetSmallIcon(icon), ((Form)plain.Panel.Parent).Icon);

            // Adding the same probe again through a TaskReference to the first task opens no third
            // tab. The existing tab at index 0 is selected instead.
            shell.View.AddContentWindow(new TaskReference(new ShellTask("A&B", "A&B", -1)), probe);
            Ui.Pump(() => Tabs(shell).SelectedIndex == 0);
            Assert.Equal(2, Tabs(shell).TabCount);
            Assert.Equal("A&&B", Tabs(shell).SelectedTab.Text);
            shell.Close();
        }

        [Fact]
        public void CloseContentWindowClosesThatTabOnly()
        {
            ShellWindow shell = Ui.Shell();
            ProbeWindow probe = Open(shell, "One");

            // An unknown ID is ignored without throwing, and the tab stays.
            shell.View.CloseContentWindow("unknown");
            Assert.Equal(1, Tabs(shell).TabCount);
            shell.View.CloseContentWindow(probe.ID);
            Ui.Pump(() => Tabs(shell).TabCount == 0);

            Assert.Equal(0, Tabs(shell).TabCount);
            // SkipWhile drops the earlier load and activation events, so the probe must hear
            // exactly OnUnload and then Close, with nothing after them.
            Assert.Equal(new[] { "OnUnload", "Close" }, probe.Heard.SkipWhile(h => h != "OnUnload"));
            shell.Close();
        }

        [Fact]
        public void UserClosingATabAsksCanCloseAndLeavesTheShell()
        {
            ShellWindow shell = Ui.Shell();
            ProbeWindow probe = Open(shell, "One");
            // The first Button under the view's form is taken as the tab close button.
            Button close = Ui.Find<Button>(Ui.Window(shell.View));

            probe.AllowClose = false;
            close.PerformClick();
            // The condition never holds, so the loop pumps for the full three seconds, and any
            // deferred close would have happened by the time the assertions run.
            Ui.Pump(() => false);
            Assert.Equal(1, Tabs(shell).TabCount);
            Assert.True(shell.ContentWindows.Contains(probe.ID));

            probe.AllowClose = true;
            close.PerformClick();
            Ui.Pump(() => Tabs(shell).TabCount == 0);
            // Once the probe allows closing, the tab goes, the shell stops listing the window, and
            // the probe gets OnUnload then Close, just as with CloseContentWindow.
            Assert.False(shell.ContentWindows.Contains(probe.ID));
            Assert.Equal(new[] { "OnUnload", "Close" }, probe.Heard.SkipWhile(h => h != "OnUnload"));
            shell.Close();
        }

        [Fact]
        public void SwitchingTabsActivatesAndDeactivates()
        {
            ShellWindow shell = Ui.Shell();
            ProbeWindow first = Open(shell, "First");
            ProbeWindow second = Open(shell, "Second");
            Ui.Pump(() => second.Heard.Contains("OnActivate"));
            // Opening the second tab activates it and deactivates the first, so the first probe's
            // latest event is OnDeactivate.
            Assert.Equal("OnDeactivate", first.Heard.Last());
            // Both lists are cleared so that switching back can be checked on its own: exactly one
            // event for each probe.
            first.Heard.Clear();
            second.Heard.Clear();

            Tabs(shell).SelectedIndex = 0;
            Ui.Pump(() => first.Heard.Any());

            Assert.Equal(new[] { "OnActivate" }, first.Heard);
            Assert.Equal(new[] { "OnDeactivate" }, second.Heard);
            shell.Close();
        }

        [Fact]
        public void ThemeStylesTheTabPanel()
        {
            ShellWindow plain = Ui.Shell();
            // Without a theme, the panel uses the 2D renderer and the system window colour for the
            // active tab.
            Assert.Equal(typeof(TabRenderer2D), Tabs(plain).TabStyle);
            Assert.Equal(SystemColors.Window, Tabs(plain).ActiveTabColor);
            plain.Close();

            // Each tuple pairs a TabStyle theme string with the renderer type it should select,
            // and an unrecognised string such as Other falls back to TabRenderer2D.
            foreach (var style in new[] { Tuple.Create("3D", typeof(TabRenderer3D)), Tuple.Create("Workbook", typeof(TabRendererWorkbookMode)), Tuple.Create("Other", typeof(TabRenderer2D)) })
            {
                ShellTheme theme = new ShellTheme();
                theme["TabPanel.BackColor"] = Color.Red;
                theme["TabPanel.TabStyle"] = style.Item1;
                theme["TabPanel.ActiveTabColor"] = Color.Green;
                theme["TabPanel.TabForeColor"] = Color.Blue;
                theme["TabPanel.ShowIconsInTabs"] = false;
                ShellWindow shell = Ui.Shell(theme);
                MDITabPanel tabs = Tabs(shell);

                Assert.Equal(style.Item2, tabs.TabStyle);
                Assert.Equal(Color.Red, tabs.BackColor);
                Assert.Equal(Color.Green, tabs.ActiveTabColor);
                Assert.Equal(Color.Blue, tabs.ForeColor);
                Assert.False(tabs.Manager.UseIconsInTabs);
                shell.Close();
            }
        }

        [Fact]
        public void ContextMenuNeedsSeveralTabsAndHasNoClose()
        {
            ShellWindow shell = Ui.Shell();
            Open(shell, "One");
            TabbedMDIManager manager = Tabs(shell).Manager;

            // With a single tab, ShowContextMenu returns null and no menu appears.
            Assert.Null(manager.ShowContextMenu(Point.Empty));
            Open(shell, "Two");
            Ui.Pump(() => Tabs(shell).TabCount == 2);
            var menu = manager.ShowContextMenu(Point.Empty);

            Assert.NotNull(menu);
            Assert.NotEmpty(menu.Items);
            // With two tabs, a menu with items appears, but none of its items carries the close
            // text.
            Assert.DoesNotContain(menu.Items, i => i.Text == Strings.CloseItem);
            shell.Close();
        }
    }
}
