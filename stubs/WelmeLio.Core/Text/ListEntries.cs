// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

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
            return value is Enum ? Regex.Replace(name, @"(?<=\p{Ll})(?=\p{Lu})|(?<=\p{Lu})(?=\p{Lu}\p{Ll})", " ") : name;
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
        /// the values of T, an enum
        /// </summary>
        public ListEntryCollection()
            : this(() => Enum.GetValues(typeof(T)).Cast<T>().Select(value => new ListEntry<T>(value)))
        {
        }

        /// <summary>
        /// nullText: the text of a first entry holding the default value
        /// </summary>
        public ListEntryCollection(Func<IEnumerable<ListEntry<T>>> funcEntries, string nullText = null)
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
            return Enum.GetValues<T>().Select(value => new ListEntry<T>(value));
        }
    }
}
