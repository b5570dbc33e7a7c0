/*
 * Code-behind for the text file output control: it loads its XAML and attaches an Unloaded handler
 * that only detaches itself.
 */
using System.Windows;
using System.Windows.Controls;

namespace DataPlus.WPFGUI.ViewControl.TextFileOutput
{
    /// <summary>
    /// Interaction logic for TextFileOutputControl.xaml
    /// </summary>
    public partial class TextFileOutputControl : UserControl
    {
        public TextFileOutputControl()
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
