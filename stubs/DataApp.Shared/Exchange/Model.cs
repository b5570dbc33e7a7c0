// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Instance;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Constant;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Text.TextFile;

namespace DataApp.Shared.Engine.Exchange.Model
{
    /// <summary>
    /// A source and the target it goes to.
    /// </summary>
    public class DescriptorPair
    {
        public DescriptorPair(ISourceDescriptor source, ITargetDescriptor target)
        {
            Source = source;
            Target = target;
        }

        public ISourceDescriptor Source { get; }

        public ITargetDescriptor Target { get; }
    }
}

namespace DataApp.Shared.Engine.Exchange.Shaper.Interface
{
    /// <summary>
    /// How a target's rows are split over several names.
    /// </summary>
    public interface ITargetNamer
    {
    }
}

namespace DataApp.Shared.Engine.Exchange.Shaper.Constant
{
    public enum GroupTextPart
    {
        EntireValue,
        Start,
        End,
        Middle
    }

    public enum GroupTextCase
    {
        CaseSensitive,
        UpperCase,
        LowerCase
    }
}

namespace DataApp.Shared.Engine.Exchange.Shaper.Instance
{
    public class TargetNamer_ColumnValue : ITargetNamer
    {
        public Guid ColumnSelectorID { get; set; }

        public GroupTextPart FieldPart { get; set; }

        public GroupTextCase FieldCase { get; set; }

        public int FieldOffset { get; set; }

        public int FieldLength { get; set; }
    }

    public class TargetNamer_RowCount : ITargetNamer
    {
        public int RowsPerBlock { get; set; }
    }

    public class TargetNamer_RowFilter : ITargetNamer
    {
        public Guid RowSelectorID { get; set; }

        public string MatchName { get; set; }

        public string RejectName { get; set; }
    }

    public class TargetNamer_RowRatio : ITargetNamer
    {
        public class Bucket
        {
            public Bucket(string name, int size)
            {
                Name = name;
                Size = size;
            }

            public string Name { get; }

            public int Size { get; }
        }

        public bool Spread { get; set; }

        public IEnumerable<Bucket> Buckets { get; set; }
    }
}

namespace DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface
{
    public interface ILoggerDescriptor
    {
    }
}

namespace DataApp.Shared.Engine.Exchange.LoggerDescriptor.Instance
{
    public class FileLoggerInstanceDescriptor
    {
        public Guid ContainerID { get; set; }

        public TextFileEncoding.EncodingSupported Encoding { get; set; }

        public string EncodingSpecific { get; set; }
    }
}

namespace DataApp.Shared.Engine.Exchange.LoggerDescriptor
{
    /// <summary>
    /// A log file of a transfer.
    /// </summary>
    public class FileLoggerDescriptor : ILoggerDescriptor
    {
        public FileLoggerDescriptor(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public FileLoggerInstanceDescriptor Profile { get; set; }
    }
}
