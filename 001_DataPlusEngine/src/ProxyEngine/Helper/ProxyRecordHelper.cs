/*
 * Normalizes proxy input. Names get their whitespace collapsed, are trimmed on request and are cut
 * to 256 characters; ports are clamped to the range 1 to 65535.
 */
using System;
using System.Text.RegularExpressions;

namespace DataPlus.Engine.ProxyEngine.Helper
{
    public static class ProxyRecordHelper
    {
        private const int c_intMaxNameLength = 256;
        public static string CleanName(string strSource, bool final)
        {
            // Any run of whitespace, tabs and newlines included, becomes one space: "  a\t\tb "
            // gives " a b ", then "a b" when final is true.
            strSource = Regex.Replace(strSource, @"\s+", " ");

            if (final)
            {
                strSource = strSource.Trim();
            }

            if (strSource.Length > c_intMaxNameLength)
            {
                return strSource.Substring(0, c_intMaxNameLength);
            }

            return strSource;
        }

        public static int CleanPort(int proxyPort)
        {
            proxyPort = Math.Max(proxyPort, 1);
            proxyPort = Math.Min(proxyPort, 65535);

            return proxyPort;
        }
    }
}
