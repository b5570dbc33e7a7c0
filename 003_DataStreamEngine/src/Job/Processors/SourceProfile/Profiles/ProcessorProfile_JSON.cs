using System;



using System.Text;



using DataApp.Shared.Engine.Exchange.Source.Interface;

using DataApp.Shared.Engine.Exchange.Source.Common;

using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;

using DataApp.Shared.Engine.Exchange.Source.Descriptor;



using DataStream.Engine.Job.Constant;

using DataStream.Engine.Job.Processors.SourceProfile.Shared;

using DataStream.Engine.Job.Rules.SourceProfile.Profiles;



using WelmeLio.Core.Text.Extensions;

using WelmeLio.Core.IO.Helper;



namespace DataStream.Engine.Job.Processors.SourceProfile.Profiles
{
    /// <summary>
    /// Profile for JSON sources. A file is claimed only when its type is JSON and its path fits the
    /// file-name filter. Its descriptors carry the container path and element name that pick the
    /// records.
    /// </summary>
    public class ProcessorProfile_JSON :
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
        /// Data Container Path Identifier
        /// </summary>
        private readonly string _containerPath;

        /// <summary>
        /// Data Element Name Identifier
        /// </summary>
        private readonly string _elementName;
        #endregion


        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorProfile_JSON"/> class.
        /// </summary>
        public ProcessorProfile_JSON(RuleProfile_JSON ruleCopy) :
            base(ruleCopy)
        {
            // The rule values are read once, at construction. Reassigning a rule property
            // afterwards has no effect on this profile.
            _fileNameFilter = ruleCopy.TextFile.FileNameFilter;
            _fileEncoding = ruleCopy.TextFile.Encoding;

            // Container path and element name are forwarded as given, including null.
            _containerPath = ruleCopy.ContainerPath;
            _elementName = ruleCopy.ElementName;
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
            // The type test and the filter must both hold. The filter sees the path as returned by
            // RemoveCompressedExtension.
            return (fileType == SourceType.JSON)
                && (CompressionHelper.RemoveCompressedExtension(fullPath).IsWildcardMatch(_fileNameFilter));
        }

        /// <summary>
        /// Creates the source descriptor.
        /// </summary>
        /// <param name="processorContext">The processor context.</param>
        /// <param name="containerDescriptor">The container descriptor.</param>
        /// <param name="strLocation">The location path.</param>
        /// <param name="strName">The object name.</param>
        /// <returns>
        /// A source descriptor for a location/file.
        /// </returns>
        public override ISourceDescriptor CreateDescriptor(
            ProcessorContext processorContext, ISourceContainerDescriptor containerDescriptor, string strLocation, string strName)
        {
            // A container of another descriptor type becomes null here and is passed on. The
            // instance is created on the first call for this profile and store and then reused by
            // every later descriptor.
            var sourceContainer = containerDescriptor as BaseSourceContainerDescriptor;

            // CREATE AND CACHE
            var iSourceInstance = 
                processorContext.Store.GetValue<ProcessorProfile_JSON, JSONSourceInstance>(this, "JSONSourceInstance", () =>
                    new JSONSourceInstance()
                    {
                        // ROUTE FILE NAME PATTERN TO THIS PROFILE
                        ProfileID = this.ID,

                        // SET THE FILE ENCODING
                        Encoding = _fileEncoding,

                        // SET THE TABLE PATH
                        ContainerPath = _containerPath,
                        ElementName = _elementName
                    });

            // RETURN THE SOURCE DESCRIPTOR
            return new JSONSourceDescriptor(sourceContainer, iSourceInstance, strLocation, strName);
        }
        #endregion
    }
}
