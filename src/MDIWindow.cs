using System;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using Sage.Diagnostics;
using Sage.UI.WindowsAPI;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Defines a MDI tabbed window layout for the application shell.
    /// </summary>
    internal class MDIWindow : Form
    {
        #region [ Instance Variables ]

        /// <summary>
        /// Holds the reference to the application shell.
        /// </summary>
        private readonly IAppShell _appshell = null;

        /// <summary>
        /// Holds a reference to the third party tab manager.
        /// </summary>
        private readonly TabbedMDIManagerEx _tabManager = null;

        /// <summary>
        /// Holds the reference to the open child windows.
        /// </summary>
        private readonly SortedList _openWindows = new SortedList();        

        /// <summary>
        /// Holds a collection of components.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region [ Constructors/Dispose/InitializeComponent ]

        /// <summary>
        /// Constructs an empty instance.
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="appshell"/> 
        /// is null.</exception>
        /// <param name="appshell">An instance of <see cref="IAppShell"/>.</param>
        public MDIWindow(IAppShell appshell)
        {
            InitializeComponent();

            ArgumentValidator.ValidateNonNullReference(appshell, "appshell", "Shell MDI Window");

            // Initialize the members.
            _appshell = appshell;
            // The tab manager is created here but attached only in Load, so tabs appear once the
            // form has loaded.
            _tabManager = new TabbedMDIManagerEx(_appshell); 
        }

        /// <summary>
        /// Disposes the interface gracefully.
        /// </summary>
        /// <param name="disposing">True if the call is coming from a consumer calling Dispose directly.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Method is required for Windows Forms support. Does not 
        /// add any functionality if modified via Code Editing.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MDIWindow));

            this.SuspendLayout();
            // 
            // MDIWindow
            // 
            resources.ApplyResources(this, "$this");
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            IsMdiContainer = true;
            this.Name = "MDIWindow";
            ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.MDIWindow_Load);

            this.ResumeLayout(false);
        }

        #endregion

        #region [ Public Methods ]

        /// <summary>
        /// This method is called to add a child window.  Only TabbedMDIManager child 
        /// forms are supported.
        /// </summary>
        /// <param name="task">An instance of <see cref="ITask"/>.</param>
        /// <param name="contentWindow">Holds an instance of <see cref="IContentWindow"/>.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="task"/> or 
        /// <paramref name="contentWindow"/> is null.</exception>
        public void AddContentWindow(ITask task, IContentWindow contentWindow)
        {
            ArgumentValidator.ValidateNonNullReference(task, "task", "Shell MDI Window");
            ArgumentValidator.ValidateNonNullReference(contentWindow, "contentWindow", "Shell MDI Window");

            // The content window ID is the key, so each ID has at most one tab. Adding an already
            // open window only activates its tab.
            if (!_openWindows.Contains(contentWindow.ID))
            {
                // An ITaskReference name takes precedence over the task's ShortName.
                string windowTitle = task is ITaskReference ? ((ITaskReference)task).Name : task.ShortName;
                // Handle character escape
                windowTitle = windowTitle.Replace("&", "&&");
                // The escaped title becomes the tab caption, e.g. "A&B" is passed as "A&&B" so the
                // ampersand shows rather than marking a mnemonic.
                MDIChildWindow childWindow = new MDIChildWindow(windowTitle,contentWindow);
                childWindow.Icon = ((IIconStore)_appshell.ImageManager).IconGetSmallIcon(task.IconIndex);
                // The form must become a child of this MDI container before Show so that the tab
                // manager shows it as a tab.
                childWindow.MdiParent = this;

                // Hooked before Show so that a close from the tab always removes the entry here
                // and from the shell's ContentWindows.
                childWindow.Closed += new EventHandler(WindowClosedHandler);
                _openWindows.Add(contentWindow.ID, childWindow);
                childWindow.Show();
            }
            else
            {
                System.Windows.Forms.Form childWindow = (System.Windows.Forms.Form)_openWindows[contentWindow.ID];
                childWindow.Activate();
            }
        }

        /// <summary>
        /// Closes the specified content window within this document window.
        /// </summary>
        /// <param name="contentWindowID">A string holding the content window ID</param>
        public void CloseContentWindow(string contentWindowID)
        {
            // An unknown ID is ignored.
            if (_openWindows.Contains(contentWindowID))
            {
                MDIChildWindow mdiChildWindow = (MDIChildWindow)_openWindows[contentWindowID];
            
                // Remove from list of open windows before triggering close
                _openWindows.Remove(contentWindowID);
                // The entry is already gone, so WindowClosedHandler leaves the shell's
                // ContentWindows untouched. Only closes that bypass this method remove the window
                // there.
                mdiChildWindow.Close();
            }

        }
        #endregion

        #region [ Event Handlers ]

        /// <summary>
        /// This method is called when the window is loaded.  This is when we override
        /// the style so that we can embed within another window.
        /// </summary>
        private void MDIWindow_Load(object sender, EventArgs args)
        {
            Win32Window win32Window = new Win32Window(this.Handle);
            int style = win32Window.GetWindowLong(Win32Const.GWL_STYLE);
            // Only the child bit is added to the existing style bits of this borderless container.
            win32Window.SetWindowLong(Win32Const.GWL_STYLE, style | Win32Const.WS_CHILDWINDOW);

            _tabManager.AttachToMdiContainer(this);
        }

        /// <summary>
        /// This method is fired when a MDI child window is closed by the user.  This
        /// is how we keep the application shell up to date as to open windows.
        /// </summary>
        /// <param name="sender">The object that fired the event.</param>
        /// <param name="args">Event arguments.</param>
        private void WindowClosedHandler(object sender, EventArgs args)
        {
            // Only MDIChildWindow instances are subscribed to this handler, so the cast holds.
            MDIChildWindow childWindow = (MDIChildWindow)sender;

            // Remove the event handler
            childWindow.Closed -= new EventHandler(WindowClosedHandler);

            // Remove entry from lists
            if (_openWindows.Contains(childWindow.InternalWindow.ID))
            {
                _openWindows.Remove(childWindow.InternalWindow.ID);
                _appshell.ContentWindows.Remove(childWindow.InternalWindow.ID);
            }
        }
        #endregion
	}
}
