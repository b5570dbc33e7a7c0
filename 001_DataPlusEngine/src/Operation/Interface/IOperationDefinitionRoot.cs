/*
 * Top of an operation definition tree, with a name and exchange data. It takes value and container
 * change calls from the elements under it, and exposes an OperationChange event for listeners.
 */
namespace DataPlus.Engine.Operation.Interface
{
    using Events;
    using DataPlus.Engine.Operation.Definition.Exchange;
    using WelmeLio.Core.Collections.Events;

    public interface IOperationDefinitionRoot : IOperationDefinitionElement
    {
        string Name { get; }
        DefinitionExchange Exchange { get; }

        event OperationChangeEventDelegate OperationChange;

        // Events
            void OnValueChanging(IOperationDefinitionElement sender, string propertyName, object value);
            /// <summary>
            /// The changing call carries the incoming value; the changed call carries only the
            /// property name.
            /// </summary>
            void OnValueChanged(IOperationDefinitionElement sender, string propertyName);

        void OnContainerChange(IOperationDefinitionContainer sender, CollectionChangeAction changeAction, int intPosition);
        /// <summary>
        /// This overload adds a second index for changes that involve two positions.
        /// </summary>
        void OnContainerChange(IOperationDefinitionContainer sender, CollectionChangeAction changeAction, int intPosition, int intOtherIndex);

    }
}
