// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System;
using System.IO;
using DataApp.Shared.Engine.Exchange.Delimited;
using DataApp.Shared.Engine.Exchange.Source.Common;
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.Shared;

namespace DataApp.Shared.Engine.Exchange.Source.Interface
{
    public interface ISourceContainerDescriptor
    {
        Guid ContainerID { get; set; }
    }

    /// <summary>
    /// One source item: the container it is in, its location in the container and its name.
    /// </summary>
    public interface ISourceDescriptor
    {
        ISourceContainerDescriptor Container { get; }
        string Location { get; }
        string Name { get; }

        /// <summary>
        /// opens the item for reading; only delimited files are read here
        /// </summary>
        ISource CreateSource(ILogTarget logTarget) => throw new NotSupportedException("Reading " + GetType().Name + " items is not supported");
    }
}

namespace DataApp.Shared.Engine.Exchange.Source.Common
{
    /// <summary>
    /// Base of the containers that hold files.
    /// </summary>
    public abstract class BaseSourceContainerDescriptor : ISourceContainerDescriptor
    {
        public Guid ContainerID { get; set; }
    }

    /// <summary>
    /// Base of the descriptors: container, location, name and the profile instance that reads the item.
    /// </summary>
    public abstract class BaseSourceDescriptor<TContainer, TInstance> : ISourceDescriptor
        where TContainer : ISourceContainerDescriptor
    {
        protected BaseSourceDescriptor(TContainer container, TInstance instance, string location, string name)
        {
            Container = container;
            Instance = instance;
            Location = location;
            Name = name;
        }

        public TContainer Container { get; }

        public TInstance Instance { get; }

        public string Location { get; }

        public string Name { get; }

        ISourceContainerDescriptor ISourceDescriptor.Container => Container;
    }
}

namespace DataApp.Shared.Engine.Exchange.Source.Instance.Container
{
    public class DirectorySourceContainer : BaseSourceContainerDescriptor
    {
        public string Location { get; set; }
    }

    public class AzureBlobSourceContainer : BaseSourceContainerDescriptor
    {
        public string ConnectionString { get; set; }

        public string ContainerName { get; set; }

        public string DirectoryPath { get; set; }
    }

    public class HTMLSourceContainer : BaseSourceContainerDescriptor
    {
        public string Location { get; set; }
    }

    public class SQLServerSourceContainer : ISourceContainerDescriptor
    {
        public Guid ContainerID { get; set; }

        public string ServerName { get; set; }

        public string DataBaseName { get; set; }

        public bool UseIntegratedSecurity { get; set; }

        public string UserName { get; set; }

        public string UserPassword { get; set; }
    }
}

namespace DataApp.Shared.Engine.Exchange.Source.Instance.Profile
{
    public class CSVSourceInstance
    {
        public Guid ProfileID { get; set; }

        public TextFileEncoding.EncodingSupported? Encoding { get; set; }

        /// <summary>
        /// the code page's name when the encoding is Custom
        /// </summary>
        public string EncodingSpecific { get; set; }

        public bool AutoDetectEnabled { get; set; }

        public bool AutoDetectUseProfileOpenClose { get; set; }

        public bool AutoDetectUseProfileEscape { get; set; }

        public int LinesToSkip { get; set; }

        public bool HasHeader { get; set; }

        /// <summary>
        /// characters
        /// </summary>
        public int MaxCellSize { get; set; }

        public DelimeterSet Tokens { get; set; }
    }

    public class HTMLSourceInstance
    {
        public Guid ProfileID { get; set; }

        public TextFileEncoding.EncodingSupported? Encoding { get; set; }

        public int? ElementIndex { get; set; }

        public string AttributeName { get; set; }

        public string AttributeValue { get; set; }

        public bool HasHeader { get; set; }
    }

    public class JSONSourceInstance
    {
        public Guid ProfileID { get; set; }

        public TextFileEncoding.EncodingSupported? Encoding { get; set; }

        public string ContainerPath { get; set; }

        public string ElementName { get; set; }
    }

    public class XMLSourceInstance
    {
        public Guid ProfileID { get; set; }

        public TextFileEncoding.EncodingSupported? Encoding { get; set; }

        public string ContainerPath { get; set; }

        public string ElementName { get; set; }
    }

    public class SQLSourceInstance
    {
        public Guid ProfileID { get; set; }
    }

    public class TokenSourceInstance
    {
        public Guid ProfileID { get; set; }

        public TextFileEncoding.EncodingSupported? Encoding { get; set; }

        public bool HasHeader { get; set; }

        public TokenSet Tokens { get; set; }
    }
}

namespace DataApp.Shared.Engine.Exchange.Source.Descriptor
{
    public class CSVSourceDescriptor : BaseSourceDescriptor<BaseSourceContainerDescriptor, CSVSourceInstance>, ISourceDescriptor
    {
        public CSVSourceDescriptor(BaseSourceContainerDescriptor container, CSVSourceInstance instance, string location, string name)
            : base(container, instance, location, name)
        {
        }

        /// <summary>
        /// a reader of the delimited file Location/Name
        /// </summary>
        public ISource CreateSource(ILogTarget logTarget)
        {
            return new DelimitedFileSource(Path.Combine(Location ?? string.Empty, Name), Instance, logTarget);
        }
    }

    public class HTMLSourceDescriptor : BaseSourceDescriptor<BaseSourceContainerDescriptor, HTMLSourceInstance>
    {
        public HTMLSourceDescriptor(BaseSourceContainerDescriptor container, HTMLSourceInstance instance, string location, string name)
            : base(container, instance, location, name)
        {
        }
    }

    public class JSONSourceDescriptor : BaseSourceDescriptor<BaseSourceContainerDescriptor, JSONSourceInstance>
    {
        public JSONSourceDescriptor(BaseSourceContainerDescriptor container, JSONSourceInstance instance, string location, string name)
            : base(container, instance, location, name)
        {
        }
    }

    public class XMLSourceDescriptor : BaseSourceDescriptor<BaseSourceContainerDescriptor, XMLSourceInstance>
    {
        public XMLSourceDescriptor(BaseSourceContainerDescriptor container, XMLSourceInstance instance, string location, string name)
            : base(container, instance, location, name)
        {
        }
    }

    public class TokenSourceDescriptor : BaseSourceDescriptor<BaseSourceContainerDescriptor, TokenSourceInstance>
    {
        public TokenSourceDescriptor(BaseSourceContainerDescriptor container, TokenSourceInstance instance, string location, string name)
            : base(container, instance, location, name)
        {
        }
    }

    public class SQLSourceDescriptor : BaseSourceDescriptor<SQLServerSourceContainer, SQLSourceInstance>
    {
        public SQLSourceDescriptor(SQLServerSourceContainer container, SQLSourceInstance instance, string location, string name)
            : base(container, instance, location, name)
        {
        }
    }

    /// <summary>
    /// A source that could not be resolved, with the reason.
    /// </summary>
    public class ErrorSourceDescriptor : ISourceDescriptor
    {
        public ErrorSourceDescriptor(ISourceContainerDescriptor container, Exception error)
        {
            Container = container;
            Error = error;
        }

        public ISourceContainerDescriptor Container { get; }

        public Exception Error { get; }

        public string Location => string.Empty;

        public string Name => string.Empty;
    }
}
