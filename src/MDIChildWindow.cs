using System;
using System.Resources;
using System.Windows.Forms;
using Sage.Diagnostics;
using Sage.UI.WindowsAPI;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Defines a form that can be added to an MDI TabbedMDIManager control.
    /// </summary>
    internal sealed class MDIChildWindow : Form
    {
        #region [ Code Generated Variables ]

        /// <summary>
        /// Holds a collection of components.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        #region [ Instance Variables ]

        /// <summary>
        /// Holds an <see cref="IContentWindow"/> instance that is the content window.
        /// </summary>
        private readonly IContentWindow _internalWindow = null;

        #endregion

        #region [ Constructor/Dispose/InitializeComponents ]

        /// <summary>
        /// Initializes the interface with a task name and content window.
        /// </summary>
        /// <param name="taskName">Holds a string holding the task name.</param>
        /// <param name="contentWindow">Holds an <see cref="IContentWindow"/> instance that is the content window.</param>
        /// <exception cref="ArgumentNullException">Thrown when the task name is not provided or <paramref name="contentWindow"/> is null.</exception>
        public MDIChildWindow(string taskName, IContentWindow contentWindow)
        {
            // Both checks run before the designer setup, so the handlers wired there never see a
            // null content window or an empty tab title.
            ArgumentValidator.ValidateNonEmptyString(taskName, "taskName", "MDIChildWindow");
            ArgumentValidator.ValidateNonNullReference(contentWindow, "contentWindow", "MDIChildWindow");

            // Required for Windows Form Designer support.
            InitializeComponent();

            // Initialize the members.
            this.Text = taskName;
            _internalWindow = contentWindow;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MDIChildWindow));

            this.SuspendLayout();
            // 
            // MDIChildWindow
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "MDIChildWindow";
            this.Closed += new System.EventHandler(this.MDIChildWindow_Closed);
            this.Resize += new System.EventHandler(this.MDIChildWindow_Resize);        
            this.VisibleChanged += new System.EventHandler(this.MDIChildWindow_VisibleChanged);        
            this.Move += new System.EventHandler(this.MDIChildWindow_Resize);        
            this.Closing +=new System.ComponentModel.CancelEventHandler(this.MDIChildWindow_Closing);
            this.Load += new System.EventHandler(this.MDIChildWindow_Load);


            this.ResumeLayout(false);

        }

        #endregion

        #region [ Properties ]

        /// <summary>
        /// Gets an <see cref="IContentWindow"/> instance that is the content window.
        /// </summary>
        public IContentWindow InternalWindow
        {
            get
            {
                return _internalWindow;
            }
        }

        #endregion

        #region [ Event Handlers ]

        /// <summary>
        /// Event handler for the form load event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The event argument.</param>
        private void MDIChildWindow_Load(object sender, EventArgs args)
        {            
            // The child style bit is OR-ed in so the existing style bits are kept, and the content
            // window's native handle is then reparented into this form.
            Win32Window win32Window = new Win32Window(_internalWindow.GetWindow());
            int style = win32Window.GetWindowLong(Win32Const.GWL_STYLE);
            win32Window.SetWindowLong(Win32Const.GWL_STYLE, style | Win32Const.WS_CHILDWINDOW);            
            win32Window.SetParent(this.Handle);
            // OnLoad reaches only content windows that implement IContentWindowContainerEvents;
            // other windows are still embedded.
            IContentWindowContainerEvents containerEventHandler = _internalWindow as IContentWindowContainerEvents;
            if (containerEventHandler != null)
            {
                containerEventHandler.OnLoad();
            }
        }

        /// <summary>
        /// Wired to both Resize and Move, so the embedded window is stretched over the whole client
        /// rectangle whenever this form changes.
        /// </summary>
        private void MDIChildWindow_Resize(object sender, EventArgs args)
        {
            Win32Window win32Window = new Win32Window(_internalWindow.GetWindow());
            win32Window.PositionWindow(this.ClientRectangle.Location.X,this.ClientRectangle.Location.Y,this.ClientRectangle.Size.Width,this.ClientRectangle.Size.Height);
        }
        private void MDIChildWindow_VisibleChanged(object sender, EventArgs args)
        {
            // The reparented content window follows this form's visibility, so hiding the tab also
            // hides it.
            if (this.Visible == true)
            {
                InternalWindow.Show();
            }
            else
            {
                InternalWindow.Hide();
            }
        }
        private void MDIChildWindow_Closed(object sender, EventArgs e)
        {            
            // The task hears OnUnload before Close, so it can still use its window while
            // unloading.
            IContentWindowContainerEvents containerEventHandler = _internalWindow as IContentWindowContainerEvents;
            if (containerEventHandler != null)
            {
                containerEventHandler.OnUnload();
            }
            _internalWindow.Close();
        }
        private void MDIChildWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The content window decides. When CanClose returns false the form stays open, and
            // Closed, with its OnUnload and Close calls, does not run.
            e.Cancel = !InternalWindow.CanClose();

        }
    }
    #endregion    
}
