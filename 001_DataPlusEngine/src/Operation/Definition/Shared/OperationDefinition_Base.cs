/*
 * Root of an operation definition tree. It owns the name and the DefinitionExchange, and it
 * receives value and container changes from elements through IOperationDefinitionRoot, turning
 * them into OperationChange events. It caches the CanExecute result in IsExecutable and clears the
 * cache after each Changed, container or refresh notice, raising PropertyChanged for IsExecutable.
 * Its own property setters route through the same root methods, so the root's own changes and
 * those of its child elements follow one path. Derived types supply TypeName, Clone and
 * CreateOperation, and may extend CanExecute.
 */
namespace DataPlus.Engine.Operation.Definition.Shared
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using DataPlus.Engine.Helper;
    using DataPlus.Engine.Operation.Definition.Exchange;
    using DataPlus.Engine.Operation.Events;
    using DataPlus.Engine.Operation.Executor;
    using DataPlus.Engine.Operation.Executor.Shared;
    using DataPlus.Engine.Operation.Interface;

    using WelmeLio.Core.Collections.Events;
    using WelmeLio.Core.Common;

    public abstract class OperationDefinition_Base : NotificationObject, ICloneable, IOperationDefinitionRoot, IOperationDefinitionElement
    {
        /// <summary>
        /// Backing delegate for OperationChange, whose explicit add/remove accessors below update
        /// it.
        /// </summary>
        private event OperationChangeEventDelegate _evntOperationChange;

        private string _strName;
        private readonly DefinitionExchange _exchange;

        /// <summary>
        /// Null means not yet computed; IsExecutable fills it on demand, and RefreshExecutable
        /// resets it to null.
        /// </summary>
        private bool? _isExecutable;

        protected OperationDefinition_Base()
        {
            _strName = string.Empty;
            _exchange = new DefinitionExchange(this);
        }

        /// <summary>
        /// The exchange is copied and then re-owned by this instance, so its later changes reach
        /// the new root and not the source.
        /// </summary>
        protected OperationDefinition_Base(OperationDefinition_Base ruleCopy)
        {
            _strName = ruleCopy._strName;
            _exchange = new DefinitionExchange(ruleCopy._exchange);
            _exchange.SetOwner(this);
        }

        [XmlIgnore] public abstract string TypeName
        {
            get;
        }

        /// <summary>
        /// Always null: this is the top of the tree.
        /// </summary>
        [XmlIgnore] public IOperationDefinitionElement Parent
        {
            get { return null; }
        }

        public string Name
        {
            // An empty name is replaced on read by MakeNewRuleName (by default TypeName) and
            // stored without notification. For example, a FillRemote definition with no name reads
            // back "Enhance data from API". Setting Name to empty makes the next read regenerate
            // it.
            get
            {
                if (string.IsNullOrEmpty(_strName))
                {
                    _strName = MakeNewRuleName();
                }
                return _strName;
            }
            set { SetAndNotifyChanging(ref _strName, value, nameof(Name), NotifyBeforeChange, NotifyAfterChange); }
        }

        public DefinitionExchange Exchange
        {
            get { return _exchange; }
        }

        [XmlIgnore] public bool IsExecutable
        {
            // Calls CanExecute at most once between invalidations; later reads return the cached
            // value.
            get
            {
                if (!_isExecutable.HasValue)
                {
                    _isExecutable = CanExecute();
                }

                return _isExecutable.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Raises a Changing event; the old value passed in is not used.
        /// </summary>
        void IOperationDefinitionRoot.OnValueChanging(IOperationDefinitionElement sender, string propertyName, object value)
        {
            OnOperationChange(OperationChangeAction.Changing, sender, propertyName);
        }

        /// <summary>
        /// Raises Changed first, then clears the cached executability, so handlers see the change
        /// before IsExecutable is recomputed.
        /// </summary>
        void IOperationDefinitionRoot.OnValueChanged(IOperationDefinitionElement sender, string propertyName)
        {
            OnOperationChange(OperationChangeAction.Changed, sender, propertyName);
            RefreshExecutable();
        }

        /// <summary>
        /// Insert reports Added with the inserted element; Reset reports Removed with no element.
        /// Other actions raise no event but still clear the cached executability.
        /// </summary>
        void IOperationDefinitionRoot.OnContainerChange(IOperationDefinitionContainer sender, CollectionChangeAction changeAction, int intPosition)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.Insert:
                    OnOperationChange(OperationChangeAction.Added, sender, sender[intPosition]);
                    break;
                case CollectionChangeAction.Reset:
                    OnOperationChange(OperationChangeAction.Removed, sender, null);
                    break;
            }
            RefreshExecutable();
        }

        /// <summary>
        /// Only Move raises an event, naming the element at intOtherIndex; the cache is cleared in
        /// every case.
        /// </summary>
        void IOperationDefinitionRoot.OnContainerChange(IOperationDefinitionContainer sender, CollectionChangeAction changeAction, int intPosition, int intOtherIndex)
        {
            if (changeAction == CollectionChangeAction.Move)
            {
                OnOperationChange(OperationChangeAction.Moved, sender, sender[intOtherIndex]);
            }
            RefreshExecutable();
        }

        public event OperationChangeEventDelegate OperationChange
        {
            add { _evntOperationChange += value; }
            remove { _evntOperationChange -= value; }
        }

        /// <summary>
        /// The event's container comes from GetContainer on the changed element.
        /// </summary>
        protected virtual void OnOperationChange(OperationChangeAction changeAction, IOperationDefinitionElement jobElement, string propertyName)
        {
            _evntOperationChange?.Invoke(this, new OperationChangeEventArgs(changeAction, jobElement.GetContainer(), jobElement, propertyName));
        }

        protected virtual void OnOperationChange(OperationChangeAction changeAction, IOperationDefinitionContainer jobContainer, IOperationDefinitionElement jobRule)
        {
            _evntOperationChange?.Invoke(this, new OperationChangeEventArgs(changeAction, jobContainer, jobRule));
        }

        /// <summary>
        /// The explicit version is what children reach through their parent chain
        /// (ColumnRefCollection forwards here). Like the protected twin below, it raises
        /// PropertyChanged only when a value was cached, so repeated changes before IsExecutable is
        /// next read raise it once.
        /// </summary>
        void IOperationDefinitionElement.RefreshExecutable()
        {
            if (_isExecutable.HasValue)
            {
                _isExecutable = null;
                RaisePropertyChanged(nameof(IsExecutable));
            }
        }

        protected void RefreshExecutable()
        {
            if (_isExecutable.HasValue)
            {
                _isExecutable = null;
                RaisePropertyChanged(nameof(IsExecutable));
            }
        }

        /// <summary>
        /// By default executability depends only on the exchange; overrides add their own checks
        /// before calling this.
        /// </summary>
        public virtual bool CanExecute()
        {
            return _exchange.CanExecute();
        }

        public abstract object Clone();
        public abstract OperationExecutor_Base CreateOperation(OperationContext operationContext);

        /// <summary>
        /// A null TypeName gives an empty name.
        /// </summary>
        protected virtual string MakeNewRuleName()
        {
            return TypeName ?? "";
        }

        /// <summary>
        /// Routes the definition's own property changes through the root interface so they raise
        /// the same events as changes from child elements.
        /// </summary>
        protected virtual void NotifyBeforeChange(string propertyName, object oldValue)
        {
            ((IOperationDefinitionRoot)this).OnValueChanging(this, propertyName, oldValue);
        }

        /// <summary>
        /// Also clears the cached executability by way of OnValueChanged.
        /// </summary>
        protected virtual void NotifyAfterChange(string propertyName, object newValue)
        {
            ((IOperationDefinitionRoot)this).OnValueChanged(this, propertyName);
        }
    }
}
