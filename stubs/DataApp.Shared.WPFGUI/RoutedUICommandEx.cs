// Stand-in for the DataApp.Shared.WPFGUI library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

namespace DataApp.Shared.WPFGUI.Command.Model
{
    /// <summary>
    /// A routed command with the name of its icon and a help text.
    /// </summary>
    public class RoutedUICommandEx : RoutedUICommand
    {
        public RoutedUICommandEx(string text, string name, Type ownerType) : base(text, name, ownerType)
        {
        }

        public string ImageResource { get; set; }

        public string HelpText { get; set; }
    }
}

namespace DataApp.Shared.WPFGUI.Helper
{
    /// <summary>
    /// The entries of the product family's drop-down lists.
    /// </summary>
    public static class DropDownLists
    {
        /// <summary>
        /// the text file encodings; with the custom one (a named code page) when asked
        /// </summary>
        public static IEnumerable<ListEntry<EncodingSupported>> GetTextFileEncoding(bool includeCustom)
        {
            yield return new ListEntry<EncodingSupported>("System Default", EncodingSupported.Default);
            yield return new ListEntry<EncodingSupported>("UTF-8", EncodingSupported.UTF8);
            yield return new ListEntry<EncodingSupported>("Unicode (UTF-16)", EncodingSupported.Unicode);
            yield return new ListEntry<EncodingSupported>("Unicode Big Endian", EncodingSupported.BigEndianUnicode);
            yield return new ListEntry<EncodingSupported>("UTF-32", EncodingSupported.UTF32);
            if (includeCustom)
                yield return new ListEntry<EncodingSupported>("Code Page", EncodingSupported.Custom);
        }

        public static IEnumerable<ListEntry<LineBreak.Format>> GetLineSeperators()
        {
            yield return new ListEntry<LineBreak.Format>("Windows (CR LF)", LineBreak.Format.CRLF);
            yield return new ListEntry<LineBreak.Format>("Unix (LF)", LineBreak.Format.Unix);
        }
    }
}
