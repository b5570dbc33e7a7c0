/*
 * Wraps an operation tracker for the current-process list and passes its message, row count,
 * running flag and elapsed time through as bindable properties. Each call to Refresh raises change
 * notices, and the first call that finds the tracker completed stamps the local completion time
 * from which CompletedFor counts. Completed does the same on request. Outcome turns the tracker's
 * final status into a message bar text and level.
 */
using DataPlus.Engine.AsyncOperations.OperationExecution.Error;
using DataPlus.Engine.AsyncOperations.OperationExecution.Shared;
using DataPlus.WPFGUI.WindowView.Main.Constant;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Common;

namespace DataPlus.WPFGUI.WindowView.Main.Control.Model;

/// <summary>
/// A queued or running operation in the current-process popup.
/// </summary>
public class CurrentProcessItem : NotificationObject
{
    private readonly OperationTracker _tracker;
    private readonly string _name;
    private DateTime? _completedAt;

    public CurrentProcessItem(OperationTracker tracker, string name)
    {
        _tracker = tracker;
        _name = name;
    }

    public OperationTracker Tracker => _tracker;

    public string Name => _name;

    public string Message => _tracker.Message;

    public int ReadRowCount => _tracker.ReadRowCount;

    public bool Running => _tracker.Running;

    public bool IsCompleted => _tracker.IsCompleted();

    /// <summary>
    /// Uses the final duration once the tracker has one, otherwise its age, both read as
    /// milliseconds: 3723000 shows as 01:02:03.
    /// </summary>
    public string Duration => TimeSpan.FromMilliseconds(_tracker.Duration ?? _tracker.Age).ToString(@"hh\:mm\:ss");

    /// <summary>
    /// Stays zero until Refresh or Completed first notices completion.
    /// </summary>
    public TimeSpan CompletedFor => _completedAt.HasValue ? DateTime.Now - _completedAt.Value : TimeSpan.Zero;

    public void Refresh()
    {
        if (_completedAt == null && IsCompleted)
            _completedAt = DateTime.Now;

        RaisePropertyChanged(nameof(Message));
        RaisePropertyChanged(nameof(ReadRowCount));
        RaisePropertyChanged(nameof(Running));
        RaisePropertyChanged(nameof(Duration));
    }

    public void Completed()
    {
        // Keeps the earlier stamp if Refresh already set one.
        _completedAt ??= DateTime.Now;
        Refresh();
    }

    /// <summary>
    /// how the operation ended, for the message bar
    /// </summary>
    public string Outcome(out MessageLevel level)
    {
        switch (_tracker.Status)
        {
            case ActionState.Status.Complete:
                // A finished run with any warnings or errors counts as a warning rather than a
                // success.
                level = _tracker.ErrorCount > 0 || _tracker.WarningCount > 0 ? MessageLevel.Warning : MessageLevel.Success;
                return $"{_name}: {_tracker.ReadRowCount} rows done in {Duration}, {_tracker.WarningCount} warnings, {_tracker.ErrorCount} errors.";

            case ActionState.Status.Failed:
                level = MessageLevel.Error;
                try
                {
                    // Reading Result is done only for its exception: an OperationException
                    // supplies the failure text, and if nothing is thrown the generic text
                    // follows.
                    _ = _tracker.Result;
                }
                catch (OperationException ex)
                {
                    return $"{_name} failed: {ex.Message}";
                }
                return $"{_name} failed.";

            default:
                // Every other status is reported as a stop, with the rows read so far.
                level = MessageLevel.Warning;
                return $"{_name} was stopped after {_tracker.ReadRowCount} rows.";
        }
    }
}
