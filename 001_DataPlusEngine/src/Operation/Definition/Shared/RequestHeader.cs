using DataPlus.Engine.Helper;
using DataPlus.Engine.Operation.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Common;
using System;
using System.Collections.Generic;

namespace DataPlus.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// One name and value pair of a request header, kept as an element of the definition tree.
    /// </summary>
    public class RequestHeader : NotificationObject, IOperationDefinitionElement
    {
        #region Fields

        // transitional value
        IOperationDefinitionElement _ruleElement;
        string _headerName;
        string _headerValue;

        #endregion

        #region Construction

        /// <summary>
        /// There is no parent until a collection assigns one through SetOwner.
        /// </summary>
        public RequestHeader()
        {
            _ruleElement = null;
            _headerName = string.Empty;
            _headerValue = string.Empty;
        }

        /// <summary>
        /// The copy takes the given parent rather than the source's, and raises no notifications.
        /// </summary>
        internal RequestHeader(IOperationDefinitionElement ruleElement, RequestHeader ruleCopy)
        {
            _ruleElement = ruleElement;
            _headerName = ruleCopy._headerName;
            _headerValue = ruleCopy._headerValue;
        }

        #endregion

        #region Properties

        public string HeaderName
        {
            get { return _headerName; }
            set
            {
                // Only the before-change notice goes to the root. When the value changed, the
                // executable refresh goes through the parent instead.
                if (SetAndNotifyChanging(ref _headerName, value, nameof(HeaderName), NotifyChange))
                    _ruleElement?.RefreshExecutable();
            }
        }

        public string HeaderValue
        {
            get { return _headerValue; }
            set
            {
                if (SetAndNotifyChanging(ref _headerValue, value, nameof(HeaderValue), NotifyChange))
                    _ruleElement?.RefreshExecutable();
            }
        }

        #endregion

        #region IDefinition Members

        public IOperationDefinitionElement Parent => _ruleElement;

        void IOperationDefinitionElement.RefreshExecutable() => _ruleElement?.RefreshExecutable();

        #endregion

        #region Methods

        /// <summary>
        /// Both parts must be non-empty. Whitespace counts as present, so a value of " " passes.
        /// </summary>
        public bool IsValid()
        {
            return !string.IsNullOrEmpty(_headerName) && !string.IsNullOrEmpty(_headerValue);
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

        private void NotifyChange(string propertyName, Object oldValue)
        {
            _ruleElement.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        #endregion
    }

    /// <summary>
    /// Holds the request headers of a definition. It keeps each header's owner in step with the
    /// contents and reports changes to the root and the parent.
    /// </summary>
    public class RequestHeaderCollection : SyncableIndexedNotify<RequestHeader>, IOperationDefinitionContainer, IOperationDefinitionElement
    {
        #region Fields

        // transitional value
        private readonly IOperationDefinitionElement _ruleElement;

        #endregion

        #region Construction

        internal RequestHeaderCollection(IOperationDefinitionElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        /// <summary>
        /// The parent is set before the headers are added. Each copied header is created with this
        /// collection as its parent.
        /// </summary>
        internal RequestHeaderCollection(IOperationDefinitionElement ruleElement, RequestHeaderCollection headersCopy)
        {
            _ruleElement = ruleElement;

            foreach (var item in headersCopy)
                Add(new RequestHeader(this, item));

            ChangeCountReset();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the headers to send. Invalid headers are skipped, and names match
        /// case-insensitively, so a later duplicate overwrites an earlier value.
        /// </summary>
        public Dictionary<string, string> Compile()
        {
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (RequestHeader item in this)
            {
                // For "Accept: a" followed by "accept: b", the dictionary keeps one entry: key
                // "Accept" with value "b". The indexer replaces the value but keeps the first
                // key's spelling.
                if (item.IsValid())
                    dict[item.HeaderName] = item.HeaderValue;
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
            return (ruleBase is RequestHeader item) ? base.IndexOf(item) : -1;
        }

        /// <summary>
        /// Add item at the index of the collection.
        /// </summary>
        /// <param name="index">The index to add to</param>
        /// <param name="ruleBase">The item you wish to add</param>
        void IOperationDefinitionContainer.Insert(int index, IOperationDefinitionElement ruleBase)
        {
            if (ruleBase is RequestHeader item)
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
            _ruleElement?.RefreshExecutable();
        }

        /// <summary>
        /// Append child access to the Parent of the inherited class.
        /// </summary>
        /// <param name="changeAction"></param>
        /// <param name="intIndex"></param>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            // Add claims the item and Remove releases the item at the index. Clear releases every
            // remaining item, and Reset claims every item again.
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

            // The root hears of the change and the parent refreshes its executable state, both
            // before the base handler runs.
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);
            _ruleElement.RefreshExecutable();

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
            // Two-index changes only reorder headers, so ownership is left as it is.
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex, intOtherIndex);
            _ruleElement.RefreshExecutable();

            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }

        #endregion
    }
}
