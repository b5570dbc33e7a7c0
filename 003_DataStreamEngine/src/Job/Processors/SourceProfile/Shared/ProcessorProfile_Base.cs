using System;







using DataApp.Shared.Engine.Exchange.Source.Interface;



using DataStream.Engine.Job.Constant;

using DataStream.Engine.Job.Processors;

using DataStream.Engine.Job.Processors.Interface;

using DataStream.Engine.Job.Rules.SourceProfile.Shared;



using WelmeLio.Core.IO.Helper;

using WelmeLio.Core.Text.Extensions;



namespace DataStream.Engine.Job.Processors.SourceProfile.Shared
{
    /// <summary>
    /// Common base of the source profiles. It holds the container ID from the rule and leaves
    /// matching and descriptor creation to each profile type.
    /// </summary>
    public abstract class ProcessorProfile_Base :
        JobProcessor_Base,
        ISourceProfile
    {
        #region Class Level Declarations . . .
        /// <summary>
        /// The container ID
        /// </summary>
        private readonly Guid _containerID;
        #endregion


        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorProfile_Base"/> class.
        /// </summary>
        protected ProcessorProfile_Base(RuleProfile_Base ruleCopy) :
            base(ruleCopy)
        {
            // Captured at construction, so the profile keeps this ID even if the rule's container
            // changes later.
            _containerID = ruleCopy.ContainerID;
        }
        #endregion


        #region ISourceProfile Properties/Methods . . .
        /// <summary>
        /// Gets the container ID.
        /// </summary>
        /// <value>The container ID.</value>
        public Guid ContainerID
        {
            get { return _containerID; }
        }



        /// <summary>
        /// Determines whether the file is a match.
        /// </summary>
        /// <param name="fullPath">The full path.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <returns>true is there is a match</returns>
        public abstract bool IsMatch(string fullPath, SourceType fileType);


        /// <summary>
        /// Creates the source descriptor.
        /// </summary>
        /// <param name="processorContext">The processor context.</param>
        /// <param name="containerDescriptor">The container descriptor.</param>
        /// <param name="strLocation">The location path.</param>
        ///  <param name="strName">The object name.</param>
        /// <returns>A source descriptor for a location/file.</returns>
        public abstract ISourceDescriptor CreateDescriptor(
            ProcessorContext processorContext, ISourceContainerDescriptor containerDescriptor, string strLocation, string strName);
        #endregion
    }


    /// <summary>
    /// Represents an individual item in the source profile rule table markers container.
    /// </summary>
    public class TableMarkerProc
    {
        #region Class Level Declarations . . .
        /// <summary>
        /// The table marker
        /// </summary>
        private readonly string _tableName;

        /// <summary>
        /// The name compare type flag
        /// </summary>
        private readonly TableMarker.NameCompareType _tableType;

        /// <summary>
        /// The invert flag
        /// </summary>
        private readonly bool _bInvert;

        /// <summary>
        /// The match case flag
        /// </summary>
        private readonly bool _bMatchCase;

        /// <summary>
        /// The ignore accents flag
        /// </summary>
        private readonly bool _bIgnoreAccents;

        /// <summary>
        /// The expand
        /// </summary>
        private System.Text.RegularExpressions.Regex _reExpand;
        #endregion


        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="TableMarkerProc"/> class.
        /// </summary>
        /// <param name="ruleCopy">The rule copy.</param>
        internal TableMarkerProc(TableMarker ruleCopy)
        {
            _tableName = ruleCopy.TableName;
            _tableType = ruleCopy.TableType;

            _bInvert = ruleCopy.Invert;
            _bMatchCase = ruleCopy.MatchCase;
            _bIgnoreAccents = ruleCopy.IgnoreAccents;

            // CHECK IF IGNORE ACCENTS
            if (_bIgnoreAccents)
            {
                // Accents are stripped before Initialize, so Contain and regular-expression
                // patterns are built from the unaccented text. IsMatch compares against names
                // stripped the same way.
                _tableName = WelmeLio.Core.Text.Common.DiacriticsHelper.RemoveDiacritics(_tableName);
            }

            // INITIALIZE RESPONSE
            _tableName = Initialize(_tableName);
        }
        #endregion


