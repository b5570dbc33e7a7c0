// Stand-in for the Fluent.Ribbon library, which is not served here: plain WPF containers with the members this project calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    /// <summary>
    /// The ribbon's window: a plain window.
    /// </summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// The ribbon: a tab control whose first tab is the application menu.
    /// </summary>
    public class Ribbon : TabControl
    {
        private ApplicationMenu _menu;

        public ApplicationMenu Menu
        {
            get { return _menu; }
            set
            {
                _menu = value;
                Items.Insert(0, value);
            }
        }

        /// <summary>
        /// the application menu starts closed: the first ribbon tab shows
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            if (_menu != null && Items.Count > 1)
                SelectedIndex = 1;
        }
    }

    /// <summary>
    /// The application menu, the ribbon's "File" tab; closing it shows the next tab.
    /// </summary>
    public class ApplicationMenu : TabItem
    {
        public ApplicationMenu()
        {
            Header = "File";
        }

        public object RightPaneContent
        {
            get { return Content; }
            set { Content = value; }
        }

        public bool IsDropDownOpen
        {
            get { return IsSelected; }
            set
            {
                if (Parent is Ribbon ribbon)
                    ribbon.SelectedIndex = value ? 0 : 1;
            }
        }
    }

    /// <summary>
    /// A ribbon tab: its groups side by side.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class RibbonTabItem : TabItem
    {
        public RibbonTabItem()
        {
            Content = new StackPanel { Orientation = Orientation.Horizontal };
        }

        public UIElementCollection Items => ((StackPanel)Content).Children;
    }

    /// <summary>
    /// A group of ribbon buttons under its header.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class RibbonGroupBox : GroupBox
    {
        public RibbonGroupBox()
        {
            Content = new StackPanel { Orientation = Orientation.Horizontal };
        }

        public UIElementCollection Items => ((StackPanel)Content).Children;
    }

    /// <summary>
    /// A ribbon button: its header is its content.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public object Header
        {
            get { return Content; }
            set { Content = value; }
        }
    }
}
