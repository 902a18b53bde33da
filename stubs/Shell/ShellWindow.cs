// Stand-in for the application shell, the host program that loads these content windows and is
// not here: a main window with a toolbar strip and a content area that holds the tabbed MDI view.
// It gives the content windows the shell's services (IAppShell) and its task registry.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Sage.Messaging;
using Sage.UI.Themes;
using Sage.UI.WindowsAPI;

namespace Sage.UI.AppShell.Host
{
    public class ShellWindow : Form, IAppShell, IActiveTaskRegistryProvider
    {
        private const string AppShellClosingMsgId = "APPSHELL_CLOSING";
        private const string AppShellClosingAbortedMsgId = "APPSHELL_CLOSING_ABORTED";

        private readonly ContentWindowList _contentWindows = new ContentWindowList();
        private readonly MessageBoard _messageBoard = new MessageBoard();
        private readonly ImageManager _imageManager = new ImageManager();
        private readonly ActiveTaskRegistry _activeTaskRegistry = new ActiveTaskRegistry();
        private readonly ToolBar _toolBar;
        private readonly Panel _contentArea = new Panel { Dock = DockStyle.Fill };
        private MDIContentWindow _view;

        public ShellWindow(int id)
        {
            ID = id;
            Text = "Application Shell";
            ClientSize = new Size(900, 600);
            DefaultWebPage = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "home.html");
            ToolStrip = new ToolStrip { ImageList = _imageManager.ImageList };
            _toolBar = new ToolBar(ToolStrip, _messageBoard);
            Controls.Add(_contentArea);
            Controls.Add(ToolStrip);
        }

        public int ID { get; private set; }

        /// <summary>The Home page of web windows: a setting, by default home.html beside the program.</summary>
        public string DefaultWebPage { get; set; }

        public ITheme Theme { get; set; }

        public ToolStrip ToolStrip { get; private set; }

        public IContentWindows ContentWindows
        {
            get { return _contentWindows; }
        }

        public IMessageBoard LocalMessageBoard
        {
            get { return _messageBoard; }
        }

        public IToolBar ToolBar
        {
            get { return _toolBar; }
        }

        public IImageManager ImageManager
        {
            get { return _imageManager; }
        }

        public IActiveTaskRegistry ActiveTaskRegistry
        {
            get { return _activeTaskRegistry; }
        }

        /// <summary>The tabbed MDI view that holds the opened tasks' windows.</summary>
        public MDIContentWindow View
        {
            get { return _view; }
        }

        public IList<IContentWindow> OpenWindows
        {
            get { return _contentWindows.Windows; }
        }

        /// <summary>Initializes the view, moves its window into the content area and shows it.</summary>
        public void ShowView(MDIContentWindow view)
        {
            _view = view;
            view.Initialize(this);
            Win32Window window = new Win32Window(view.GetWindow());
            window.SetParent(_contentArea.Handle);
            EventHandler fill = delegate { window.PositionWindow(0, 0, _contentArea.ClientSize.Width, _contentArea.ClientSize.Height); };
            _contentArea.Resize += fill;
            fill(this, EventArgs.Empty);
            view.Show();
        }

        /// <summary>
        /// Opens a task: its content window is initialized (with the arguments, where there are
        /// any), held under a reference to the task, registered and handed to the view.
        /// </summary>
        public ITaskReference OpenTask(ITask task, IContentWindow window, string arguments)
        {
            if (arguments == null)
            {
                window.Initialize(this);
            }
            else
            {
                window.InitializeWithArguments(this, arguments);
            }
            TaskReference reference = new TaskReference(task);
            _contentWindows.Add(window, reference);
            _activeTaskRegistry.Register(task, Process.GetCurrentProcess().Id);
            _view.AddContentWindow(reference, window);
            return reference;
        }

        /// <summary>
        /// Closing asks each content window whether it can close, after APPSHELL_CLOSING; the
        /// first that refuses keeps the shell open, and APPSHELL_CLOSING_ABORTED is sent.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _messageBoard.SendMessage(new MessageTypeDescriptor(AppShellClosingMsgId).Xml, null);
            if (OpenWindows.Any(w => !w.CanClose()))
            {
                _messageBoard.SendMessage(new MessageTypeDescriptor(AppShellClosingAbortedMsgId).Xml, null);
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
