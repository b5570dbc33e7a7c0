// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Interfaces
{
    public interface ITokenParser
    {
        IEnumerable<ParsedPart> GetStringParts(string template);
    }

    public interface ITokenResolver
    {
        object ResolveTokenValue(string name);
        IEnumerable<string> ListTokenNames(Predicate<string> filter);
    }
}

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    /// <summary>
    /// Fills a template's tokens with the resolver's values, each passed through the post processor.
    /// </summary>
    public class TokenProcessor
    {
        private readonly ITokenParser _parser;

        public TokenProcessor(ITokenParser parser, ITokenResolver resolver)
        {
            _parser = parser;
            Resolver = resolver;
        }

        public ITokenResolver Resolver { get; }

        public Func<string, string> PostProcessor { get; set; }

        /// <summary>
        /// the template with each token replaced by its value; a token without a value gives the default value
        /// </summary>
        public string ResolveStringTokens(string template, string defaultValue)
        {
            if (template == null)
                return defaultValue;

            StringBuilder builder = new StringBuilder();
            foreach (ParsedPart part in _parser.GetStringParts(template))
            {
                if (part.PartType != ParsedPart.Type.Token)
                {
                    builder.Append(part.Content);
                    continue;
                }

                string value = Resolver.ResolveTokenValue(part.Content)?.ToString() ?? defaultValue;
                builder.Append(PostProcessor == null ? value : PostProcessor(value));
            }
            return builder.ToString();
        }
    }
}

namespace WelmeLio.Core.Text.Serialisation.Scripting.Parser
{
    public class ParsedPart
    {
        public enum Type
        {
            Text,
            Token
        }

        public ParsedPart(Type partType, string content)
        {
            PartType = partType;
            Content = content;
        }

        public Type PartType { get; }

        /// <summary>
        /// the text, or the token's name
        /// </summary>
        public string Content { get; }
    }

    /// <summary>
    /// Splits a template into text and &lt;%Name%&gt; tokens.
    /// </summary>
    public class TokenParserDirectASP : ITokenParser
    {
        private const string TokenOpen = "<%";
        private const string TokenClose = "%>";

        public bool CleanWhiteSpace { get; set; } = true;

        public IEnumerable<ParsedPart> GetStringParts(string template)
        {
            int position = 0;
            while (position < template.Length)
            {
                int open = template.IndexOf(TokenOpen, position, StringComparison.Ordinal);
                int close = open < 0 ? -1 : template.IndexOf(TokenClose, open + TokenOpen.Length, StringComparison.Ordinal);
                if (close < 0)
                {
                    yield return new ParsedPart(ParsedPart.Type.Text, template.Substring(position));
                    yield break;
                }

                if (open > position)
                    yield return new ParsedPart(ParsedPart.Type.Text, template.Substring(position, open - position));

                string name = template.Substring(open + TokenOpen.Length, close - open - TokenOpen.Length);
                yield return new ParsedPart(ParsedPart.Type.Token, CleanWhiteSpace ? name.Trim() : name);
                position = close + TokenClose.Length;
            }
        }
    }

    /// <summary>
    /// The parser of the job templates: &lt;%Presenter.Member%&gt; tokens.
    /// </summary>
    public class TokenParserDirect : TokenParserDirectASP
    {
    }
}

namespace WelmeLio.Core.Text.Serialisation.Scripting.Resolver
{
    /// <summary>
    /// Resolves "Presenter.Member" tokens from the properties of the named presenters.
    /// </summary>
    public class TokenResolverBatch : ITokenResolver
    {
        private readonly Dictionary<string, object> _presenters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Add(string name, object presenter)
        {
            _presenters[name] = presenter;
        }

        public T Source<T>(string name)
        {
            return _presenters.TryGetValue(name, out object presenter) && presenter is T typed ? typed : default(T);
        }

        public object ResolveTokenValue(string name)
        {
            int dot = name.IndexOf('.');
            if (dot < 0 || !_presenters.TryGetValue(name.Substring(0, dot), out object presenter))
                return null;

            PropertyInfo property = presenter.GetType().GetProperty(name.Substring(dot + 1),
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property?.GetValue(presenter);
        }

        public IEnumerable<string> ListTokenNames(Predicate<string> filter)
        {
            return _presenters
                .SelectMany(presenter => presenter.Value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Select(property => presenter.Key + "." + property.Name))
                .Where(name => filter == null || filter(name))
                .ToList();
        }
    }
}
