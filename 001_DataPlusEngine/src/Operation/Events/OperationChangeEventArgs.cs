/*
 * Carries the details of a change to an operation definition: the kind of change, the container,
 * the element affected and, when one is given, the name of the changed property. All values are
 * set once by a constructor and then exposed read-only.
 */
using System;
using DataPlus.Engine.Operation.Interface;

namespace DataPlus.Engine.Operation.Events
{
    public class OperationChangeEventArgs
    {
        readonly OperationChangeAction _changeAction;
        readonly IOperationDefinitionContainer _jobContainer;
        readonly IOperationDefinitionElement _jobRule;
        /// <summary>
        /// Stays null when the three-argument constructor is used, so PropertyName is null for
        /// changes that are not tied to a single property.
        /// </summary>
        readonly string _propertyName;

        public OperationChangeEventArgs(OperationChangeAction changeAction, IOperationDefinitionContainer jobContainer, IOperationDefinitionElement jobRule)
        { 
            _changeAction = changeAction;
            _jobContainer = jobContainer;
            _jobRule = jobRule;
        }

        public OperationChangeEventArgs(OperationChangeAction changeAction, IOperationDefinitionContainer jobContainer, IOperationDefinitionElement jobRule, string propertyName)
        {
            _changeAction = changeAction;
            _jobContainer = jobContainer;
            _jobRule = jobRule;
            _propertyName = propertyName;
        }

        public OperationChangeAction Action => _changeAction;

        public IOperationDefinitionElement Item => _jobRule;

        public IOperationDefinitionContainer Container => _jobContainer;
        public string PropertyName => _propertyName;
    }
}
