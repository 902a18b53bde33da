using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Linq;
using System.Runtime.InteropServices;

namespace Sage.UI.AppShell
{
    [ComVisible(false)]
    public class WebBrowserContentWindow : IContentWindow, IWebBrowserWindow, ISettings
    {
        private readonly string _id = Guid.NewGuid().ToString();
        private WebBrowserWindow _webBrowserWindow = null;
        /// <summary>
        /// GetDocumentName returns this value unchanged, never the ShellID-tagged form sent to the
        /// browser.
        /// </summary>
        private string _initialUrl = null; // For the most part this MUST match what the appshell thinks is the DocumentName for this window.  It is used to check for known windows when docking status bars, etc
        private IAppShell _appshell = null;
        private string _strDocumentTitle = "";


        public WebBrowserContentWindow()
        {
            IsUsable = false;
        }

        #region public interface

        public string ID
        {
            get { return _id; }
        }

        /// <summary>
        /// The window cannot work without a starting address, so only InitializeWithArguments is
        /// accepted.
        /// </summary>
        public void Initialize(IAppShell appshell)
        {
            throw new System.InvalidOperationException(Strings.WindowRequiresInitialUrl);
        }

        public void InitializeWithArguments(IAppShell appshell, string arguments)
        {
            ValidateAppShell(appshell);

            _appshell = appshell;

            // The shell is stored before the address is checked, so a failed check still leaves
            // the shell set.
            ValidateArgumentsString(arguments);

            _initialUrl = arguments;
        }

        public int GetIcon()
        {
            return -1;
        }

        public string GetName()
        {
            return Strings.WebBrowserWindow;
        }

        public int GetWindow()
        {
            return (int)this.Window.Handle;
        }

        public string GetDocumentName()
        {
            return _initialUrl;
        }

        public void Show()
        {
            this.Window.Visible = true;
        }

        public void Hide()
        {
            this.Window.Visible = false;
        }

        public bool CanClose()
        {
            return true;
        }

        public bool CanHide()
        {
            return true;
        }

        public void Close()
        {
            if (CanClose())
            {
                if (_webBrowserWindow != null)
                {
                    _webBrowserWindow.Close();
                    // Clearing the field lets a later access to Window build a new browser window
                    // instead of using a closed one.
                    _webBrowserWindow = null;
                }
            }
        }
        public void ResetOrginalPage()
        {
            this.Window.ResetURL();
        }
        public void RefreshPage()
        {
            this.Window.RefreshPage();
        }
        /// <summary>
        /// The browser window is created lazily on first use, so settings applied before then are
        /// picked up here. Every public member that touches the window goes through this property
        /// and builds it on demand. After Close, the next access builds a fresh, hidden window.
        /// </summary>
        private WebBrowserWindow Window
        {
            get
            {
                if (_webBrowserWindow == null)
                {
                    string strURL = _initialUrl;
                    // restore the window's URL, if it was previously saved in our settings snapshot
                    if (!String.IsNullOrEmpty(this.LastURLSpecifiedInSettings))
                        strURL = this.LastURLSpecifiedInSettings;
                    else
                    {
                        // if the "URL" is a URL, and not a file or directory
                        // then the web browser window can navigate to the URL
                        // so append an ID so that the CoreApp can tell which TMSShell, if any, should dock the WebBrowserWindow
                        if ((Directory.Exists(_initialUrl) == false) || (File.Exists(_initialUrl) == true))
                        {
                            // Only the settings-free first build reaches this tag, so a URL
                            // restored from settings keeps whatever suffix it was saved with. An
                            // existing file passes the test and is tagged too; only a directory
                            // path goes through bare. With an initial address of "page.htm" and a
                            // shell ID of 7, the browser is sent to "page.htm#ShellID7".
                            strURL = String.Format(@"{0}#ShellID{1}", _initialUrl, _appshell.ID);
                        }
                    }

                    _webBrowserWindow = new WebBrowserWindow();
                    _webBrowserWindow.URL = strURL;
                    // The shell is already set by InitializeWithArguments, and the tagging step
                    // above dereferences it without a check. This null guard only matters for the
                    // home page.
                    _webBrowserWindow.HomeURL = (_appshell == null) ? "" : _appshell.DefaultWebPage;
                    _webBrowserWindow.Visible = false;
                    _webBrowserWindow.CompletedMainDocumentDownload += new EventHandler(_webBrowserWindow_CompletedMainDocumentDownload);
                    _webBrowserWindow.DocumentTitleChanged += new EventHandler(_webBrowserWindow_DocumentTitleChanged);
                }

                return _webBrowserWindow;
            }
        }

        void _webBrowserWindow_CompletedMainDocumentDownload(object sender, EventArgs args)
        {
        }

