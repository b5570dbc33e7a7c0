using System.Windows;

namespace DataPlus.WPFGUI.WindowView.Guide
{
    /// <summary>
    /// Interaction logic for WindowGuide.xaml
    /// </summary>
    public partial class WindowGuide : Window
    {
        public WindowGuide()
        {
            InitializeComponent();
        }
    }
}
