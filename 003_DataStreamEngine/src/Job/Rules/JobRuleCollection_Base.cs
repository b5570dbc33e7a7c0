/*
 * Provides the shared base for typed, change-notifying lists of job rules that sit directly under
 * the rule root. Each add, remove, clear-all or reset reported by the base list repoints the
 * affected rules' owner at this collection or at null. Rules whose cached position may have
 * shifted drop that cache. The change is then forwarded to the root through OnContainerChange,
 * before the base raises its own notification. The explicit IJobRuleContainer members let callers
 * that know only IJobRuleElement look up, insert, remove and move rules, and elements of another
 * type are ignored or reported as -1.
 */
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using System;
using System.Linq;

namespace DataStream.Engine.Job.Rules
{
    public abstract class JobRuleCollection_Base<TItem> : SyncableIndexedNotify<TItem>, IJobRuleContainer, IJobRuleElement
        where TItem : JobRule_Base
    {
        private readonly IJobRuleRoot _ruleRoot;

        internal JobRuleCollection_Base(IJobRuleRoot ruleRoot)
        {
            _ruleRoot = ruleRoot;
        }

        /// <summary>
        /// Scans the list in order and returns the first rule with that ID, or null when none
        /// carries it.
        /// </summary>
        public TItem FindByID(Guid itemID)
        {
            return this.FirstOrDefault(item => item.ID == itemID);
        }

        /// <summary>
        /// Walks the list in order and returns the first rule that is a T and satisfies funcMatch.
        /// funcMatch is never called for rules of other types, and the result is null when nothing
        /// matches.
        /// </summary>
        public T FindItem<T>(Func<T, bool> funcMatch)
            where T : JobRule_Base
        {
            foreach (TItem item in this)
            {
                if (item is T itemTyped && funcMatch(itemTyped))
                { return itemTyped; }
            }
            return default(T);
        }

        #region IJobRuleElement

        /// <summary>
        /// Rules name this collection as their parent, and the collection names the root, so a
        /// rule's parent chain runs through here to the root.
        /// </summary>
        IJobRuleElement IJobRuleElement.Parent => _ruleRoot;

        void IJobRuleElement.RefreshExecutable()
        {
            _ruleRoot.RefreshExecutable();
        }

        #endregion IJobRuleElement

        #region IJobRuleContainer

        int IJobRuleContainer.Count => this.Count;

        IJobRuleElement IJobRuleContainer.this[int index] => this[index];

        /// <summary>
        /// An element that is not a TItem is reported as -1 rather than causing an error.
        /// </summary>
        int IJobRuleContainer.IndexOf(IJobRuleElement ruleElement)
        {
            TItem itemTyped = ruleElement as TItem;
            if (itemTyped != null)
            { return IndexOf(itemTyped); }
            return -1;
        }

        /// <summary>
        /// An element that is not a TItem is not inserted, and no error is raised.
        /// </summary>
        void IJobRuleContainer.Insert(int index, IJobRuleElement ruleElement)
        {
            TItem itemTyped = ruleElement as TItem;
            if (itemTyped != null)
            { Insert(index, itemTyped); }
        }

        void IJobRuleContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        void IJobRuleContainer.MoveItem(int index, int offset)
        {
            MoveItem(index, offset);
        }

        #endregion IJobRuleContainer

        /// <summary>
        /// On Add, the new rule at intIndex takes this collection as owner, and every rule from
        /// intIndex onward drops its cached Index, because the insert moved them one place down.
        /// For example, inserting at position 2 of a five-item list resets positions 2 to 5.
        /// </summary>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.Add:
                    this[intIndex].SetOwner(this);
                    ResetIndexes(intIndex);
                    break;

                // Only the ownership link is cleared here, and no cached index is reset.
                case CollectionChangeAction.Remove:
                    this[intIndex].SetOwner(null);
                    break;

                case CollectionChangeAction.ClearAll:
                    for (int i = 0; i < Count; i++)
                    { this[i].SetOwner(null); }
                    break;

                case CollectionChangeAction.ResetAll:
                    for (int i = 0; i < Count; i++)
                    { this[i].SetOwner(this); }
                    break;

                // Clear touches only cached positions from intIndex onward and leaves ownership
                // alone.
                case CollectionChangeAction.Clear:
                    ResetIndexes(intIndex);
                    break;
            }
            // The root is told about the change before the base raises its event, so root-side
            // bookkeeping is done before listeners run.
            _ruleRoot.OnContainerChange(this, changeAction, intIndex);
            base.OnCollectionChanged(changeAction, intIndex);
        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            // A replace involves two positions, so indexes are reset from the lower one onward.
            // For example, replacing between 4 and 1 resets positions 1 and up.
            if (changeAction == CollectionChangeAction.Replace)
            {
                ResetIndexes(Math.Min(intIndex, intOtherIndex));
            }
            _ruleRoot.OnContainerChange(this, changeAction, intIndex, intOtherIndex);
            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }

        /// <summary>
        /// Exposes the base list's ChangeCountReset to the rest of the assembly and hands back its
        /// result.
        /// </summary>
        internal int ResetChanges()
        {
            return ChangeCountReset();
        }

        private void ResetIndexes(int intIndex)
        {
            // Each reset makes the rule's next Index read recompute its position through IndexOf.
            for (; intIndex < Count; intIndex++)
            { this[intIndex].ResetIndex(); }
        }
    }
}
