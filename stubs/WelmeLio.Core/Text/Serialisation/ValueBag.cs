// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace WelmeLio.Core.Text.Serialisation
{
    public static class XmlSerialization
    {
        /// <summary>
        /// the text escaped for use in XML content or attributes
        /// </summary>
        public static string EncodeXmlString(string text)
        {
            return SecurityElement.Escape(text ?? string.Empty);
        }
    }
}

namespace WelmeLio.Core.Text.Serialisation.Collections.ValueBag
{
    /// <summary>
    /// Named values, names without case, in the order first set; a missing name reads as null.
    /// </summary>
    public class NameValueBag<T> : IEnumerable<KeyValuePair<string, T>>
    {
        private readonly Dictionary<string, T> _values = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _names = new List<string>();

        public T this[string name]
        {
            get => name != null && _values.TryGetValue(name, out T value) ? value : default(T);
            set
            {
                if (!_values.ContainsKey(name))
                    _names.Add(name);
                _values[name] = value;
            }
        }

        public bool Contains(string name) => name != null && _values.ContainsKey(name);

        public void Clear()
        {
            _values.Clear();
            _names.Clear();
        }

        public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
        {
            foreach (string name in _names)
                yield return new KeyValuePair<string, T>(name, _values[name]);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NameValueStringBag : NameValueBag<string>
    {
    }

    /// <summary>
    /// Values a source hands to its target (the encoding it read, the lines it skipped).
    /// </summary>
    public class NameValueBagObject : NameValueBag<object>
    {
    }

    /// <summary>
    /// The attributes of a mark-up element.
    /// </summary>
    public class ParameterBag : NameValueBag<string>
    {
    }
}
