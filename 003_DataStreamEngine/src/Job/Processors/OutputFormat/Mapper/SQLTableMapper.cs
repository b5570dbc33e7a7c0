/*
 * Converts the SQL table rule's enums for missing and existing tables into the exchange-layer
 * enums of the same names, used when the SQL table instance descriptor is built.
 */
namespace DataStream.Engine.Job.Processors.OutputFormat.Mapper
{
    using DataApp.Shared.Engine.Exchange.Target.Constant;
    using DataStream.Engine.Job.Rules.OutputFormat.Formatters;

    public static class SQLTableMapper
    {
        public static TableMissingAction ToMissingTableAction(this RuleFormat_SQLTable.TableMissingAction action)
        {
            switch (action)
            {
                case RuleFormat_SQLTable.TableMissingAction.CreateTable:
                    return TableMissingAction.CreateTable;

                case RuleFormat_SQLTable.TableMissingAction.SkipRule:
                    return TableMissingAction.SkipRule;
            }
            // A value not matched by the switch falls back to CreateTable, so new rule values map
            // to creating the table until they get a case.
            return TableMissingAction.CreateTable;
        }

        public static TableExistsAction ToTableExistsAction(this RuleFormat_SQLTable.TableExistsAction action)
        {
            switch (action)
            {
                case RuleFormat_SQLTable.TableExistsAction.RecreateTable:
                    return TableExistsAction.RecreateTable;
                case RuleFormat_SQLTable.TableExistsAction.TruncateTable:
                    return TableExistsAction.TruncateTable;
                case RuleFormat_SQLTable.TableExistsAction.AppendData:
                    return TableExistsAction.AppendData;
                case RuleFormat_SQLTable.TableExistsAction.SkipRule:
                    return TableExistsAction.SkipRule;
            }
            // Unmatched values fall back to RecreateTable, the same result as the explicit
            // RecreateTable case.
            return TableExistsAction.RecreateTable;
        }
    }
}
