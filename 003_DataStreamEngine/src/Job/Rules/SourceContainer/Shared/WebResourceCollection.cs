using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Events;
using System;

namespace DataStream.Engine.Job.Rules.SourceContainer.Shared
{
  /// <summary>
  /// List of WebResource items that keeps each item's owner pointing here while it is a member.
  /// </summary>
  public class WebResourceCollection : SyncableIndexedNotify<WebResource>, IJobRuleContainer, IJobRuleElement
  {
    #region Members

    private readonly IJobRuleElement _ruleElement;

    #endregion
    #region Constructors

    internal WebResourceCollection(IJobRuleElement ruleElement)
      : base()
    {
      // Set the initial collection object settings.

      _ruleElement = ruleElement;
    }
    // Private constructor used strictly to copy the
    // list without copying the rule container.

    internal WebResourceCollection(IJobRuleElement ruleElement, WebResourceCollection resourcesCopy)
      : base()
    {
      // Copy the rule list and do not notify the change counter.

      _ruleElement = ruleElement;
      // Each resource is rebuilt with this collection as owner. ChangeCountReset then makes the
      // fresh copy start unmodified.
      foreach (WebResource resource in resourcesCopy)
        Add(new WebResource(this, resource));

      // Reset the change counter.

      ChangeCountReset();
    }

    #endregion
    #region IJobRuleElement

    IJobRuleElement IJobRuleElement.Parent => _ruleElement;
    void IJobRuleElement.RefreshExecutable()
    {
      // No null check here, so the collection must have been created with a rule element.
      _ruleElement.RefreshExecutable();
    }

    #endregion
    #region IJobRuleContainer

    int IJobRuleContainer.Count => base.Count;
    IJobRuleElement IJobRuleContainer.this[int index] => base[index];
    /// <summary>
    /// Other element types report -1 and are never inserted.
    /// </summary>
    int IJobRuleContainer.IndexOf(IJobRuleElement ruleBase) => ruleBase is WebResource rule ? IndexOf(rule) : -1;
    void IJobRuleContainer.Insert(int index, IJobRuleElement ruleBase) { if (ruleBase is WebResource rule) Insert(index, rule); }
    void IJobRuleContainer.RemoveAt(int index) => RemoveAt(index);
    void IJobRuleContainer.MoveItem(int index, int offset) => MoveItem(index, offset);

    #endregion
    #region Extend Collection Event

    /// <summary>
    /// Owners are updated first, then the root and the rule are notified, and only then does the
    /// base raise the event. Listeners therefore see owners already set.
    /// </summary>
    protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
    {
      // Change the collection settings based on the
      // action being performed.

      switch (changeAction)
      {
        case CollectionChangeAction.Add:
          this[intIndex].SetOwner(this);
          break;

        case CollectionChangeAction.ItemRemoved:
          this[intIndex].SetOwner(null);
          break;

        case CollectionChangeAction.Clear:
          for (int i = 0; i < Count; i++)
            this[i].SetOwner(null);
          break;

        case CollectionChangeAction.Restored:
          // Restored reattaches every item, because a single index cannot describe the restored
          // set.
          for (int i = 0; i < Count; i++)
            this[i].SetOwner(this);
          break;
      }

      // Send on the container change notification.

      _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);

      // Notify the object that shows us as executable we changed.

      _ruleElement.RefreshExecutable();

      // Send on the event.

      base.OnCollectionChanged(changeAction, intIndex);
    }
    protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
    {
      // Send on the container change notification.

      _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex, intOtherIndex);

      // Notify the object that shows us as executable we changed.

      _ruleElement.RefreshExecutable();

      // Send on the event.

      base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
    }

    #endregion
  }
}
