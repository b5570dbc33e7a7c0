/*
 * Describes output into a SQL Server table, which ProcessorFormat_SQLTable applies at run time. It
 * holds a table name template plus the actions to take when the target table already exists or is
 * missing. New rules default to creating a missing table and recreating an existing one, and
 * IDefaultValues changes nothing. The rule accepts only SQL Server output containers and can run
 * once such a container is set and the template is non-blank.
 */
using System;
using System.Xml.Serialization;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    public class RuleFormat_SQLTable : RuleFormat_Base
    {
        #region Table Action enums

        /// <summary>
        /// The explicit values keep each member's number fixed if members are reordered.
        /// </summary>
        public enum TableExistsAction
        {
            RecreateTable = 0,
            TruncateTable = 1,
            AppendData = 2,
            SkipRule = 3
        }

        public enum TableMissingAction
        {
            CreateTable = 0,
            SkipRule = 1
        }

        #endregion

        private string _tableNameTemplate;
        private TableMissingAction _missingTableAction;
        private TableExistsAction _existingTableAction;

        public RuleFormat_SQLTable()
        {
            _tableNameTemplate = TokenName.MakeTableTemplate();
            _missingTableAction = TableMissingAction.CreateTable;
            _existingTableAction = TableExistsAction.RecreateTable;
        }

        /// <summary>
        /// Reads nothing from defaultValues, so the result equals a parameterless construction.
        /// </summary>
        public RuleFormat_SQLTable(IDefaultValues defaultValues)
            : this()
        {
        }

        private RuleFormat_SQLTable(RuleFormat_SQLTable ruleCopy)
            : base(ruleCopy)
        {
            // All three fields are strings or enums, so copying them field by field leaves the
            // clone with nothing shared that can change.
            _tableNameTemplate = ruleCopy._tableNameTemplate;
            _missingTableAction = ruleCopy._missingTableAction;
            _existingTableAction = ruleCopy._existingTableAction;
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override string TypeName => "SQL Table Output";

        public string TableNameTemplate
        {
            get => _tableNameTemplate;
            set
            {
                if (SetAndNotifyChanging(ref _tableNameTemplate, value)) RefreshExecutable();
            }
        }

        public TableMissingAction MissingTableAction
        {
            get => _missingTableAction;
            // The action settings take no part in CanExecute, so changing them does not refresh
            // executability.
            set => SetAndNotifyChanging(ref _missingTableAction, value);
        }

        public TableExistsAction ExistingTableAction
        {
            get => _existingTableAction;
            set => SetAndNotifyChanging(ref _existingTableAction, value);
        }

        public override bool CanExecute()
        {
            return base.CanExecute() && !string.IsNullOrWhiteSpace(_tableNameTemplate);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new RuleFormat_SQLTable(this);
        }

        #endregion

        #region RuleFormat_Base Members

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorFormat_SQLTable(this);
        }

        /// <summary>
        /// Only a RuleOutput_SQLServer container is kept. A directory or any other container type
        /// resolves to Guid.Empty, which leaves the rule unable to execute.
        /// </summary>
        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            var container = rootElement.ResolveOutputContainer(containerID);
            var containerRule = container as RuleOutput_SQLServer;
            return containerRule?.ID ?? Guid.Empty;
        }

        #endregion
    }
}
