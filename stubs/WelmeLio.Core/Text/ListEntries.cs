// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Common
{
    /// <summary>
    /// A value with the text a list shows for it (SelectedValuePath="Value", DisplayMemberPath="Text").
    /// </summary>
    public class ListEntry<T>
    {
        /// <summary>
        /// the text is the value's display text (an enum value's name spaced out)
        /// </summary>
        public ListEntry(T value)
            : this(DisplayText(value), value)
        {
        }

        public ListEntry(string text, T value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; }

        public T Value { get; }

        /// <summary>
        /// an enum value's name with a space before each inner word
        /// </summary>
        private static string DisplayText(T value)
        {
            string name = value?.ToString() ?? string.Empty;
            if (!(value is Enum))
                return name;

            StringBuilder builder = new StringBuilder(name.Length + 4);
            for (int index = 0; index < name.Length; index++)
            {
                char character = name[index];
                if (index > 0 && char.IsUpper(character)
                    && (char.IsLower(name[index - 1])
                        || (index + 1 < name.Length && char.IsUpper(name[index - 1]) && char.IsLower(name[index + 1]))))
                    builder.Append(' ');
                builder.Append(character);
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// The entries of a drop-down list, made on first use: the values of an enum, or those a function gives.
    /// </summary>
    public class ListEntryCollection<T> : IEnumerable<ListEntry<T>>
    {
        #region Fields

        private readonly Func<IEnumerable<ListEntry<T>>> _funcEntries;
        private readonly string _nullText;
        private List<ListEntry<T>> _entries;

        #endregion

        #region Constructors

        /// <summary>
        /// the values of T, an enum or a nullable enum
        /// </summary>
        public ListEntryCollection()
            : this(EnumEntries)
        {
        }

        public ListEntryCollection(Func<IEnumerable<ListEntry<T>>> funcEntries)
            : this(funcEntries, null)
        {
        }

        /// <summary>
        /// nullText: the text of a first entry holding the default value
        /// </summary>
        public ListEntryCollection(Func<IEnumerable<ListEntry<T>>> funcEntries, string nullText)
        {
            _funcEntries = funcEntries;
            _nullText = nullText;
        }

        #endregion

        #region Methods

        public IEnumerator<ListEntry<T>> GetEnumerator()
        {
            if (_entries == null)
            {
                List<ListEntry<T>> entries = new List<ListEntry<T>>();
                if (_nullText != null)
                    entries.Add(new ListEntry<T>(_nullText, default(T)));
                entries.AddRange(_funcEntries());
                _entries = entries;
            }
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static IEnumerable<ListEntry<T>> EnumEntries()
        {
            Type enumType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (!enumType.IsEnum)
                throw new InvalidOperationException(typeof(T).Name + " is not an enum: give the entries");

            List<ListEntry<T>> entries = new List<ListEntry<T>>();
            foreach (object value in Enum.GetValues(enumType))
                entries.Add(new ListEntry<T>((T)value));
            return entries;
        }

        #endregion
    }

    /// <summary>
    /// The values of an enum, and their display entries.
    /// </summary>
    public static class Enum<T> where T : struct, Enum
    {
        public static IEnumerable<T> GetValues()
        {
            return Enum.GetValues<T>();
        }

        public static IEnumerable<ListEntry<T>> GetDisplayList()
        {
            List<ListEntry<T>> entries = new List<ListEntry<T>>();
            foreach (T value in Enum.GetValues<T>())
                entries.Add(new ListEntry<T>(value));
            return entries;
        }
    }
}
