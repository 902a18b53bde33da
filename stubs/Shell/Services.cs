// Part of the shell stand-in (see ShellWindow.cs): the services that it gives the content windows.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Sage.Messaging;
using Sage.UI.Themes;

namespace Sage.UI.AppShell.Host
{
    /// <summary>A task that the shell opens.</summary>
    public class ShellTask : ITask
    {
        public ShellTask(string id, string shortName, int iconIndex)
        {
            ID = id;
            ShortName = shortName;
            IconIndex = iconIndex;
        }

        public string ID { get; private set; }
        public string ShortName { get; private set; }
        public int IconIndex { get; private set; }
    }

    /// <summary>The reference under which the shell holds an opened task.</summary>
    public class TaskReference : ITaskReference
    {
        public TaskReference(ITask task)
        {
            ReferencedTask = task;
        }

        public ITask ReferencedTask { get; private set; }

        public string Name
        {
            get { return ReferencedTask.ShortName; }
        }

        public string ID
        {
            get { return ReferencedTask.ID; }
        }

        public string ShortName
        {
            get { return ReferencedTask.ShortName; }
        }

        public int IconIndex
        {
            get { return ReferencedTask.IconIndex; }
        }
    }

    /// <summary>A theme whose values are set by name.</summary>
    public class ShellTheme : ITheme
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object this[string name]
        {
            set { _values[name] = value; }
        }

        public object GetValue(string name)
        {
            return _values[name];
        }
    }

    internal class ContentWindowList : IContentWindows
    {
        private readonly List<IContentWindow> _windows = new List<IContentWindow>();
        private readonly Dictionary<string, ITask> _tasks = new Dictionary<string, ITask>();

        public IList<IContentWindow> Windows
        {
            get { return _windows.AsReadOnly(); }
        }

        public void Add(IContentWindow window, ITask task)
        {
            _windows.Add(window);
            _tasks[window.ID] = task;
        }

        public bool Contains(string id)
        {
            return _tasks.ContainsKey(id);
        }

        public ITask TaskForWindow(string id)
        {
            return _tasks[id];
        }

        public void Remove(string id)
        {
            _windows.RemoveAll(w => w.ID == id);
            _tasks.Remove(id);
        }
    }

    internal class MessageBoard : IMessageBoard, ITargetCache
    {
        private readonly Dictionary<string, List<IMessageTarget>> _targets = new Dictionary<string, List<IMessageTarget>>();

        public ITargetCache TargetCache
        {
            get { return this; }
        }

        public void AddRunningTarget(string messageId, IMessageTarget target)
        {
            if (!_targets.ContainsKey(messageId))
            {
                _targets[messageId] = new List<IMessageTarget>();
            }
            _targets[messageId].Add(target);
        }

        public void RemoveRunningTarget(string messageId, IMessageTarget target)
        {
            if (_targets.ContainsKey(messageId))
            {
                _targets[messageId].Remove(target);
            }
        }

        public void SendMessage(string xmlTypeDescriptor, object argument)
        {
            List<IMessageTarget> targets;
            if (_targets.TryGetValue(new MessageTypeDescriptorReader(xmlTypeDescriptor).MessageId, out targets))
            {
                foreach (IMessageTarget target in targets.ToArray())
                {
                    target.ReceiveMessage(xmlTypeDescriptor, argument);
                }
            }
        }
    }

    internal class ImageManager : IImageManager, IIconStore
    {
        private readonly List<string> _keys = new List<string>();
        private readonly List<Icon> _icons = new List<Icon>();

        public ImageManager()
        {
            ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit };
        }

        public ImageList ImageList { get; private set; }

        public bool Contains(string key)
        {
            return _keys.Contains(key);
        }

        public int IndexOfIcon(string key)
        {
            return _keys.IndexOf(key);
        }

        public int AddIconToImageList(string key, IntPtr iconHandle)
        {
            Icon icon = Icon.FromHandle(iconHandle);
            _keys.Add(key);
            _icons.Add(icon);
            ImageList.Images.Add(icon);
            return _keys.Count - 1;
        }

        public Icon IconGetSmallIcon(int index)
        {
            return index >= 0 && index < _icons.Count ? _icons[index] : null;
        }
    }

    public class ActiveTaskRegistry : IActiveTaskRegistry
    {
        private readonly List<KeyValuePair<ITask, int>> _tasks = new List<KeyValuePair<ITask, int>>();

        public void Register(ITask task, int processId)
        {
            _tasks.Add(new KeyValuePair<ITask, int>(task, processId));
        }

        public void Unregister(ITask task, int processId)
        {
            _tasks.Remove(new KeyValuePair<ITask, int>(task, processId));
        }

        public bool IsRegistered(ITask task)
        {
            return _tasks.Any(t => t.Key == task);
        }
    }

    internal class ToolBarItem : IToolBarButton
    {
        public ToolBarItem(ToolStripItem item)
        {
            Item = item;
        }

        public ToolStripItem Item { get; private set; }

        public string ID
        {
            get { return Item.Name; }
        }
    }

    /// <summary>The toolbar over the window's tool strip: a button sends its message id on the board.</summary>
    internal class ToolBar : IToolBar, IToolBarItemFactory
    {
        private readonly ToolStrip _strip;
        private readonly IMessageBoard _board;

        public ToolBar(ToolStrip strip, IMessageBoard board)
        {
            _strip = strip;
            _board = board;
        }

        public void Append(IToolBarItem item)
        {
            _strip.Items.Add(((ToolBarItem)item).Item);
        }

        public void Remove(string id)
        {
            _strip.Items.RemoveByKey(id);
        }

        public IToolBarItem CreateSeparator(string ownerId)
        {
            return new ToolBarItem(new ToolStripSeparator { Name = Guid.NewGuid().ToString() });
        }

        public IToolBarButton CreateButton(int iconIndex, string text, string messageId, string ownerId, string id)
        {
            ToolStripButton button = new ToolStripButton(text) { Name = id, ImageIndex = iconIndex, ToolTipText = text };
            button.Click += delegate { _board.SendMessage(new MessageTypeDescriptor(messageId).Xml, null); };
            return new ToolBarItem(button);
        }
    }
}
