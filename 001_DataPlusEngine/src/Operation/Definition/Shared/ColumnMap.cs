using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using DataPlus.Engine.Helper;
using DataPlus.Engine.Operation.Interface;

namespace DataPlus.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// Maps one external path to a column name. A null or empty ColumnName leaves the path
    /// unmapped.
    /// </summary>
    public class ColumnMap : NotificationObject, IOperationDefinitionElement
    {
        #region Fields

        // transitional value
        IOperationDefinitionElement _ruleElement;
        string _externalPath;
        string _columnName;

        #endregion

        #region Construction

        public ColumnMap()
        {
            _ruleElement = null;
            _externalPath = string.Empty;
            // Starts as null rather than empty; HaveValidMappings treats both the same.
            _columnName = null;
        }

        internal ColumnMap(IOperationDefinitionElement ruleElement)
        {
            _ruleElement = ruleElement;
            _externalPath = string.Empty;
            _columnName = null;
        }

        /// <summary>
        /// The copy takes the new owner passed in, not the owner of the map it copies.
        /// </summary>
        internal ColumnMap(IOperationDefinitionElement ruleElement, ColumnMap ruleCopy)
        {
            _ruleElement = ruleElement;
            _externalPath = ruleCopy._externalPath;
            _columnName = ruleCopy._columnName;
        }

        #endregion

        #region Properties

        public string ExternalPath
        {
            get { return _externalPath; }
            set { SetAndNotifyChanged(ref _externalPath, value, nameof(ExternalPath), NotifyChange); }
        }

        public string ColumnName
        {
            get { return _columnName; }
            set { SetAndNotifyChanged(ref _columnName, value, nameof(ColumnName), NotifyChange); }
        }

        #endregion

        #region IDefinition Members

        public IOperationDefinitionElement Parent => _ruleElement;

        void IOperationDefinitionElement.RefreshExecutable() => _ruleElement?.RefreshExecutable();

        #endregion

        #region Methods

        /// <summary>
        /// Every map counts as valid, so Compile also includes unmapped paths with a null column
        /// name.
        /// </summary>
        public bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Definition parent overwrite
        /// </summary>
        internal void SetOwner(IOperationDefinitionElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The root element hears of the change before the owner refreshes its executable state.
        /// </summary>
        private void NotifyChange(string propertyName, Object oldValue)
        {
            _ruleElement.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
            _ruleElement?.RefreshExecutable();
        }

        #endregion
    }

    /// <summary>
    /// Owns its maps: an added map gets this collection as its owner and a removed one loses its
    /// owner. Any change clears the cached HaveValidMappings and passes the refresh up.
    /// </summary>
    public class ColumnMapCollection : SyncableIndexedNotify<ColumnMap>, IOperationDefinitionContainer, IOperationDefinitionElement
    {
        #region Fields

        // transitional value
        private readonly IOperationDefinitionElement _ruleElement;
        /// <summary>
        /// Null means not yet computed. RefreshExecutable clears it after every change to the
        /// collection or to one of its maps.
        /// </summary>
        private bool? _haveValidMappings;

        #endregion

        #region Construction

        internal ColumnMapCollection(IOperationDefinitionElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        internal ColumnMapCollection(IOperationDefinitionElement ruleElement, ColumnMapCollection mapsCopy)
        {
            _ruleElement = ruleElement;

            foreach (var item in mapsCopy)
                Add(new ColumnMap(this, item));

            // Filling the copy through Add counts as changes, so the count is reset and the copy
            // starts unchanged.
            ChangeCountReset();
        }

        #endregion

        #region Properties

        public bool HaveValidMappings
        {
            get
            {
                // True when at least one map has a non-empty ColumnName. The result is kept until
                // the next RefreshExecutable.
                return (_haveValidMappings ??= this.Count(item => !string.IsNullOrEmpty(item.ColumnName)) > 0);
            }
        }

        #endregion

        #region Methods

        public void Add(string externalPath)
        {
            // An existing path is not added twice. The match is ordinal and case-sensitive, so "a"
            // and "A" are both kept.
            int index = IndexOf(item => string.Equals(item.ExternalPath, externalPath));
            if (index == -1)
                Add(new ColumnMap(this) { ExternalPath = externalPath });
        }

        public void Remove(string externalPath)
        {
            Remove(item => string.Equals(item.ExternalPath, externalPath));
        }

        public Dictionary<string, string> Compile()
        {
            // Keys ignore case, so among paths differing only in case the later map in the list
            // wins, e.g. "a"→X then "A"→Y gives one key mapped to Y.
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (ColumnMap item in this)
            {
                if (item.IsValid())
                    dict[item.ExternalPath] = item.ColumnName;
            }

            return dict;
        }

        #endregion

        #region IRuleBase Members

        /// <summary>
        /// Get the inherited Parent value.
        /// </summary>
        IOperationDefinitionElement IOperationDefinitionElement.Parent
        {
            get { return _ruleElement; }
        }

        /// <summary>
        /// Get the Count value.
        /// </summary>
        int IOperationDefinitionContainer.Count
        {
            get { return base.Count; }
        }

        /// <summary>
        /// Get the Child at the passed index value.
        /// </summary>
        /// <param name="index">The index of the child</param>
        /// <returns>the child item, nulls not allowed</returns>
        IOperationDefinitionElement IOperationDefinitionContainer.this[int index]
        {
            get { return base[index]; }
        }

        /// <summary>
        /// Get the Child index based on the item.
        /// </summary>
        /// <param name="ruleBase">The item you wish to locate</param>
        /// <returns>Return the resolved index, otherwise -1</returns>
        int IOperationDefinitionContainer.IndexOf(IOperationDefinitionElement ruleBase)
        {
            return (ruleBase is ColumnMap item) ? base.IndexOf(item) : -1;
        }

        /// <summary>
        /// Add item at the index of the collection.
        /// </summary>
        /// <param name="index">The index to add to</param>
        /// <param name="ruleBase">The item you wish to add</param>
        void IOperationDefinitionContainer.Insert(int index, IOperationDefinitionElement ruleBase)
        {
            if (ruleBase is ColumnMap item)
                base.Insert(index, item);
        }

        /// <summary>
        /// Remove child item at orignal passed index
        /// </summary>
        /// <param name="index">The index value</param>
        void IOperationDefinitionContainer.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// Move the child at specified index to destination offset
        /// </summary>
        /// <param name="index">The index value</param>
        /// <param name="offset">The offset to move the child item to</param>
        void IOperationDefinitionContainer.MoveItem(int index, int offset)
        {
            base.MoveItem(index, offset);
        }

        /// <summary>
        /// Raised order notification to refresh the executable state.
        /// </summary>
        void IOperationDefinitionElement.RefreshExecutable()
        {
            _haveValidMappings = null;
            _ruleElement?.RefreshExecutable();
        }

        /// <summary>
        /// Append child access to the Parent of the inherited class.
        /// </summary>
        /// <param name="changeAction"></param>
        /// <param name="intIndex"></param>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            // Ownership is set before the root is notified and the base event is raised, so
            // listeners see the maps already owned.
            switch (changeAction)
            {
                case CollectionChangeAction.Add:
                    this[intIndex].SetOwner(this);
                    break;
                case CollectionChangeAction.Remove:
                    this[intIndex].SetOwner(null);
                    break;
                case CollectionChangeAction.Clear:
                    for (int i = 0; i < Count; i++)
                        this[i].SetOwner(null);
                    break;
                case CollectionChangeAction.Reset:
                    for (int i = 0; i < Count; i++)
                        this[i].SetOwner(this);
                    break;
            }

            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);
            ((IOperationDefinitionElement)this).RefreshExecutable();

            base.OnCollectionChanged(changeAction, intIndex);
        }

        /// <summary>
        /// Append child access to the Parent of the inherited class.
        /// </summary>
        /// <param name="changeAction"></param>
        /// <param name="intIndex"></param>
        /// <param name="intOtherIndex">For move this gives the destination index, for swap it gives the other index.</param>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            // A move or swap changes no ownership; it only notifies the root and refreshes the
            // executable state.
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex, intOtherIndex);
            ((IOperationDefinitionElement)this).RefreshExecutable();

            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }

        #endregion
    }
}
