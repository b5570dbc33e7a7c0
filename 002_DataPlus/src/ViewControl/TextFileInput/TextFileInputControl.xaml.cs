/*
 * Code-behind for the text file input control: it loads its XAML and attaches an Unloaded handler
 * whose only work is to remove its own subscription.
 */
using System.Windows;
using System.Windows.Controls;

namespace DataPlus.WPFGUI.ViewControl.TextFileInput
{
    /// <summary>
    /// Interaction logic for TextFileInputControl.xaml
    /// </summary>
    public partial class TextFileInputControl : UserControl
    {
        public TextFileInputControl()
        {
            InitializeComponent();
            Unloaded += Control_Unloaded;
        }

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= Control_Unloaded;
        }
    }
}
