// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WelmeLio.Core.Settings
{
    /// <summary>
    /// A tree of settings addressed by paths such as "File/MaxRecentFiles"; a sub-tree shares its root's values.
    /// </summary>
    public class Setting
    {
        private readonly JObject _root;
        private readonly string _prefix;

        public Setting() : this(new JObject(), string.Empty)
        {
        }

        private Setting(JObject root, string prefix)
        {
            _root = root;
            _prefix = prefix;
        }

        public object this[string path]
        {
            set { SetValue(path, value, null); }
        }

        /// <summary>
        /// the value at the path, else the default (also when it cannot be read as a T)
        /// </summary>
        public T GetValue<T>(string path, T defaultValue)
        {
            lock (_root)
            {
                JToken token = _root[_prefix + path];
                if (token == null || token.Type == JTokenType.Null)
                    return defaultValue;

                try
                {
                    return token.ToObject<T>();
                }
                catch (Exception)
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// stores the value; onChanged runs when it differs from the stored one
        /// </summary>
        public void SetValue<T>(string path, T value, Action onChanged)
        {
            JToken token = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            lock (_root)
            {
                if (JToken.DeepEquals(_root[_prefix + path], token))
                    return;

                _root[_prefix + path] = token;
            }
            onChanged?.Invoke();
        }

        /// <summary>
        /// the sub-tree under the path
        /// </summary>
        public Setting AddPath(string path)
        {
            return new Setting(_root, _prefix + path + "/");
        }

        public void Load(string fileName)
        {
            if (!File.Exists(fileName))
                return;

            try
            {
                JObject loaded = JObject.Parse(File.ReadAllText(fileName));
                lock (_root)
                {
                    foreach (JProperty property in loaded.Properties())
                        _root[property.Name] = property.Value;
                }
            }
            catch (JsonException)
            {
            }
        }

        public void Save(string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            lock (_root)
                File.WriteAllText(fileName, _root.ToString(Formatting.Indented));
        }
    }
}
