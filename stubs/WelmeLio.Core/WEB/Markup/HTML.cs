// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using HtmlAgilityPack;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Constant
{
    public enum TagID
    {
        UNKNOWN,
        A, ABBR, ADDRESS, AREA, ARTICLE, ASIDE, AUDIO, B, BASE, BDI, BDO, BLOCKQUOTE, BODY, BR, BUTTON,
        CANVAS, CAPTION, CITE, CODE, COL, COLGROUP, DATA, DATALIST, DD, DEL, DETAILS, DFN, DIALOG, DIV, DL, DT,
        EM, EMBED, FIELDSET, FIGCAPTION, FIGURE, FOOTER, FORM, H1, H2, H3, H4, H5, H6, HEAD, HEADER, HR, HTML,
        I, IFRAME, IMG, INPUT, INS, KBD, LABEL, LEGEND, LI, LINK, MAIN, MAP, MARK, META, METER, NAV, NOSCRIPT,
        OBJECT, OL, OPTGROUP, OPTION, OUTPUT, P, PARAM, PICTURE, PRE, PROGRESS, Q, RP, RT, RUBY,
        S, SAMP, SCRIPT, SECTION, SELECT, SMALL, SOURCE, SPAN, STRONG, STYLE, SUB, SUMMARY, SUP, SVG,
        TABLE, TBODY, TD, TEMPLATE, TEXTAREA, TFOOT, TH, THEAD, TIME, TITLE, TR, TRACK, U, UL, VAR, VIDEO, WBR
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.Elements
{
    public class HTMLElementOpen
    {
        public HTMLElementOpen(TagID nameID, string name)
        {
            NameID = nameID;
            Name = name;
        }

        public TagID NameID { get; }

        public string Name { get; }

        /// <summary>
        /// the attributes, values as written in the page
        /// </summary>
        public ParameterBag ParsedParameters { get; } = new ParameterBag();
    }

    public class HTMLElementClose
    {
        public HTMLElementClose(TagID nameID, string name)
        {
            NameID = nameID;
            Name = name;
        }

        public TagID NameID { get; }

        public string Name { get; }
    }

    public class HTMLElementText
    {
        public HTMLElementText(string content)
        {
            Content = content;
        }

        /// <summary>
        /// the text as written in the page (entities not decoded)
        /// </summary>
        public string Content { get; }
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.Interface
{
    /// <summary>
    /// The open elements, outermost first. A tag is on the stack during its own open and close callbacks.
    /// </summary>
    public class TagStack
    {
        private readonly List<TagID> _tags = new List<TagID>();

        public int Count => _tags.Count;

        public bool Contains(TagID tagID) => _tags.Contains(tagID);

        /// <summary>
        /// the position of the outermost such tag (0 = outermost), -1 when absent
        /// </summary>
        public int IndexOf(TagID tagID) => _tags.IndexOf(tagID);

        internal void Push(TagID tagID) => _tags.Add(tagID);

        internal void Pop() => _tags.RemoveAt(_tags.Count - 1);

        internal void Clear() => _tags.Clear();
    }

    public interface IHTMLParser
    {
        TagStack TagStack { get; }
    }

    /// <summary>
    /// Hears a page's parts in document order.
    /// </summary>
    public interface IHTMLProcessor
    {
        void OnBegin(IHTMLParser htmlParser);

        void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);

        void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);

        void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);

        void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);

        void OnComment(IHTMLParser htmlParser, HTMLElementText elementText);

        void OnEnd(IHTMLParser htmlParser);
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.PipeLine
{
    /// <summary>
    /// Passes each callback on to its processors.
    /// </summary>
    public class ProcessorRelay : IHTMLProcessor
    {
        private readonly IHTMLProcessor[] _processors;

        public ProcessorRelay(IEnumerable<IHTMLProcessor> processors)
        {
            _processors = processors.ToArray();
        }

        public void OnBegin(IHTMLParser htmlParser) => Array.ForEach(_processors, processor => processor.OnBegin(htmlParser));

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle) =>
            Array.ForEach(_processors, processor => processor.OnOpenTag(htmlParser, elementOpen, bSingle));

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText) =>
            Array.ForEach(_processors, processor => processor.OnTextBlock(htmlParser, elementText));

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose) =>
            Array.ForEach(_processors, processor => processor.OnCloseTag(htmlParser, elementClose));

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText) =>
            Array.ForEach(_processors, processor => processor.OnDirective(htmlParser, elementText));

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText) =>
            Array.ForEach(_processors, processor => processor.OnComment(htmlParser, elementText));

        public void OnEnd(IHTMLParser htmlParser) => Array.ForEach(_processors, processor => processor.OnEnd(htmlParser));
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.Common
{
    public static class HTMLText
    {
        public static string HtmlEncode(string text) => WebUtility.HtmlEncode(text ?? string.Empty);

        public static string HtmlDecode(string text) => WebUtility.HtmlDecode(text ?? string.Empty);

        internal static readonly HashSet<string> VoidElements = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "area", "base", "br", "col", "embed", "hr", "img", "input", "link", "meta", "param", "source", "track", "wbr"
        };

        internal static string OpenTag(string name, IEnumerable<KeyValuePair<string, string>> attributes)
        {
            StringBuilder tag = new StringBuilder("<").Append(name);
            foreach (KeyValuePair<string, string> attribute in attributes)
                tag.Append(' ').Append(attribute.Key).Append("=\"").Append(attribute.Value).Append('"');
            return tag.Append('>').ToString();
        }
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.Helper
{
    using WelmeLio.Core.WEB.Markup.HTML.Common;

    public static class HTMLOutput
    {
        /// <summary>
        /// the page laid out an element a line, indented by depth
        /// </summary>
        public static string HTMLFormat(string html)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html ?? string.Empty);

            StringBuilder output = new StringBuilder();
            Write(document.DocumentNode, 0, output);
            return output.ToString().TrimEnd();
        }

        private static void Write(HtmlNode parent, int depth, StringBuilder output)
        {
            foreach (HtmlNode node in parent.ChildNodes)
            {
                string indent = new string(' ', depth * 2);
                switch (node.NodeType)
                {
                    case HtmlNodeType.Element:
                        output.Append(indent).AppendLine(HTMLText.OpenTag(node.Name, node.Attributes.Select(a => new KeyValuePair<string, string>(a.Name, a.Value))));
                        Write(node, depth + 1, output);
                        if (!HTMLText.VoidElements.Contains(node.Name))
                            output.Append(indent).Append("</").Append(node.Name).AppendLine(">");
                        break;
                    case HtmlNodeType.Text:
                        if (!string.IsNullOrWhiteSpace(node.InnerHtml))
                            output.Append(indent).AppendLine(node.InnerHtml.Trim());
                        break;
                    case HtmlNodeType.Comment:
                        output.Append(indent).AppendLine(node.OuterHtml.Trim());
                        break;
                }
            }
        }
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
    using WelmeLio.Core.WEB.Markup.HTML.Common;

    /// <summary>
    /// Writes back the mark-up it hears.
    /// </summary>
    public class HTMLFormatter : IHTMLProcessor
    {
        private readonly TextWriter _writer;

        public HTMLFormatter(TextWriter writer)
        {
            _writer = writer;
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle) =>
            _writer.Write(HTMLText.OpenTag(elementOpen.Name, elementOpen.ParsedParameters));

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText) => _writer.Write(elementText.Content);

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (!HTMLText.VoidElements.Contains(elementClose.Name))
                _writer.Write("</" + elementClose.Name + ">");
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
        }
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction
{
    /// <summary>
    /// Writes the readable text it hears, a line per block element; scripts and styles left out.
    /// </summary>
    public class ExtractorText : IHTMLProcessor
    {
        private static readonly HashSet<TagID> BlockTags = new HashSet<TagID>
        {
            TagID.ADDRESS, TagID.ARTICLE, TagID.ASIDE, TagID.BLOCKQUOTE, TagID.BODY, TagID.BR, TagID.DD, TagID.DIV, TagID.DL, TagID.DT,
            TagID.FIGCAPTION, TagID.FIGURE, TagID.FOOTER, TagID.FORM, TagID.H1, TagID.H2, TagID.H3, TagID.H4, TagID.H5, TagID.H6,
            TagID.HEADER, TagID.HR, TagID.LI, TagID.MAIN, TagID.NAV, TagID.OL, TagID.P, TagID.PRE, TagID.SECTION, TagID.TABLE, TagID.TR, TagID.UL
        };

        private readonly TextWriter _writer;
        private readonly StringBuilder _line = new StringBuilder();
        private bool _written;

        public ExtractorText(TextWriter writer)
        {
            _writer = writer;
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _line.Length = 0;
            _written = false;
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (BlockTags.Contains(elementOpen.NameID))
                EndLine();
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (htmlParser.TagStack.Contains(TagID.SCRIPT) || htmlParser.TagStack.Contains(TagID.STYLE))
                return;

            foreach (char character in WebUtility.HtmlDecode(elementText.Content))
            {
                if (!char.IsWhiteSpace(character))
                    _line.Append(character);
                else if (_line.Length > 0 && _line[_line.Length - 1] != ' ')
                    _line.Append(' ');
            }
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (BlockTags.Contains(elementClose.NameID))
                EndLine();
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser) => EndLine();

        private void EndLine()
        {
            string line = _line.ToString().Trim();
            _line.Length = 0;
            if (line.Length == 0)
                return;

            if (_written)
                _writer.WriteLine();
            _writer.Write(line);
            _written = true;
        }
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource
{
    public class ResourceLink
    {
        public ResourceLink(string fullURL)
        {
            FullURL = fullURL;
        }

        /// <summary>
        /// the address made absolute against the page's address
        /// </summary>
        public string FullURL { get; }
    }

    /// <summary>
    /// Collects the distinct links (a, area) of a page, made absolute; cleared at the start of each page.
    /// </summary>
    public class ResourceExtractorLink : IHTMLProcessor
    {
        private readonly List<ResourceLink> _links = new List<ResourceLink>();

        public string BaseAddress { get; set; }

        public IReadOnlyList<ResourceLink> Links => _links;

        public void OnBegin(IHTMLParser htmlParser) => _links.Clear();

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (elementOpen.NameID != TagID.A && elementOpen.NameID != TagID.AREA)
                return;

            string href = WebUtility.HtmlDecode(elementOpen.ParsedParameters["href"] ?? string.Empty).Trim();
            if (href.Length == 0 || href.StartsWith("#", StringComparison.Ordinal) || href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase))
                return;

            string fullURL = URLHelper.MakeFullResourceURL(BaseAddress, href, true);
            if (!_links.Any(link => link.FullURL == fullURL))
                _links.Add(new ResourceLink(fullURL));
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
        }
    }
}

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing
{
    /// <summary>
    /// Parses a page (HtmlAgilityPack) and calls the processors for each part in document order,
    /// keeping the stack of open tags: a tag is pushed before its open callback and popped after its close callback.
    /// </summary>
    public class HTMLParser : IHTMLParser
    {
        public TagStack TagStack { get; } = new TagStack();

        public void ProcessSource(TextReader reader, IEnumerable<IHTMLProcessor> processors)
        {
            IHTMLProcessor[] targets = processors.ToArray();
            HtmlDocument document = new HtmlDocument();
            document.Load(reader);

            TagStack.Clear();
            Array.ForEach(targets, processor => processor.OnBegin(this));
            Walk(document.DocumentNode, targets);
            Array.ForEach(targets, processor => processor.OnEnd(this));
        }

        private void Walk(HtmlNode parent, IHTMLProcessor[] targets)
        {
            foreach (HtmlNode node in parent.ChildNodes)
            {
                switch (node.NodeType)
                {
                    case HtmlNodeType.Element:
                        TagID tagID = Enum.TryParse(node.Name, true, out TagID parsed) && Enum.IsDefined(parsed) ? parsed : TagID.UNKNOWN;
                        HTMLElementOpen elementOpen = new HTMLElementOpen(tagID, node.Name);
                        foreach (HtmlAttribute attribute in node.Attributes)
                            elementOpen.ParsedParameters[attribute.Name] = attribute.Value;

                        TagStack.Push(tagID);
                        Array.ForEach(targets, processor => processor.OnOpenTag(this, elementOpen, !node.HasChildNodes));
                        Walk(node, targets);
                        HTMLElementClose elementClose = new HTMLElementClose(tagID, node.Name);
                        Array.ForEach(targets, processor => processor.OnCloseTag(this, elementClose));
                        TagStack.Pop();
                        break;

                    case HtmlNodeType.Text:
                        HTMLElementText text = new HTMLElementText(((HtmlTextNode)node).Text);
                        Array.ForEach(targets, processor => processor.OnTextBlock(this, text));
                        break;

                    case HtmlNodeType.Comment:
                        string comment = ((HtmlCommentNode)node).Comment;
                        HTMLElementText element = new HTMLElementText(comment);
                        if (comment.StartsWith("<!--", StringComparison.Ordinal))
                            Array.ForEach(targets, processor => processor.OnComment(this, element));
                        else
                            Array.ForEach(targets, processor => processor.OnDirective(this, element));
                        break;
                }
            }
        }
    }
}