        #region Support Functions . . .
        /// <summary>
        /// Determines if there is a match.
        /// </summary>
        /// <param name="tableName">The name of the table.</param>
        /// <returns>
        ///   <c>true</c> if this instance is match; otherwise, <c>false</c>.
        /// </returns>
        public bool IsMatch(string tableName)
        {
            // VALIDATE THE FIELD
            if (tableName == null) return false;

            // INITIALIZE RESPONSE
            bool bMatch = false;

            var srcCheck = tableName;

            // CHECK IF IGNORE ACCENTS
            if (_bIgnoreAccents)
            {
                // Without this step, an accented table name would never match the unaccented
                // pattern built in the constructor.
                srcCheck = WelmeLio.Core.Text.Common.DiacriticsHelper.RemoveDiacritics(srcCheck);
            }

            // CHECK THE FIELD CHARACTERS AGAINST PATTERN TYPE ...
            switch (this._tableType)
            {
                // Comparisons use the current culture, and MatchCase selects a case-sensitive
                // comparison. A blank TableName became empty in Initialize, and every name starts
                // and ends with the empty string, so Start_With and End_With then match all names.
                case TableMarker.NameCompareType.Start_With:
                    bMatch = srcCheck.StartsWith(_tableName, _bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
                    break;

                case TableMarker.NameCompareType.End_With:
                    bMatch = srcCheck.EndsWith(_tableName, _bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
                    break;

                // With an empty pattern, only an empty name is equal.
                case TableMarker.NameCompareType.Equal:
                    bMatch = srcCheck.Equals(_tableName, _bMatchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase);
                    break;

                // Contain can share the wildcard path because Initialize wrapped its pattern in
                // asterisks. The flag passed means "ignore case", hence the negation.
                case TableMarker.NameCompareType.Contain:
                case TableMarker.NameCompareType.Match_WildCard:
                    bMatch = srcCheck.IsWildcardMatch(_tableName, !_bMatchCase);
                    break;

                // If the pattern was blank or failed to compile, _reExpand stays null. The marker
                // then reports no match, or a match when Invert is set.
                case TableMarker.NameCompareType.Match_Regular_Expression:
                    // EXECUTE THE RE EXPAND
                    if (_reExpand != null)
                    {
                        bMatch = _reExpand.IsMatch(srcCheck);
                    }
                    break;
            }

            // CHECK IF VALUE SHOULD BE REMOVED
            if (!_bInvert) return bMatch;

            // REVERSE THE FLAG
            return !bMatch;
        }


        /// <summary>
        /// Initializes the specified value compare.
        /// </summary>
        /// <param name="valueCompare">The value compare.</param>
        /// <returns>The prepared value.</returns>
        private string Initialize(string valueCompare)
        {
            // VALIDATE THE FIELD
            if (string.IsNullOrWhiteSpace(valueCompare)) return string.Empty;

            // PREPARE THE COMPARE
            switch (this._tableType)
            {
                // Runs of whitespace become asterisks and asterisks at the ends are trimmed before
                // new ones are added. For example, " order  items " becomes "*order*items*", so
                // the words must appear in that order.
                case TableMarker.NameCompareType.Contain:
                    valueCompare = System.Text.RegularExpressions.Regex.Replace(valueCompare, @"\s+", "*").Trim(new char[] { '*' });
                    valueCompare = "*" + valueCompare + "*";
                    break;

                case TableMarker.NameCompareType.Match_Regular_Expression:
                    // INITIALIZE RESPONSE
                    try
                    {
                        // Singleline lets "." cross line breaks, and Multiline lets ^ and $ anchor
                        // at each line. Compiled costs time once here in exchange for faster
                        // matching across many table names.
                        var reOptions = System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline;
                        if (!_bMatchCase)
                        {
                            // Case-insensitivity follows MatchCase, just as it does for the string
                            // comparisons.
                            reOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
                        }

                        // COMPILE THE RE
                        _reExpand = new System.Text.RegularExpressions.Regex(valueCompare, reOptions);
                    }
                    catch
                    { }
                    break;
            }

            // RETURN THE PREPARED VALUE
            return valueCompare;
        }
        #endregion
    }

}
