// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System;
using System.IO;
using DataApp.Shared.Engine.Exchange.Delimited;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Target.Common;
using DataApp.Shared.Engine.Exchange.Target.Constant;
using DataApp.Shared.Engine.Exchange.Target.Instance.Container;
using DataApp.Shared.Engine.Exchange.Target.Instance.Target;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Scripting.Constant;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.TextTable.Shared;

namespace DataApp.Shared.Engine.Exchange.Target.Interface
{
    public interface ITargetContainerDescriptor
    {
        Guid ContainerID { get; set; }
    }

    /// <summary>
    /// A container whose targets are paths inside it.
    /// </summary>
    public interface ITargetContainerDescriptorStream : ITargetContainerDescriptor
    {
        string RebaseTargetPath(string targetPath);
    }

    /// <summary>
    /// One target: the container, the format instance, its name, and the shaper and logger attached.
    /// </summary>
    public interface ITargetDescriptor
    {
        ITargetContainerDescriptor Container { get; }
        string Name { get; }
        ITargetNamer Shaper { get; set; }
        ILoggerDescriptor Logger { get; set; }

        /// <summary>
        /// opens the target for writing (name: another file name in the container, "" for its own);
        /// only delimited files are written here
        /// </summary>
        ITarget CreateTarget(string name, NameValueBagObject valueBag, ILogTarget logTarget) =>
            throw new NotSupportedException("Writing " + GetType().Name + " targets is not supported");
    }
}

namespace DataApp.Shared.Engine.Exchange.Target.Common
{
    /// <summary>
    /// Base of the containers that hold files.
    /// </summary>
    public abstract class BaseTargetContainerFileDescriptor : ITargetContainerDescriptor
    {
        public Guid ContainerID { get; set; }
    }

    public abstract class BaseTargetDescriptor<TContainer, TInstance> : ITargetDescriptor
        where TContainer : ITargetContainerDescriptor
    {
        protected BaseTargetDescriptor(TContainer container, TInstance instance, string name)
        {
            Container = container;
            Instance = instance;
            Name = name;
        }

        public TContainer Container { get; }

        public TInstance Instance { get; }

        /// <summary>
        /// the file path in the container, or the table name
        /// </summary>
        public string Name { get; }

        public ITargetNamer Shaper { get; set; }

        public ILoggerDescriptor Logger { get; set; }

        ITargetContainerDescriptor ITargetDescriptor.Container => Container;
    }
}

namespace DataApp.Shared.Engine.Exchange.Target.Constant
{
    public enum TableMissingAction
    {
        CreateTable,
        SkipRule
    }

    public enum TableExistsAction
    {
        RecreateTable,
        TruncateTable,
        AppendData,
        SkipRule
    }
}

namespace DataApp.Shared.Engine.Exchange.Target.Instance.Container
{
    public class DirectoryTargetContainer : BaseTargetContainerFileDescriptor
    {
        public string DirectoryPath { get; set; }

        public bool CreateDirectory { get; set; }
    }

    public class AzureBlobTargetContainer : BaseTargetContainerFileDescriptor, ITargetContainerDescriptorStream
    {
        public string ConnectionString { get; set; }

        public string ContainerName { get; set; }

        public string DirectoryPath { get; set; }

        /// <summary>
        /// the blob name of a target path: under the container's directory
        /// </summary>
        public string RebaseTargetPath(string targetPath)
        {
            string path = (targetPath ?? string.Empty).Replace('\\', '/').TrimStart('/');
            return string.IsNullOrEmpty(DirectoryPath) ? path : DirectoryPath.TrimEnd('/') + "/" + path;
        }
    }

    public class SQLServerTargetContainer : ITargetContainerDescriptor
    {
        public Guid ContainerID { get; set; }

        public string ServerName { get; set; }

        public string DataBaseName { get; set; }

        public bool UseIntegratedSecurity { get; set; }

        public string UserName { get; set; }

        public string UserPassword { get; set; }
    }
}

namespace DataApp.Shared.Engine.Exchange.Target.Instance.Target
{
    /// <summary>
    /// Settings shared by the text file targets.
    /// </summary>
    public abstract class TextTargetInstanceDescriptor
    {
        public Guid ProfileID { get; set; }

        public Guid? ShaperID { get; set; }

        public bool UseSourceEncoding { get; set; }

        public TextFileEncoding.EncodingSupported Encoding { get; set; }

        public string EncodingSpecific { get; set; }

        public LineBreak.Format LineSeperator { get; set; }

        public bool AppendExtraLine { get; set; }
    }

    public class CSVTargetInstanceDescriptor : TextTargetInstanceDescriptor
    {
        public LineBreak.Format CellSeperator { get; set; }

        public bool KeepSkippedLines { get; set; }

        public bool AlwaysSurround { get; set; }

