using System.Windows.Controls;
using System.Windows.Input;

namespace DataPlus.WPFGUI.WindowView.Main.Panel
{
    /// <summary>
    /// The Fill Web API panel: request templates, headers, test request, answer paths to columns, preview and fetch count.
    /// </summary>
    public partial class Operation_FillRemoteView : UserControl
    {
        public Operation_FillRemoteView()
        {
            InitializeComponent();
        }

        private void SelectableItem_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A row is selected when the focus moves into one of its boxes
            var item = (ListBoxItem)sender;
            if (e.OriginalSource != item && !item.IsSelected)
                ((ListBox)ItemsControl.ItemsControlFromItemContainer(item)).SelectedItem = item.DataContext;
        }
    }
}
