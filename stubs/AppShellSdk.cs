// Stand-in for the application shell's SDK (namespace Sage.UI.AppShell), which is not here: the
// interfaces that the content windows in src/ implement or call, with only the members they use.
using System;
using System.Drawing;
using Sage.Messaging;
using Sage.UI.Themes;

namespace Sage.UI.AppShell
{
    /// <summary>A window that the shell shows in its content area.</summary>
    public interface IContentWindow
    {
        string ID { get; }
        void Initialize(IAppShell appshell);
        void InitializeWithArguments(IAppShell appshell, string arguments);
        string GetName();
        string GetDocumentName();
        int GetWindow();
        int GetIcon();
        void Show();
        void Hide();
        bool CanClose();
        bool CanHide();
        void Close();
    }

    /// <summary>What a content window hears from the container that holds it.</summary>
    public interface IContentWindowContainerEvents
    {
        void OnLoad();
        void OnUnload();
        void OnActivate();
        void OnDeactivate();
    }

    /// <summary>The services that the shell hands to its content windows.</summary>
    public interface IAppShell
    {
        int ID { get; }
        string DefaultWebPage { get; }
        ITheme Theme { get; }
        IContentWindows ContentWindows { get; }
        IMessageBoard LocalMessageBoard { get; }
        IToolBar ToolBar { get; }
        IImageManager ImageManager { get; }
    }

    /// <summary>The content windows that the shell has open, by ID, with the tasks they were opened for.</summary>
    public interface IContentWindows
    {
        bool Contains(string id);
        ITask TaskForWindow(string id);
        void Remove(string id);
    }

    public interface ITask
    {
        string ID { get; }
        string ShortName { get; }
        int IconIndex { get; }
    }

    /// <summary>A task that stands for another one, under a name of its own.</summary>
    public interface ITaskReference : ITask
    {
        string Name { get; }
        ITask ReferencedTask { get; }
    }

    public interface IActiveTaskRegistry
    {
        void Unregister(ITask task, int processId);
    }

    public interface IActiveTaskRegistryProvider
    {
        IActiveTaskRegistry ActiveTaskRegistry { get; }
    }

    public interface IToolBarItem
    {
        string ID { get; }
    }

    public interface IToolBarButton : IToolBarItem
    {
    }

    public interface IToolBar
    {
        void Append(IToolBarItem item);
        void Remove(string id);
    }

    public interface IToolBarItemFactory
    {
        IToolBarItem CreateSeparator(string ownerId);
        IToolBarButton CreateButton(int iconIndex, string text, string messageId, string ownerId, string id);
    }

    /// <summary>The shell's icons, by key.</summary>
    public interface IImageManager
    {
        bool Contains(string key);
        int IndexOfIcon(string key);
        int AddIconToImageList(string key, IntPtr iconHandle);
    }

    public interface IIconStore
    {
        Icon IconGetSmallIcon(int index);
    }

    public interface IWebBrowserWindow
    {
        void ResetOrginalPage();
        void RefreshPage();
    }

    /// <summary>A window whose settings the shell saves and gives back as XML.</summary>
    public interface ISettings
    {
        bool IsUsable { get; set; }
        bool IsActive { get; set; }
        string DocumentTitle { get; set; }
        string XML { get; set; }
        event EventHandler<SettingsChangedEventArguments> SettingsChanged;
    }

    public class SettingsChangedEventArguments : EventArgs
    {
        public SettingsChangedEventArguments(string xml)
        {
            XML = xml;
        }

        public string XML { get; private set; }
    }

    /// <summary>A snapin: a window made from XML that the shell hosts.</summary>
    public interface ISnapinWindow
    {
        void Initialize(IAppShell appshell);
        IntPtr WindowHandle { get; }
        string WindowCaption { get; }
        int IconIndex { get; }
        string Xml { get; }
    }
}
