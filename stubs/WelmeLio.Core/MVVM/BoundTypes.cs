// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using WelmeLio.Core.Common;

namespace WelmeLio.Core.MVVM.ViewModel.BoundTypes
{
    /// <summary>
    /// A list entry of a view: the model it shows.
    /// </summary>
    public class ItemList<T> : NotificationObject
    {
        private readonly T _model;

        public ItemList(T model)
        {
            _model = model;
        }

        public T Model => _model;
    }

    /// <summary>
    /// A list entry the view can select.
    /// </summary>
    public class ItemSelect<T> : ItemList<T>
    {
        private bool _isSelected;

        public ItemSelect(T model) : base(model)
        {
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetAndNotify(ref _isSelected, value);
        }
    }

    /// <summary>
    /// A selectable list entry whose model the view edits.
    /// </summary>
    public class ItemEdit<T> : ItemSelect<T>
    {
        public ItemEdit(T model) : base(model)
        {
        }
    }
}
