/*
 * Tests the web browser content window by opening it as a task in a shown shell and driving its
 * address box and buttons as a user would. Each test instance writes small HTML pages into its own
 * temporary folder, so assertions compare real file paths and page titles. Type sets the address
 * box text and raises OnKeyPress with Enter, and Click finds a button by name. The window counts
 * as loaded once its address box shows the address and it reports IsUsable. The tests cover
 * initialization rules, the home page, navigation history, cleaning of special addresses, the
 * settings XML round trip, and reset, refresh and close.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sage.UI.AppShell;
using Sage.UI.AppShell.Host;
using Telerik.WinControls.UI;
using Xunit;

namespace Tests
{
    public class WebBrowserTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GUID-named folder
        /// and page names such as a.html never clash between tests.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public WebBrowserTests()
        {
            Directory.CreateDirectory(_folder);
        }

        private string Page(string name, string title)
        {
            string path = Path.Combine(_folder, name);
            // The title is the page's only content, so a test tells which page loaded by reading
            // DocumentTitle.
            File.WriteAllText(path, "<html><head><title>" + title + "</title></head><body></body></html>");
            return path;
        }

        private static ShellWindow Open(WebBrowserContentWindow window, string address)
        {
            ShellWindow shell = Ui.Shell();
            shell.OpenTask(new ShellTask("web", "Web", -1), window, address);
            // The address passed to OpenTask reaches the window as its arguments. Waiting until
            // the box shows it and IsUsable is true means the first page has loaded.
            Ui.Pump(() => Address(window).Text == address && window.IsUsable);
            return shell;
        }

        private static RadDropDownList Address(WebBrowserContentWindow window)
        {
            return Ui.Find<RadDropDownList>(Ui.Window(window));
        }

        private static WebBrowser Browser(WebBrowserContentWindow window)
        {
            return Ui.Find<WebBrowser>(Ui.Window(window));
        }

        private static void Click(WebBrowserContentWindow window, string button)
        {
            Ui.Find<RadButton>(Ui.Window(window), button).PerformClick();
        }

        private static void Type(WebBrowserContentWindow window, string address)
        {
            Address(window).Text = address;
            // A carriage-return key press through the protected OnKeyPress is how a typed address
            // is submitted.
            Ui.Raise(Address(window), "OnKeyPress", new KeyPressEventArgs('\r'));
        }

        [Fact]
        public void InitializeNeedsAShellAndAnAddress()
        {
            WebBrowserContentWindow window = new WebBrowserContentWindow();

            // Plain Initialize throws the WindowRequiresInitialUrl message, while
            // InitializeWithArguments rejects both a null shell and an empty address with
            // ArgumentNullException.
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(() => window.Initialize(null));
            Assert.Equal(Strings.WindowRequiresInitialUrl, e.Message);
            Assert.Throws<ArgumentNullException>(() => window.InitializeWithArguments(null, "page.html"));
            Assert.Throws<ArgumentNullException>(() => window.InitializeWithArguments(new ShellWindow(1), ""));
        }

        [Fact]
        public void ShownItOpensTheAddressAndHomeGoesToTheDefaultPage()
        {
            string a = Page("a.html", "A");
            WebBrowserContentWindow window = new WebBrowserContentWindow();
            ShellWindow shell = Open(window, a);

            Assert.Equal(a, Address(window).Text);
            // The browser's URL is the file URI with a ShellID fragment carrying the shell's
            // number, 7 from Ui.Shell, appended. The address box and the document name show the
            // plain path.
            Assert.Equal(new Uri(a).AbsoluteUri + "#ShellID7", Browser(window).Url.AbsoluteUri);
            Assert.Equal(a, window.GetDocumentName());
            shell.DefaultWebPage = "";
            window.Close();
            window.Show();
            Click(window, "_homeButton");
            // The default page is empty, so home does nothing: after the full three-second pump,
            // the address is still a.
            Ui.Pump(() => false);
            Assert.Equal(a, Address(window).Text);
            string home = Page("home.html", "Home");
            shell.DefaultWebPage = home;
            window.Close();
            // Close followed by Show reopens the current address, which is why the test waits for
            // a again before clicking home.
            window.Show();
            Ui.Pump(() => Address(window).Text == a);
            Click(window, "_homeButton");
            Assert.True(Ui.Pump(() => Address(window).Text == home));
            shell.Close();
        }

        [Fact]
        public void AFolderOpensUntaggedWithNoDocument()
        {
            WebBrowserContentWindow window = new WebBrowserContentWindow();
            ShellWindow shell = Ui.Shell();
            shell.OpenTask(new ShellTask("web", "Web", -1), window, _folder);

            Assert.True(Ui.Pump(() => Address(window).Items.Count == 1));
            Assert.Equal(_folder, Address(window).Text);
            // A folder opens without the ShellID fragment, and the address list holds just that
            // one entry.
            Assert.Equal(new Uri(_folder).AbsoluteUri, Browser(window).Url.AbsoluteUri);
            shell.Close();
        }

        [Fact]
        public void TypedAddressesLoadOnceInTheListWithBackAndForward()
        {
            string a = Page("a.html", "A");
            string b = Page("b.html", "B");
            WebBrowserContentWindow window = new WebBrowserContentWindow();
            ShellWindow shell = Open(window, a);
            Button back = Ui.Find<RadButton>(Ui.Window(window), "_backButton");
            Button forward = Ui.Find<RadButton>(Ui.Window(window), "_forwardButton");
            // Back starts disabled, since only one page has been visited.
            Assert.False(back.Enabled);

            Type(window, b);
            Ui.Pump(() => window.DocumentTitle == "B");
            Assert.True(back.Enabled);
            Assert.False(forward.Enabled);
            back.PerformClick();
            Ui.Pump(() => Address(window).Text == a && forward.Enabled);
            Assert.False(back.Enabled);
            forward.PerformClick();
            Ui.Pump(() => Address(window).Text == b);
            Address(window).Text = a;
            Click(window, "_goButton");
            Ui.Pump(() => window.DocumentTitle == "A");

            // Going to a again with the Go button adds no entry, so the list holds each address
            // once, in first-visit order.
            Assert.Equal(new[] { a, b }, Address(window).Items.Select(i => i.Text));
            File.WriteAllText(a, "<title>A2</title>");
            Click(window, "_refreshButton");
            // Rewriting the file and clicking refresh must reload it from disk, which shows as the
            // new title A2.
            Assert.True(Ui.Pump(() => window.DocumentTitle == "A2"));
            shell.Close();
        }

        [Fact]
        public void SpecialAddressesAreCleaned()
        {
            WebBrowserContentWindow window = new WebBrowserContentWindow();
            ShellWindow shell = Open(window, Page("a.html", "A"));

            Type(window, "http://example.test/My%20Page.htm#ShellID7");
            // A typed web address loses its ShellID fragment, and %20 is decoded to a space in the
            // box.
            Assert.True(Ui.Pump(() => Address(window).Text == "http://example.test/My Page.htm"));
            Type(window, Path.Combine(_folder, "InformationCenter.htm"));
            // A local file named InformationCenter.htm is swapped for a fixed web address.
            Assert.True(Ui.Pump(() => Address(window).Text == "http://www.infocenter.example/"));
            string help = Page("help.chm", "Help");
            Type(window, "mk:@MSITStore:" + help + "::/topic.htm");
            // A compiled-help store address keeps its mk scheme in the browser.
            Assert.True(Ui.Pump(() => Browser(window).Url.Scheme == "mk"));
            shell.Close();
        }

        [Fact]
        public void ANewTitleMakesTheWindowUsableAndRaisesSettingsChanged()
        {
            WebBrowserContentWindow window = new WebBrowserContentWindow();
            List<string> settings = new List<string>();
            window.SettingsChanged += (s, e) => settings.Add(e.XML);
            ShellWindow shell = Open(window, Page("a.html", "Title A"));

            Assert.True(window.IsUsable);
            // The first title raises exactly one SettingsChanged event, and its XML carries that
            // title.
            Assert.Single(settings);
            Assert.Contains("<DocumentTitle>Title A</DocumentTitle>", settings[0]);
            shell.Close();
        }

        [Fact]
        public void SettingsXmlSavesAndRestoresTheAddress()
        {
            string a = Page("a.html", "A");
            string b = Page("b.html", "B");
            WebBrowserContentWindow first = new WebBrowserContentWindow();
            ShellWindow shell = Open(first, a);
            Type(first, b);
            Ui.Pump(() => first.DocumentTitle == "B");
            string xml = first.XML;
            // The saved XML records that the window is usable and not active, and that its address
            // is b, the page it has moved to.
            Assert.Contains("<IsUsable>true</IsUsable>", xml);
            Assert.Contains("<IsActive>false</IsActive>", xml);
            Assert.Contains("<URL>" + b + "</URL>", xml);

            WebBrowserContentWindow later = new WebBrowserContentWindow();
            string unsaved = null;
            // Reading XML from a window that was never shown gives an empty URL and shows no
            // message box, so DismissMessageBox returns null.
            Assert.Null(Ui.DismissMessageBox(() => unsaved = later.XML));
            Assert.Contains("<URL></URL>", unsaved);
            // Setting the XML restores the title at once, before the window is shown. Opening the
            // window with address a then lands on the saved address b, so the saved settings win
            // over the task argument.
            later.XML = xml;
            Assert.Equal("B", later.DocumentTitle);
            shell.OpenTask(new ShellTask("w2", "Later", -1), later, a);
            Assert.True(Ui.Pump(() => Address(later).Text == b));

            // Setting XML on an open window navigates it to the URL inside that XML.
            first.XML = xml.Replace(b, a);
            Assert.True(Ui.Pump(() => Address(first).Text == a));
            // Malformed XML is reported in a message box rather than thrown, and DismissMessageBox
            // reads the box's text.
            string message = Ui.DismissMessageBox(() => first.XML = "<Settings>");
            Assert.Contains("Internal error encountered when restoring web page setting values", message);
            shell.Close();
        }

        [Fact]
        public void ResetRefreshAndCloseActOnTheWindow()
        {
            string a = Page("a.html", "A");
            WebBrowserContentWindow window = new WebBrowserContentWindow();
            ShellWindow shell = Open(window, a);
            Form browserWindow = Ui.Window(window);
            Type(window, Page("b.html", "B"));
            Ui.Pump(() => window.DocumentTitle == "B");

            window.ResetOrginalPage();
            // ResetOrginalPage goes back to a, the address the window was opened with.
            Assert.True(Ui.Pump(() => Address(window).Text == a));
            File.WriteAllText(a, "<title>A2</title>");
            window.RefreshPage();
            Assert.True(Ui.Pump(() => window.DocumentTitle == "A2"));
            window.Close();
            // Close disposes the window's form, and asking for the window again afterwards gives a
            // different form.
            Assert.True(browserWindow.IsDisposed);
            Assert.NotSame(browserWindow, Ui.Window(window));
            shell.Close();
        }
    }
}
