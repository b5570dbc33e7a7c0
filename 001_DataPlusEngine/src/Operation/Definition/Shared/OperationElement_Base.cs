using DataPlus.Engine.Helper;
using DataPlus.Engine.Operation.Interface;
using WelmeLio.Core.Common;
using System;

namespace DataPlus.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// Base for the non-root elements of a definition. The parent link is what these elements use
    /// to find the root for notifications and executable refreshes.
    /// </summary>
    public abstract class OperationElement_Base : NotificationObject, ICloneable, IOperationDefinitionElement
    {
        #region Fields

        // transitional value
        IOperationDefinitionElement _ruleElement;

        #endregion

        #region Construction

        public abstract bool CanExecute();
        public abstract object Clone();

        protected OperationElement_Base()
        {
            _ruleElement = null;
        }

        protected OperationElement_Base(IOperationDefinitionElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        /// <summary>
        /// Only the parent reference is copied. The copy reports to the same parent until SetOwner
        /// reassigns it.
        /// </summary>
        protected OperationElement_Base(OperationElement_Base ruleCopy)
        {
            _ruleElement = ruleCopy._ruleElement;
        }

        #endregion

        #region IRuleBase<TRuleFormat> Members

        /// <summary>
        /// Get the inherited Parent value.
        /// </summary>
        IOperationDefinitionElement IOperationDefinitionElement.Parent
        {
            get { return _ruleElement; }
        }

        /// <summary>
        /// Raised order notification to refresh the executable state.
        /// </summary>
        void IOperationDefinitionElement.RefreshExecutable()
        {
            // The refresh goes to the root found from this element, not to the direct parent.
            this.GetRootElement()?.RefreshExecutable();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Definition parent overwrite
        /// </summary>
        internal void SetOwner(IOperationDefinitionElement ruleElement)
        {
            // Containers call this when items are inserted or released. The parent set here
            // decides where later notifications go.
            _ruleElement = ruleElement;
        }

        /// <summary>
        /// Raise order notification to assign the notification.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="oldValue">The old value.</param>
        protected virtual void NotifyBeforeChange(string propertyName, Object oldValue)
        {
            // When no root is found, the notification is dropped.
            _ruleElement.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        /// <summary>
        /// Raise order notification to assign the notification.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void NotifyAfterChange(string propertyName, Object newValue)
        {
            _ruleElement.GetRootElement()?.OnValueChanged(this, propertyName);
        }

        #endregion
    }
}