        public DelimeterSet Tokens { get; set; }
    }

    public class HTMLTargetInstanceDescriptor : TextTargetInstanceDescriptor
    {
    }

    public class JSONTargetInstanceDescriptor : TextTargetInstanceDescriptor
    {
        public bool CreateRootObject { get; set; }

        public bool CompactFormat { get; set; }
    }

    public class XMLTargetInstanceDescriptor : TextTargetInstanceDescriptor
    {
        public string TableName { get; set; }

        public string RecordName { get; set; }

        public bool FieldsAsAttributes { get; set; }
    }

    public class TokenTargetInstanceDescriptor : TextTargetInstanceDescriptor
    {
        public TokenSet Tokens { get; set; }
    }

    public class TextTemplateTargetInstanceDescriptor : TextTargetInstanceDescriptor
    {
        public string TextTemplate { get; set; }

        public ScriptDialect ScriptDialect { get; set; }
    }

    public class SQLTableTargetInstanceDescriptor
    {
        public Guid ProfileID { get; set; }

        public TableMissingAction MissingTableAction { get; set; }

        public TableExistsAction ExistingTableAction { get; set; }
    }

    public class SQLiteDbTargetInstanceDescriptor
    {
        public Guid ProfileID { get; set; }

        public string FileName { get; set; }
    }
}

namespace DataApp.Shared.Engine.Exchange.Target.Descriptor
{
    public class CSVTargetDescriptor : BaseTargetDescriptor<BaseTargetContainerFileDescriptor, CSVTargetInstanceDescriptor>, ITargetDescriptor
    {
        public CSVTargetDescriptor(BaseTargetContainerFileDescriptor container, CSVTargetInstanceDescriptor instance, string path)
            : base(container, instance, path)
        {
        }

        /// <summary>
        /// a writer of the delimited file, in the container's folder (created when the container says so);
        /// the source's value bag gives its encoding
        /// </summary>
        public ITarget CreateTarget(string name, NameValueBagObject valueBag, ILogTarget logTarget)
        {
            DirectoryTargetContainer directory = Container as DirectoryTargetContainer;
            string path = Path.Combine(directory?.DirectoryPath ?? string.Empty, string.IsNullOrEmpty(name) ? Name : name);
            return new DelimitedFileTarget(path, directory?.CreateDirectory ?? false, Instance, valueBag, logTarget);
        }
    }

    public class HTMLTargetDescriptor : BaseTargetDescriptor<BaseTargetContainerFileDescriptor, HTMLTargetInstanceDescriptor>
    {
        public HTMLTargetDescriptor(BaseTargetContainerFileDescriptor container, HTMLTargetInstanceDescriptor instance, string path)
            : base(container, instance, path)
        {
        }
    }

    public class JSONTargetDescriptor : BaseTargetDescriptor<BaseTargetContainerFileDescriptor, JSONTargetInstanceDescriptor>
    {
        public JSONTargetDescriptor(BaseTargetContainerFileDescriptor container, JSONTargetInstanceDescriptor instance, string path)
            : base(container, instance, path)
        {
        }
    }

    public class XMLTargetDescriptor : BaseTargetDescriptor<BaseTargetContainerFileDescriptor, XMLTargetInstanceDescriptor>
    {
        public XMLTargetDescriptor(BaseTargetContainerFileDescriptor container, XMLTargetInstanceDescriptor instance, string path)
            : base(container, instance, path)
        {
        }
    }

    public class TokenTargetDescriptor : BaseTargetDescriptor<BaseTargetContainerFileDescriptor, TokenTargetInstanceDescriptor>
    {
        public TokenTargetDescriptor(BaseTargetContainerFileDescriptor container, TokenTargetInstanceDescriptor instance, string path)
            : base(container, instance, path)
        {
        }
    }

    public class TextTemplateTargetDescriptor : BaseTargetDescriptor<DirectoryTargetContainer, TextTemplateTargetInstanceDescriptor>
    {
        public TextTemplateTargetDescriptor(DirectoryTargetContainer container, TextTemplateTargetInstanceDescriptor instance, string path)
            : base(container, instance, path)
        {
        }
    }

    public class SQLTableTargetDescriptor : BaseTargetDescriptor<SQLServerTargetContainer, SQLTableTargetInstanceDescriptor>
    {
        public SQLTableTargetDescriptor(SQLServerTargetContainer container, SQLTableTargetInstanceDescriptor instance, string table)
            : base(container, instance, table)
        {
        }
    }

    public class SQLiteTableTargetDescriptor : BaseTargetDescriptor<DirectoryTargetContainer, SQLiteDbTargetInstanceDescriptor>
    {
        public SQLiteTableTargetDescriptor(DirectoryTargetContainer container, SQLiteDbTargetInstanceDescriptor instance, string table)
            : base(container, instance, table)
        {
        }
    }
}
