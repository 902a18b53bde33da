/*
 * Hosts a WebBrowser inside a borderless, non-top-level Telerik form, with back, forward, refresh,
 * home and go buttons and an editable address drop-down. Navigation runs through _currentPage:
 * URL, CurrentURL, GoHome and GoToAddress set it and call DisplayPage, which rewrites the address
 * and calls Browser.Navigate. After each navigation, Browser_Navigated copies the browser's
 * address back into the drop-down and _currentPage. Browser_DocumentCompleted then adds that
 * address to the drop-down, updates the buttons and raises CompletedMainDocumentDownload.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using System.Linq;

namespace Sage.UI.AppShell
{
	public class WebBrowserWindow : RadForm
	{
		/// <summary>
		/// Raised from Browser_DocumentCompleted only when the completed document's path equals the
		/// path of Browser.Url, so a completed frame with another path does not raise it.
		/// </summary>
		public event EventHandler CompletedMainDocumentDownload;
		public event EventHandler DocumentTitleChanged;
		private static string _SageUrl = "www.infocenter.example";
		private static string _InformationCenterHtm = "InformationCenter.htm";
		/// <summary>
		/// Base address set through URL and restored by ResetURL; _currentPage holds the address
		/// being shown and is rewritten by DisplayPage and SetAddressFromBrowser.
		/// </summary>
		private string _url;
		private string _currentPage = string.Empty;
		private ImageList _toolbarIcons;
		private WebBrowser Browser;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel tableLayoutPanel2;
		private RadButton _backButton;
		private RadButton _forwardButton;
		private RadButton _refreshButton;
		private RadButton _homeButton;
		private RadLabel _addressLabel;
		private RadButton _goButton;
		private RadLabel _goLabel;
		private Telerik.WinControls.Themes.Office2013LightTheme office2013LightTheme1;
		private System.ComponentModel.IContainer components;
		private RadDropDownList _addressDropDownList;

		public WebBrowserWindow()
		{
			InitializeComponent();
			// With TopLevel false the form can be placed inside another control's Controls
			// collection.
			TopLevel = false;
			
			//Load the theme source for the whole project
			ThemeResolutionService.ApplicationThemeName = "Office2013Light";
		}

		public string DocumentTitle
		{
			get
			{
				return Browser.DocumentTitle;
			}
		}

		public void ResetURL()
		{
			// Navigates only when the shown page has moved away from URL, so repeated calls do not
			// reload.
			if (_currentPage != _url)
			{
				_currentPage = _url;
				DisplayPage();
			}
		}

		public void ClearAddressBox()
		{
			if (_addressDropDownList != null)
			{
				_addressDropDownList.Text = string.Empty;
			}
		}

		public void RefreshPage()
		{
			Browser.Refresh(WebBrowserRefreshOption.Completely);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserWindow));
			_toolbarIcons = new System.Windows.Forms.ImageList(components);
			this.Browser = new System.Windows.Forms.WebBrowser();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this._backButton = new Telerik.WinControls.UI.RadButton();
			this._forwardButton = new Telerik.WinControls.UI.RadButton();
			this._refreshButton = new Telerik.WinControls.UI.RadButton();
			this._homeButton = new Telerik.WinControls.UI.RadButton();
			this._addressLabel = new Telerik.WinControls.UI.RadLabel();
			this._goButton = new Telerik.WinControls.UI.RadButton();
			this._goLabel = new Telerik.WinControls.UI.RadLabel();
			this.office2013LightTheme1 = new Telerik.WinControls.Themes.Office2013LightTheme();
			this._addressDropDownList = new Telerik.WinControls.UI.RadDropDownList();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._backButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._forwardButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._refreshButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._homeButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._addressLabel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._goButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._goLabel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._addressDropDownList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// _toolbarIcons
			// 
			this._toolbarIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_toolbarIcons.ImageStream")));
			this._toolbarIcons.TransparentColor = System.Drawing.Color.Transparent;
			this._toolbarIcons.Images.SetKeyName(0, "");
			this._toolbarIcons.Images.SetKeyName(1, "");
			this._toolbarIcons.Images.SetKeyName(2, "");
			this._toolbarIcons.Images.SetKeyName(3, "");
			this._toolbarIcons.Images.SetKeyName(4, "");
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.Browser, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this._backButton, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this._forwardButton, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this._refreshButton, 2, 0);
			this.tableLayoutPanel2.Controls.Add(this._homeButton, 3, 0);
			this.tableLayoutPanel2.Controls.Add(this._addressLabel, 4, 0);
			this.tableLayoutPanel2.Controls.Add(this._addressDropDownList, 5, 0);
			this.tableLayoutPanel2.Controls.Add(this._goButton, 6, 0);
			this.tableLayoutPanel2.Controls.Add(this._goLabel, 7, 0);
			this.tableLayoutPanel2.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.AddColumns;
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// _backButton
			// 
			resources.ApplyResources(this._backButton, "_backButton");
			this._backButton.ImageList = this._toolbarIcons;
			this._backButton.Name = "_backButton";
			this._backButton.ButtonElement.ShowBorder = false;
			this._backButton.RootElement.UseDefaultDisabledPaint = true;
			this._backButton.Click += new System.EventHandler(this._backBtn_Click);
			((RadButtonItem)(((RadButtonElement)(this._backButton.GetChildAt(0))))).Image = ((System.Drawing.Image)(resources.GetObject("resource.Image")));
			((RadButtonItem)(((RadButtonElement)(this._backButton.GetChildAt(0))))).ImageIndex = ((int)(resources.GetObject("resource.ImageIndex")));
			((RadButtonItem)(((RadButtonElement)(this._backButton.GetChildAt(0))))).ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			((RadButtonItem)(((RadButtonElement)(this._backButton.GetChildAt(0))))).DisplayStyle = Telerik.WinControls.DisplayStyle.Text;
			((RadButtonItem)(((RadButtonElement)(this._backButton.GetChildAt(0))))).Text = resources.GetString("resource.Text");
			// 
			// _forwardButton
			// 
			resources.ApplyResources(this._forwardButton, "_forwardButton");
			this._forwardButton.ImageList = this._toolbarIcons;
			this._forwardButton.Name = "_forwardButton";
			this._forwardButton.ButtonElement.ShowBorder = false;
			this._forwardButton.RootElement.UseDefaultDisabledPaint = true;
			this._forwardButton.Click += new EventHandler(_forwardBtn_Click);
			((RadButtonItem)(((RadButtonElement)(this._forwardButton.GetChildAt(0))))).Image = ((System.Drawing.Image)(resources.GetObject("resource.Image1")));
			((RadButtonItem)(((RadButtonElement)(this._forwardButton.GetChildAt(0))))).ImageIndex = ((int)(resources.GetObject("resource.ImageIndex1")));
			((RadButtonItem)(((RadButtonElement)(this._forwardButton.GetChildAt(0))))).ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			((RadButtonItem)(((RadButtonElement)(this._forwardButton.GetChildAt(0))))).DisplayStyle = Telerik.WinControls.DisplayStyle.Text;
			((RadButtonItem)(((RadButtonElement)(this._forwardButton.GetChildAt(0))))).Text = resources.GetString("resource.Text1");
			// 
			// _refreshButton
			// 
			resources.ApplyResources(this._refreshButton, "_refreshButton");
			this._refreshButton.ImageList = this._toolbarIcons;
			this._refreshButton.Name = "_refreshButton";
			this._refreshButton.ButtonElement.ShowBorder = false;
			this._refreshButton.Click += new EventHandler(_refreshBtn_Click);
			((RadButtonItem)(((RadButtonElement)(this._refreshButton.GetChildAt(0))))).Image = ((System.Drawing.Image)(resources.GetObject("resource.Image2")));
			((RadButtonItem)(((RadButtonElement)(this._refreshButton.GetChildAt(0))))).ImageIndex = ((int)(resources.GetObject("resource.ImageIndex2")));
			((RadButtonItem)(((RadButtonElement)(this._refreshButton.GetChildAt(0))))).ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			((RadButtonItem)(((RadButtonElement)(this._refreshButton.GetChildAt(0))))).DisplayStyle = Telerik.WinControls.DisplayStyle.Text;
			((RadButtonItem)(((RadButtonElement)(this._refreshButton.GetChildAt(0))))).Text = resources.GetString("resource.Text2");
			// 
			// _homeButton
			// 
			resources.ApplyResources(this._homeButton, "_homeButton");
			this._homeButton.ImageList = this._toolbarIcons;
			this._homeButton.Name = "_homeButton";
			this._homeButton.ButtonElement.ShowBorder = false;
			this._homeButton.Click += new System.EventHandler(this._homeBtn_Click);
			((RadButtonItem)(((RadButtonElement)(this._homeButton.GetChildAt(0))))).Image = ((System.Drawing.Image)(resources.GetObject("resource.Image3")));
			((RadButtonItem)(((RadButtonElement)(this._homeButton.GetChildAt(0))))).ImageIndex = ((int)(resources.GetObject("resource.ImageIndex3")));
			((RadButtonItem)(((RadButtonElement)(this._homeButton.GetChildAt(0))))).ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			((RadButtonItem)(((RadButtonElement)(this._homeButton.GetChildAt(0))))).DisplayStyle = Telerik.WinControls.DisplayStyle.Text;
			((RadButtonItem)(((RadButtonElement)(this._homeButton.GetChildAt(0))))).Text = resources.GetString("resource.Text3");
			// 
			// _addressLabel
			// 
			resources.ApplyResources(this._addressLabel, "_addressLabel");
			this._addressLabel.Name = "_addressLabel";
			// 
			// _goButton
			// 
			resources.ApplyResources(this._goButton, "_goButton");
			this._goButton.ImageList = this._toolbarIcons;
			this._goButton.Name = "_goButton";
			this._goButton.ButtonElement.ShowBorder = false;
			this._goButton.Click += new EventHandler(_goBtn_Click);
			((RadButtonItem)(((RadButtonElement)(this._goButton.GetChildAt(0))))).Image = ((System.Drawing.Image)(resources.GetObject("resource.Image4")));
			((RadButtonItem)(((RadButtonElement)(this._goButton.GetChildAt(0))))).ImageIndex = ((int)(resources.GetObject("resource.ImageIndex4")));
			((RadButtonItem)(((RadButtonElement)(this._goButton.GetChildAt(0))))).ImageAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			((RadButtonItem)(((RadButtonElement)(this._goButton.GetChildAt(0))))).DisplayStyle = Telerik.WinControls.DisplayStyle.Text;
			((RadButtonItem)(((RadButtonElement)(this._goButton.GetChildAt(0))))).Text = resources.GetString("resource.Text4");
			// 
			// _goLabel
			// 
			resources.ApplyResources(this._goLabel, "_goLabel");
			this._goLabel.Name = "_goLabel";
			// 
			// _addressDropDown
			// 
			resources.ApplyResources(this._addressDropDownList, "_addressDropDownList");
			this._addressDropDownList.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this._addressDropDownList.DropDownListElement.AutoCompleteSuggest.SuggestMode = Telerik.WinControls.UI.SuggestMode.Contains;
			this._addressDropDownList.Name = "_addressDropDownList";
			this._addressDropDownList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(_webAddress_KeyPress);
			// 
			// Browser
			// 
			resources.ApplyResources(this.Browser, "Browser");
			this.Browser.MinimumSize = new System.Drawing.Size(20, 20);
			this.Browser.Name = "Browser";
			this.Browser.ScriptErrorsSuppressed = true;
			this.Browser.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.Browser_DocumentCompleted);
			this.Browser.DocumentTitleChanged += new System.EventHandler(this.Browser_DocumentTitleChanged);
			this.Browser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(Browser_Navigated);
			// 
			// WebBrowserWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "WebBrowserWindow";
			this.RootElement.ApplyShapeToControl = true;
			this.Load += new System.EventHandler(this.DocumentWindow_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._backButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._forwardButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._refreshButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._homeButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._addressLabel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._goButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._goLabel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._addressDropDownList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}

		private void DocumentWindow_Load(object sender, System.EventArgs e)
		{
			// A page assigned through URL before the form loads is navigated here; an empty page
			// leaves the browser blank.
			if (!string.IsNullOrEmpty(_currentPage))
			{
				DisplayPage();
			}
		}

		private void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
		{
			AddUrlToDropDown(_currentPage);
			// The buttons follow the browser history after every completed document.
			_backButton.Enabled = Browser.CanGoBack;
			_forwardButton.Enabled = Browser.CanGoForward;
			if (((WebBrowser)sender).Document != null)
				((WebBrowser)sender).Document.Window.Error += new HtmlElementErrorEventHandler(Window_Error);

			if (e.Url.AbsolutePath == Browser.Url.AbsolutePath)
			{
				if (CompletedMainDocumentDownload != null)
					CompletedMainDocumentDownload(this, new EventArgs());
			}

			// use browser script error handling when page is Reconciliation Wizard
			if (_currentPage.Contains("Reconciliation"))
			{
				Browser.ScriptErrorsSuppressed = false;
			}
			else
			{
				Browser.ScriptErrorsSuppressed = true;
			}
		}

		private void Browser_DocumentTitleChanged(object sender, System.EventArgs args)
		{
			if (DocumentTitleChanged != null)
				DocumentTitleChanged(sender, args);
		}

		void Window_Error(object sender, HtmlElementErrorEventArgs e)
		{
			// Marking the error handled keeps the browser from reporting the script error itself.
			e.Handled = true;
		}

		private void Browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
		{
			SetAddressFromBrowser();
			// Content that is not an HTML document, such as a folder, has no Document.
			if (Browser.Document != null)
				Browser.Document.Window.Error += new HtmlElementErrorEventHandler(Browser_ErrorEvent);
		}

		private void Browser_ErrorEvent(object sender, HtmlElementErrorEventArgs e)
		{
			e.Handled = true;
		}

		private void DisplayPage()
		{
			// If the cleaned address exists on disk, _currentPage is navigated unchanged. For
			// example, "mk:@MSITStore:C:\h\a.chm::/p.htm" cleans to "C:\h\a.chm". Otherwise any
			// "#ShellID" suffix is cut and %20 is decoded.
			string navigationAddress = _currentPage;

			// if the page is not set then return
			if (string.IsNullOrEmpty(_currentPage))
				return;

			// if the url contains 'InformationCenter.htm', show the information site instead
			if (_currentPage.Contains(_InformationCenterHtm))
			{
				// _currentPage itself is replaced, so CurrentURL reports this address afterwards.
				_currentPage = _SageUrl;
			}

			// if the url contains "mk:@MSITStore:" then remove this from the string
			// because some pages still return this as part of the url
			if (System.IO.File.Exists(CleanURL(_currentPage)))
			{
				navigationAddress = _currentPage;
			}
			else
			{
				// if the url contains a # with ShellID appended, it needs to be removed so the browser will render
				//   since the addition of the ShellID is used for message passing, the Url was not complete and
				//   any messages back would be sent to the wrong window
				navigationAddress = UrlWithoutShellID(_currentPage);
			}

			// A COMException from Navigate is swallowed, so DisplayPage returns without reporting
			// the failure.
			try
			{
				Browser.Navigate(navigationAddress);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
			}
		}

		public string URL
		{
			get
			{
				return _url;
			}
			set
			{
				_url = value;
				_currentPage = _url;
			}
		}

		public string HomeURL { get; set; }

		public string CurrentURL
		{
			get
			{
				return _currentPage;
			}
			set
			{
				// Skips the call when the value equals the address box text, so assigning the
				// address already shown does not reload.
				if (value != _addressDropDownList.Text)
				{
					_addressDropDownList.Text = value;
					_currentPage = value;
					DisplayPage();
				}
			}
		}

		public void ValidateUrlString(string url)
		{
			// Both null and empty strings throw ArgumentNullException; any other string passes.
			if ((url == null) || (url.Length == 0))
			{
				throw new ArgumentNullException("url", Strings.NullUrlPassedToWebContent);
			}
		}

		private void SetAddressFromBrowser()
		{
			try
			{
				Uri currentUri = Browser.Url;
				if (currentUri.IsFile)
				{
					_addressDropDownList.Text = UrlWithoutShellID(currentUri.LocalPath);
				}
				else
				{
					_addressDropDownList.Text = UrlWithoutShellID(currentUri.ToString());
				}
				// keep the current page in sync with the address box
				_currentPage = _addressDropDownList.Text;
			}
			catch (UriFormatException)
			{
				// An address that cannot be read as a URI makes the browser step back one history
				// entry.
				Browser.GoBack();
			}
		}

		private string UrlWithoutShellID(string url)
		{
			string cleanurl = url != null ? url : "";
			// For example, "page.htm#ShellID12" becomes "page.htm", and "My%20Page.htm" becomes
			// "My Page.htm". Only %20 is decoded.
			int shellidindex = url.IndexOf("#ShellID");
			if (shellidindex >= 0)
			{
				cleanurl = url.Substring(0, shellidindex);
			}
			cleanurl = cleanurl.Replace("%20", " ");
			return cleanurl != null ? cleanurl : url; // if cleaning url resulted in nothing, return original
		}

		private string CleanURL(string url)
		{
			string helpStorePrefix = "mk:@MSITStore:";
			if (url.StartsWith(helpStorePrefix, StringComparison.Ordinal))
			{
				url = url.Substring(helpStorePrefix.Length);
			}

			// we are looking for the first occurance that matches either a "::" or a
			// "#" character sequence and then we want to remove the rest of the string
			// so that we get back a propoer url to access from the hdd
			int indx = url.IndexOf("::");
			// The address is cut at the first "::" only when it occurs after the first character.
			// Otherwise the "#ShellID" suffix is removed instead.
			if (indx > 0)
			{
				url = url.Remove(indx);
			}
			else
			{
				url = UrlWithoutShellID(url);
			}
			return url;
		}

		private void RefreshBrowser()
		{
			Browser.Refresh(WebBrowserRefreshOption.Completely);
			// The address box is read again after the full refresh so that it matches the browser.
			SetAddressFromBrowser();
		}

		private void GoHome()
		{
			if (!string.IsNullOrWhiteSpace(HomeURL))
			{
				_currentPage = HomeURL;
				DisplayPage();
			}
		}

		private void GoToAddress()
		{
			if ( _addressDropDownList.Text != _currentPage )
			{
				//This prevents double triggering of the code since it can be triggered by a key
				//press and by opening and closing the drop down list on almost the same time.
				_currentPage = _addressDropDownList.Text;
				DisplayPage();
			}
		}

		private void AddUrlToDropDown(string url)
		{
			//If a check to see if the URL already exists in the collection, do nothing.
			if (_addressDropDownList.Items.Any(i => i.Text == url))
			{
				return;
			}

			//Add new url in the list
			Telerik.WinControls.UI.RadListDataItem dropDownItem = new Telerik.WinControls.UI.RadListDataItem();
			dropDownItem.Text = url;
			_addressDropDownList.Items.Add(dropDownItem);
		}

		private void _webAddress_KeyPress(System.Object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter navigates, and setting Handled stops the key from being processed any further.
			if ((Keys)e.KeyChar == Keys.Enter)
			{
				GoToAddress();
				e.Handled = true;
			}
		}
		#region Events
		private void _backBtn_Click(object sender, System.EventArgs e)
		{
			Browser.GoBack();

		}

		private void _forwardBtn_Click(object sender, System.EventArgs e)
		{
			Browser.GoForward();
		}

		private void _refreshBtn_Click(object sender, System.EventArgs e)
		{
			RefreshBrowser();
		}

		private void _homeBtn_Click(object sender, System.EventArgs e)
		{
			GoHome();
		}

		private void _goBtn_Click(object sender, System.EventArgs e)
		{
			GoToAddress();
		}

		#endregion
	}
}
