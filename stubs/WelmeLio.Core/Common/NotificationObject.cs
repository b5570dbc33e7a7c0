// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WelmeLio.Core.Common
{
    /// <summary>
    /// Base of the notifying models: a setter stores a changed value between the before and after callbacks.
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            return SetAndNotifyChanging(ref field, value, propertyName, null, null);
        }

        protected bool SetAndNotifyChanged<T>(ref T field, T value, string propertyName, Action<string, object> after)
        {
            return SetAndNotifyChanging(ref field, value, propertyName, null, after);
        }

        protected bool SetAndNotifyChanging<T>(ref T field, T value, Action<string, object> before, [CallerMemberName] string propertyName = null)
        {
            return SetAndNotifyChanging(ref field, value, propertyName, before, null);
        }

        /// <summary>
        /// true only when the value changed: before(name, old value) runs before the store, after(name, new value) after it
        /// </summary>
        protected bool SetAndNotifyChanging<T>(ref T field, T value, [CallerMemberName] string propertyName = null,
            Action<string, object> before = null, Action<string, object> after = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            before?.Invoke(propertyName, field);
            field = value;
            after?.Invoke(propertyName, value);
            RaisePropertyChanged(propertyName);
            return true;
        }
    }
}
