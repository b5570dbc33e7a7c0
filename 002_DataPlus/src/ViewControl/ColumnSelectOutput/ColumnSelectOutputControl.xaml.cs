/*
 * Code-behind for a WPF control with two list boxes, a source and a target, whose items are column
 * entries. Each list's selection change hands the added and removed items to the list's own
 * ColumnItemCollection, and bulk deselections also pass the remaining selection so the collection
 * can update every other item.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DataPlus.WPFGUI.ViewControl.ColumnSelectOutput.Model;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataPlus.WPFGUI.ViewControl.ColumnSelectOutput;

public partial class ColumnSelectOutputControl : IViewModelContainer
{
    public ColumnSelectOutputControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The direct cast throws if DataContext is set to another type.
    /// </summary>
    public ColumnSelectOutputOutputModel ViewModel => (ColumnSelectOutputOutputModel)DataContext;
    /// <summary>
    /// This is null when DataContext is not a BaseComponentViewModel.
    /// </summary>
    public BaseViewModel? LocalViewModel => DataContext as BaseComponentViewModel;

    private void ListColumnsSource_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Nothing happens unless the sender is a ListBox bound to a ColumnItemCollection.
        if (sender is ListBox { ItemsSource: ColumnItemCollection source })
        {
            source.UpdateVirtualisedViewItems(e.AddedItems.OfType<ColumnItem>(), e.RemovedItems.OfType<ColumnItem>());

            // For example, dropping three selected items in one event gives 0 added and 3 removed,
            // so the second pass runs, while a single deselection skips it.
            if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
            {
                source.UpdateViewItemsNotIn(((ListBox)sender).SelectedItems.OfType<ColumnItem>(), false);
            }
        }
    }

    private void ListColumnsTarget_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is ListBox { ItemsSource: ColumnItemCollection target })
        {
            target.UpdateVirtualisedViewItems(e.AddedItems.OfType<ColumnItem>(), e.RemovedItems.OfType<ColumnItem>());

            // Same rule as the source list: a deselection of more than one item with nothing added
            // also runs the second pass.
            if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
            {
                target.UpdateViewItemsNotIn(((ListBox)sender).SelectedItems.OfType<ColumnItem>(), false);
            }
        }
    }
}
