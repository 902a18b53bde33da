/*
 * Tests how a form content window behaves inside the shell. ProbeFormWindow counts how often it
 * builds its form, lets a test decide what OnCanClose answers, and hands the form a list that gets
 * every message its WndProc receives. The constructor resets the static toolbar state before each
 * test, and Open opens a task and waits until its form exists and is visible. The tests cover when
 * the form is created, the shared help button, closing by the shell or by the form itself, and the
 * one-time close pass that shell closing grants.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sage.Messaging;
using Sage.UI.AppShell;
using Sage.UI.AppShell.Host;
using Xunit;

namespace Tests
{
    public class FormContentWindowTests
    {
        /// <summary>A form window that records the messages its form's WndProc receives.</summary>
        private class ProbeFormWindow : FormContentWindow
        {
            /// <summary>
            /// The same list is given to each form this window creates, so a test can read the
            /// form's messages through the window.
            /// </summary>
            public readonly List<Message> Received = new List<Message>();
            /// <summary>
            /// OnCanClose returns this flag; a test sets it to false to see whether shell closing
            /// overrides it.
            /// </summary>
            public bool AllowClose = true;
            /// <summary>
            /// Counts calls to CreateContentWindow: 1 shows the form was built only once, and 0
            /// shows it was never built.
            /// </summary>
            public int Created;

            /// <summary>
            /// Exposes the protected IsContentWindowValid so that Open can wait on it.
            /// </summary>
            public bool Valid
            {
                get { return IsContentWindowValid; }
            }

            protected override Form CreateContentWindow()
            {
                Created++;
                return new ProbeForm(Received);
            }

            protected override bool OnCanClose()
            {
                return AllowClose;
            }
        }

        private class ProbeForm : Form
        {
            private readonly List<Message> _received;

            public ProbeForm(List<Message> received)
            {
                _received = received;
            }

            /// <summary>
            /// Each message is recorded before the base class handles it, so the list also holds
            /// messages that the base class consumes.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                _received.Add(m);
                base.WndProc(ref m);
            }
        }

        private class Listener : IMessageTarget
        {
            public readonly List<string> Heard = new List<string>();

            public void ReceiveMessage(string xmlTypeDescriptor, object argument)
            {
                // Only the message id, read from the descriptor XML, is kept; the argument is
                // ignored.
                Heard.Add(new MessageTypeDescriptorReader(xmlTypeDescriptor).MessageId);
            }
        }

        /// <summary>The shared toolbar state is the shell process's: each test starts as a new one.</summary>
        public FormContentWindowTests()
        {
            // xUnit creates a new instance of the class for every test, so this runs before each
            // one; without it, the button ids and the window count from an earlier test would skew
            // the toolbar checks.
            BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            ((StringCollection)typeof(FormContentWindow).GetField("_toolBarButtonIdList", flags).GetValue(null)).Clear();
            typeof(FormContentWindow).GetField("_formContentWindowCount", flags).SetValue(null, 0);
        }

        private static ProbeFormWindow Open(ShellWindow shell, ShellTask task)
        {
            ProbeFormWindow window = new ProbeFormWindow();
            shell.OpenTask(task, window, null);
            Ui.Pump(() => window.Valid && window.ContentWindow.Visible);
            return window;
        }

        [Fact]
        public void ShowResolvesTheTaskAndCreatesTheFormOnce()
        {
            ShellWindow shell = Ui.Shell();
            ShellTask task = new ShellTask("t1", "Form", -1);
            ProbeFormWindow window = Open(shell, task);
            // Calling Show after Open must not build a second form, so Created stays 1.
            window.Show();

            Assert.Equal(1, window.Created);
            Assert.True(window.ContentWindow.Visible);
            Assert.Equal((int)window.ContentWindow.Handle, window.GetWindow());
            // This window is only initialized, never opened: GetWindow gives 0 and no form is
            // built.
            ProbeFormWindow unopened = new ProbeFormWindow();
            unopened.Initialize(shell);
            Assert.Equal(0, unopened.GetWindow());
            Assert.Equal(0, unopened.Created);
            shell.Close();
        }

        [Fact]
        public void OneSharedHelpButtonUntilNoFormWindowIsLeft()
        {
            ShellWindow shell = Ui.Shell();
            ProbeFormWindow first = Open(shell, new ShellTask("t1", "First", -1));
            ProbeFormWindow second = Open(shell, new ShellTask("t2", "Second", -1));
            ToolStripItem[] items = shell.ToolStrip.Items.Cast<ToolStripItem>().ToArray();

            // Two form windows share one separator and one help button, and the help icon is
            // registered once, at index 0.
            Assert.Equal(2, items.Length);
            Assert.IsType<ToolStripSeparator>(items[0]);
            Assert.Equal(Strings.WhatIsThis, items[1].Text);
            Assert.Equal(0, shell.ImageManager.IndexOfIcon("CONTENT_WINDOW_WHATS_THIS_HELP"));
            Assert.Equal(0, items[1].ImageIndex);

            // Deactivating while the other form window is still open keeps both items; only once
            // both are closed does a deactivation remove them.
            first.OnDeactivate();
            Assert.Equal(2, shell.ToolStrip.Items.Count);
            shell.View.CloseContentWindow(first.ID);
            shell.View.CloseContentWindow(second.ID);
            second.OnDeactivate();
            Assert.Empty(shell.ToolStrip.Items);
            shell.Close();
        }

        [Fact]
        public void AFormThatClosedItselfIsCountedOffOnce()
        {
            ShellWindow shell = Ui.Shell();
            ProbeFormWindow closesItself = Open(shell, new ShellTask("t1", "First", -1));
            ProbeFormWindow stillOpen = Open(shell, new ShellTask("t2", "Second", -1));

            // The form closes itself before the shell closes its window. The count must drop by
            // one only, so the still-open window keeps both items when it deactivates.
            closesItself.ContentWindow.Close();
            shell.View.CloseContentWindow(closesItself.ID);
            stillOpen.OnDeactivate();

            Assert.Equal(2, shell.ToolStrip.Items.Count);
            shell.Close();
        }

        [Fact]
        public void HelpButtonPostsContextHelpToTheForm()
        {
            ShellWindow shell = Ui.Shell();
            ProbeFormWindow window = Open(shell, new ShellTask("t1", "Form", -1));

            // Items[1] is the help button and Items[0] the separator. The click posts its message,
            // so the test waits for it instead of checking right away.
            shell.ToolStrip.Items[1].PerformClick();
            Ui.Pump(() => window.Received.Any(m => m.Msg == 0x0112));

            Message help = window.Received.First(m => m.Msg == 0x0112);
            Assert.Equal(0xF180, help.WParam.ToInt32());

            // Once the first window is closed, the button reaches the form of the remaining
            // window, and the closed window's form is not rebuilt.
            ProbeFormWindow second = Open(shell, new ShellTask("t2", "Second", -1));
            shell.View.CloseContentWindow(window.ID);
            shell.ToolStrip.Items[1].PerformClick();
            Assert.True(Ui.Pump(() => second.Received.Any(m => m.Msg == 0x0112)));
            Assert.Equal(1, window.Created);
            shell.Close();
        }

        [Fact]
        public void ShellClosingLetsTheNextCanClosePassOnce()
        {
            ShellWindow shell = Ui.Shell();
            ProbeFormWindow window = Open(shell, new ShellTask("t1", "Form", -1));
            window.AllowClose = false;
            Assert.False(window.CanClose());

            // APPSHELL_CLOSING lets exactly one later CanClose return true, even though AllowClose
            // is false. APPSHELL_CLOSING followed by APPSHELL_CLOSING_ABORTED cancels that pass.
            shell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor("APPSHELL_CLOSING").Xml, null);
            Assert.True(window.CanClose());
            Assert.False(window.CanClose());

            shell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor("APPSHELL_CLOSING").Xml, null);
            shell.LocalMessageBoard.SendMessage(new MessageTypeDescriptor("APPSHELL_CLOSING_ABORTED").Xml, null);
            Assert.False(window.CanClose());

            // The shell still closes and is disposed, although AllowClose is false.
            shell.Close();
            Assert.True(shell.IsDisposed);
        }

        [Fact]
        public void ClosingUnregistersNotifiesAndLeavesTheShell()
        {
            ShellWindow shell = Ui.Shell();
            ShellTask task = new ShellTask("t1", "Form", -1);
            ProbeFormWindow window = Open(shell, task);
            Form form = window.ContentWindow;
            Listener listener = new Listener();
            // The listener is registered under "ContentWindow.Close:" plus the task id; Close must
            // send it exactly one message.
            shell.LocalMessageBoard.TargetCache.AddRunningTarget("ContentWindow.Close:t1", listener);
            ActiveTaskRegistry registry = (ActiveTaskRegistry)shell.ActiveTaskRegistry;
            Assert.True(registry.IsRegistered(task));

            window.Close();

            Assert.False(registry.IsRegistered(task));
            Assert.Equal(new[] { "ContentWindow.Close:t1" }, listener.Heard);
            Assert.True(form.IsDisposed);

            // Here the form closes on its own, without window.Close, and the shell must still drop
            // the window's ID.
            ProbeFormWindow closesItself = Open(shell, new ShellTask("t2", "Other", -1));
            closesItself.ContentWindow.Close();
            Assert.False(shell.ContentWindows.Contains(closesItself.ID));
            shell.Close();
        }
    }
}
