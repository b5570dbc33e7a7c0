using System.Windows.Controls;

namespace DataPlus.WPFGUI.WindowView.Main.Panel
{
    /// <summary>
    /// The Fill Web API panel: request templates, headers, test request, answer paths to columns, preview and fetch count.
    /// </summary>
    public partial class Operation_FillRemoteView : UserControl
    {
        /// <summary>
        /// Loads the controls declared in the XAML; they are null until this runs.
        /// </summary>
        public Operation_FillRemoteView()
        {
            InitializeComponent();
        }
    }
}
