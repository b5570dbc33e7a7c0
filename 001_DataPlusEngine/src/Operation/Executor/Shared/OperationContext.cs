/*
 * Holds state shared by the executors of one run: a function that maps a string to a DataProfile,
 * a working directory and a row counter that only this assembly can increment.
 */
using System;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;

namespace DataPlus.Engine.Operation.Executor.Shared
{
    public class OperationContext
    {
        Func<string, DataProfile> _funcResolveProfile;
        string _strWorkingDirectory;
        int _rowIndex;


        public OperationContext()
        {
            // Starts as an empty string rather than null, so WorkingDirectory can be read before
            // it is set.
            _strWorkingDirectory = string.Empty;
        }
        
        public Func<string, DataProfile> FuncResolveProfile
        {
            get => _funcResolveProfile;
            set => _funcResolveProfile = value;
        }

        public string WorkingDirectory
        {
            get => _strWorkingDirectory;
            set => _strWorkingDirectory = value;
        }

        public int RowIndex => _rowIndex ;

        internal void IncRowIndex() => _rowIndex++;
    }
}
