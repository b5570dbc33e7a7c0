// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System;

namespace DataApp.Shared.Engine.Scripting.Token.Constant
{
    /// <summary>
    /// The token presenters a processor offers; a transfer offers the transaction's too.
    /// </summary>
    [Flags]
    public enum TokenArea
    {
        Container = 1,
        Transaction = 2,
        Transfer = Transaction | 4
    }

    /// <summary>
    /// The default name templates of the targets.
    /// </summary>
    public static class TokenName
    {
        public static string MakeDirectoryTemplateOutput(string extension)
        {
            return "<%Source.Name%>." + extension;
        }

        public static string MakeDirectoryTemplateLog(string extension)
        {
            return "<%Source.Name%>." + extension;
        }

        public static string MakeTableTemplate()
        {
            return "<%Source.Name%>";
        }
    }
}

namespace DataApp.Shared.Engine.Scripting.Token.Model
{
    /// <summary>
    /// The "System" presenter of the templates (no template of this project reads it).
    /// </summary>
    public class SystemPresenter
    {
    }

    public class SourcePresenter
    {
        public string ContainerID { get; set; }

        public string ProfileID { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }

        public string Extension { get; set; }

        public DateTime DateCreated { get; set; }

        public long RowNumber { get; set; }
    }

    public class TargetPresenter
    {
        public string ContainerID { get; set; }

        public string FormatID { get; set; }
    }

    public class ColumnPresenter
    {
        public int Index { get; set; }

        public string Name { get; set; }
    }
}

namespace DataApp.Shared.Engine.Scripting.Constant
{
    public enum ScriptDialect
    {
        Direct,
        ASP
    }
}

namespace DataApp.Shared.Engine.Scripting.Template
{
    public static class TemplateMacro
    {
        /// <summary>
        /// the template a new text template format starts with: the source's name and the target's ID
        /// </summary>
        public static string GetDefaultMergeTemplate()
        {
            return "<%Source.Name%> (<%Target.FormatID%>)";
        }
    }
}
