/*
 * Wraps a lazily created Windows Forms form as an app-shell content window and connects it to the
 * shell's local message board. Initialize registers the object for the shell-closing and
 * closing-aborted messages, and ReceiveMessage turns those into a flag that lets CanClose approve
 * without asking the subclass. Activation registers for the help message and adds a separator and
 * button to the toolbar; these are static, so all instances share them, and deactivation removes
 * them only when the static count of live forms is zero. Closing runs through OnClose, whether it
 * starts from Close or from the form's own Closed event. OnClose drops message targets,
 * unregisters the task, broadcasts a close message naming the task, and disposes the form.
 */
using System;
using System.Windows.Forms;
using Sage.Messaging;
using Sage.UI.WindowsAPI;
using System.Collections.Specialized;
using System.Reflection;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Represents base class for form based content windows.  Derive from this class to create a form based
    /// content window and implement the abstract method to create and return you content window.
    /// </summary>
    /// <remarks>
    /// TFS 556378: Created based on principle of singleton content windows: only one content window
    /// can be active at any given time.
    /// </remarks>
    public abstract class FormContentWindow : IContentWindow, IContentWindowContainerEvents, IMessageTarget
    {
        #region [Private Constants]
        
        /// <summary>
        /// These ids are keys in the message board's target cache; the help id also serves as the
        /// toolbar button's message and as the image-manager key for its icon.
        /// </summary>
        private const string WhatsThisHelpMsgId = "CONTENT_WINDOW_WHATS_THIS_HELP";
        private const string AppShellClosingMsgId = "APPSHELL_CLOSING";
        private const string AppShellClosingAbortedMsgId = "APPSHELL_CLOSING_ABORTED";
        
        #endregion

        #region [Static Memebers]

        /// <summary>
        /// Holds the ids of the separator and button appended to the shell toolbar. It is static,
        /// so the items are added once for all instances and removed together.
        /// </summary>
        private static StringCollection _toolBarButtonIdList
            = new StringCollection();
        /// <summary>
        /// Counts instances whose form currently exists. ContentWindow increments it when it
        /// creates a form, OnClose decrements it, and RemoveHelpButton removes the toolbar items
        /// only at zero.
        /// </summary>
        private static int _formContentWindowCount = 0;

        #endregion

        #region [Private Data Members]
        
        private ITask _task;
        /// <summary>
        /// The shell-closing message sets this flag. The aborted message clears it, and so does the
        /// next CanClose, so one closing message approves one close.
        /// </summary>
        private bool _appshellClosing = false;
        
        /// <summary>
        /// A new value for each instance. It is the key into the shell's ContentWindows collection
        /// and the owner id passed when the toolbar items are created.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();

        private IAppShell _appshell = null;
        private Form _contentWindow = null;
        private string _name = string.Empty;
        private int _icon = -1;

        private bool _bEnableContextHelp = true;

        #endregion

        #region [Constructor]

        public FormContentWindow()
        {
        }

        #endregion

        #region [IContentWindow Implementation]

        #region [Properties]

        public string ID
        {
            get { return _id; }
        }

        #endregion

        #region [Methods]

        /// <summary>
        /// Until this runs _appshell is null, so it must come before Show, Close, activation or
        /// GetWindow, which all reach the shell.
        /// </summary>
        public void Initialize(IAppShell appshell)
        {
            _appshell = appshell;
            _appshell.LocalMessageBoard.TargetCache.AddRunningTarget(FormContentWindow.AppShellClosingMsgId, this);
            _appshell.LocalMessageBoard.TargetCache.AddRunningTarget(AppShellClosingAbortedMsgId, this);

        }

        /// <summary>
        /// The arguments string is not read; the registration is the same as in Initialize.
        /// </summary>
        public void InitializeWithArguments(IAppShell appshell, string arguments)
        {
            _appshell = appshell;
            _appshell.LocalMessageBoard.TargetCache.AddRunningTarget(FormContentWindow.AppShellClosingMsgId, this);
            _appshell.LocalMessageBoard.TargetCache.AddRunningTarget(AppShellClosingAbortedMsgId, this);
        }

        public string GetName()
        {
            return this.Name;
        }

        /// <summary>
        /// Returns the form handle converted to int, or 0 when the shell's ContentWindows no longer
        /// holds this ID. Reading ContentWindow here creates the form if it does not exist yet.
        /// </summary>
        public int GetWindow()
        {
            int retVal = 0;

            if (this.AppShell.ContentWindows.Contains(ID))
            {
                retVal = (int)this.ContentWindow.Handle;
            }

            return retVal;
        }

        public int GetIcon()
        {
            return this.Icon;
        }

        public string GetDocumentName()
        {
            return this.Name;
        }

        public void Hide()
        {

        }

        public void Show()
        {
            this.OnShow();
        }

        public void Close()
        {
            this.OnClose( true );
        }

        /// <summary>
        /// While the shell is closing, the subclass is not consulted and the flag is cleared. A
        /// second CanClose without a new closing message therefore falls back to OnCanClose.
        /// </summary>
        public bool CanClose()
        {
            if (AppShellClosing)
            {
                _appshellClosing = false;
                return true;
            }
            else
            {
                return this.OnCanClose();
            }
        }

        public bool CanHide()
        {
            return this.OnCanHide();
        }

        public virtual void OnLoad()
        {
        }

        public virtual void OnUnload()
        {
        }

        /// <summary>
        /// An override that skips the base call registers no help message and adds no toolbar
        /// button.
        /// </summary>
        public virtual void OnActivate()
        {
            AddHelpButton();
        }

        public virtual void OnDeactivate()
        {
            RemoveHelpButton();
        }

        /// <summary>
        /// Only the three message ids are handled; any other id is ignored, and the argument is
        /// never read.
        /// </summary>
        public void ReceiveMessage(string xmlTypeDescriptor, object argument)
        {
            IMessageTypeDescriptorReader descriptorReader
                = new MessageTypeDescriptorReader(xmlTypeDescriptor);

            if (descriptorReader.MessageId == WhatsThisHelpMsgId)
            {
                Win32Window win = new Win32Window(ContentWindow.Handle);
                // The fixed system message is posted, not sent, to the form's own handle, so the
                // form handles it on its message loop after this method returns.
                win.PostMessage(0x0112, 0xF180, 0); 
            }
            else if (descriptorReader.MessageId == AppShellClosingMsgId)
            {
                _appshellClosing = true;
            }
            else if (descriptorReader.MessageId == AppShellClosingAbortedMsgId)
            {
                _appshellClosing = false;
            }


        }

        #endregion

        #endregion

        #region [Properties]

        /// <summary>
        /// The first read calls CreateContentWindow and counts the new form. The Closed handler
        /// lets a form closed by the user go through the same OnClose cleanup as Close.
        /// </summary>
        public Form ContentWindow
        {
            get 
            {
                if ( _contentWindow == null )
                {
                    _formContentWindowCount++;
                    _contentWindow = this.CreateContentWindow();
                    _contentWindow.Closed += new System.EventHandler(FormClosedHandler);
                }
            
                return _contentWindow; 
            }
        }

        public string Name
        {
            get { return _name;}
            set { _name = value; }
        }

        public int Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public IAppShell AppShell
        {
            get { return _appshell; }
        }

        #endregion

        #region [Virutal Methods]

        protected virtual bool OnCanClose()
        {
            return true;
        }

        protected virtual bool OnCanHide()
        {
            return true;
        }

        protected virtual void OnShow()
        {
            if ( this.Task == null )
            {
                // On first show the task is looked up from the shell by ID and cast to
                // ITaskReference. Its referenced task is the one that UnregisterTask and
                // SendWindowClosingMessage use later.
                ITask task = _appshell.ContentWindows.TaskForWindow(this.ID);
                this.Task = ((ITaskReference)task).ReferencedTask;
            }

            this.ContentWindow.Visible = true;
            this.ContentWindow.Focus();
            this.ContentWindow.Select();
        }

        /// <summary>
        /// closeContentWindow is true from Close and false from FormClosedHandler, because in that
        /// case the form has already closed itself.
        /// </summary>
        protected virtual void OnClose(bool closeContentWindow)
        {
            // A closed window hears no more messages.
            _appshell.LocalMessageBoard.TargetCache.RemoveRunningTarget( WhatsThisHelpMsgId, this );
            _appshell.LocalMessageBoard.TargetCache.RemoveRunningTarget( AppShellClosingMsgId, this );
            _appshell.LocalMessageBoard.TargetCache.RemoveRunningTarget( AppShellClosingAbortedMsgId, this );

            // Guards against a second cleanup: once the form is disposed and nulled, a later call
            // only removes the message targets.
            if ( _contentWindow != null )
            {
                _formContentWindowCount--;

                this.UnregisterTask();
                this.SendWindowClosingMessage();

                // The handler is detached before Close, so closing the form here does not re-enter
                // OnClose through FormClosedHandler.
                _contentWindow.Closed -= new System.EventHandler(FormClosedHandler);

                if ( closeContentWindow )
                {
                    _contentWindow.Close();
                }

                _contentWindow.Dispose();
                // With the field null, a later read of ContentWindow creates a new form and counts
                // it again.
                _contentWindow = null;
            }
        }

        #endregion

        #region [Protected Abstract Methods]

        /// <summary>
        /// Creates the content window.
        /// </summary>
        /// <returns>Form based window object to use as the content window.</returns>
        protected abstract Form CreateContentWindow();

        #endregion
        #region [Protected Properties]
        /// <summary>
        /// Gets whether or not the AppShell we are contained in is closing
        /// </summary>
        protected bool AppShellClosing
        {
            get { return _appshellClosing; }
        }

        /// <summary>
        /// Gets/Sets a boolean indicating whether or not the Content Window should have a "what's this?"
        /// toolbar button associated with it.
        /// </summary>
        protected bool EnableWhatsThisHelp
        {
            get { return _bEnableContextHelp; }
            set { _bEnableContextHelp = value; }
        }

        protected bool IsContentWindowValid
        {
            get { return ( _contentWindow != null ); }
        }

        #endregion

        #region [Private Properties]

        private ITask Task
        {
            get { return _task; }
            set { _task = value; }
        }

        #endregion

        #region [Private Methods]

        /// <summary>
        /// Skipped when the shell does not implement IActiveTaskRegistryProvider; otherwise the
        /// task is unregistered under the current process id.
        /// </summary>
        private void UnregisterTask()
        {
            IActiveTaskRegistryProvider activeTaskRegistryProvider
                = _appshell as IActiveTaskRegistryProvider;

            if ( activeTaskRegistryProvider != null )
            {
                activeTaskRegistryProvider.ActiveTaskRegistry.Unregister( this.Task,
                    System.Diagnostics.Process.GetCurrentProcess().Id );
            }
        }

        private void SendWindowClosingMessage()
        {
            // The message id is built from the task ID; for example, a task ID of 7 gives
            // ContentWindow.Close:7. The message is sent with a null argument.
            _appshell.LocalMessageBoard.SendMessage( new MessageTypeDescriptor( 
                String.Format( @"ContentWindow.Close:{0}", this.Task.ID ) ).Xml, null );
        }

        /// <summary>
        /// Event Handler for when our form is closed.
        /// </summary>
        /// <param name="args">EventArgs object that contains the event data.</param>
        private void FormClosedHandler(object sender, EventArgs args)
        {
            // remove the content window instance from our dictionary.
            this.AppShell.ContentWindows.Remove(this.ID);

            // The form is already closed at this point, so false stops OnClose from calling Close
            // again; it still disposes the form.
            this.OnClose( false );
        }

        /// <summary>
        /// The toolbar items are added only while the static id list is empty. With several windows
        /// active, the first window's separator and button stay in place, created under that
        /// window's ID.
        /// </summary>
        private void AddHelpButton()
        {
            // The help request goes to the window activated last; OnDeactivate and OnClose take
            // it off again.
            if (EnableWhatsThisHelp)
            {
                this.AppShell.LocalMessageBoard.TargetCache.AddRunningTarget( WhatsThisHelpMsgId, this );
            }

            if (EnableWhatsThisHelp && (_toolBarButtonIdList.Count == 0))
            {
                IToolBar toolbar = this.AppShell.ToolBar;
                IToolBarItem separator = (( IToolBarItemFactory ) toolbar).CreateSeparator( this.ID );
                toolbar.Append(separator);
                // The separator id is recorded before the button id, and RemoveHelpButton removes
                // them in that same order.
                _toolBarButtonIdList.Add(separator.ID);

                IToolBarButton button = (( IToolBarItemFactory ) toolbar).CreateButton( 
                    WhatsThisHelpIconIndex, Strings.WhatIsThis, 
                    WhatsThisHelpMsgId, this.ID, Guid.NewGuid().ToString() );

                toolbar.Append(button);
                _toolBarButtonIdList.Add(button.ID);
            }
        }

        /// <summary>
        /// This instance's help registration is always dropped. The shared toolbar items go only
        /// when no instance holds a created form.
        /// </summary>
        private void RemoveHelpButton()
        {
            this.AppShell.LocalMessageBoard.TargetCache.RemoveRunningTarget( WhatsThisHelpMsgId, this );

            if ((_toolBarButtonIdList.Count > 0) && (_formContentWindowCount == 0))
            {
                Trace.WriteLine(String.Format(@"!!!!!!Form content window count={0}", _formContentWindowCount));

                IToolBar toolbar = this.AppShell.ToolBar;
                foreach ( string toolBarButtonId in _toolBarButtonIdList )
                {
                    toolbar.Remove(toolBarButtonId);
                }

                // Clearing the list lets the next AddHelpButton append the items again.
                _toolBarButtonIdList.Clear();
            }
        }

        /// <summary>
        /// Calculates the index of the "What's This?" icon.  If the icon is not already loaded into the appshell's
        /// image manager then load it in and return the index of the icon.
        /// </summary>
        private int WhatsThisHelpIconIndex
        {
            // On first use the icon is read from the embedded resource and added to the shell's
            // image manager under the help message id. Later reads only look up its index.
            get
            {
                if ( this.AppShell.ImageManager.Contains( WhatsThisHelpMsgId ) )
                {
                    return this.AppShell.ImageManager.IndexOfIcon( WhatsThisHelpMsgId );
                }
                else
                {
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                        "Sage.UI.AppShell.Res.WhatsThis.ico" );
                    Icon icon = new Icon( stream );
                    stream.Dispose();
                    return this.AppShell.ImageManager.AddIconToImageList( WhatsThisHelpMsgId, icon.Handle );
                }
            }
        }
        #endregion

    }
}
