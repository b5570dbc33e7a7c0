/*
 * Parses an HTML response in one pass through a pipeline that Initialise builds and Finalise tears
 * down. The page-info processor is given an HTML formatter and a text extractor, which write the
 * body into two StringBuilders. A link extractor collects URLs relative to the page address.
 * ExtractPaths lists the paths this player can fill: "Head/" plus each metadata key, and four
 * fixed body paths. Process maps each requested path to one of those sources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataPlus.Engine.DataEnhancement.Helper;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Extraction;
using WelmeLio.Core.WEB.Markup.HTML.Extraction.Resource;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Helper;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;

namespace DataPlus.Engine.DataEnhancement.Player
{
    class PlayerHTML : PlayerBase
    {
        private PageInfoProcessor _pageInfoProcessor;
        private ResourceExtractorLink _extractorLink;
        private StringBuilder _bodyHTMLContent;
        private StringWriter _writerHTMLContent;
        private HTMLFormatter _formaterContent;
        private StringBuilder _bodyTextContent;
        private StringWriter _writerTextContent;
        private ExtractorText _formaterText;
        private HTMLParser _htmlIterator;

        public override string ContentType => "text/html"; // MIME 

        public override Func<string, string> ContentEncoder => HTMLText.HtmlEncode;

        public override void Initialise()
        {
            ConstructPipeline();
        }

        public override void Finalise()
        {
            DestroyPipeline();
        }


        /// <summary>
        /// Passes only the page-info processor to the parser, so links are not gathered here. The
        /// returned order comes from a HashSet and is not fixed.
        /// </summary>
        public override string[] ExtractPaths(string url, TextReader streamSource)
        {
            HashSet<string> pathSet = new HashSet<string>();

            _pageInfoProcessor.BaseAddress = url;
            _extractorLink.BaseAddress = url;
            _htmlIterator.ProcessSource(streamSource, [_pageInfoProcessor]);

            foreach (var item in _pageInfoProcessor.MetaData)
            {
                pathSet.Add("Head/" + item.Key);
            }

            pathSet.Add("Body/Links");
            pathSet.Add("Body/Emails");
            pathSet.Add("Body/Content-HTML");
            pathSet.Add("Body/Content-Text");

            // The body text built during this pass is not used, so it is dropped here. Otherwise
            // the next Process would return it together with its own page.
            _bodyTextContent.Length = 0;
            _bodyHTMLContent.Length = 0;

            return pathSet.ToArray();
        }

        /// <summary>
        /// Fills one slot per requested path. Links are split by a case-insensitive "mailto:"
        /// prefix into Body/Links and Body/Emails. "Head/description" reads metadata key
        /// "description". Any other path yields an empty string.
        /// </summary>
        public override string[] Process(string url, TextReader streamSource, string[] outputPaths)
        {
            string metaPath;
            CheckBuffer(outputPaths.Length);
            _pageInfoProcessor.BaseAddress = url;
            _extractorLink.BaseAddress = url;
            _htmlIterator.ProcessSource(streamSource, [_pageInfoProcessor, _extractorLink]);

            for (int i = 0; i < outputPaths.Length; i++)
            {
                switch (outputPaths[i])
                {
                    case "Body/Links":
                        foreach (var item in _extractorLink.Links.Where(link => !link.FullURL.StartsWith("mailto:", StringComparison.CurrentCultureIgnoreCase)))
                        {
                            AppendValue(i, item.FullURL);
                        }
                        break;
                    case "Body/Emails":
                        foreach (var item in _extractorLink.Links.Where(link => link.FullURL.StartsWith("mailto:", StringComparison.CurrentCultureIgnoreCase)))
                        {
                            AppendValue(i, item.FullURL);
                        }
                        break;
                    case "Body/Content-HTML":
                        AppendValue(i, _bodyHTMLContent.ToString());
                        break;
                    case "Body/Content-Text":
                        AppendValue(i, _bodyTextContent.ToString());
                        break;
                    default:
                        if (outputPaths[i].StartsWith("Head/"))
                        {
                            metaPath = outputPaths[i].Remove(0, "Head/".Length);
                            AppendValue(i, _pageInfoProcessor.MetaData[metaPath]);
                        }
                        break;
                }
            }
            // Empties the body builders so each call returns only its own page's content.
            _bodyTextContent.Length = 0;
            _bodyHTMLContent.Length = 0;


            return MakeReturn(outputPaths.Length);
        }

        public override string FormatResult(string result)
        {
            return HTMLOutput.HTMLFormat(result);
        }

        /// <summary>
        /// Each builder is created before the writer over it, and the writers before the formatters
        /// that use them. The page-info processor is given both formatters, and the parser only
        /// receives processors when ProcessSource is called.
        /// </summary>
        private void ConstructPipeline()
        {
            _bodyHTMLContent = new();
            _writerHTMLContent = new(_bodyHTMLContent);
            _formaterContent = new HTMLFormatter(_writerHTMLContent);

            _bodyTextContent = new();
            _writerTextContent = new(_bodyTextContent);

            _formaterText = new ExtractorText(_writerTextContent);
            _pageInfoProcessor = new PageInfoProcessor([_formaterContent, _formaterText]);
            _extractorLink = new ResourceExtractorLink();

            // add additional HTML processors after this line.




            _htmlIterator = new HTMLParser();
        }

        /// <summary>
        /// Disposes the two writers and drops every reference. The null checks make a second call
        /// harmless.
        /// </summary>
        private void DestroyPipeline()
        {
            _htmlIterator = null;


            _pageInfoProcessor = null;
            _bodyHTMLContent = null;
            if (_writerHTMLContent != null)
            {
                _writerHTMLContent.Dispose();
                _writerHTMLContent = null;
            }
            _formaterContent = null;
            _bodyTextContent = null;

            if (_writerTextContent != null)
            {
                _writerTextContent.Dispose();
                _writerTextContent = null;
            }
            _formaterText = null;
        }

    }
}
