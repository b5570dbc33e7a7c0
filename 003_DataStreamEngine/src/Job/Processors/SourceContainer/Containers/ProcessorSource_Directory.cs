/*
 * Walks a local directory, recursively if configured, and offers every file to a source profile,
 * yielding a descriptor for each file the profile accepts. Each path is made relative to the
 * configured directory and typed from its extension. One container descriptor made per call is
 * shared by all results, and the walk runs lazily as the caller enumerates.
 */
using DataApp.Shared.Engine.Exchange.Source.Common;
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using WelmeLio.Core.WEB.Extensions;
using RMP_Common =  WelmeLio.Core.WEB.Common;
using WelmeLio.Core.IO.Bulk;
using System.Collections.Generic;
using System.IO;

namespace DataStream.Engine.Job.Processors.SourceContainer.Containers
{
    public class ProcessorSource_Directory : ProcessorSource_Base
    {
        #region Fields
        private readonly string _directoryPath;
        private readonly bool _recurseDirectory;
        private readonly char[] _pathTrim = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        #endregion

        public ProcessorSource_Directory(RuleSource_Directory ruleCopy) : base(ruleCopy)
        {
            // Taken from the rule's resolved path. MakeLocalPath cuts this many characters from
            // each iterated name, so the names are expected to start with this text.
            _directoryPath = ruleCopy.ResolvedPath;
            _recurseDirectory = ruleCopy.RecurseDirectory;
        }

        public string DirectoryPath => _directoryPath;
        public bool RecurseDirectory => _recurseDirectory;

        public override IEnumerable<ISourceDescriptor> ResolveSources(ProcessorContext processorContext, ISourceProfile processorProfile)
        {
            DirectoryIterator directoryIterator = new DirectoryIterator();
            ISourceContainerDescriptor containerDescriptor = CreateDescriptor(processorContext);

            // The *.* pattern with FileType.File asks the iterator for files only, and the stored
            // flag decides whether subdirectories are walked.
            foreach (var iteration in directoryIterator.Execute(_directoryPath, DirectoryIterator.FileType.File, "*.*", _recurseDirectory))
            {
                string strPath = MakeLocalPath(iteration.Name);
                SourceType fileType = GetFileType(iteration.Name);

                if (processorProfile.IsMatch(strPath, fileType))
                {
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
            return new DirectorySourceContainer()
            {
                ContainerID = ID,
                Location = _directoryPath
            };
        }

        /// <summary>
        /// With directory C:\in, the file C:\in\sub\a.xml gives \sub\a.xml after the cut and
        /// sub\a.xml after trimming. That later splits into location sub and name a.xml.
        /// </summary>
        private string MakeLocalPath(string fullPath) 
        {
            return fullPath.Substring(_directoryPath.Length)
                .Trim(_pathTrim);
        }

        /// <summary>
        /// Checks HTML, then XML, then JSON. Returns Text when the extension has no known MIME type
        /// or matches none of the three.
        /// </summary>
        private SourceType GetFileType(string fullPath)
        {
            string fileType = Path.GetExtension(fullPath);

            var fileFormat =  RMP_Common.MIMETypes.MIMETypeHelper.FromFileExtension(fileType);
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
