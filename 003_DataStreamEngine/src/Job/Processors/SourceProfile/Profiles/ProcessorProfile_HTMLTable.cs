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
    /// Profile for HTML sources. A file is claimed only when its type is HTML and its path fits the
    /// file-name filter. The descriptors it builds carry the table-selection and header settings
    /// taken from the rule.
    /// </summary>
    public class ProcessorProfile_HTMLTable :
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
        /// HTML Element Index
        /// </summary>
        private readonly int? _elementIndex;

        /// <summary>
        /// HTML Element Attribute Name
        /// </summary>
        private readonly string _attributeName;

        /// <summary>
        /// HTML Element Attribute Value
        /// </summary>
        private readonly string _attributeValue;

        /// <summary>
        /// is first row really a header
        /// </summary>
        private readonly bool _bFirstRowIsHeader;
        #endregion


        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorProfile_HTMLTable"/> class.
        /// </summary>
        public ProcessorProfile_HTMLTable(RuleProfile_HTMLTable ruleCopy) :
            base(ruleCopy)
        {
            // The rule values are read once, here. Reassigning a rule property later does not
            // reach this profile.
            _fileNameFilter = ruleCopy.TextFile.FileNameFilter;
            _fileEncoding = ruleCopy.TextFile.Encoding;

            // HTML DOCUMENT PROCESSING
            _elementIndex = ruleCopy.ElementIndex;
            // A null element index, attribute name or value is stored as is and handed unchanged
            // to the source instance.
            _attributeName = ruleCopy.AttributeName;
            _attributeValue = ruleCopy.AttributeValue;

            // TRANSLATION PERSPECTIVE
            _bFirstRowIsHeader = ruleCopy.FirstRowIsHeader;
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
            // Both tests must pass. The filter is tried against the path after
            // RemoveCompressedExtension, so one pattern serves a file and its compressed form.
            return (fileType == SourceType.HTML)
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
            // The as cast gives null for a container that is not a BaseSourceContainerDescriptor,
            // and that null goes into the descriptor. The source instance is cached in the store
            // under this profile and a fixed key. Every descriptor this profile makes with that
            // store shares one instance.
            var sourceContainer = containerDescriptor as BaseSourceContainerDescriptor;

            // CREATE AND CACHE
            var iSourceInstance = 
                processorContext.Store.GetValue<ProcessorProfile_HTMLTable, HTMLSourceInstance>(this, "HTMLSourceInstance", () =>
                    new HTMLSourceInstance()
            {
                // ROUTE FILE NAME PATTERN TO THIS PROFILE
                ProfileID = this.ID,

                // SET THE FILE ENCODING
                Encoding = _fileEncoding,

                // HTML DOCUMENT PROCESSING
                ElementIndex = _elementIndex,
                AttributeName = _attributeName,
                AttributeValue = _attributeValue,

                // SET THE READ FROM THE MEMBER RULE
                HasHeader = _bFirstRowIsHeader
            });

            // RETURN THE SOURCE DESCRIPTOR
            return new HTMLSourceDescriptor(sourceContainer, iSourceInstance, strLocation, strName);
        }
        #endregion
    }
}
