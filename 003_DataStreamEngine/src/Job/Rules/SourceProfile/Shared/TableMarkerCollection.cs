/*
 * Keeps an ordered, change-notifying list of table markers under an owning rule element. An added
 * marker takes the collection as owner and a removed one loses it, so each marker's notifications
 * pass through here to the owner and the root. After every collection change, the root is told
 * through OnContainerChange and the owner refreshes its executability, both before the base raises
 * its event.
 */
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Common;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceProfile.Shared {
    public class TableMarkerCollection : SyncableIndexedNotify<TableMarker>, IJobRuleContainer, IJobRuleElement {
        private readonly IJobRuleElement _ruleElement;

        internal TableMarkerCollection(IJobRuleElement ruleElement) {
            _ruleElement = ruleElement;
        }


        /// <summary>
        /// Each marker is copied with this collection as its owner, then ChangeCountReset is called
        /// on the new list.
        /// </summary>
        internal TableMarkerCollection(IJobRuleElement ruleElement, TableMarkerCollection tablesCopy) {
            _ruleElement = ruleElement;
            foreach (TableMarker ruleTable in tablesCopy) {
                Add(new TableMarker(this, ruleTable));
            }
            ChangeCountReset();
        }

        #region IJobRuleElement

        IJobRuleElement IJobRuleElement.Parent => _ruleElement;

        void IJobRuleElement.RefreshExecutable() {
            _ruleElement?.RefreshExecutable();
        }

        #endregion IJobRuleElement

        #region IJobRuleContainer

        int IJobRuleContainer.Count => Count;

        IJobRuleElement IJobRuleContainer.this[int index] => this[index];

        /// <summary>
        /// An element that is not a TableMarker is reported as -1.
        /// </summary>
        int IJobRuleContainer.IndexOf(IJobRuleElement ruleBase) {
            TableMarker markTable = ruleBase as TableMarker;
            if (markTable != null) { return IndexOf(markTable); }
            return -1;
        }

        void IJobRuleContainer.Insert(int index, IJobRuleElement ruleBase) {
            TableMarker markTable = ruleBase as TableMarker;
            if (markTable != null) { Insert(index, markTable); }
        }

        void IJobRuleContainer.RemoveAt(int index) {
            RemoveAt(index);
        }

        void IJobRuleContainer.MoveItem(int index, int offset) {
            MoveItem(index, offset);
        }

        #endregion IJobRuleContainer
        /// <summary>
        /// Markers keep no cached position, so unlike the rule collections nothing is reset after
        /// an add.
        /// </summary>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex) {
            switch (changeAction) {
                case CollectionChangeAction.Add:
                    this[intIndex].SetOwner(this);
                    break;

                case CollectionChangeAction.Remove:
                    this[intIndex].SetOwner(null);
                    break;

                case CollectionChangeAction.ClearAll:
                    for (int i = 0; i < Count; i++) { this[i].SetOwner(null); }
                    break;

                case CollectionChangeAction.ResetAll:
                    for (int i = 0; i < Count; i++) { this[i].SetOwner(this); }
                    break;
            }
            // The root may be absent, but the owner is used without a null check in both
            // overloads.
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);
            _ruleElement.RefreshExecutable();
            base.OnCollectionChanged(changeAction, intIndex);
        }

        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex) {
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex, intOtherIndex);
            _ruleElement.RefreshExecutable();
            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }
    }
}
