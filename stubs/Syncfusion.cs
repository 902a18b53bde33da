// Stand-in for the third-party tabbed MDI manager (Syncfusion.Windows.Forms.Tools and its XPMenus),
// which no registry here serves: a tab strip over an MDI container, with only the members that
// src/ uses. The strip is a Windows Forms TabControl whose tabs a renderer draws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>Shows each MDI child of a container as a tab on a strip across its top.</summary>
    public class TabbedMDIManager : Component
    {
        private Form _container;
        private MDITabPanel _tabPanel;

        public TabbedMDIManager()
        {
            UseIconsInTabs = true;
        }

        public bool UseIconsInTabs { get; set; }

        /// <summary>The children that have a tab, in tab order.</summary>
        public Form[] MdiChildren
        {
            get { return _tabPanel == null ? new Form[0] : _tabPanel.TabPages.Cast<TabPage>().Select(p => (Form)p.Tag).ToArray(); }
        }

        /// <summary>Closes the selected tab's child: the close button on the strip.</summary>
        public Button CloseButton { get; private set; }

        public void AttachToMdiContainer(Form container)
        {
            _container = container;
            _tabPanel = CreateMDITabPanel();
            InitMDITabPanel(_tabPanel);
            _tabPanel.Dock = DockStyle.Fill;
            _tabPanel.SelectedIndexChanged += delegate { ActivateChild(_tabPanel.SelectedTab); };
            _tabPanel.MouseUp += delegate(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                {
                    ShowContextMenu(_tabPanel.PointToScreen(e.Location));
                }
            };
            CloseButton = new Button { Text = "X", Dock = DockStyle.Right, Width = 24, FlatStyle = FlatStyle.Flat };
            CloseButton.Click += delegate { CloseChild(_tabPanel.SelectedTab); };
            Panel strip = new Panel { Dock = DockStyle.Top, Height = _tabPanel.Font.Height + 12 };
            strip.Controls.Add(_tabPanel);
            strip.Controls.Add(CloseButton);
            container.Controls.Add(strip);

            MdiClient client = container.Controls.OfType<MdiClient>().Single();
            client.ControlAdded += delegate(object sender, ControlEventArgs e) { Track((Form)e.Control); };
            client.ControlRemoved += delegate(object sender, ControlEventArgs e) { _tabPanel.RemoveMdiChild((Form)e.Control); };
            client.Resize += delegate { Array.ForEach(MdiChildren, FitChild); };
            container.MdiChildActivate += delegate { SelectChild(container.ActiveMdiChild); };
            Array.ForEach(container.MdiChildren, Track);
        }

        protected virtual MDITabPanel CreateMDITabPanel()
        {
            return new MDITabPanel(this);
        }

        /// <summary>The panel's defaults: the system's colours and the 2D tabs.</summary>
        protected virtual void InitMDITabPanel(MDITabPanel tabPanel)
        {
            tabPanel.BackColor = SystemColors.Control;
            tabPanel.ForeColor = SystemColors.ControlText;
            tabPanel.ActiveTabColor = SystemColors.Window;
            tabPanel.TabStyle = typeof(TabRenderer2D);
        }

        /// <summary>Called before the tab context menu opens; Cancel keeps it shut.</summary>
        protected virtual void ContextMenu_BeforePopup(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Opens the tab context menu at a point on the screen: Close, Close All But This, Next Tab.
        /// Returns the menu shown, or null when ContextMenu_BeforePopup kept it shut.
        /// </summary>
        public ParentBarItem ShowContextMenu(Point screenLocation)
        {
            ParentBarItem menu = new ParentBarItem();
            menu.Items.Add(new BarItem("Close", delegate { CloseChild(_tabPanel.SelectedTab); }));
            menu.Items.Add(new BarItem("Close All But This", delegate
            {
                foreach (TabPage page in _tabPanel.TabPages.Cast<TabPage>().Where(p => p != _tabPanel.SelectedTab).ToArray())
                {
                    CloseChild(page);
                }
            }));
            menu.Items.Add(new BarItem("Next Tab", delegate
            {
                _tabPanel.SelectedIndex = (_tabPanel.SelectedIndex + 1) % _tabPanel.TabCount;
            }));
            CancelEventArgs e = new CancelEventArgs();
            ContextMenu_BeforePopup(menu, e);
            if (e.Cancel)
            {
                return null;
            }
            ContextMenuStrip strip = new ContextMenuStrip();
            foreach (BarItem item in menu.Items)
            {
                BarItem command = item;
                strip.Items.Add(command.Text, null, delegate { command.PerformClick(); });
            }
            strip.Show(screenLocation);
            return menu;
        }

        /// <summary>A child gets its tab when it is first shown.</summary>
        private void Track(Form child)
        {
            EventHandler shown = null;
            shown = delegate
            {
                if (child.Visible && _tabPanel.PageOf(child) == null)
                {
                    child.VisibleChanged -= shown;
                    child.FormBorderStyle = FormBorderStyle.None;
                    FitChild(child);
                    int imageIndex = -1;
                    if (UseIconsInTabs && child.Icon != null)
                    {
                        _tabPanel.ImageList = _tabPanel.ImageList ?? new ImageList();
                        _tabPanel.ImageList.Images.Add(child.Icon);
                        imageIndex = _tabPanel.ImageList.Images.Count - 1;
                    }
                    _tabPanel.AddMdiChild(child, imageIndex, child.Text);
                    SelectChild(child);
                }
            };
            child.VisibleChanged += shown;
            shown(child, EventArgs.Empty);
        }

        private void FitChild(Form child)
        {
            child.Bounds = child.Parent.ClientRectangle;
        }

        private void SelectChild(Form child)
        {
            TabPage page = child == null ? null : _tabPanel.PageOf(child);
            if (page != null)
            {
                _tabPanel.SelectedTab = page;
            }
        }

        private void ActivateChild(TabPage page)
        {
            if (page != null && _container.ActiveMdiChild != page.Tag)
            {
                ((Form)page.Tag).BringToFront();
                ((Form)page.Tag).Activate();
            }
        }

        private static void CloseChild(TabPage page)
        {
            if (page != null)
            {
                ((Form)page.Tag).Close();
            }
        }
    }

    /// <summary>What the panel keeps of its tabs: one entry a tab.</summary>
    public class TabPanelData
    {
        private readonly ArrayList _tabsData = new ArrayList();

        public ArrayList TabsData
        {
            get { return _tabsData; }
        }
    }

    public class SelectedIndexChangingEventArgs : CancelEventArgs
    {
        public SelectedIndexChangingEventArgs(int newSelectedIndex)
        {
            NewSelectedIndex = newSelectedIndex;
        }

        public int NewSelectedIndex { get; private set; }
    }

    /// <summary>The tab strip: a tab a child, Tag the child, drawn by the renderer that TabStyle names.</summary>
    public class MDITabPanel : TabControl
    {
        private readonly TabPanelData _tabPanelData = new TabPanelData();
        private Color _backColor;
        private Color _activeTabColor;
        private Type _tabStyle;

        public MDITabPanel(TabbedMDIManager manager)
        {
            Manager = manager;
            DrawMode = TabDrawMode.OwnerDrawFixed;
        }

        public TabbedMDIManager Manager { get; private set; }

        public TabPanelData TabPanelData
        {
            get { return _tabPanelData; }
        }

        public new Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; Invalidate(); }
        }

        /// <summary>The selected tab's colour.</summary>
        public Color ActiveTabColor
        {
            get { return _activeTabColor; }
            set { _activeTabColor = value; Invalidate(); }
        }

        /// <summary>The renderer type: TabRenderer2D, TabRenderer3D or TabRendererWorkbookMode.</summary>
        public Type TabStyle
        {
            get { return _tabStyle; }
            set { _tabStyle = value; Invalidate(); }
        }

        internal TabPage PageOf(Form child)
        {
            return TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == child);
        }

        protected internal virtual void AddMdiChild(Form mdiChild, int imageIndex, string tooltip)
        {
            TabPage page = new TabPage(mdiChild.Text) { Tag = mdiChild, ImageIndex = imageIndex, ToolTipText = tooltip };
            _tabPanelData.TabsData.Add(mdiChild);
            TabPages.Add(page);
            // As in the tab manager that this stands for, the strip reports its selected tab twice
            // while it lays out a tab added beside others (MDITabPanelEx counts on these two); the
            // manager then selects the new tab.
            for (int i = 0; i < 2 && TabCount > 1; i++)
            {
                OnSelectedIndexChanging(new SelectedIndexChangingEventArgs(SelectedIndex));
            }
        }

        internal void RemoveMdiChild(Form mdiChild)
        {
            TabPage page = PageOf(mdiChild);
            if (page != null)
            {
                _tabPanelData.TabsData.Remove(mdiChild);
                TabPages.Remove(page);
            }
        }

        /// <summary>Called before the selected tab changes; Cancel keeps the old tab.</summary>
        protected virtual void OnSelectedIndexChanging(SelectedIndexChangingEventArgs e)
        {
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            SelectedIndexChangingEventArgs changing = new SelectedIndexChangingEventArgs(e.TabPageIndex);
            OnSelectedIndexChanging(changing);
            e.Cancel = changing.Cancel;
            base.OnSelecting(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            TabPage page = TabPages[e.Index];
            Image icon = Manager.UseIconsInTabs && ImageList != null && page.ImageIndex >= 0 ? ImageList.Images[page.ImageIndex] : null;
            TabRenderer renderer = (TabRenderer)Activator.CreateInstance(TabStyle ?? typeof(TabRenderer2D));
            bool selected = e.Index == SelectedIndex;
            renderer.DrawTab(e.Graphics, e.Bounds, selected ? ActiveTabColor : BackColor, ForeColor, Font, icon, page.Text);
            base.OnDrawItem(e);
        }
    }

    /// <summary>Draws one tab: its background, border, icon and text.</summary>
    public abstract class TabRenderer
    {
        public void DrawTab(Graphics graphics, Rectangle bounds, Color backColor, Color foreColor, Font font, Image icon, string text)
        {
            DrawBackground(graphics, bounds, backColor);
            Rectangle textBounds = bounds;
            if (icon != null)
            {
                graphics.DrawImage(icon, new Rectangle(bounds.Left + 3, bounds.Top + (bounds.Height - 16) / 2, 16, 16));
                textBounds = Rectangle.FromLTRB(bounds.Left + 19, bounds.Top, bounds.Right, bounds.Bottom);
            }
            TextRenderer.DrawText(graphics, text, font, textBounds, foreColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected abstract void DrawBackground(Graphics graphics, Rectangle bounds, Color backColor);
    }

    /// <summary>Flat tabs with a thin border.</summary>
    public class TabRenderer2D : TabRenderer
    {
        protected override void DrawBackground(Graphics graphics, Rectangle bounds, Color backColor)
        {
            using (Brush brush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(brush, bounds);
            }
            graphics.DrawRectangle(SystemPens.ControlDark, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
        }
    }

    /// <summary>Raised tabs.</summary>
    public class TabRenderer3D : TabRenderer
    {
        protected override void DrawBackground(Graphics graphics, Rectangle bounds, Color backColor)
        {
            using (Brush brush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(brush, bounds);
            }
            ControlPaint.DrawBorder3D(graphics, bounds, Border3DStyle.Raised);
        }
    }

    /// <summary>Slanted tabs, as on a workbook's sheets.</summary>
    public class TabRendererWorkbookMode : TabRenderer
    {
        protected override void DrawBackground(Graphics graphics, Rectangle bounds, Color backColor)
        {
            Point[] outline =
            {
                new Point(bounds.Left, bounds.Bottom - 1), new Point(bounds.Left + 6, bounds.Top),
                new Point(bounds.Right - 7, bounds.Top), new Point(bounds.Right - 1, bounds.Bottom - 1)
            };
            using (Brush brush = new SolidBrush(backColor))
            {
                graphics.FillPolygon(brush, outline);
            }
            graphics.DrawPolygon(SystemPens.ControlDark, outline);
        }
    }
}

namespace Syncfusion.Windows.Forms.Tools.XPMenus
{
    /// <summary>A menu command.</summary>
    public class BarItem
    {
        private readonly EventHandler _command;

        public BarItem(string text, EventHandler command)
        {
            Text = text;
            _command = command;
        }

        public string Text { get; set; }

        public void PerformClick()
        {
            _command(this, EventArgs.Empty);
        }
    }

    /// <summary>A menu: the commands it holds.</summary>
    public class ParentBarItem : BarItem
    {
        private readonly List<BarItem> _items = new List<BarItem>();

        public ParentBarItem() : base(null, delegate { })
        {
        }

        public List<BarItem> Items
        {
            get { return _items; }
        }

        public void RemoveItem(BarItem item)
        {
            _items.Remove(item);
        }
    }
}
