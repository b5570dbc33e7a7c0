using System.Windows;

namespace DataPlus.WPFGUI.WindowView.Options
{
    /// <summary>
    /// Interaction logic for WindowOptions.xaml
    /// </summary>
    public partial class WindowOptions : Window
    {
        public WindowOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Saves before setting DialogResult, since setting it closes the dialog.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            ((WindowOptionsModel)DataContext).Save();
            DialogResult = true;
        }
    }
}
