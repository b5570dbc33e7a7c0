/*
 * Code-behind for a WPF control with two list boxes that pass their selection changes on to their
 * bound item collections. Each handler hands the added and removed ItemSelect wrappers to
 * UpdateVirtualisedViewItems, then, for a removal-only change, calls UpdateViewItemsNotIn with the
 * still-selected items.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using DataPlus.WPFGUI.ViewControl.ColumnMapExternal.Model;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace DataPlus.WPFGUI.ViewControl.ColumnMapExternal
{
	/// <summary>
	/// Interaction logic for ColumnMapExternalControl.xaml
	/// </summary>
	public partial class ColumnMapExternalControl : UserControl, IViewModelContainer
	{
		public ColumnMapExternalControlModel ViewModel
		{
			// A direct cast, so this throws if DataContext is set to another type.
			get { return (ColumnMapExternalControlModel)this.DataContext; }
		}

		public BaseViewModel LocalViewModel
		{
			// Returns null when DataContext is not a BaseComponentViewModel.
			get { return this.DataContext as BaseComponentViewModel; }
		}

		public ColumnMapExternalControl()
		{
			InitializeComponent();
		}

		private void ListColumnsSource_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox s = sender as ListBox;

			// Does nothing unless the sender is a ListBox bound to an ExternalItemCollection;
			// OfType drops entries of any other type.
			if (s?.ItemsSource is ExternalItemCollection eic)
			{
				eic.UpdateVirtualisedViewItems(e.AddedItems.OfType<ItemSelect<ExternalItem>>(), e.RemovedItems.OfType<ItemSelect<ExternalItem>>());
				// Fires only for multi-item removals with no additions: 0 added and 3 removed
				// qualifies, while a single removal does not.
				if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
				{
					eic.UpdateViewItemsNotIn(s.SelectedItems.OfType<ItemSelect<ExternalItem>>(), false);
				}
			}
		}

		private void ListColumnsTarget_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ListBox s = sender as ListBox;

			if (s?.ItemsSource is ColumnMapItemCollection cmic)
			{
				cmic.UpdateVirtualisedViewItems(e.AddedItems.OfType<ItemSelect<ColumnMapItem>>(), e.RemovedItems.OfType<ItemSelect<ColumnMapItem>>());
				// Same multi-removal check as the source list, applied to column map items.
				if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 1)
				{
					cmic.UpdateViewItemsNotIn(s.SelectedItems.OfType<ItemSelect<ColumnMapItem>>(), false);
				}
			}
		}

	}
}
