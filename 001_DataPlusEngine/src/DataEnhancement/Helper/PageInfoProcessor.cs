/*
 * Listens to HTML parser events, collects page-level facts from the head (the title and selected
 * meta values) and passes body events on to a relay of other processors. OnBegin resets the flags,
 * title and metadata and creates the title buffer, and OnEnd drops that buffer, so all other
 * callbacks must fall between the two. The title is built from text seen while TITLE is open, and
 * it is accepted only when HEAD sits directly below TITLE on the tag stack. Meta tags are keyed by
 * name or property and mapped to display names. Most display names keep the first value seen, tags
 * are joined with commas, and URL values are made absolute against BaseAddress.
 */
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Text.Cleaner;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;

#pragma warning disable 1591

namespace DataPlus.Engine.DataEnhancement.Helper
{
    public class PageInfoProcessor : IHTMLProcessor
    {
        /// <summary>
        /// Relay built from the caller's processors. It receives begin and end, plus every tag or
        /// text event seen while BODY is on the tag stack.
        /// </summary>
        private readonly IHTMLProcessor _htmlProcessorBody;
        
        /// <summary>
        /// The cleaners and the decoder are created once per instance and reused for every title
        /// and meta value.
        /// </summary>
        private readonly TextCleanerSpace
            _cleanerSpace = new TextCleanerSpace(" ");
        private readonly TextCleanerWord
            _cleanerWord = new TextCleanerWord(" ");
        private readonly HTMLTextDecoder
            _htmlDecoder = new HTMLTextDecoder();

        /// <summary>
        /// Exists only between OnBegin and OnEnd, and holds the text of the current TITLE element.
        /// </summary>
        private StringBuilder _sbBuffer;
        /// <summary>
        /// Created lazily by MetaData and kept across pages. OnBegin clears it rather than
        /// replacing it, so anyone holding the bag sees it emptied when the next page starts.
        /// </summary>
        private NameValueStringBag _dictMetaData;

        /// <summary>
        /// Passed unchanged to URLHelper.MakeFullResourceURL for every URL-type meta value, and
        /// nothing in this class changes it.
        /// </summary>
        private bool _useHostSchemaIfOpen = true; 

        internal PageInfoProcessor(
            IEnumerable<IHTMLProcessor> enumProcessors)
        {
            _htmlProcessorBody = new ProcessorRelay(enumProcessors);
        }

        /// <summary>
        /// Read as each URL-type META tag is processed, so it has to be set before parsing for
        /// relative values to resolve against it.
        /// </summary>
        public string BaseAddress { get; set; }

        /// <summary>
        ///     At least one head block was detected.
        /// </summary>
        public bool HeadDetected { get; set; }

        /// <summary>
        ///     At least one body block was detected.
        /// </summary>
        public bool BodyDetected { get; set; }

        public string PageName { get; set; }

        /// <summary>
        /// Never returns null, because the bag is created on first access.
        /// </summary>
        public NameValueStringBag MetaData
        {
            get
            {
                if (_dictMetaData == null)
                {
                    _dictMetaData = new NameValueStringBag();
                }

                return _dictMetaData;
            }
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            HeadDetected = false;
            BodyDetected = false;
            PageName = string.Empty;

            // The null check is needed because the bag does not exist until MetaData has been read
            // at least once.
            _dictMetaData?.Clear();

            _sbBuffer = new StringBuilder();

            _htmlProcessorBody.OnBegin(htmlParser);
        }

        public void OnOpenTag(
            IHTMLParser htmlParser,
            HTMLElementOpen elementOpen, bool bSingle)
        {
            // Action Content..

            switch (elementOpen.NameID)
            {
                case TagID.HEAD:
                    HeadDetected = true;
                    break;

                case TagID.BODY:
                    BodyDetected = true;
                    break;

                case TagID.META:
                    ProcessMeta(elementOpen.ParsedParameters);
                    break;

                case TagID.TITLE:
                    // A new TITLE restarts the buffer, so the text from any earlier title is
                    // discarded.
                    _sbBuffer.Length = 0;
                    break;
            }

            // Transitions..

            if (htmlParser.TagStack.Contains(TagID.BODY))
            {
                // Pass to PipeLine..

                _htmlProcessorBody.OnOpenTag(
                    htmlParser, elementOpen, bSingle);
            }
        }

