// Stand-in for the shell's theme library (Sage.UI.Themes), which is not here.
using System.Drawing;

namespace Sage.UI.Themes
{
    /// <summary>A theme: named values, such as "TabPanel.BackColor".</summary>
    public interface ITheme
    {
        object GetValue(string name);
    }

    /// <summary>The tab panel's part of a theme.</summary>
    public class TabPanelTheme
    {
        private readonly ITheme _theme;

        public TabPanelTheme(ITheme theme)
        {
            _theme = theme;
        }

        public Color BackColor
        {
            get { return (Color)_theme.GetValue("TabPanel.BackColor"); }
        }

        public string TabStyle
        {
            get { return (string)_theme.GetValue("TabPanel.TabStyle"); }
        }

        public Color ActiveTabColor
        {
            get { return (Color)_theme.GetValue("TabPanel.ActiveTabColor"); }
        }

        public Color TabForeColor
        {
            get { return (Color)_theme.GetValue("TabPanel.TabForeColor"); }
        }

        public bool ShowIconsInTabs
        {
            get { return (bool)_theme.GetValue("TabPanel.ShowIconsInTabs"); }
        }
    }
}
