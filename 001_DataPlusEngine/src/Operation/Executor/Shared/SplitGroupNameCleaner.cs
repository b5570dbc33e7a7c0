/*
 * Reduces a string to a key by dropping characters that are invalid in file names and, depending
 * on the flags, punctuation and white space. It can also replace accented characters with plain
 * ones. Every CleanName call works in one StringBuilder owned by the instance and empties it
 * before returning, so calls on the same instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using WelmeLio.Core.Text.Common;

namespace DataPlus.Engine.Operation.Executor.Shared
{
    // used to condition the original data before sorting for column appearance and matches
    public class SplitGroupNameCleaner
    {
        /// <summary>
        /// White space is dropped by default, while punctuation and diacritics are kept unless
        /// their flags are set.
        /// </summary>
        private bool _ignoreWhiteSpace = true;
        private bool _ignorePunctuation;
        private bool _ignoreDiacritics;
        private readonly StringBuilder _keyBuffer = new StringBuilder();
    
       /// <summary>
       /// Built lazily on the first use of FileNameBadChars and then reused for the lifetime of the
       /// instance.
       /// </summary>
       private HashSet<char> _setBadChar;
        private readonly TextInfo _textInfo = CultureInfo.CurrentCulture.TextInfo;
        public bool IgnoreWhiteSpace
        {
            get => _ignoreWhiteSpace;
            set => _ignoreWhiteSpace = value;
        }

        public bool IgnorePunctuation
        {
            get => _ignorePunctuation;
            set => _ignorePunctuation = value;
        }

        public bool IgnoreDiacritics
        {
            get => _ignoreDiacritics;
            set => _ignoreDiacritics = value;
        }

        public HashSet<char> FileNameBadChars
        {
            get
            {
                if (_setBadChar == null)
                {
                    // Bad Characters for file names
                    _setBadChar = new HashSet<char>(Path.GetInvalidFileNameChars());
                    
                    // additional bad chars that are not captured by the framework
                    _setBadChar.UnionWith(@"\/:*?<>|");
                }
                return _setBadChar;
            }
        }
        
        public string CleanName(string value)
        {
            // Both null and empty input return an empty string, never null.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            int length = value.Length;
            int index = 0;
            for (; index < length; index++)
            {
                char chr = value[index];
                // The file-name check runs first, so a bad character is removed regardless of the
                // punctuation and white space flags.
                if (FileNameBadChars.Contains(chr))
                {
                    // ignore and remove characters that cant be used in file or directory names
                    chr = '\0';
                }
                else
                {
                    
                    if (_ignorePunctuation && char.IsPunctuation(chr))
                    {
                        chr = '\0';
                    }
                    if (_ignoreWhiteSpace && char.IsWhiteSpace(chr))
                    {
                        chr = '\0';
                    }
                } 
                // The '\0' character marks a dropped character, so a real NUL in the input is
                // dropped as well. Example with IgnoreWhiteSpace on and IgnorePunctuation off: "a
                // b:c.d" becomes "abc.d"; the space is removed by the flag, the colon as a
                // file-name character, and the dot is kept.
                if (chr != '\0')
                {
                    if (_ignoreDiacritics)
                    {
                        // Diacritic removal is applied one character at a time, after all
                        // filtering has been done.
                        _keyBuffer.Append( DiacriticsHelper.ToNonDiacritic(chr));
                    }
                    else
                    {
                        _keyBuffer.Append(chr);
                    }
                }
            }
            
            var result = _keyBuffer.ToString();
            // Emptying the shared buffer after reading its contents leaves it ready for the next
            // call.
            _keyBuffer.Length= 0;
            return result;
        }
    }
}
