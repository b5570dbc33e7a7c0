/*
 * A user control that loads its XAML layout and reads its data context as a typed view model.
 */
using System.Windows;
using System.Windows.Controls;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSub
{
    /// <summary>
    /// Interaction logic for PanelDocumentProperties.xaml
    /// </summary>
    public partial class PanelDocumentProperties : UserControl
    {
        public PanelDocumentProperties()
        {
            InitializeComponent();
        }
        public PanelDocumentPropertiesModel ViewModel
        {
            get
            {
                // Yields null, not an exception, when DataContext is unset or holds another type.
                return DataContext as PanelDocumentPropertiesModel;
            }
        }
    }
}
