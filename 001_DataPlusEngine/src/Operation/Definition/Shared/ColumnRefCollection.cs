/*
 * An ordered, change-notifying list of ColumnRef items that sits in the definition tree as both a
 * container and an element. Each insert, replace, reset or move is forwarded to the root element
 * reached through the parent, which raises operation change events and clears its cached
 * executability, and only then to the base collection's own notification. The copy constructor
 * fills the list before the parent is set.
 */
namespace DataPlus.Engine.Operation.Definition.Shared
{
    using System;
    using DataPlus.Engine.Helper;
    using DataPlus.Engine.Operation.Interface;

    using WelmeLio.Core.Collections;
    using WelmeLio.Core.Collections.Events;

    public class ColumnRefCollection : SyncableIndexedNotify<ColumnRef>, IOperationDefinitionContainer, IOperationDefinitionElement
    {
        /// <summary>
        /// The owning element; root notifications and RefreshExecutable both go through it.
        /// </summary>
        private readonly IOperationDefinitionElement _ruleElement;

        internal ColumnRefCollection(IOperationDefinitionElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        internal ColumnRefCollection(IOperationDefinitionElement ruleElement, ColumnRefCollection columnsCopy)
        {
            // Copy the items before the parent is set, so the copy raises no change on the original's root.

            foreach (var item in columnsCopy)
                Add(new ColumnRef(item));

            ChangeCountReset();
            _ruleElement = ruleElement;
        }

        #region IOperationDefinitionContainer Interface Implementation

        IOperationDefinitionElement IOperationDefinitionElement.Parent => _ruleElement;

        /// <summary>
        /// The explicit interface members forward to the inherited list so tree code can treat the
        /// collection as a generic container.
        /// </summary>
        int IOperationDefinitionContainer.Count => base.Count;

        IOperationDefinitionElement IOperationDefinitionContainer.this[int index] => base[index];

        /// <summary>
        /// Anything that is not a ColumnRef, including null, gives -1, since the type pattern fails
        /// on null.
        /// </summary>
        int IOperationDefinitionContainer.IndexOf(IOperationDefinitionElement ruleBase)
        {
            if (ruleBase is ColumnRef ruleChild)
            {
                return IndexOf(ruleChild);
            }
            return -1;
        }

        /// <summary>
        /// An element that is not a ColumnRef, or null, is ignored without error and the list is
        /// left unchanged.
        /// </summary>
        void IOperationDefinitionContainer.Insert(int index, IOperationDefinitionElement ruleBase)
        {
            if (ruleBase is ColumnRef ruleChild)
            {
                Insert(index, ruleChild);
            }
        }

        void IOperationDefinitionContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        void IOperationDefinitionContainer.MoveItem(int index, int offset)
        {
            MoveItem(index, offset);
        }

        /// <summary>
        /// Passes the request up to the parent; with no parent nothing happens.
        /// </summary>
        void IOperationDefinitionElement.RefreshExecutable()
        {
            _ruleElement?.RefreshExecutable();
        }
        #endregion

        #region SyncableIndexedNotify Overrides

        /// <summary>
        /// On Insert the new item takes this collection as its owner. The root is told before
        /// base.OnCollectionChanged runs, so root OperationChange events come before the
        /// collection's own notification.
        /// </summary>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.Insert:
                    this[intIndex].SetOwner(this);
                    break;
                case CollectionChangeAction.SetItem:
                    this[intIndex].SetOwner(null);
                    break;
                case CollectionChangeAction.Reset:
                    break;
            }

            // The root turns Insert into an Added event and Reset into a Removed event; every
            // action also clears its cached executability.
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);
            base.OnCollectionChanged(changeAction, intIndex);
        }

        /// <summary>
        /// Two-index changes; the root reports a Move as Moved, naming the element now at
        /// intOtherIndex.
        /// </summary>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex, intOtherIndex);
            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }

        #endregion
    }
}
