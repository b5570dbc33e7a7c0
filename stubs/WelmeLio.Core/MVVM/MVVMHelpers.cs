// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.MVVM.Extensions
{
    public static class ParameterExtensions
    {
        /// <summary>
        /// the command parameter when it is a T, else the default value
        /// </summary>
        public static T GetParameter<T>(this object objParams, T defaultValue)
        {
            return objParams is T value ? value : defaultValue;
        }
    }
}

namespace WelmeLio.Core.MVVM.Helper
{
    /// <summary>
    /// A bool that binds to inverted views: converts to and from bool, and inverts with !.
    /// </summary>
    public readonly struct InvertableBool
    {
        private readonly bool _value;

        public InvertableBool(bool value)
        {
            _value = value;
        }

        public static implicit operator InvertableBool(bool value) => new InvertableBool(value);

        public static implicit operator bool(InvertableBool value) => value._value;

        public static bool operator !(InvertableBool value) => !value._value;
    }
}
