// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Reflection;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure.UndoAction
{
    /// <summary>
    /// Undoes a property change by setting the old value back through reflection; keeps the value it replaced for redo.
    /// </summary>
    public class UndoPropertySet : IActionUndo
    {
        private readonly object _target;
        private readonly string _propertyName;
        private object _value;

        public UndoPropertySet(object target, string propertyName, object oldValue)
        {
            _target = target;
            _propertyName = propertyName;
            _value = oldValue;
        }

        public void Undo()
        {
            Swap();
        }

        public void Redo()
        {
            Swap();
        }

        private void Swap()
        {
            PropertyInfo property = FindProperty();
            object current = property.GetValue(_target);
            property.SetValue(_target, _value);
            _value = current;
        }

        private PropertyInfo FindProperty()
        {
            // the most derived declaration wins when a property is hidden
            for (System.Type type = _target.GetType(); type != null; type = type.BaseType)
            {
                PropertyInfo property = type.GetProperty(_propertyName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.CanWrite)
                    return property;
            }
            throw new MissingMemberException(_target.GetType().FullName, _propertyName);
        }
    }
}
