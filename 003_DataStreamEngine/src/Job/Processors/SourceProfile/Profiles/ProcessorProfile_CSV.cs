using System;


using System.IO;


using System.Text;



using DataApp.Shared.Engine.Exchange.Source.Interface;

using DataApp.Shared.Engine.Exchange.Source.Common;

using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;

using DataApp.Shared.Engine.Exchange.Source.Descriptor;

using DataApp.Shared.Engine.FormatList;



using DataStream.Engine.Job.Constant;

using DataStream.Engine.Job.Processors.SourceProfile.Shared;

using DataStream.Engine.Job.Rules.SourceProfile.Profiles;






using WelmeLio.Core.Text.Extensions;

using WelmeLio.Core.IO.Helper;



namespace DataStream.Engine.Job.Processors.SourceProfile.Profiles
{
    /// <summary>
    /// Source profile for delimited text files. When a resolver is supplied, a data profile found
    /// for a file's extension overrides the header flag and the delimiters. All other settings
    /// always come from this rule.
    /// </summary>
    public class ProcessorProfile_CSV :
        ProcessorProfile_Base
    {
        #region Class Level Declarations . . .
        /// <summary>
        /// File Name Expression
        /// </summary>
        private readonly string _fileNameFilter;

        /// <summary>
        /// The file encoding
        /// </summary>
        private readonly WelmeLio.Core.Text.TextFile.TextFileEncoding.EncodingSupported? _fileEncoding;

        /// <summary>
        /// The automatic open close enabled
        /// </summary>
        private readonly bool _autoDetectEnabled;

        /// <summary>
        /// The automatic detect use profile open close
        /// </summary>
        private readonly bool _autoDetectUseProfileOpenClose;

        /// <summary>
        /// The automatic detect use profile escape
        /// </summary>
        private readonly bool _autoDetectUseProfileEscape;

        /// <summary>
        /// The delimiters
        /// </summary>
        private readonly WelmeLio.Core.TextTable.Shared.DelimeterSet _delimiters;

        /// <summary>
        /// The number of lines to skip
        /// </summary>
        private readonly int _linesToSkip;

        /// <summary>
        /// is first row really a header
        /// </summary>
        private readonly bool _bHasHeader;

        /// <summary>
        /// The maximum cell character size
        /// </summary>
        private readonly int _maxCellSize;

        /// <summary>
        /// The resolve profile function
        /// </summary>
        private readonly Func<string, DataProfile> _funcResolveProfile;
        #endregion


        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorProfile_CSV"/> class.
        /// </summary>
        /// <param name="ruleCopy">The rule.</param>
        /// <param name="funcResolveProfile">The function to resolve a file profile.</param>
        public ProcessorProfile_CSV(RuleProfile_CSV ruleCopy, Func<string, DataProfile> funcResolveProfile) :
            base(ruleCopy)
        {
            _fileNameFilter = ruleCopy.TextFile.FileNameFilter;
            // Null means no encoding is set, and it is passed to every instance unchanged.
            _fileEncoding = ruleCopy.TextFile.Encoding;

            _autoDetectEnabled = ruleCopy.AutoDetectEnabled;
            _autoDetectUseProfileOpenClose = ruleCopy.AutoDetectUseProfileOpenClose;
            _autoDetectUseProfileEscape = ruleCopy.AutoDetectUseProfileEscape;

            // The rule's delimiters are converted once here. They are used only by the default
            // instance, because per-extension instances build their own set from the data profile.
            _delimiters = ruleCopy.Delimeters.ToTokenSet();
            _linesToSkip = ruleCopy.Delimeters.LinesToSkip;
            // This header flag applies only to the default instance. A resolved data profile's
            // FirstRowHeader takes precedence.
            _bHasHeader = ruleCopy.Delimeters.FirstRowIsHeader;

            _maxCellSize = WelmeLio.Core.Text.Constant.ParserConstants.ToMaxCellSizeChars(ruleCopy.Delimeters.MaxCellSize);

            // The resolver may be null. In that case every file uses the single default instance.
            _funcResolveProfile = funcResolveProfile;
        }
        #endregion


        #region ISourceProfile Properties/Methods . . .
        /// <summary>
        /// Determines whether the file is a match.
        /// </summary>
        /// <param name="fullPath">The full path.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <returns>true is there is a match</returns>
        public override bool IsMatch(string fullPath, SourceType fileType)
        {
            // Only Text sources can match, so HTML, XML, JSON, table and view sources never reach
            // this profile. The filter is tested against the name after the compression helper has
            // processed it.
            return (fileType == SourceType.Text)
                && (CompressionHelper.RemoveCompressedExtension(fullPath).IsWildcardMatch(_fileNameFilter));
        }

        /// <summary>
        /// Creates the source descriptor.
        /// </summary>
        /// <param name="processorContext">The processor context.</param>
        /// <param name="containerDescriptor">The container descriptor.</param>
        /// <param name="strLocation">The location path.</param>
        /// <param name="strName">The object name.</param>
        /// <returns>A source descriptor for a location/file.</returns>
        public override ISourceDescriptor CreateDescriptor(
            ProcessorContext processorContext, ISourceContainerDescriptor containerDescriptor, string strLocation, string strName)
        {
            // This becomes null for container types not derived from
            // BaseSourceContainerDescriptor, and it is passed to the descriptor as is.
            var sourceContainer = containerDescriptor as BaseSourceContainerDescriptor;

            // INITIALIZE RESPONSE
            CSVSourceInstance iSourceInstance = null;

            // RESOLVE THE SOURCE PROFILE BY FILE EXTENSION
            if (_funcResolveProfile != null)
            {
                // GET THE FILE EXTENSION
                string strExtension = Path.GetExtension(strName).TrimStart(new char[] { '.' }).ToLower();
                // The extension is lower-cased without its dot. For example, "Data.CSV" gives
                // "csv" and the key "CSVSourceInstance_csv", so extensions differing only in case
                // share one instance.
                string mapKey = "CSVSourceInstance_" + strExtension;

                // CHECK IF IN STORE
                iSourceInstance = processorContext.Store.GetValue<ProcessorProfile_CSV, CSVSourceInstance>(this, mapKey);
                // The resolver is called only when nothing is cached yet for this extension.
                if (iSourceInstance == null)
                {
                    // ACCESS THE OWNING RULE
                    DataProfile dataProfile = _funcResolveProfile(strExtension);
                    // If no profile exists for the extension, nothing is cached under its key. The
                    // resolver is then asked again for each later file with that extension, and
                    // the default instance under the fixed key "CSVSourceInstance" is used
                    // instead.
                    if (dataProfile != null)
                    {
                        // CREATE AND CACHE
                        iSourceInstance = 
                            processorContext.Store.GetValue<ProcessorProfile_CSV, CSVSourceInstance>(this, mapKey, () =>
                                new CSVSourceInstance()
                                {
                                        // ROUTE FILE NAME PATTERN TO THIS PROFILE
                                        ProfileID = this.ID,

                                        // SET THE FILE ENCODING
                                        Encoding = _fileEncoding,

                                        // SET THE AUTOMATIC
                                        AutoDetectEnabled = _autoDetectEnabled,
                                        AutoDetectUseProfileOpenClose = _autoDetectUseProfileOpenClose,
                                        AutoDetectUseProfileEscape = _autoDetectUseProfileEscape,

                                        // SET THE READ FROM THE MEMBER RULE
                                        LinesToSkip = _linesToSkip,
                                        HasHeader = dataProfile.FirstRowHeader,
                                        MaxCellSize = _maxCellSize,

                                        // SET THE DELIMITERS
                                        Tokens = new WelmeLio.Core.TextTable.Shared.DelimeterSet()
                                        {
                                            FieldOpenString = dataProfile.FieldOpen,
                                            FieldCloseString = dataProfile.FieldClose,
                                            FieldSeparateString = dataProfile.FieldSeparate,
                                            EscapeCharacterString = dataProfile.EscapeCharacter
                                        }
                                });
                    }
                }
            }

            // CHECK IF NO PROFILE
            if (iSourceInstance == null)
            {
                // CREATE AND CACHE
                iSourceInstance =
                    processorContext.Store.GetValue<ProcessorProfile_CSV, CSVSourceInstance>(this, "CSVSourceInstance", () =>
                            new CSVSourceInstance()
                            {
                                // ROUTE FILE NAME PATTERN TO THIS PROFILE
                                ProfileID = this.ID,

                                // SET THE FILE ENCODING
                                Encoding = _fileEncoding,

                                // SET THE AUTOMATIC
                                AutoDetectEnabled = _autoDetectEnabled,
                                AutoDetectUseProfileOpenClose = _autoDetectUseProfileOpenClose,
                                AutoDetectUseProfileEscape = _autoDetectUseProfileEscape,

                                // SET THE READ FROM THE MEMBER RULE
                                LinesToSkip = _linesToSkip,
                                HasHeader = _bHasHeader,
                                MaxCellSize = _maxCellSize,

                                // SET THE DELIMITERS
                                Tokens = _delimiters
                            });
            }


            // RETURN THE SOURCE DESCRIPTOR
            return new CSVSourceDescriptor(sourceContainer, iSourceInstance, strLocation, strName);
        }
        #endregion
    }
}