        /// <summary>
        /// Text inside a TITLE is buffered wherever that TITLE sits, and OnCloseTag later decides
        /// whether the text becomes PageName.
        /// </summary>
        public void OnTextBlock(
            IHTMLParser htmlParser,
            HTMLElementText elementText)
        {
            // Action Content..

            if (htmlParser.TagStack.Contains(TagID.TITLE))
            {
                _sbBuffer.Append(elementText.Content);
            }

            // Transitions..

            if (htmlParser.TagStack.Contains(TagID.BODY))
            {
                // Pass to PipeLine..

                _htmlProcessorBody.OnTextBlock(htmlParser, elementText);
            }
        }

        public void OnCloseTag(
            IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            // Action Content..

            TagID eTagID = elementClose.NameID;

            switch (eTagID)
            {
                case TagID.TITLE:

                    // HEAD's index must equal Count - 2. With the stack HTML, HEAD, TITLE the
                    // count is 3 and HEAD's index is 1, which equals 3 - 2. A title nested
                    // anywhere else leaves PageName unchanged.
                    if (htmlParser.TagStack.IndexOf(TagID.HEAD)
                        == htmlParser.TagStack.Count - 2)
                    {
                        // Entities are decoded before the space cleaner runs, so characters
                        // produced by decoding are cleaned as well.
                        string strPageName =
                            _cleanerSpace.CleanText(_htmlDecoder.Decode(_sbBuffer.ToString()));

                        PageName = strPageName;
                    }

                    break;
            }

            // Transitions..

            if (htmlParser.TagStack.Contains(TagID.BODY))
            {
                // Pass to PipeLine..

                _htmlProcessorBody.OnCloseTag(htmlParser, elementClose);
            }
        }

        /// <summary>
        /// Directives and comments are ignored here and, unlike tags and text, are never relayed to
        /// the body processors.
        /// </summary>
        public void OnDirective(IHTMLParser htmlParser,
            HTMLElementText elementText)
        {
        }

        public void OnComment(
            IHTMLParser htmlParser,
            HTMLElementText elementText)
        {
        }

        /// <summary>
        /// The buffer is dropped here, so OnBegin must run again before the next page is parsed.
        /// </summary>
        public void OnEnd(IHTMLParser htmlParser)
        {
            _sbBuffer = null;

            _htmlProcessorBody.OnEnd(htmlParser);
        }

