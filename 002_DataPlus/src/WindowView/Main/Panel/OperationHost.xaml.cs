/*
 * Code-behind for a user control that exposes its DataContext as view models and takes focus when
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;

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

        /// <summary>
        /// A direct cast, so a DataContext of any other type throws InvalidCastException.
        /// </summary>
        public OperationHostModel ViewModel => (OperationHostModel)DataContext;

        /// <summary>
        /// The 'as' cast yields null when the DataContext is not a BaseComponentViewModel.
        /// </summary>
        public BaseViewModel LocalViewModel => DataContext as BaseComponentViewModel;

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Clicking the control moves keyboard focus to it before normal mouse-down handling
            // runs.
            Focus();
            base.OnMouseDown(e);
        }
    }
}
