namespace DataPlus.Engine.Operation.Interface
{
    using Events;
    using DataPlus.Engine.Operation.Definition.Exchange;
    using WelmeLio.Core.Collections.Events;

    public interface IOperationDefinitionContainer : IOperationDefinitionElement
    {
        // Property Interfaces

        int Count { get; }
        IOperationDefinitionElement this[int index] { get; }

        // Method Interfaces

        void RemoveAt(int index);
        void Insert( int index, IOperationDefinitionElement ruleElement );
        int IndexOf( IOperationDefinitionElement ruleElement );

        void MoveItem( int index, int offset );
    }

    public interface IOperationDefinitionElement
    {
        IOperationDefinitionElement Parent { get; }

        void RefreshExecutable();
    }

    public interface IOperationDefinitionRoot : IOperationDefinitionElement
    {
        string Name { get; }
        DefinitionExchange Exchange { get; }

        event OperationChangeEventDelegate OperationChange;

        // Events
            void OnValueChanging(IOperationDefinitionElement sender, string propertyName, object value);
            void OnValueChanged(IOperationDefinitionElement sender, string propertyName);

        void OnContainerChange(IOperationDefinitionContainer sender, CollectionChangeAction changeAction, int intPosition);
        void OnContainerChange(IOperationDefinitionContainer sender, CollectionChangeAction changeAction, int intPosition, int intOtherIndex);

    }
}
