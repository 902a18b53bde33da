// Stand-in for the shell's Win32 wrapper (Sage.UI.WindowsAPI), which is not here. There is no
// user32 under Mono, so each call does the same to the Windows Forms control behind the handle.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Sage.UI.WindowsAPI
{
    public static class Win32Const
    {
        public const int GWL_STYLE = -16;
        public const int WS_CHILDWINDOW = 0x40000000;
    }

    /// <summary>A window, by its handle.</summary>
    public class Win32Window
    {
        /// <summary>
        /// Mono makes a new handle for a window that moves into another, where Windows keeps it, so
        /// the window is found once, by the handle that it had when this was made.
        /// </summary>
        private readonly Control _control;

        public Win32Window(int handle) : this(new IntPtr(handle))
        {
        }

        public Win32Window(IntPtr handle)
        {
            _control = Control.FromHandle(handle);
        }

        /// <summary>Only the style bits are kept: WS_CHILDWINDOW when the window is not top-level.</summary>
        public int GetWindowLong(int index)
        {
            Form form = _control as Form;
            return index == Win32Const.GWL_STYLE && (form == null || !form.TopLevel) ? Win32Const.WS_CHILDWINDOW : 0;
        }

        /// <summary>Setting WS_CHILDWINDOW in the style makes a top-level form a child window.</summary>
        public int SetWindowLong(int index, int value)
        {
            int old = GetWindowLong(index);
            Form form = _control as Form;
            if (index == Win32Const.GWL_STYLE && form != null && form.TopLevel && (value & Win32Const.WS_CHILDWINDOW) != 0)
            {
                MakeChild(form);
            }
            return old;
        }

        /// <summary>Moves this window into the control whose handle is given, and shows it there.</summary>
        public void SetParent(IntPtr parentHandle)
        {
            Form form = _control as Form;
            if (form != null && form.TopLevel)
            {
                MakeChild(form);
            }
            Control.FromHandle(parentHandle).Controls.Add(_control);
            _control.Visible = true;
        }

        /// <summary>As the child style does on Windows, this holds for an MDI container too, which Form.TopLevel refuses.</summary>
        private static void MakeChild(Form form)
        {
            typeof(Control).GetMethod("SetTopLevel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { false });
        }

        public void PositionWindow(int x, int y, int width, int height)
        {
            _control.Bounds = new Rectangle(x, y, width, height);
        }

        /// <summary>Delivers the message to the window's WndProc later, through its message loop.</summary>
        public void PostMessage(int message, int wParam, int lParam)
        {
            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            _control.BeginInvoke((MethodInvoker)delegate
            {
                Message m = Message.Create(_control.Handle, message, new IntPtr(wParam), new IntPtr(lParam));
                wndProc.Invoke(_control, new object[] { m });
            });
        }
    }
}
