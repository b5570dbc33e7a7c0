// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Common.MIMETypes;

namespace WelmeLio.Core.WEB.Common.MIMETypes
{
    public class MIMEType
    {
        public MIMEType(string contentType)
        {
            ContentType = contentType;
        }

        public string ContentType { get; }
    }

    public static class MIMETypeHelper
    {
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".htm", "text/html" },
            { ".html", "text/html" },
            { ".xml", "application/xml" },
            { ".json", "application/json" },
            { ".csv", "text/csv" },
            { ".tsv", "text/tab-separated-values" },
            { ".txt", "text/plain" },
            { ".gz", "application/gzip" },
            { ".zip", "application/zip" }
        };

        /// <summary>
        /// the MIME type of a file extension (".json"), null when unknown
        /// </summary>
        public static MIMEType FromFileExtension(string extension)
        {
            return extension != null && ContentTypes.TryGetValue(extension, out string contentType)
                ? new MIMEType(contentType)
                : null;
        }
    }
}

namespace WelmeLio.Core.WEB.Extensions
{
    public static class MIMETypeExtensions
    {
        public static bool IsHTML(this MIMEType mimeType) => mimeType?.ContentType == "text/html";

        public static bool IsXML(this MIMEType mimeType) => mimeType?.ContentType == "application/xml";

        public static bool IsJSON(this MIMEType mimeType) => mimeType?.ContentType == "application/json";
    }
}
