// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace WelmeLio.Core.Text.Serialisation.JSON
{
    /// <summary>
    /// JSON codec of the documents (on Newtonsoft.Json): CLR type names for items held as a base type,
    /// [XmlIgnore] not saved, get-only members filled in place, non-public constructors and private setters,
    /// properties in declaration order, base class first.
    /// </summary>
    public static class JSON
    {
        public static T DecodeFrom<T>(TextReader reader)
        {
            using (JsonTextReader jsonReader = new JsonTextReader(reader) { CloseInput = false })
                return CreateSerializer(null, Formatting.None).Deserialize<T>(jsonReader);
        }

        public static void EncodeTo(object value, TextWriter writer, OutputOptions options = null)
        {
            CreateSerializer(options, Formatting.None).Serialize(writer, value);
        }

        public static void EncodeToFormated(object value, TextWriter writer, OutputOptions options = null)
        {
            CreateSerializer(options, Formatting.Indented).Serialize(writer, value);
        }

        public static string Format(string json, OutputOptions options)
        {
            return JToken.Parse(json).ToString(Formatting.Indented);
        }

        private static JsonSerializer CreateSerializer(OutputOptions options, Formatting formatting)
        {
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                TypeNameHandling = (options?.UseExtensions ?? true) ? TypeNameHandling.Auto : TypeNameHandling.None,
                TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                ContractResolver = DocumentContractResolver.Instance,
                Formatting = formatting
            });
        }

        private class DocumentContractResolver : DefaultContractResolver
        {
            public static readonly DocumentContractResolver Instance = new DocumentContractResolver();

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                return base.CreateProperties(type, memberSerialization)
                    .OrderBy(property => Depth(property.DeclaringType))
                    .ThenBy(property => Member(type, property)?.MetadataToken ?? 0)
                    .ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member.IsDefined(typeof(XmlIgnoreAttribute), true))
                {
                    property.Ignored = true;
                }
                else if (member is PropertyInfo propertyInfo && propertyInfo.GetSetMethod(true) != null)
                {
                    property.Writable = true;
                }
                return property;
            }

            private static int Depth(Type type)
            {
                int depth = 0;
                for (; type != null; type = type.BaseType)
                    depth++;
                return depth;
            }

            private static MemberInfo Member(Type type, JsonProperty property)
            {
                return property.DeclaringType?.GetMember(property.UnderlyingName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).FirstOrDefault();
            }
        }
    }
}

namespace WelmeLio.Core.Text.Serialisation.JSON.Output
{
    public class OutputOptions
    {
        public bool UseExtensions { get; set; } = true;
    }
}
