using System;
using System.Runtime.InteropServices;
using Sage.Diagnostics;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Defines the MDI collection of content windows.
    /// </summary>
    [ComVisible(false)]
    public class MDIContentWindow : IContentWindow
    {
        #region [Instance Variables]

        /// <summary>
        /// Holds a <see cref="MDIWindow"/> instance that represents the full window.
        /// </summary>
        private MDIWindow _window;

        /// <summary>
        /// Holds the ID for the MDI content window.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        /// <summary>
        /// Holds the application shell.
        /// </summary>
        private IAppShell _appShell = null;

        #endregion

        #region [Constructors]

        /// <summary>
        /// Initializes an empty instance of the MDI content window.
        /// </summary>
        public MDIContentWindow()
        {
        }

        #endregion

        #region [ IContentWindow Members ]

        /// <summary>
        /// This method is called by the Application Shell to obtain the ID
        /// of the window.  This ID is then used by the application shell to 
        /// route incoming requests to the correct window.
        /// </summary>
        /// <returns>A string holding the ID.</returns>
        public string ID
        {
            get
            {
                // The ID is a new GUID per instance and stays fixed for the life of the instance,
                // so the shell can route requests by it.
                return _id;
            }
        }

        /// <summary>
        /// Initializes the content window.  An instance of the IAppShell is 
        /// passed.  This interface can be used to retrieve services from the 
        /// application shell.
        /// </summary>
        /// <param name="appshell">An instance of <see cref="IAppShell"/>.</param>
        public void Initialize(IAppShell appshell)
        {
            ArgumentValidator.ValidateNonNullReference(appshell, "appshell", "MDI Content Window");

            _appShell = appshell;
            // Each call builds a new MDIWindow, which stays hidden until Show. Until Initialize
            // has run, _window is null and the members that validate it throw.
            _window = new MDIWindow(_appShell);
            // Initially hide the window
            _window.Visible = false;
        }

        /// <summary>
        /// Initializes the content window.  An instance of the IAppShell is 
        /// passed.  This interface can be used to retrieve services from the 
        /// application shell.
        /// </summary>
        /// <param name="appshell">An instance of <see cref="IAppShell"/>.</param>
        /// <param name="arguments"></param>
        public void InitializeWithArguments(IAppShell appshell, string arguments)
        {
            // This window accepts no arguments; callers must use Initialize.
            throw new InvalidOperationException(Strings.InitializeWithArgumentsNotSupportedOnMDIContentWindow);
        }

        /// <summary>
        /// Retrieves an icon that is used to customize the tab window.
        /// </summary>
        /// <returns>An integer holding the icon index.</returns>
        public int GetIcon()
        {
            return -1;
        }

        /// <summary>
        /// Retrieves the window portion of the content window.  This is usually
        /// a Windows HWND, but may be any control that exposes an HWND.
        /// </summary>
        /// <returns>An integer holding the internal window.</returns>
        public int GetWindow()
        {
            ArgumentValidator.ValidateNonNullReference(_window, "internalWindow", "MDI Content Window");

            // Reading Handle creates the native window if it does not exist yet. The explicit
            // IntPtr to int conversion throws OverflowException when a 64-bit handle value does
            // not fit in an int.
            return (int)_window.Handle;
        }

        /// <summary>
        /// This method should return the name to be used by the tab.
        /// </summary>
        /// <returns>The name of the content window.</returns>
        public string GetName()
        {
            // The tab name comes from resources and does not depend on the tasks hosted inside.
            return Strings.MDIContentWindow;
        }

        /// <summary>
        /// This method should return the name of the current document (if any)
        /// to be used the tab.
        /// </summary>
        /// <returns>The name of the document if there is one (specifically not used
        /// for this Content Window).</returns>
        public string GetDocumentName()
        {
            // Return that it does not have a doc name.
            return string.Empty;
        }
        
        /// <summary>
        /// This method is called to make the tab visible.
        /// If the contained window is a WinForm, then this 
        /// should call the Show() method on the window.
        /// </summary>
        public void Show()
        {
            ArgumentValidator.ValidateNonNullReference(_window, "internalWindow", "MDI Content Window");

            _window.Visible = true;
        }

        /// <summary>
        /// This method is called to hide the content window.
        /// </summary>
        public void Hide()
        {
            ArgumentValidator.ValidateNonNullReference(_window, "internalWindow", "MDI Content Window");

            _window.Visible = false;
        }
        
        /// <summary>
        /// This method is called to determine if the content window
        /// may be closed.  It may be closed if no changes have been made
        /// to any child window task.
        /// </summary>
        /// <returns>Returns false.  The MDI window may not close.</returns>
        public bool CanClose()
        {
            // Don't allow the tab view to be closed.
            return false;
        }

        /// <summary>
        /// If there are any dialog boxes being utilized by the tab,
        /// this method is called to determine if the system can 
        /// hide the content window, which hides the dialog window
        /// and the actual window.
        /// </summary>
        /// <returns>True if the dialog window can be hidden.</returns>
        public bool CanHide()
        {
            // We always allow the MDI window to be hidden.
            return true;
        }
        
        /// <summary>
        /// This method is called to close the content window. It is called only after
        /// the CanClose() method has returned true.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Adds the specified content window to this content window.
        /// </summary>
        /// <param name="task">An instance of <see cref="ITask"/>.</param>
        /// <param name="contentWindow">An instance of <see cref="IContentWindow"/> to add.</param>
        public void AddContentWindow(ITask task, IContentWindow contentWindow)
        {
            ArgumentValidator.ValidateNonNullReference(task, "task", "MDI Content Window");
            ArgumentValidator.ValidateNonNullReference(contentWindow, "contentWindow", "MDI Content Window");
            ArgumentValidator.ValidateNonNullReference(_window, "internalWindow", "MDI Content Window");

            // MDIWindow opens a new tab, or activates the existing tab when a window with the same
            // content window ID is already open.
            _window.AddContentWindow(task, contentWindow);
        }

        /// <summary>
        /// Closes the specified content window within this document window.
        /// </summary>
        /// <param name="contentWindowID">A string holding the content window ID</param>
        public void CloseContentWindow(string contentWindowID)
        {
            // MDIWindow ignores an ID with no open tab. This needs Initialize to have run, because
            // _window is not validated here.
            _window.CloseContentWindow(contentWindowID);
        }
        #endregion
    }
}
