/*
 * Code-behind for the profiles dialog: the save button sets a true dialog result, which closes a
 * modal window and tells the caller to keep the edits.
 */
using System.Windows;

namespace DataPlus.WPFGUI.WindowView.DataProfiles
{
    /// <summary>
    /// Interaction logic for WindowDataProfiles.xaml
    /// </summary>
    public partial class WindowDataProfiles : Window
    {
        public WindowDataProfiles()
        {
            InitializeComponent();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
