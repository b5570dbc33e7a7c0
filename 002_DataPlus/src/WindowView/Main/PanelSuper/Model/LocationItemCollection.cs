/*
 * Holds a navigation panel's location items and keeps each item's Parent in step with its
 * membership. Adding an item attaches its tree and monitor, and removing or clearing detaches
 * them. The panel passed in is what items reach through Owner.
 */
using System;

using WelmeLio.Core.MVVM.ViewModelList;

using DataApp.Shared.Engine.DataLocation.Location.Interface;

namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model
{
	public class LocationItemCollection : BoundItemCollection<ILocation, LocationItem>
	{
		// Fields
		private readonly PanelNavigationModel _panelOwner;

		// Properties
		public PanelNavigationModel Owner
		{
			get { return _panelOwner; }
		}

		// Methods
		public LocationItemCollection(PanelNavigationModel panelOwner, Func<ILocation, LocationItem> funcCreateDest) : base(funcCreateDest)
		{
			_panelOwner = panelOwner;
		}

		protected override void OnItemAdded(LocationItem tModelView)
		{
			// The item is attached before the base notification, so it already has its tree when
			// observers are told about it.
			tModelView.Parent = this;

			base.OnItemAdded(tModelView);
		}

		protected override void OnItemRemoving(LocationItem tModelView)
		{
			tModelView.Parent = null;

			base.OnItemRemoving(tModelView);
		}

		protected override void OnListClearing()
		{
			// Every child is detached before the base clear, so none keeps its monitor
			// subscription.
			foreach (LocationItem objChild in this)
				objChild.Parent = null;

			base.OnListClearing();
		}
	}
}
