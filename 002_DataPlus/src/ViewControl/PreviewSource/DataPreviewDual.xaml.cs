/*
 * Code-behind for a preview control that loads its XAML and then gives its source grid a color
 * scheme built on a transparent base colour.
 */
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.Architecture;
using ZoneManager = WelmeLio.Core.Architecture.ZoneManager;

using System.Windows.Controls;

namespace DataPlus.WPFGUI.ViewControl.PreviewSource
{
    /// <summary>
    /// Interaction logic for DataPreviewDual.xaml
    /// </summary>
    public partial class DataPreviewDual : UserControl
    {
        public DataPreviewDual()
        {
            InitializeComponent();

            // The type pattern fails for null or for any other service type, and in that case the
            // grid keeps its default scheme.
            if (ZoneManager.ZoneApplication.Current.Services.Locate<IAppVisualService>() is Services.DataPlusAppVisualService dataPlusAppVisualService)
            {
                gridViewSource.ColorScheme = dataPlusAppVisualService.CreateColorSchema(System.Windows.Media.Colors.Transparent);
            }
        }
    }
}
