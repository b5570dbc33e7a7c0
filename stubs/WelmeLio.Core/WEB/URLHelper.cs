// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Net;

namespace WelmeLio.Core.WEB.Common
{
    public static class URLHelper
    {
        /// <summary>
        /// the text escaped for use in a URL
        /// </summary>
        public static string UrlEncode(string text)
        {
            return Uri.EscapeDataString(text ?? string.Empty);
        }

        /// <summary>
        /// the address made absolute against the base address ("//host/..." takes the base's scheme, else http);
        /// the address as it is when it cannot be
        /// </summary>
        public static string MakeFullResourceURL(string baseAddress, string url, bool useHostSchemaIfOpen)
        {
            if (string.IsNullOrWhiteSpace(url))
                return url;

            url = url.Trim();
            if (!url.StartsWith("/", StringComparison.Ordinal) && Uri.TryCreate(url, UriKind.Absolute, out Uri absolute))
                return absolute.AbsoluteUri;

            if (!Uri.TryCreate(baseAddress, UriKind.Absolute, out Uri baseUri))
                return url;

            if (url.StartsWith("//", StringComparison.Ordinal) && !useHostSchemaIfOpen)
                return Uri.UriSchemeHttp + ":" + url;

            return Uri.TryCreate(baseUri, url, out Uri full) ? full.AbsoluteUri : url;
        }
    }

    /// <summary>
    /// Turns HTML entities back into text.
    /// </summary>
    public class HTMLTextDecoder
    {
        public string Decode(string text)
        {
            return WebUtility.HtmlDecode(text ?? string.Empty);
        }
    }
}