        // Limitation...this changes everytime the document updates
        // The doc might update enough where it should be considered different, say
        // via an onload event...how do we detect this?
        void _webBrowserWindow_DocumentTitleChanged(object sender, EventArgs args)
        {
            // watch for when the document title is blank...looks like that occurs
            // before the page is done loading...?
            if (String.IsNullOrEmpty(_webBrowserWindow.DocumentTitle) == false)
            {
                // A blank title is ignored, so the window counts as usable only once a page has
                // reported a non-empty title.
                this.IsUsable = true;
                // so doesn't change default
                if (_webBrowserWindow.DocumentTitle != this.LastDocumentTitleReceived)
                {
                    // Only a change in the title raises the settings event, so repeated identical
                    // title events stay quiet.
                    this.LastDocumentTitleReceived = _webBrowserWindow.DocumentTitle;
                    // The field is written directly, skipping the DocumentTitle setter, so the
                    // event is raised exactly once below.
                    _strDocumentTitle = _webBrowserWindow.DocumentTitle;
                    RaiseSettingsChangedEvent();
                }
            }
        }

        private void ValidateAppShell(IAppShell appshell)
        {
            if (appshell == null)
            {
                throw new System.ArgumentNullException("appshell", Strings.NullAppShellInterfacePassedToWebBrowserContent);
            }
        }

        private void ValidateArgumentsString(string arguments)
        {
            if ((arguments == null) || (arguments.Length == 0))
            {
                throw new System.ArgumentNullException("arguments", Strings.EmptyOrNullArgumentsStringPassedToWebBrowserContent);
            }
        }

        #endregion

        #region ISettings Members

        private void RaiseSettingsChangedEvent()
        {
            // Copying the delegate first means a handler unsubscribing between the null check and
            // the call cannot cause a null call.
            EventHandler<SettingsChangedEventArguments> handler = SettingsChanged;
            if (handler != null)
            {
                SettingsChangedEventArguments args = new SettingsChangedEventArguments(this.XML);
                handler(this, args);
            }
        }
        #endregion

        #region xml settings
        // Useful to have explicit member and not just call Window property because
        // we do not want to causes a WebBrowserWindow object to be instantiated and shown if it is currently
        // in a state prior to loading that object up...We still want the URL to be saved if possible
        private string LastURLSpecifiedInSettings { get; set; }
        private string LastDocumentTitleReceived { get; set; }
        public bool IsUsable { get; set; }
        public bool IsActive
        {
            get { return false; }
            set { throw new NotSupportedException(); }
        }
        public string DocumentTitle
        {
            get { return _strDocumentTitle; }
            set
            {
                if (value != _strDocumentTitle)
                {
                    _strDocumentTitle = value;
                    RaiseSettingsChangedEvent();
                }
            }
        }

        public string XML
        {
            get
            {
                string strXML = "";
                try
                {
                    // The element order and names here form the saved format that the setter reads
                    // back. IsUsable and IsActive are written but never restored.
                    XDocument doc = XDocument.Parse(@"<Settings><IsUsable /><IsActive /><DocumentTitle /><URL /></Settings>");
                    XElement settingsElement = doc.Element("Settings");
                    XElement isUsableElement = settingsElement.Element("IsUsable");
                    XElement isActiveElement = settingsElement.Element("IsActive");
                    XElement documentTitleElement = settingsElement.Element("DocumentTitle");
                    XElement urlElement = settingsElement.Element("URL");

                    isUsableElement.Value = (IsUsable == true) ? "true" : "false";
                    isActiveElement.Value = (IsActive == true) ? "true" : "false";
                    documentTitleElement.Value = DocumentTitle;
                    // Reading the wrapped window would create it, so before it exists the saved
                    // address is written back as it was restored (empty when none was). Once it
                    // exists, the current address is saved instead of the starting one.
                    urlElement.Value = (_webBrowserWindow == null) ? (LastURLSpecifiedInSettings ?? "") : _webBrowserWindow.CurrentURL;
                    strXML = doc.ToString();
                }
                catch (Exception e)
                {
                    // Any failure shows a message box and returns an empty string rather than
                    // throwing.
                    MessageBox.Show(String.Format("Internal error encountered when saving web page setting values:  {0}", e.Message));
                }
                return strXML;
            }
            set
            {
                // After xml is loaded, the window controls do not yet exist until accessed...So make sure to first
                // save the settings off, if available
                if (String.IsNullOrEmpty(value) == false)
                {
                    try
                    {
                        XDocument doc = XDocument.Parse(value);
                        XElement settingsElement = doc.Element("Settings");
                        XElement documentTitleElement = settingsElement.Element("DocumentTitle");
                        XElement urlElement = settingsElement.Element("URL");

                        // By accessing the DocumentTitle property, we'll get a settings changed event and things will stay in sync
                        this.DocumentTitle = documentTitleElement.Value;

                        // set the URL.  This can be the last one, for use when navigation to site still possible at login under same URL
                        // or the original one for reset - this is also dependent on current sitution also.
                        if (urlElement != null)
                        {
                            // This is kept even while no window exists, so a window created later
                            // opens at this address.
                            LastURLSpecifiedInSettings = urlElement.Value;
                            if (_webBrowserWindow != null)
                                _webBrowserWindow.CurrentURL = urlElement.Value;
                        }
                    }
                    catch (Exception e)
                    {
                        // A malformed document, or one missing Settings or DocumentTitle, lands
                        // here. Any steps already applied stay in effect.
                        MessageBox.Show(String.Format("Internal error encountered when restoring web page setting values:  {0}", e.Message));
                    }
                }
            }
        }
        #endregion

        public event EventHandler<SettingsChangedEventArguments> SettingsChanged;
    }
}
