/*
 * Records a rule element's old property value for undo, leaving the set logic to UndoPropertySet,
 * which receives the element as it was passed in. It also keeps the element as normalised by
 * GetElement and exposes it as JobRuleElement.
 */
#region Using Directives

using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.ActionUndoStructure.UndoAction;

#endregion

namespace DataStream.Engine.Job.UndoAction
{
    public class UndoElementProperty : UndoPropertySet
    {
        #region Fields

        private readonly IJobRuleElement _ruleElement;

        #endregion

        #region Constructors

        public UndoElementProperty(IJobRuleElement ruleElement, string propertyName, object oldValue) 
            : base(ruleElement, propertyName, oldValue)
        {
            this._ruleElement = ruleElement.GetElement();
        }

        #endregion

        #region Properties

        public IJobRuleElement JobRuleElement => this._ruleElement;

        #endregion
    }

}
