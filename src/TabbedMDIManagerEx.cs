/*
 * Extends the Syncfusion tabbed MDI manager so that its tab panels are created as MDITabPanelEx
 * and styled from the app shell's current theme when they are initialized. The shell passed to the
 * constructor supplies that theme each time a panel is set up. The tab context menu does not open
 * while only one MDI child exists. Otherwise its close entry is removed before it pops up.
 */
using System;
using System.Windows.Forms;

using Sage.UI.Themes;
using Sage.Diagnostics;

using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.XPMenus;


namespace Sage.UI.AppShell
{
  internal sealed class TabbedMDIManagerEx : TabbedMDIManager
  {
    //  ---------------------------------------------------------------------
    public TabbedMDIManagerEx(IAppShell appshell)
    {
      ArgumentValidator.ValidateNonNullReference(appshell, "appshell", "TabbedMDIManagerEx");
      _appshell = appshell;
    }

    //  ---------------------------------------------------------------------
    protected override MDITabPanel CreateMDITabPanel()
    {
      return new MDITabPanelEx(this);
    }

    //  ---------------------------------------------------------------------
    protected override void InitMDITabPanel(MDITabPanel tabPanel)
    {
      // Base initialization runs first so that it cannot overwrite the themed values set
      // afterwards.
      base.InitMDITabPanel(tabPanel);
      ApplyThemeToTabPanel(tabPanel);
    }

    //  ---------------------------------------------------------------------
    protected override void ContextMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (SingleTabDisplayed())
      {
        e.Cancel = true;
        return;
      }

      ParentBarItem pb = sender as ParentBarItem;
      BarItem barItemToRemove = null;
      // Items are matched by display text, and only the first item whose text equals
      // Strings.CloseItem is removed.
      foreach (BarItem bi in pb.Items)
      {
        if (bi.Text == Strings.CloseItem)
        {
          barItemToRemove = bi;
          break;
        }
      }
      if (barItemToRemove != null)
      {
        pb.RemoveItem(barItemToRemove);
      }
    }

    //  ---------------------------------------------------------------------
    private void ApplyThemeToTabPanel(MDITabPanel tabPanel)
    {
      ITheme theme = _appshell.Theme;
      // With no theme, the panel keeps the settings left by base initialization.
      if (theme != null)
      {
        TabPanelTheme tabPanelTheme = new TabPanelTheme(theme);
        tabPanel.BackColor = tabPanelTheme.BackColor;

        // Any style other than "3D" or "Workbook", including null, falls through the switch and
        // keeps the 2D renderer.
        Type tabStyle = typeof(TabRenderer2D);
        switch (tabPanelTheme.TabStyle)
        {
        case "3D":
          tabStyle = typeof(TabRenderer3D);
          break;

        case "Workbook":
          tabStyle = typeof(TabRendererWorkbookMode);
          break;
        }
        tabPanel.TabStyle = tabStyle;

        tabPanel.ActiveTabColor = tabPanelTheme.ActiveTabColor;
        tabPanel.ForeColor = tabPanelTheme.TabForeColor;

        // This is a manager-wide setting rather than a per-panel one, so each themed panel
        // initialization sets it again.
        UseIconsInTabs = tabPanelTheme.ShowIconsInTabs;
      }
    }

    //  ---------------------------------------------------------------------
    private bool SingleTabDisplayed()
    {
      return (MdiChildren.Length == 1);
    }

    private readonly IAppShell _appshell = null;
    
  }
}
