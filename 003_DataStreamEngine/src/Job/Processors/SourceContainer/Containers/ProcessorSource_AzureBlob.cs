/*
 * Lists the blobs in one blob storage container under an optional directory prefix and offers each
 * one to a source profile. Each blob gets a path relative to the directory and a source type from
 * its name's extension. Blobs the profile accepts become source descriptors, and all of them share
 * one container descriptor made per call. The method is an iterator, so listing starts only when
 * the caller enumerates.
 */
using Azure.Storage.Blobs;
using DataApp.Shared.Engine.Exchange.Source.Common;
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using System.Collections.Generic;
using System.IO;
using RS_MIMETypeHelper =  WelmeLio.Core.WEB.Common.MIMETypes.MIMETypeHelper;
using WelmeLio.Core.WEB.Extensions;

namespace DataStream.Engine.Job.Processors.SourceContainer.Containers
{
    public class ProcessorSource_AzureBlob : ProcessorSource_Base
    {
        #region Fields
        private string _connectionString;
        private string _containerName;
        private string _directoryPath;
        /// <summary>
        /// Both separator characters are trimmed, so settings written with either slash or
        /// backslash give the same prefix and relative paths.
        /// </summary>
        private readonly char[] _pathTrim = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        #endregion

        public ProcessorSource_AzureBlob(RuleSource_AzureBlob ruleCopy) : base(ruleCopy)
        {
            _connectionString = ruleCopy.ConnectionString;
            _containerName = ruleCopy.ContainerName;
            _directoryPath = ruleCopy.DirectoryPath;
        }

        public string ConnectionString => _connectionString;
        public string ContainerName => _containerName;
        public string DirectoryPath => _directoryPath;

        public override IEnumerable<ISourceDescriptor> ResolveSources(ProcessorContext processorContext, ISourceProfile processorProfile)
        {
            ISourceContainerDescriptor containerDescriptor = CreateDescriptor(processorContext);

            BlobContainerClient serviceClient = new BlobContainerClient(_connectionString, _containerName);

            // A null or empty directory is passed as the prefix unchanged. Otherwise trailing
            // separators are replaced by one slash, so data/in\ and data/in both give the prefix
            // data/in/.
            foreach (var metaData in serviceClient.GetBlobs(prefix: string.IsNullOrEmpty(_directoryPath) ? _directoryPath : _directoryPath.TrimEnd(_pathTrim) + "/"))
            {
                string strPath = MakeLocalPath(metaData.Name);
                SourceType fileType = GetFileType(metaData.Name);

                if (processorProfile.IsMatch(strPath, fileType))
                {
                    // A relative path sub/a.xml gives location sub and name a.xml, while a blob
                    // directly under the prefix gives an empty location.
                    string strLocation = Path.GetDirectoryName(strPath);
                    string strName = Path.GetFileName(strPath);

                    var descriptor = processorProfile
                        .CreateDescriptor(processorContext, containerDescriptor, strLocation, strName);
                    if (descriptor != null)
                        yield return descriptor;
                }
            }
        }

        public override ISourceContainerDescriptor CreateDescriptor(ProcessorContext processorContext)
        {
            return new AzureBlobSourceContainer()
            {
                ContainerID = this.ID,
                ConnectionString = _connectionString,
                ContainerName = _containerName,
                DirectoryPath = _directoryPath
            };
        }

        /// <summary>
        /// Cuts the directory's length from the front, then trims separators at both ends. With
        /// directory data/in, the blob data/in/a.xml becomes /a.xml and then a.xml.
        /// </summary>
        private string MakeLocalPath(string fullPath) 
        {
            return fullPath.Substring(_directoryPath.Length)
                .Trim(_pathTrim);
        }

        /// <summary>
        /// Falls back to Text when the extension has no MIME type or one reported as none of HTML,
        /// XML or JSON. HTML is tested first, so a type reporting both HTML and XML counts as HTML.
        /// </summary>
        private DataStream.Engine.Job.Constant.SourceType GetFileType(string fullPath)
        {
            string fileType = Path.GetExtension(fullPath);

            var fileFormat =  RS_MIMETypeHelper.FromFileExtension(fileType);
            if(fileFormat == null)
                return SourceType.Text;

            if(fileFormat.IsHTML())
                return SourceType.HTML;

            if(fileFormat.IsXML())
                return SourceType.XML;

            if(fileFormat.IsJSON())
                return SourceType.JSON;

            return SourceType.Text;
        }
    }
}
