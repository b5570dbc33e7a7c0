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
    /// The ribbon: a tab control whose first tab holds the application menu.
    /// </summary>
    public class Ribbon : TabControl
    {
        private ApplicationMenu _menu;

        public ApplicationMenu Menu
        {
            get { return _menu; }
            set
            {
                if (_menu != null)
                    Items.RemoveAt(0);

                _menu = value;
                if (_menu != null)
                    Items.Insert(0, new TabItem { Header = "File", Content = _menu });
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
    /// The application menu, shown as the ribbon's "File" tab; closing it shows the next tab.
    /// </summary>
    public class ApplicationMenu : ContentControl
    {
        public object RightPaneContent
        {
            get { return Content; }
            set { Content = value; }
        }

        public bool IsDropDownOpen
        {
            get { return Parent is TabItem { IsSelected: true }; }
            set
            {
                if (Parent is TabItem { Parent: Ribbon ribbon } tab)
                    ribbon.SelectedIndex = value ? ribbon.Items.IndexOf(tab) : ribbon.Items.IndexOf(tab) + 1;
            }
        }
    }

    /// <summary>
    /// A ribbon tab: its groups side by side.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class RibbonTabItem : TabItem
    {
        private readonly ItemsControl _groups = new ItemsControl { ItemsPanel = RibbonPanels.Horizontal };

        public RibbonTabItem()
        {
            Content = _groups;
        }

        public ItemCollection Items => _groups.Items;
    }

    /// <summary>
    /// A group of ribbon buttons under its header.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class RibbonGroupBox : GroupBox
    {
        private readonly ItemsControl _buttons = new ItemsControl { ItemsPanel = RibbonPanels.Horizontal };

        public RibbonGroupBox()
        {
            Content = _buttons;
        }

        public ItemCollection Items => _buttons.Items;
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

    internal static class RibbonPanels
    {
        public static readonly ItemsPanelTemplate Horizontal =
            new ItemsPanelTemplate(new FrameworkElementFactory(typeof(StackPanel)));

        static RibbonPanels()
        {
            Horizontal.VisualTree.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            Horizontal.Seal();
        }
    }
}
