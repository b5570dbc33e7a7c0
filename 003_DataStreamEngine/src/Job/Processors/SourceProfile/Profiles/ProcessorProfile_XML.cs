/*
 * Profile for XML sources. It accepts only sources typed as XML whose name, after
 * compressed-extension handling, fits the configured wildcard filter. For each accepted source it
 * builds an XMLSourceDescriptor carrying an XMLSourceInstance with the encoding, container path
 * and element name.
 */
using DataApp.Shared.Engine.Exchange.Source.Common;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Processors.SourceProfile.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.TextFile;

namespace DataStream.Engine.Job.Processors.SourceProfile.Profiles
{
    public class ProcessorProfile_XML : ProcessorProfile_Base
    {
        #region Parameters
        private readonly string _fileNameFilter;
        /// <summary>
        /// Nullable, and passed as-is to the instance profile.
        /// </summary>
        private readonly TextFileEncoding.EncodingSupported? _fileEncoding;
        private readonly string _containerPath;
        private readonly string _elementName;
        #endregion

        public ProcessorProfile_XML(RuleProfile_XML ruleCopy)
            : base(ruleCopy)
        {
            _fileNameFilter = ruleCopy.TextFile.FileNameFilter;
            _fileEncoding = ruleCopy.TextFile.Encoding;
            _containerPath = ruleCopy.ContainerPath;
            _elementName = ruleCopy.ElementName;
        }

        public override bool IsMatch(string fullPath, SourceType fileType)
        {
            // The type check comes first, so a name that fits the filter is still rejected unless
            // the caller typed it as XML.
            if (fileType != SourceType.XML)
                return false;

            // The filter is matched against what CompressionHelper.RemoveCompressedExtension
            // returns, not against the raw path.
            string fileName = WelmeLio.Core.IO.Helper.CompressionHelper.RemoveCompressedExtension(fullPath);
            return fileName.IsWildcardMatch(_fileNameFilter, true);
        }

        public override ISourceDescriptor CreateDescriptor(
            ProcessorContext processorContext, 
            ISourceContainerDescriptor containerDescriptor,
            string strLocation, string strName)
        {
            // The `as` cast gives null for any container descriptor not derived from
            // BaseSourceContainerDescriptor, and that null is passed into the new descriptor.
            var sourceContainer = containerDescriptor as BaseSourceContainerDescriptor;
            // Looked up in Store under this profile and the fixed key XMLSourceInstance, with the
            // lambda as its factory. The key leaves out location and name.
            var instanceProfile = processorContext.Store.GetValue(this, $"{nameof(XMLSourceInstance)}", () => new XMLSourceInstance()
            {
                ProfileID = ID,
                Encoding = _fileEncoding,
                ContainerPath = _containerPath,
                ElementName = _elementName
            });

            return new DataApp.Shared.Engine.Exchange.Source.Descriptor.XMLSourceDescriptor(sourceContainer, instanceProfile, strLocation, strName);
        }
    }
}
