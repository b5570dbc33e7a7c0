/*
 * Base class for delimiter settings. It stores four characters (field open, field close, separator
 * and escape) and exposes each one two ways: as a string through EncodeChar/DecodeChar, where the
 * zero character is an empty string and CR, NL, Tab and Space are named tokens, and as a raw char
 * through XmlIgnore'd properties. Each string setter decodes its input and compares it with the
 * stored char. Only on a change does it send the before-change notification with the old encoded
 * value, store the char, raise PropertyChanged, and send the after-change notification with the
 * new encoded value. Subclasses start from a DelimeterSet or copy another rule.
 */
namespace DataPlus.Engine.Operation.Definition.Shared
{
    using System;
    using System.Globalization;
    using System.Xml.Serialization;

    using DataPlus.Engine.Operation.Interface;

    using WelmeLio.Core.Text.TextFile;
    using WelmeLio.Core.TextTable.Shared;

    public abstract class DelimitersRule : OperationElement_Base
    {
        private char _fieldOpen;
        private char _fieldClose;
        private char _fieldSeparate;
        private char _escapeCharacter;

        /// <summary>
        /// Copies the four stored chars directly, with no decoding and no notifications.
        /// </summary>
        protected DelimitersRule(IOperationDefinitionElement ruleElement, DelimitersRule delimetersCopy) : base(ruleElement)
        {
            _fieldOpen = delimetersCopy._fieldOpen;
            _fieldClose = delimetersCopy._fieldClose;
            _fieldSeparate = delimetersCopy._fieldSeparate;
            _escapeCharacter = delimetersCopy._escapeCharacter;
        }

        /// <summary>
        /// Takes the four chars from a DelimeterSet as they are.
        /// </summary>
        protected DelimitersRule(IOperationDefinitionElement ruleElement, DelimeterSet tokenSet) : base(ruleElement)
        {
            _fieldOpen = tokenSet.FieldOpen;
            _fieldClose = tokenSet.FieldClose;
            _fieldSeparate = tokenSet.FieldSeparate;
            _escapeCharacter = tokenSet.EscapeCharacter;
        }

        /// <summary>
        /// Because the comparison is on the decoded char, setting "Tab", " tab " or a literal tab
        /// when the field already holds '\t' sends no notification.
        /// </summary>
        public string FieldOpen
        {
            get { return EncodeChar(_fieldOpen); }
            set
            {
                var cNewValue = DecodeChar(value);
                if (cNewValue != _fieldOpen)
                {
                    NotifyBeforeChange(nameof(FieldOpen), FieldOpen);
                    _fieldOpen = cNewValue;
                    RaisePropertyChanged(nameof(FieldOpen));
                    NotifyAfterChange(nameof(FieldOpen), FieldOpen);
                }
            }
        }

        public string FieldClose
        {
            get { return EncodeChar(_fieldClose); }
            set
            {
                var cNewValue = DecodeChar(value);
                if (cNewValue != _fieldClose)
                {
                    NotifyBeforeChange(nameof(FieldClose), FieldClose);
                    _fieldClose = cNewValue;
                    RaisePropertyChanged(nameof(FieldClose));
                    NotifyAfterChange(nameof(FieldClose), FieldClose);
                }
            }
        }

        public string FieldSeparate
        {
            get { return EncodeChar(_fieldSeparate); }
            set
            {
                var cNewValue = DecodeChar(value);
                if (cNewValue != _fieldSeparate)
                {
                    NotifyBeforeChange(nameof(FieldSeparate), FieldSeparate);
                    _fieldSeparate = cNewValue;
                    RaisePropertyChanged(nameof(FieldSeparate));
                    NotifyAfterChange(nameof(FieldSeparate), FieldSeparate);
                }
            }
        }

        public string EscapeCharacter
        {
            get { return EncodeChar(_escapeCharacter); }
            set
            {
                var cNewValue = DecodeChar(value);
                if (cNewValue != _escapeCharacter)
                {
                    NotifyBeforeChange(nameof(EscapeCharacter), EscapeCharacter);
                    _escapeCharacter = cNewValue;
                    RaisePropertyChanged(nameof(EscapeCharacter));
                    NotifyAfterChange(nameof(EscapeCharacter), EscapeCharacter);
                }
            }
        }

        [XmlIgnore]
        public char FieldOpenChar
        {
            get { return _fieldOpen; }
        }

        [XmlIgnore]
        public char FieldCloseChar
        {
            get { return _fieldClose; }
        }

        [XmlIgnore]
        public char FieldSeparateChar
        {
            get { return _fieldSeparate; }
        }

        [XmlIgnore]
        public char EscapeCharacterChar
        {
            get { return _escapeCharacter; }
        }

        /// <summary>
        /// Null or empty input gives the zero char. Otherwise the trimmed text is matched
        /// case-insensitively against none/cr/nl/tab/space; if none match, its first char is used.
        /// If trimming leaves nothing (all whitespace), the first char of the untrimmed input is
        /// kept, so " " gives ' ' and a lone "\t" gives '\t'. Example: "  ;x" gives ';'.
        /// </summary>
        public static char DecodeChar(string strValue)
        {
            if (string.IsNullOrEmpty(strValue))
            {
                return (char)0;
            }
            string strTrimmed = strValue.Trim();
            switch (strTrimmed.ToLower())
            {
                case "none": return (char)0;
                case "cr": return '\r';
                case "nl": return '\n';
                case "tab": return '\t';
                case "space": return ' ';
            }
            return strTrimmed.Length > 0 ? strTrimmed[0] : strValue[0];
        }

        /// <summary>
        /// Inverse of DecodeChar. Every char round-trips: zero becomes "" and decodes back to zero,
        /// the four named chars become tokens that decode back to themselves, and any other char
        /// becomes a one-char string that decodes to itself.
        /// </summary>
        public static string EncodeChar(char cValue)
        {
            if (cValue == 0)
            {
                return string.Empty;
            }
            switch (cValue)
            {
                case '\r': return "CR";
                case '\n': return "NL";
                case '\t': return "Tab";
                case ' ': return "Space";
                default: return cValue.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// True only for a non-null set whose separator is not the zero char; open, close and
        /// escape may all be zero.
        /// </summary>
        public static bool IsMinimum(DelimeterSet taCheck)
        {
            if (taCheck == null) return false;
            return taCheck.FieldSeparate != char.MinValue;
        }

        /// <summary>
        /// Each assignment decodes to the zero char, so notifications are raised only for fields
        /// that were not already zero.
        /// </summary>
        public void Clear()
        {
            FieldOpen = string.Empty;
            FieldClose = string.Empty;
            FieldSeparate = string.Empty;
            EscapeCharacter = string.Empty;
        }
    }
}
