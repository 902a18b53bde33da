/*
 * Two sample windows for the shell: NotesWindow supplies, through its FormContentWindow base, a
 * borderless form holding a notes text box under a label, and ExampleSnapin is a user control that
 * the shell can host as a snapin, showing the shell's ID once Initialize has run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sage.UI.AppShell;

namespace Example
{
    /// <summary>A form content window: a label and a text box.</summary>
    public class NotesWindow : FormContentWindow
    {
        public NotesWindow()
        {
            Name = "Notes";
        }

        protected override Form CreateContentWindow()
        {
            Form form = new Form { Text = Name, FormBorderStyle = FormBorderStyle.None };
            TextBox notes = new TextBox { Multiline = true, Dock = DockStyle.Fill, Text = "Type your notes here." };
            form.Controls.Add(notes);
            // Added after the text box so it is docked first and takes the top strip; the Fill
            // text box then gets only the space left below it.
            form.Controls.Add(new Label { Text = "Notes:", Dock = DockStyle.Top });
            return form;
        }
    }

    /// <summary>A snapin that shows which shell it was initialized with.</summary>
    public class ExampleSnapin : UserControl, ISnapinWindow
    {
        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public ExampleSnapin()
        {
            BackColor = Color.Honeydew;
            Controls.Add(_label);
        }

        public void Initialize(IAppShell appshell)
        {
            // Until this runs the label stays empty; with a shell whose ID is 3 it reads "Example
            // snapin in shell 3".
            _label.Text = String.Format("Example snapin in shell {0}", appshell.ID);
        }

        public IntPtr WindowHandle
        {
            // Reading Handle creates the control's window if it does not exist yet.
            get { return Handle; }
        }

        public string WindowCaption
        {
            get { return "Example Snapin"; }
        }

        public int IconIndex
        {
            get { return 0; }
        }

        public string Xml
        {
            get { return "<ExampleSnapin />"; }
        }
    }
}
