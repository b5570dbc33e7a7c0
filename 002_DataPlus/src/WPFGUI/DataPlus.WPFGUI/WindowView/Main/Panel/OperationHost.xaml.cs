using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DataPlus.Engine.Core.Model;
using DataPlus.WPFGUI.Delegates;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Core.WPFGUI.Messaging.WPF;

namespace DataPlus.WPFGUI.WindowView.Main.Panel
{
    /// <summary>
    /// Interaction logic for OperationHost.xaml
    /// </summary>
    public partial class OperationHost : UserControl, IViewModelContainer
    {
        public OperationHost()
        {
            InitializeComponent();
        }

        public OperationHostModel ViewModel => (OperationHostModel)DataContext;

        public BaseViewModel LocalViewModel => DataContext as BaseComponentViewModel;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }
    }
}
