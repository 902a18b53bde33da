// Stand-in for the third-party control suite (Telerik.WinControls), which no registry here serves:
// the controls that WebBrowserWindow uses, each over its plain Windows Forms counterpart, with
// only the members that src/ calls. Themes change nothing: the controls keep the system's look.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum DisplayStyle
    {
        None,
        Text,
        Image,
        ImageAndText
    }

    /// <summary>The name of the theme that the application's controls use.</summary>
    public static class ThemeResolutionService
    {
        public static string ApplicationThemeName { get; set; }
    }

    /// <summary>The element behind a control: how it is drawn.</summary>
    public class RadElement
    {
        /// <summary>
        /// Both flags are only stored and nothing reads them, whereas in Telerik
        /// ApplyShapeToControl clips the control to its element's shape.
        /// </summary>
        public bool ApplyShapeToControl { get; set; }
        public bool UseDefaultDisabledPaint { get; set; }
    }
}

namespace Telerik.WinControls.Themes
{
    public class Office2013LightTheme : Component
    {
        public string ThemeName
        {
            get { return "Office2013Light"; }
        }
    }
}

namespace Telerik.WinControls.UI
{
    public enum SuggestMode
    {
        StartsWith,
        Contains
    }

    public class RadForm : Form, ISupportInitialize
    {
        private readonly RadElement _rootElement = new RadElement();

        public RadElement RootElement
        {
            get { return _rootElement; }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(false);
        }
    }

    /// <summary>A button's content: what it sets on the button.</summary>
    public class RadButtonItem : RadElement
    {
        protected readonly Button _owner;
        private Image _image;
        private int _imageIndex = -1;
        private DisplayStyle _displayStyle = DisplayStyle.ImageAndText;
        private string _text = String.Empty;

        public RadButtonItem(Button owner)
        {
            _owner = owner;
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; Apply(); }
        }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; Apply(); }
        }

        public ContentAlignment ImageAlignment
        {
            get { return _owner.ImageAlign; }
            set { _owner.ImageAlign = value; }
        }

        public DisplayStyle DisplayStyle
        {
            get { return _displayStyle; }
            set { _displayStyle = value; Apply(); }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; Apply(); }
        }

        private void Apply()
        {
            bool showImage = _displayStyle == DisplayStyle.Image || _displayStyle == DisplayStyle.ImageAndText;
            bool showText = _displayStyle == DisplayStyle.Text || _displayStyle == DisplayStyle.ImageAndText;
            _owner.Text = showText ? _text : String.Empty;
            _owner.ImageIndex = showImage && _image == null ? _imageIndex : -1;
            _owner.Image = showImage ? _image : null;
        }
    }

    public class RadButtonElement : RadButtonItem
    {
        public RadButtonElement(Button owner) : base(owner)
        {
        }

        public bool ShowBorder
        {
            get { return _owner.FlatStyle != FlatStyle.Flat; }
            set
            {
                _owner.FlatStyle = value ? FlatStyle.Standard : FlatStyle.Flat;
                _owner.FlatAppearance.BorderSize = 0;
            }
        }
    }

    public class RadButton : Button, ISupportInitialize
    {
        private readonly RadElement _rootElement = new RadElement();
        private readonly RadButtonElement _buttonElement;

        public RadButton()
        {
            _buttonElement = new RadButtonElement(this);
        }

        public RadElement RootElement
        {
            get { return _rootElement; }
        }

        public RadButtonElement ButtonElement
        {
            get { return _buttonElement; }
        }

        /// <summary>The button has one child element: its ButtonElement.</summary>
        public RadElement GetChildAt(int index)
        {
            if (index != 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            return _buttonElement;
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(false);
        }
    }

    public class RadLabel : Label, ISupportInitialize
    {
        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(false);
        }
    }

    public class RadListDataItem
    {
        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>The drop-down list's items: each one added or removed is shown in its list.</summary>
    public class RadListDataItemCollection : Collection<RadListDataItem>
    {
        private readonly ComboBox _owner;

        public RadListDataItemCollection(ComboBox owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Only insert and remove reach the combo box: Clear, or replacing an item by index, leaves
        /// the combo box's own list as it was, unlike Telerik, where the shown list follows.
        /// </summary>
        protected override void InsertItem(int index, RadListDataItem item)
        {
            base.InsertItem(index, item);
            _owner.Items.Insert(index, item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _owner.Items.RemoveAt(index);
        }
    }

    public class AutoCompleteSuggestHelper
    {
        /// <summary>
        /// The mode is only stored and nothing filters by it, whereas Telerik suggests the items
        /// that start with, or contain, the typed text.
        /// </summary>
        public SuggestMode SuggestMode { get; set; }
    }

    public class RadDropDownListElement : RadElement
    {
        private readonly AutoCompleteSuggestHelper _autoCompleteSuggest = new AutoCompleteSuggestHelper();

        public AutoCompleteSuggestHelper AutoCompleteSuggest
        {
            get { return _autoCompleteSuggest; }
        }
    }

    /// <summary>An editable drop-down list.</summary>
    public class RadDropDownList : ComboBox, ISupportInitialize
    {
        private readonly RadListDataItemCollection _items;
        private readonly RadDropDownListElement _dropDownListElement = new RadDropDownListElement();

        public RadDropDownList()
        {
            _items = new RadListDataItemCollection(this);
            AutoCompleteSource = AutoCompleteSource.ListItems;
        }

        public new RadListDataItemCollection Items
        {
            get { return _items; }
        }

        public RadDropDownListElement DropDownListElement
        {
            get { return _dropDownListElement; }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(false);
        }
    }
}
