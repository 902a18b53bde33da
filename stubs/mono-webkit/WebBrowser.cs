// Stand-in page engine for Mono's WebBrowser control (a renderer stand-in: it draws no page, runs
// no script and has no DOM). Mono loads it when MONO_BROWSER_ENGINE=webkit is set and this
// assembly, named mono-webkit, stands beside the program. It keeps the history, reads a file
// page's <title>, and raises LoadStarted, LoadCommited and LoadFinished for each load, posted on the
// control, so that the control raises Navigating, Navigated and DocumentCompleted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private static readonly BindingFlags NonPublic = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly List<string> _history = new List<string>();
        private int _index = -1;
        private Control _control;
        private string _title;
        private IDocument _document;
        private IWindow _window;

        public bool Initialized
        {
            get { return _control != null; }
        }

        public IWindow Window
        {
            get { return _window; }
        }

        public IDocument Document
        {
            get { return _document; }
        }

        public bool Offline { get; set; }

        public INavigation Navigation
        {
            get { return this; }
        }

#pragma warning disable 67 // what no page of this engine raises
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseClick;
        public event NodeEventHandler MouseDoubleClick;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event ProgressChangedEventHandler ProgressChanged;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;
#pragma warning restore 67
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event LoadFinishedEventHandler LoadFinished;

        /// <summary>The control is kept, not its handle: Mono makes it a new one when it moves.</summary>
        public bool Load(IntPtr handle, int width, int height)
        {
            _control = Control.FromHandle(handle);
            return true;
        }

        public void Shutdown()
        {
            _control = null;
        }

        public void FocusIn(FocusOption focus)
        {
        }

        public void FocusOut()
        {
        }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        }

        public void Resize(int width, int height)
        {
        }

        public void Render(byte[] data)
        {
            Render(Encoding.UTF8.GetString(data));
        }

        public void Render(string html)
        {
            Render(html, "about:blank", "text/html");
        }

        public void Render(string html, string uri, string contentType)
        {
            Post(uri, html);
        }

        public void ExecuteScript(string script)
        {
        }

        #region INavigation

        public bool CanGoBack
        {
            get { return _index > 0; }
        }

        public bool CanGoForward
        {
            get { return _index < _history.Count - 1; }
        }

        public int HistoryCount
        {
            get { return _history.Count; }
        }

        public bool Back()
        {
            return CanGoBack && Move(_index - 1);
        }

        public bool Forward()
        {
            return CanGoForward && Move(_index + 1);
        }

        public void Home()
        {
            Go("about:blank");
        }

        public void Reload()
        {
            Reload(ReloadOption.None);
        }

        public void Reload(ReloadOption option)
        {
            if (_index >= 0)
            {
                Move(_index);
            }
        }

        public void Stop()
        {
        }

        public void Go(int index)
        {
            Go(index, false);
        }

        public void Go(int index, bool relative)
        {
            int target = relative ? _index + index : index;
            if (target >= 0 && target < _history.Count)
            {
                Move(target);
            }
        }

        public void Go(string url)
        {
            Go(url, LoadFlags.None);
        }

        public void Go(string url, LoadFlags flags)
        {
            _history.RemoveRange(_index + 1, _history.Count - _index - 1);
            _history.Add(Resolve(url));
            Move(_history.Count - 1);
        }

        #endregion

        /// <summary>
        /// An existing file or folder (a "#" part kept as the fragment) is a file address, an
        /// absolute URI stays as it is, and anything else is taken as http://address.
        /// </summary>
        private static string Resolve(string url)
        {
            int hash = url.IndexOf('#');
            string path = hash < 0 ? url : url.Substring(0, hash);
            if (path.Length > 0 && (File.Exists(path) || Directory.Exists(path)))
            {
                return new Uri(Path.GetFullPath(path)).AbsoluteUri + (hash < 0 ? "" : url.Substring(hash));
            }
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsoluteUri : "http://" + url;
        }

        private bool Move(int index)
        {
            _index = index;
            Uri uri = new Uri(_history[index]);
            Post(uri.AbsoluteUri, uri.IsFile && File.Exists(uri.LocalPath) ? File.ReadAllText(uri.LocalPath) : null);
            return true;
        }

        private void Post(string uri, string html)
        {
            _control.BeginInvoke((MethodInvoker)delegate { LoadPage(uri, html); });
        }

        /// <summary>
        /// Mono's control makes its Document ready only when a load finishes and never raises
        /// DocumentTitleChanged: the page is made ready before LoadCommited, and the event is raised
        /// after a load whose title is new. A folder is shown as a folder view, not an HTML
        /// document, so it has no Document until its load finishes.
        /// </summary>
        private void LoadPage(string uri, string html)
        {
            Match title = Regex.Match(html ?? "", "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            string pageTitle = title.Success ? WebUtility.HtmlDecode(title.Groups[1].Value).Trim() : "";
            if (LoadStarted != null)
            {
                LoadStarted(this, new LoadStartedEventArgs(uri, ""));
            }
            _window = (IWindow)new Page(typeof(IWindow), name => name == "get_Document" ? _document : null).GetTransparentProxy();
            _document = (IDocument)new Page(typeof(IDocument), name =>
                name == "get_Title" ? pageTitle : name == "get_Url" ? uri : name == "get_Window" ? (object)_window : null).GetTransparentProxy();
            Uri address = new Uri(uri);
            if (!(address.IsFile && Directory.Exists(address.LocalPath)))
            {
                typeof(System.Windows.Forms.WebBrowser).GetField("documentReady", NonPublic).SetValue(_control, true);
            }
            if (LoadCommited != null)
            {
                LoadCommited(this, new LoadCommitedEventArgs(uri));
            }
            if (LoadFinished != null)
            {
                LoadFinished(this, new LoadFinishedEventArgs(uri));
            }
            if (pageTitle != _title)
            {
                _title = pageTitle;
                typeof(System.Windows.Forms.WebBrowser).GetMethod("OnDocumentTitleChanged", NonPublic).Invoke(_control, new object[] { EventArgs.Empty });
            }
        }

        /// <summary>A loaded page's document or window: its getters answer, its events are taken.</summary>
        private class Page : RealProxy
        {
            private readonly Func<string, object> _answer;

            public Page(Type type, Func<string, object> answer) : base(type)
            {
                _answer = answer;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                string name = call.MethodName;
                object value = _answer(name);
                if (value == null && !name.StartsWith("add_") && !name.StartsWith("remove_") && !name.StartsWith("get_"))
                {
                    if (name == "GetHashCode")
                    {
                        value = GetHashCode();
                    }
                    else
                    {
                        return new ReturnMessage(new NotSupportedException(name + ": this page engine has no DOM."), call);
                    }
                }
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
