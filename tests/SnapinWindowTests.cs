/*
 * Tests SnapinWindow, the control that hosts a snapin. The host either builds the snapin itself
 * from snapin XML and a shell, or takes one the caller made. In both cases it parents the snapin
 * to itself, keeps the snapin filling its client area, and passes through the snapin's caption,
 * icon index and XML. The last test checks which exception and message each bad constructor
 * argument gives.
 */
using System;
using System.Drawing;
using System.Xml;
using Example;
using Sage.UI.AppShell;
using Sage.UI.AppShell.Host;
using Xunit;

namespace Tests
{
    public class SnapinWindowTests
    {
        [Fact]
        public void SnapinFromXmlIsInitializedEmbeddedAndFillsTheControl()
        {
            ShellWindow shell = Ui.Shell();
            SnapinWindow host = new SnapinWindow(shell, Program.SnapinXml) { Size = new Size(150, 100) };
            shell.Controls.Add(host);
            ExampleSnapin snapin = Assert.IsType<ExampleSnapin>(host.ContainedSnapin);

            Assert.Same(host, snapin.Parent);
            // The text contains 7, the number Ui.Shell builds the shell with, which shows that the
            // shell given to the constructor reaches the snapin.
            Assert.Equal("Example snapin in shell 7", snapin.Controls[0].Text);
            host.Size = new Size(220, 180);
            // The host is resized after construction, which checks that the snapin keeps filling
            // it, not only at first layout.
            Assert.Equal(host.ClientRectangle, snapin.Bounds);
            Assert.Equal(snapin.WindowCaption, host.WindowTitle);
            Assert.Equal(snapin.IconIndex, host.IconIndex);
            Assert.Equal(snapin.Xml, host.Xml);

            // Here the snapin XML is wrapped one element deeper, and initializing again still
            // finds the snapin node, builds a new snapin and parents it to the host.
            host.Initialize(shell, "<Other>" + Program.SnapinXml + "</Other>");
            Assert.NotSame(snapin, host.ContainedSnapin);
            Assert.Same(host, ((ExampleSnapin)host.ContainedSnapin).Parent);
            shell.Close();
        }

        [Fact]
        public void SnapinMadeByTheCallerIsEmbedded()
        {
            ExampleSnapin snapin = new ExampleSnapin();
            SnapinWindow host = new SnapinWindow(snapin);

            Assert.Same(snapin, host.ContainedSnapin);
            Assert.Same(host, snapin.Parent);
            Assert.Equal(host.ClientRectangle, snapin.Bounds);
        }

        [Fact]
        public void BadArgumentsThrowWithTheirMessages()
        {
            ShellWindow shell = new ShellWindow(7);

            // StartsWith is used for the null-argument cases because ArgumentNullException appends
            // the parameter name to its message.
            Assert.StartsWith(Strings.NullAppShellInterfacePassedToSnapin,
                Assert.Throws<ArgumentNullException>(() => new SnapinWindow(null, Program.SnapinXml)).Message);
            Assert.StartsWith(Strings.EmptyOrNullSnapinInfoXmlPassedToSnapin,
                Assert.Throws<ArgumentNullException>(() => new SnapinWindow(shell, "")).Message);
            // XML with no snapin node gives an ArgumentException whose message is exactly the
            // resource text, while malformed XML lets the XmlException pass out unwrapped.
            Assert.Equal(Strings.NoSnapinNodeFoundInXmlSnapinInfo,
                Assert.Throws<ArgumentException>(() => new SnapinWindow(shell, "<Snapins />")).Message);
            Assert.Throws<XmlException>(() => new SnapinWindow(shell, "<Snapins>"));
            Assert.StartsWith(Strings.NullSnapinInterfacePassedToSnapin,
                Assert.Throws<ArgumentNullException>(() => new SnapinWindow((ISnapinWindow)null)).Message);
        }
    }
}
