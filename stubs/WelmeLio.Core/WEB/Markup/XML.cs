// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.ML.Elements
{
    public enum StructureType
    {
        Element,
        Text,
        Comment,
        Directive
    }

    /// <summary>
    /// A part of a mark-up text.
    /// </summary>
    public class MarkUpElement
    {
        public StructureType Structure { get; internal set; }

        /// <summary>
        /// the text directly inside the element
        /// </summary>
        public string Content { get; internal set; }
    }
}

namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
    public class XMLElement : MarkUpElement
    {
    }
}

namespace WelmeLio.Core.WEB.Markup.XML.Helper
{
    public static class XMLOutput
    {
        /// <summary>
        /// the XML indented; the text as it is when it is not XML
        /// </summary>
        public static string XMLFormat(string xml)
        {
            try
            {
                return XDocument.Parse(xml).ToString();
            }
            catch (XmlException)
            {
                return xml;
            }
        }
    }
}

namespace WelmeLio.Core.WEB.Markup.XML.Parsing
{
    /// <summary>
    /// The open elements' names; the path joins them with '/'.
    /// </summary>
    public class XMLTagStack
    {
        private readonly List<string> _names = new List<string>();

        public string Path => string.Join("/", _names);

        internal void Push(string name) => _names.Add(name);

        internal void Pop() => _names.RemoveAt(_names.Count - 1);

        internal void Clear() => _names.Clear();
    }

    /// <summary>
    /// Reads an XML text and yields each element as it ends, with its own text; while it is yielded
    /// the tag stack still holds it, so the path is the element's path.
    /// </summary>
    public class XMLIterator
    {
        public XMLTagStack TagStack { get; } = new XMLTagStack();

        public IEnumerable<XMLElement> ProcessSource(TextReader reader)
        {
            TagStack.Clear();
            Stack<StringBuilder> texts = new Stack<StringBuilder>();

            using (XmlReader xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                while (xmlReader.Read())
                {
                    switch (xmlReader.NodeType)
                    {
                        case XmlNodeType.Element:
                            TagStack.Push(xmlReader.Name);
                            if (xmlReader.IsEmptyElement)
                            {
                                yield return new XMLElement { Structure = StructureType.Element, Content = string.Empty };
                                TagStack.Pop();
                            }
                            else
                            {
                                texts.Push(new StringBuilder());
                            }
                            break;

                        case XmlNodeType.Text:
                        case XmlNodeType.CDATA:
                            if (texts.Count > 0)
                                texts.Peek().Append(xmlReader.Value);
                            break;

                        case XmlNodeType.EndElement:
                            yield return new XMLElement { Structure = StructureType.Element, Content = texts.Pop().ToString() };
                            TagStack.Pop();
                            break;
                    }
                }
            }
        }
    }
}
