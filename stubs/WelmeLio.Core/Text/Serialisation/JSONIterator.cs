// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using WelmeLio.Core.Text.Serialisation.JSON.Parser;

namespace WelmeLio.Core.Text.Serialisation.JSON.Parser
{
    public enum NodeType
    {
        NONE,
        OBJECT_START,
        OBJECT_END,
        ARRAY_START,
        ARRAY_END,
        PROPERTY,
        STRING,
        NULL
    }
}

namespace WelmeLio.Core.Text.Serialisation.JSON.Helper
{
    public static class FormatterHelper
    {
        /// <summary>
        /// the text escaped for use inside a JSON string (without the quotes)
        /// </summary>
        public static string EncodeJSONString(string text)
        {
            string quoted = JsonConvert.ToString(text ?? string.Empty);
            return quoted.Substring(1, quoted.Length - 2);
        }
    }
}

namespace WelmeLio.Core.Text.Serialisation.JSON.Input
{
    /// <summary>
    /// Reads a JSON text a token at a time. Every scalar (string, number, true/false, date) is a STRING node
    /// whose value is its text; the node stack gives its path ("a.b[0].c").
    /// </summary>
    public class JSONIterator
    {
        private readonly JsonTextReader _reader;

        public JSONIterator(TextReader reader)
        {
            _reader = new JsonTextReader(reader)
            {
                DateParseHandling = DateParseHandling.None,
                FloatParseHandling = FloatParseHandling.Decimal
            };
            NodeStack = new JSONNodeStack(_reader);
        }

        public JSONNode Node { get; } = new JSONNode();

        public JSONNodeStack NodeStack { get; }

        public bool Read()
        {
            if (!_reader.Read())
                return false;

            Node.Type = TypeOf(_reader.TokenType);
            Node.Value = _reader.TokenType == JsonToken.Boolean
                ? ((bool)_reader.Value ? "true" : "false")
                : Convert.ToString(_reader.Value, CultureInfo.InvariantCulture);
            return true;
        }

        private static NodeType TypeOf(JsonToken token)
        {
            switch (token)
            {
                case JsonToken.StartObject: return NodeType.OBJECT_START;
                case JsonToken.EndObject: return NodeType.OBJECT_END;
                case JsonToken.StartArray: return NodeType.ARRAY_START;
                case JsonToken.EndArray: return NodeType.ARRAY_END;
                case JsonToken.PropertyName: return NodeType.PROPERTY;
                case JsonToken.String:
                case JsonToken.Integer:
                case JsonToken.Float:
                case JsonToken.Boolean:
                case JsonToken.Date: return NodeType.STRING;
                case JsonToken.Null:
                case JsonToken.Undefined: return NodeType.NULL;
                default: return NodeType.NONE;
            }
        }
    }

    public class JSONNode
    {
        public NodeType Type { get; internal set; }

        public string Value { get; internal set; }
    }

    public class JSONNodeStack
    {
        private readonly JsonTextReader _reader;

        internal JSONNodeStack(JsonTextReader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// the path of the current node
        /// </summary>
        public string Path => _reader.Path;
    }
}
