/*
 * Extends a definition element with an indexed list of child elements that can be counted,
 * searched, inserted into, removed from and moved by an index and an offset.
 */
namespace DataPlus.Engine.Operation.Interface
{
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
}
