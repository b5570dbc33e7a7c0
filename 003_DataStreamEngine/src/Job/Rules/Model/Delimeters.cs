/*
 * Holds the four single-character tokens of a delimited text layout (field open, field close,
 * field separator and escape) as raw chars, while showing them to callers as readable strings.
 * Each string property decodes its input with DecodeChar and compares the result with the stored
 * char. Only on a real change does it call the NotifyBeforeChange hook with the old encoded value,
 * store the char and raise a property-changed event. EncodeChar and DecodeChar map char 0 to an
 * empty string and CR, NL, Tab and Space to names, so "Tab" and a literal tab character set the
 * same value. ToTokenSet and the DelimeterSet constructor convert to and from the plain token set.
 */
using System;
using System.Globalization;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using WelmeLio.Core.Common;
using WelmeLio.Core.TextTable.Shared;
using DataStream.Engine.Job.Helper;

namespace DataStream.Engine.Job.Rules.Model
{
    public abstract class Delimeters : NotificationObject
    {
        internal Delimeters()
            : this(DelimeterSet.CreateCSV())
        {

        }

        /// <summary>
        /// Copies the raw chars straight into the fields, so no hooks or change events fire while
        /// the copy is built.
        /// </summary>
        internal Delimeters(Delimeters delimetersCopy)
        {
            _fieldOpen = delimetersCopy._fieldOpen;
            _fieldClose = delimetersCopy._fieldClose;
            _fieldSeparate = delimetersCopy._fieldSeparate;
            _characterEscape = delimetersCopy._characterEscape;
        }

        internal Delimeters(DelimeterSet tokenSet)
        {
            _fieldOpen = tokenSet.FieldOpen;
            _fieldClose = tokenSet.FieldClose;
            _fieldSeparate = tokenSet.FieldSeparate;
            _characterEscape = tokenSet.EscapeCharacter;
        }

        #region Private Fields

        /// <summary>
        /// Char 0 is the empty token: it encodes to an empty string, and null, empty and "none" all
        /// decode to it.
        /// </summary>
        private char _fieldOpen;
        private char _fieldClose;
        private char _fieldSeparate;
        private char _characterEscape;

        #endregion

        #region Public Properties

        public string FieldOpen
        {
            get => EncodeChar( _fieldOpen );
            set
            {
                char newValue = DecodeChar( value );

                if ( newValue != _fieldOpen )
                {
                    // The getter runs before the field is overwritten, so the hook receives the
                    // old encoded token, for example "Tab" rather than char 9.
                    NotifyBeforeChange( "FieldOpen", FieldOpen );
                    _fieldOpen = newValue;
                    RaisePropertyChanged( "FieldOpen" );
                }
            }
        }

        public string FieldClose
        {
            get => EncodeChar( _fieldClose );
            set
            {
                char newValue = DecodeChar( value );

                if ( newValue != _fieldClose )
                {
                    NotifyBeforeChange( "FieldClose", FieldClose );
                    _fieldClose = newValue;
                    RaisePropertyChanged( "FieldClose" );
                }
            }
        }

        public string FieldSeparate
        {
            get => EncodeChar( _fieldSeparate );
            set
            {
                char newValue = DecodeChar( value );

                if ( newValue != _fieldSeparate )
                {
                    NotifyBeforeChange( "FieldSeparate", FieldSeparate );
                    _fieldSeparate = newValue;
                    RaisePropertyChanged( "FieldSeparate" );
                }
            }
        }

        public string EscapeCharacter
        {
            get => EncodeChar( _characterEscape );
            set
            {
                char newValue = DecodeChar( value );

                if ( newValue != _characterEscape )
                {
                    NotifyBeforeChange( "EscapeCharacter", EscapeCharacter );
                    _characterEscape = newValue;
                    RaisePropertyChanged( "EscapeCharacter" );
                }
            }
        }
        #endregion

        #region Public Members

        public DelimeterSet ToTokenSet()
        {
            return new DelimeterSet
            {
                FieldOpen = _fieldOpen,
                FieldClose = _fieldClose,
                FieldSeparate = _fieldSeparate,
                EscapeCharacter = _characterEscape
            };
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Keywords are matched after trimming and lower-casing, so " TAB " yields char 9. Any
        /// other text keeps the first character of the untrimmed string, so ";;" gives ';' and " x"
        /// gives a space.
        /// </summary>
        public static char DecodeChar(string strValue)
        {
            if ( string.IsNullOrEmpty( strValue ) )
                return (char)0;

            switch ( strValue.Trim().ToLower() )
            {
                case "none":
                    return (char)0;
                case "cr":
                    return (char)13;
                case "nl":
                    return (char)10;
                case "tab":
                    return (char)9;
                case "space":
                    return (char)32;
                default:
                    return strValue[0];
            } 
        }

        /// <summary>
        /// Reverse of DecodeChar: the four named chars come back as names that DecodeChar accepts,
        /// so encoded values decode back to the same char, for example char 9 gives "Tab", which
        /// gives char 9 again.
        /// </summary>
        public static string EncodeChar(char cValue)
        {
            if ( cValue == (char)0 )
                return String.Empty;

            switch ( cValue )
            {
                case (char)13:
                    return "CR";
                case (char)10:
                    return "NL";
                case (char)9:
                    return "Tab";
                case (char)32:
                    return "Space";
            }

            return cValue.ToString( CultureInfo.InvariantCulture );
        }

        #endregion
        
        /// <summary>
        /// Passes only a non-null set that has a field separator; open, close and escape may all be
        /// char 0.
        /// </summary>
        public static bool IsMinimum(DelimeterSet taCheck)
        {
            if ( taCheck == null )
                return false;

            return taCheck.FieldSeparate != (char)0;
        }

        /// <summary>
        /// Runs through the setters, so each token not already char 0 raises its own notifications.
        /// </summary>
        public void Clear()
        {
            FieldOpen = string.Empty;
            FieldClose = string.Empty;
            FieldSeparate = string.Empty;
            EscapeCharacter = string.Empty;
        }

        protected virtual void NotifyBeforeChange(string propertyName, object oldValue)
        {

        }

        protected virtual void NotifyAfterChange(string propertyName, object newValue)
        {

        }
    }
}
