/*
 * Reads XML responses element by element with one reused iterator, whose tag stack gives the path
 * of the current element. ExtractPaths lists the distinct element paths found. Process appends the
 * decoded content of each element whose path matches an output path to that path's slot. Both
 * methods stop after the 10001st item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Helper;
using WelmeLio.Core.WEB.Markup.XML.Parsing;

namespace DataPlus.Engine.DataEnhancement.Player
{
    internal class PlayerXML : PlayerBase
    {
        private readonly XMLIterator _xmlIterator = new XMLIterator();

        public override string ContentType => "text/xml";

        public override Func<string, string> ContentEncoder =>
            XmlSerialization.EncodeXmlString;

        public override void Initialise()
        {
        }

        public override void Finalise()
        {
        }

        public override string[] ExtractPaths(string url, TextReader streamSource)
        {
            HashSet<string>
                setProps = new HashSet<string>();

            int nCount = 0;

            foreach (XMLElement xmlElement in _xmlIterator.ProcessSource(streamSource))
            {
                if (xmlElement?.Structure == StructureType.Element)
                {
                    string strTagStackPath = _xmlIterator.TagStack.Path;

                    if (!string.IsNullOrEmpty(strTagStackPath))
                    {
                        setProps.Add(strTagStackPath);
                    }
                }

                nCount++;

                // The count covers every item the iterator yields, not only elements, and the
                // check comes after processing, so 10001 items are read before the loop stops.
                if (nCount > 10000)
                {
                    break;
                }
            }

            return setProps.ToArray();
        }

        public override string[] Process(string url, TextReader streamSource, string[] outputPaths)
        {
            int nCount = 0;

            // Called with one slot per output path before any value is appended, and MakeReturn
            // then builds the result with the same count.
            CheckBuffer(outputPaths.Length);

            foreach (XMLElement xmlElement in _xmlIterator.ProcessSource(streamSource))
            {
                if (xmlElement?.Structure
                    == StructureType.Element)
                {
                    string strTagPath = _xmlIterator.TagStack.Path;

                    for (int ndx = 0; ndx < outputPaths.Length; ndx++)
                    {
                        // Each output path is tested on its own, so one element can feed several
                        // slots and one slot can collect values from many elements.
                        if (strTagPath.IsWildcardMatch(outputPaths[ndx], true))
                        {
                            // Content is HTML-decoded before it is stored.
                            AppendValue(ndx, HTMLText.HtmlDecode(xmlElement.Content));
                        }
                    }
                }

                nCount++;

                if (nCount > 10000)
                {
                    break;
                }
            }

            return MakeReturn(outputPaths.Length);
        }

        public override string FormatResult(string result) =>
            XMLOutput.XMLFormat(result);
    }
}