        /// <summary>
        /// Takes the meta key from name and falls back to property when name is missing or empty.
        /// The key is lower-cased before matching, so matching ignores case. Unknown keys get no
        /// display name and are ignored, as are tags with no content.
        /// </summary>
        private void ProcessMeta(ParameterBag parsedParameters)
        {
            string strName;

            string strDisplayName = string.Empty;
            bool bCommaConcatinate = false;
            bool bURLPath = false;

            strName = parsedParameters["name"];

            if (string.IsNullOrEmpty(strName))
            {
                strName = parsedParameters["property"];
            }

#pragma warning disable CE0020
            // Several keys share one display name (description and og:description, author and
            // article:author, url and og:url, reply-to and og:email), so whichever of each pair
            // appears first supplies the value.
            switch ((strName ?? string.Empty).ToLower())
            {
                case "keywords":
                    strDisplayName = "Keywords";
                    break;

                case "description":
                    strDisplayName = "Description";
                    break;

                case "subject":
                    strDisplayName = "Subject";
                    break;

                case "copyright":
                    strDisplayName = "Copyright";
                    break;

                case "language":
                    strDisplayName = "Language";
                    break;

                case "revised":
                    strDisplayName = "Revised";
                    break;

                case "abstract":
                    strDisplayName = "Abstract";
                    break;

                case "topic":
                    strDisplayName = "Topic";
                    break;

                case "summary":
                    strDisplayName = "Summary";
                    break;

                case "classification":
                    strDisplayName = "Classification";
                    break;

                case "author":
                    strDisplayName = "Author";
                    break;

                case "designer":
                    strDisplayName = "Designer";
                    break;

                case "reply-to":
                    strDisplayName = "Email";
                    break;

                case "owner":
                    strDisplayName = "Owner";
                    break;

                case "directory":
                    strDisplayName = "Directory";
                    break;

                case "category":
                    strDisplayName = "Category";
                    break;

                case "coverage":
                    strDisplayName = "Coverage";
                    break;

                case "distribution":
                    strDisplayName = "Distribution";
                    break;

                case "rating":
                    strDisplayName = "Rating";
                    break;

                case "revisit-after":
                    strDisplayName = "Revisit-After";
                    break;

                case "url":
                    strDisplayName = "Url";
                    // URL keys skip entity decoding and space cleaning, and are made absolute
                    // against BaseAddress instead.
                    bURLPath = true;
                    break;

                case "identifier-url":
                    strDisplayName = "Identifier-Url";
                    bURLPath = true;
                    break;

                case "article:published_time":
                    strDisplayName = "Published-Time";
                    break;

                case "article:modified_time":
                    strDisplayName = "Modified-Time";
                    break;

                case "article:expiration_time":
                    strDisplayName = "Expiration-Time";
                    break;

                case "article:author":
                    strDisplayName = "Author";
                    break;

                case "article:section":
                    strDisplayName = "Section";
                    break;

                case "article:tag":
                    strDisplayName = "Tags";
                    // Tags is the only display name that accumulates: each article:tag adds to the
                    // list instead of being skipped as a duplicate.
                    bCommaConcatinate = true;
                    break;

                case "og:title":
                    strDisplayName = "Title";
                    break;

                case "og:type":
                    strDisplayName = "Type";
                    break;

                case "og:site_name":
                    strDisplayName = "Site-Name";
                    break;

                case "og:description":
                    strDisplayName = "Description";
                    break;

                case "og:email":
                    strDisplayName = "Email";
                    break;

                case "og:phone_number":
                    strDisplayName = "Phone-Number";
                    break;

                case "og:fax_number":
                    strDisplayName = "Fax-Number";
                    break;

                case "og:latitude":
                    strDisplayName = "Latitude";
                    break;

                case "og:longitude":
                    strDisplayName = "Longitude";
                    break;

                case "og:street-address":
                    strDisplayName = "Street-Address";
                    break;

                case "og:locality":
                    strDisplayName = "Locality";
                    break;

                case "og:region":
                    strDisplayName = "Region";
                    break;

                case "og:postal-code":
                    strDisplayName = "Postal-Code";
                    break;

                case "og:country-name":
                    strDisplayName = "Country-Name";
                    break;

                case "og:url":
                    strDisplayName = "Url";
                    bURLPath = true;
                    break;

                case "og:image":
                    strDisplayName = "Image";
                    bURLPath = true;
                    break;
            }
#pragma warning restore CE0020
            if (!string.IsNullOrEmpty(strDisplayName))
            {
                string strValue = parsedParameters["content"];

                if (!string.IsNullOrEmpty(strValue))
                {
                    if (bCommaConcatinate)
                    {
                        // The existing list is read first. When it is null or empty the new value
                        // is stored alone, otherwise it is appended after a comma, so the tags a
                        // and then b give "a, b".
                        string tOldValue = MetaData[strDisplayName];

                        // Tag values go through the word cleaner, while every other text value
                        // uses the space cleaner.
                        strValue = _cleanerWord.CleanText(_htmlDecoder.Decode(strValue));

                        if (string.IsNullOrEmpty(tOldValue))
                        {
                            MetaData[strDisplayName] = strValue;
                        }
                        else
                        {
                            MetaData[strDisplayName] =
                                tOldValue + ", " + strValue;
                        }
                    }
                    else
                    {
                        // The first value wins for every key other than tags, and later meta tags
                        // with the same display name are skipped before any decoding or URL
                        // conversion.
                        if (!MetaData.Contains(strDisplayName))
                        {
                            if (bURLPath)
                            {
                                strValue = URLHelper.MakeFullResourceURL(BaseAddress, strValue, _useHostSchemaIfOpen);
                            }
                            else
                            {
                                strValue = _cleanerSpace.CleanText(_htmlDecoder.Decode(strValue));
                            }

                            MetaData[strDisplayName] = strValue;
                        }
                    }
                }
            }
        }
    }
}
