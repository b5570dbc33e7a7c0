// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.IO;
using System.Text;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.Architecture.Logging.Target;

namespace WelmeLio.Core.Architecture.Logging.Components
{
    /// <summary>
    /// A log message put together piece by piece.
    /// </summary>
    public class LogMessageBuilder : ILogMessage
    {
        private readonly StringBuilder _text = new StringBuilder();

        public LogMessageBuilder(string source, MessageType messageType)
        {
            Source = source;
            Type = messageType;
        }

        public string Source { get; }

        public MessageType Type { get; }

        public string Text => _text.ToString();

        public void Write(string text) => _text.Append(text);

        public void Write(int value) => _text.Append(value);

        public void WriteSeparatorLine() => _text.AppendLine().AppendLine(new string('-', 40));

        public void WriteException(Exception exception) => _text.Append(exception);
    }

    [Flags]
    public enum MessageType
    {
        Beginning = 1,
        Ending = 2,
        Inform = 4,
        Warning = 8,
        Error = 16,
        RollBackRequest = 32,
        Write = 64
    }

    [Flags]
    public enum AdditionalInfo
    {
        None = 0,
        Time = 1
    }
}

namespace WelmeLio.Core.Architecture.Logging.Interface
{
    public interface ILogMessage
    {
        string Source { get; }
        MessageType Type { get; }
        string Text { get; }
    }

    public interface ILogTarget
    {
        void Write(ILogMessage message);
    }

    public interface ILogSink
    {
        void Write(ILogMessage message);
    }
}

namespace WelmeLio.Core.Architecture.Logging
{
    /// <summary>
    /// The application's own log (standard error unless the host sets another target).
    /// </summary>
    public static class AppLog
    {
        public static ILogTarget Output { get; set; } = new TargetSinkSingle(new LogTextSink(Console.Error));
    }

    internal class LogTextSink : ILogSink
    {
        private readonly TextWriter _writer;

        public LogTextSink(TextWriter writer)
        {
            _writer = writer;
        }

        public void Write(ILogMessage message) => _writer.WriteLine($"{message.Type}: {message.Source}: {message.Text}");
    }
}

namespace WelmeLio.Core.Architecture.Logging.Extentions
{
    public static class LogTargetExtensions
    {
        public static void WriteError(this ILogTarget logTarget, string message, string source, Exception exception)
        {
            LogMessageBuilder builder = new LogMessageBuilder(source, MessageType.Error);
            builder.Write(message);
            builder.WriteSeparatorLine();
            builder.WriteException(exception);
            logTarget.Write(builder);
        }

        public static void WriteWarning(this ILogTarget logTarget, string message, string source)
        {
            LogMessageBuilder builder = new LogMessageBuilder(source, MessageType.Warning);
            builder.Write(message);
            logTarget.Write(builder);
        }
    }
}

namespace WelmeLio.Core.Architecture.Logging.LogSinks
{
    /// <summary>
    /// Appends the messages of the chosen types to a file, a line each.
    /// </summary>
    public class LogFileSinkSimple : ILogSink, IDisposable
    {
        private readonly MessageType _filter;
        private readonly AdditionalInfo _additionalInfo;
        private readonly StreamWriter _writer;

        public LogFileSinkSimple(MessageType filter, AdditionalInfo additionalInfo, string filePath)
        {
            _filter = filter;
            _additionalInfo = additionalInfo;
            _writer = new StreamWriter(filePath, true, Encoding.UTF8) { AutoFlush = true };
        }

        public void Write(ILogMessage message)
        {
            if ((message.Type & _filter) == 0)
                return;

            string time = _additionalInfo.HasFlag(AdditionalInfo.Time) ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " : string.Empty;
            lock (_writer)
                _writer.WriteLine($"{time}{message.Type}: {message.Source}: {message.Text}");
        }

        public void Dispose()
        {
            lock (_writer)
                _writer.Dispose();
        }
    }
}

namespace WelmeLio.Core.Architecture.Logging.Target
{
    /// <summary>
    /// A log target writing to one sink.
    /// </summary>
    public class TargetSinkSingle : ILogTarget, IDisposable
    {
        private readonly ILogSink _sink;

        public TargetSinkSingle(ILogSink sink)
        {
            _sink = sink;
        }

        public void Write(ILogMessage message) => _sink.Write(message);

        public void Dispose() => (_sink as IDisposable)?.Dispose();
    }
}
