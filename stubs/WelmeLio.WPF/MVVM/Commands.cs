// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Windows.Input;

namespace WelmeLio.Core.MVVM.Helper
{
    /// <summary>
    /// A command that runs an action; WPF asks it again whenever commands are requeried.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// Binds routed commands to view-model commands, with a parameter when the routed command has none.
    /// </summary>
    public static class CommandMap
    {
        /// <summary>
        /// a binding of the routed command to the target; when the target cannot run and allowDefaultEvent is set, the command routes on
        /// </summary>
        public static CommandBinding MapTo(ICommand routedCommand, ICommand target, object parameter = null, bool allowDefaultEvent = true)
        {
            return new CommandBinding(routedCommand,
                                      (sender, args) => Exceute(sender, args, target, parameter),
                                      (sender, args) =>
                                      {
                                          CanExceute(sender, args, target, parameter);
                                          args.ContinueRouting = allowDefaultEvent && !args.CanExecute;
                                      });
        }

        public static void Exceute(object sender, ExecutedRoutedEventArgs args, ICommand target, object parameter = null)
        {
            object value = args.Parameter ?? parameter;
            if (target != null && target.CanExecute(value))
                target.Execute(value);
            args.Handled = true;
        }

        public static void Exceute(object sender, ExecutedRoutedEventArgs args, Action<object, ExecutedRoutedEventArgs, object> action, object parameter = null)
        {
            action(sender, args, parameter);
            args.Handled = true;
        }

        public static void CanExceute(object sender, CanExecuteRoutedEventArgs args, ICommand target, object parameter = null)
        {
            args.CanExecute = target != null && target.CanExecute(args.Parameter ?? parameter);
            args.Handled = true;
        }

        public static void CanExceute(object sender, CanExecuteRoutedEventArgs args, Func<object, CanExecuteRoutedEventArgs, object, bool> canExecute, object parameter = null)
        {
            args.CanExecute = canExecute(sender, args, parameter);
            args.Handled = true;
        }
    }
}

namespace WelmeLio.Core.MVVM.Attribute
{
    /// <summary>
    /// Names the property whose change changes the marked one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class DependsUponAttribute : System.Attribute
    {
        public DependsUponAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }
    }
}

namespace WelmeLio.ApplicationCore.WPF.Commands
{
    /// <summary>
    /// The commands every application of the framework offers.
    /// </summary>
    public static class CoreCommands
    {
        public static readonly RoutedUICommand Options = new RoutedUICommand("Options", nameof(Options), typeof(CoreCommands));
        public static readonly RoutedUICommand About = new RoutedUICommand("About", nameof(About), typeof(CoreCommands));
        public static readonly RoutedUICommand CheckNetwork = new RoutedUICommand("Check Network", nameof(CheckNetwork), typeof(CoreCommands));
        public static readonly RoutedUICommand CheckVersion = new RoutedUICommand("Check Version", nameof(CheckVersion), typeof(CoreCommands));
        public static readonly RoutedUICommand ManageLicenses = new RoutedUICommand("Manage Licenses", nameof(ManageLicenses), typeof(CoreCommands));
        public static readonly RoutedUICommand Exit = new RoutedUICommand("Exit", nameof(Exit), typeof(CoreCommands));
    }
}
