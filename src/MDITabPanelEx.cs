using Syncfusion.Windows.Forms.Tools;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Defines a wrapper class for Syncfusion's TabbedMDIManager that handles some
    /// active/deactive states of the contained windows.
    /// </summary>
    internal sealed class MDITabPanelEx : MDITabPanel
    {
        #region [ Constants and Enum Definitions ]
            
        /// <summary>
        /// Number of index change events during a tab add that do not count as a user switch
        /// between tabs.
        /// </summary>
        private const int _redundantChangeCalls = 2;

        #endregion

        #region [ Member Variables ]
         
        /// <summary>
        /// Holds a count of index changes while adding a window.
        /// </summary>
        private int _addingWindowIndexChangeCount;

        /// <summary>
        /// Holds the window to be deactivated when tab changes.
        /// </summary>
        private MDIChildWindow _selectedTabWindow;

        /// <summary>
        /// Holds the last selected index.
        /// </summary>
        private int _selectedTabIndex;

        #endregion

        #region [ Constructors/Dispose/InitializeComponent ]

        /// <summary>
        /// Initializes the interface with the TabbedMDIManager.
        /// </summary>
        /// <param name="manager">The Syncfusion TabbedMDIManager.</param>
        public MDITabPanelEx(TabbedMDIManager manager) : base(manager)
        {

        }
        #endregion

        #region [ Member methods ]

        /// <summary>
        /// Adds a mdichild with specific tab image.
        /// </summary>      
        /// <param name="mdiChild">Form which is already added in the mdicontainer with custom style</param> 
        /// <param name="imageIndex">is index of the image for the tab</param> 
        /// <param name="tooltip">is Tip string displayed over the tab</param> 
        /// <remarks>Overrides the base.AddMdiChild.</remarks>
        protected override void AddMdiChild(Form mdiChild, int imageIndex, string tooltip)
        {
            // The counter restarts for each add. OnSelectedIndexChanging increments it, and
            // activation or deactivation only fires once it exceeds 2, so the first two changes
            // during an add are ignored.
            _addingWindowIndexChangeCount = 0;
            // Call the base method.
            base.AddMdiChild(mdiChild, imageIndex, tooltip);

            // For the first tab there is no earlier selection to wait for. Its window is activated
            // directly and the counter is set to 3, so the next switch is handled at once.
            if (TabPanelData.TabsData.Count == 1)
            {
                ActivateSelectedChildWindow();
                _addingWindowIndexChangeCount = _redundantChangeCalls + 1;
            }
            else if (Controls.Count > 3 && Controls[Controls.Count - 2].Text == "What's New")
            {
                // Due to bug in dll, tab panel does not select last created tab
                // instead it selected the "What's New" tab.  It is incorrectly
                // be set to the forms count minus 2 so we need to adjust this.

                // Note: WhatsNew tab gets added by us after construction thus it
                // remains last

                int controlsCount = Controls.Count;
                // This index is the "What's New" control. For example, with 5 controls [A, B, C,
                // WhatsNew, New], the order becomes [A, B, C, New, WhatsNew].
                int mdiTabCount = controlsCount - 2;

                Control[] controls = new Control[controlsCount];

                // Copy over the control array
                Controls.CopyTo(controls, 0);
                // Every copied control is added back; only their order changes.
                Controls.Clear();
                // Re-add the mditabs ; we want our tab to be added prior to the new mditab so
                // that the mditab is selected correctly
                for (int i = 0; i < mdiTabCount; i++)
                {
                    Controls.Add(controls[i]);
                }
                for (int i = mdiTabCount + 1; i < controlsCount; i++)
                {
                    Controls.Add(controls[i]);
                }

                // "What's New" is re-added last, after the new tab.
                Controls.Add(controls[mdiTabCount]);

            }

        }

        #endregion

        #region [ Event Handlers ]
        /// <summary>
        /// This method is called when the selected index is changing.
        /// </summary>     
        /// <param name="e">Event args</param>
        protected override void OnSelectedIndexChanging(SelectedIndexChangingEventArgs e)
        {
            // The count rises even when the change is later cancelled.
            _addingWindowIndexChangeCount++;
            base.OnSelectedIndexChanging(e);

            // If they haven't cancelled
            if (!e.Cancel)
            {
                // Proper Index may be changed up to two time during initial opening of a tab.
                if (_addingWindowIndexChangeCount > _redundantChangeCalls)
                {
                    // The old window is deactivated before the new index is stored, so
                    // MovingTabDown still compares against the previous selection.
                    DeactivateSelectedChildWindow();
                }

                // Keep track of the selected index.
                _selectedTabIndex = e.NewSelectedIndex;
            }
        }

        /// <summary>
        /// This method is called when the selected index is changed.
        /// </summary>        
        /// <param name="e">Event args.</param>
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);

            // Proper Index may be changed up to two time during initial opening of a tab.
            if (_addingWindowIndexChangeCount > _redundantChangeCalls)
            {
                // Runs after the base has handled the change, so SelectedTab is already the new
                // tab.
                ActivateSelectedChildWindow();
            }
        }

        /// <summary>
        /// Activates the selected child window.
        /// </summary>
        private void ActivateSelectedChildWindow()
        {
            if (SelectedTab != null)
            {
                MDIChildWindow oldTab = _selectedTabWindow;
                _selectedTabWindow = SelectedTab.Tag as MDIChildWindow;

                if (_selectedTabWindow != null)
                {
                    // OnActivate is sent only when the selection moves to a different window;
                    // reselecting the tracked window sends nothing.
                    if (oldTab == null || oldTab.GetHashCode() != _selectedTabWindow.GetHashCode())
                    {
                        Trace.WriteLine(string.Format("Activate {0}", _selectedTabWindow.Text));

                        IContentWindowContainerEvents containerEventHandler = _selectedTabWindow.InternalWindow as IContentWindowContainerEvents;
                        if (containerEventHandler != null)
                        {
                            containerEventHandler.OnActivate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates the selected child window.
        /// </summary>
        private void DeactivateSelectedChildWindow()
        {
            // When MovingTabDown returns true, no OnDeactivate is sent and the tracked window is
            // kept, so the following activation of that same window sends no OnActivate either.
            if (_selectedTabWindow != null)
            {
                // Sometimes we change to relative tab's positions to be greater than tab count.
                if (!MovingTabDown())
                {
                    Trace.WriteLine(string.Format("DeActivate {0}", _selectedTabWindow.Text));

                    IContentWindowContainerEvents containerEventHandler = _selectedTabWindow.InternalWindow as IContentWindowContainerEvents;
                    if (containerEventHandler != null)
                    {
                        containerEventHandler.OnDeactivate();
                    }
                    // Cleared so that the next activation always counts as a change of window.
                    _selectedTabWindow = null;
                }
            }
        }

        /// <summary>
        /// Determines if the selected window matches the tab we are closing
        /// </summary>
        /// <returns>True if the tab we are currently on is the one being closed</returns>
        private bool MovingTabDown()
        {
            // False when there are no pages. True when the stored index is past the last page (for
            // example, index 3 with 3 pages), or when the page at that index holds a window other
            // than the tracked one.
            bool tabBeingClosed = false;
            if (TabPages.Count > 0 && _selectedTabWindow != null)
            {
                // If the selected tab is unset, this tab is being closed
                if (_selectedTabIndex >= TabPages.Count)
                {
                    tabBeingClosed = true;
                }
                else
                {
                    // Determine if this is the tab that is being closed
                    MDIChildWindow childWindow = TabPages[_selectedTabIndex].Tag as MDIChildWindow;
                    if (childWindow != null && _selectedTabWindow.GetHashCode() != childWindow.GetHashCode())
                    {
                        tabBeingClosed = true;

                    }
                }
            }
            return tabBeingClosed;
        }
        #endregion
    }
}
