/*
 * Hosts the proxy configuration editor as a themed dialog that forwards its proxy commands to the
 * view model held in DataContext. Ten commands go to view model commands through CommandMap, and
 * the save-and-close and close commands go to this window's own close handlers. The window
 * position is restored from the view model's settings whenever DataContext changes and written
 * back when the window closes. Closing always asks the view model for confirmation, so a view
 * model must be assigned before the window is shown or closed.
 */
using WelmeLio.ApplicationCore.WPF.SettingsSpecialised;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Visuals.Interop;
using WelmeLio.Core.WPFGUI.Visuals.Theme.WindowStyle;
using DataPlus.WPFGUI.WindowView.ProxyConfigEdit.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace DataPlus.WPFGUI.WindowView.ProxyConfigEdit
{
    /// <summary>
    /// Interaction logic for WindowProxyConfigEdit
    /// </summary>
    public partial class WindowProxyConfigEdit : ThemeWindow
    {
        #region Private fields

        /// <summary>
        /// Cache for the routed command bindings, so the collection is built only once per window.
        /// </summary>
        private CommandBindingCollection _routedCommandBindings;

        #endregion
        #region Constructor

        public WindowProxyConfigEdit() : base()
        {
            InitializeComponent();
            Loaded += Window_Loaded;
            Closing += Window_Closing;
            Closed += Window_Closed;
            DataContextChanged += Window_DataContextChanged;
            // Bindings are registered before any DataContext exists; each handler reads ViewModel
            // when it runs, so a view model assigned later is still reached.
            CommandBindings.AddRange(RoutedCommandBindings);
        }

        #region OnSourceInitialized

        /// <summary>
        /// Copies the owner's icon when there is an owner, then hides the minimize and maximize
        /// boxes before base handling runs.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            if (Owner != null)
            {
                Icon = Owner.Icon;
            }
            IconHelper.HideMinimizeAndMaximizeBoxes(this);
            base.OnSourceInitialized(e);
        }

        #endregion

        #endregion

        /// <summary>
        /// Direct cast: null when DataContext is null, InvalidCastException when DataContext holds
        /// another type.
        /// </summary>
        public WindowProxyConfigEditModel ViewModel => (WindowProxyConfigEditModel)DataContext;

        #region RoutedCommands Bindings

        public CommandBindingCollection RoutedCommandBindings
        {
            get
            {
                // The null-coalescing assignment builds the collection on first read only. Move up
                // and move down share CommandMove and differ only in the extra argument "up" or
                // "down". Save-and-close and close call ActionClose and CanClose instead of a view
                // model command.
                _routedCommandBindings ??= new()
                {
                    new CommandBinding(ProxyEditCommands.AddProxy,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandAdd),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandAdd)),

                    new CommandBinding(ProxyEditCommands.DeleteProxy,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandDelete),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandDelete)),

                    new CommandBinding(ProxyEditCommands.MoveProxyUp,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandMove, "up"),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandMove, "up")),

                    new CommandBinding(ProxyEditCommands.MoveProxyDown,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandMove, "down"),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandMove, "down")),

                    new CommandBinding(ProxyEditCommands.DuplicateProxy,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandCopy),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandCopy)),

                    new CommandBinding(ProxyEditCommands.ResetProxies,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandReset),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandReset)),

                    new CommandBinding(ProxyEditCommands.ImportProxies,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandImport),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandImport)),

                    new CommandBinding(ProxyEditCommands.ExportProxies,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandExport),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandExport)),

                    new CommandBinding(ProxyEditCommands.ShowGuide,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandShowGuide),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandShowGuide)),

                    new CommandBinding(ProxyEditCommands.SaveProxies,
                                       (sender, args) => CommandMap.Exceute(sender, args, ViewModel?.CommandSave),
                                       (sender, args) => CommandMap.CanExceute(sender, args, ViewModel?.CommandSave)),

                    new CommandBinding(ProxyEditCommands.SaveCloseProxies,
                                       (sender, args) => CommandMap.Exceute(sender, args, ActionClose, "save"),
                                       (sender, args) => CommandMap.CanExceute(sender, args, CanClose, "save")),

                    new CommandBinding(ProxyEditCommands.CloseProxies,
                                       (sender, args) => CommandMap.Exceute(sender, args, ActionClose),
                                       (sender, args) => CommandMap.CanExceute(sender, args, CanClose))
                };
                return _routedCommandBindings;
            }
        }

        /// <summary>
        /// Finishes the operation, then closes. For save-and-close the fallback is "save", for
        /// plain close it is null, and a command parameter, when present, wins over either.
        /// </summary>
        private void ActionClose(object sender, ExecutedRoutedEventArgs e, object paramsAlt)
        {
            // Without a view model nothing is completed and the window stays open.
            if (ViewModel == null) return;
            ViewModel.CompleteOperation((e.Parameter ?? paramsAlt) as string);
            // Close raises Closing, so ConfirmClose can still cancel after CompleteOperation has
            // run.
            Close();
        }

        private bool CanClose(object sender, CanExecuteRoutedEventArgs e, object paramsAlt)
        {
            // Without a view model the result is false, which disables both close commands.
            return ViewModel == null ? false : ViewModel.CanCompleteOperation((e.Parameter ?? paramsAlt) as string);
        }

        #endregion
        #region On Loaded / Unload

        /// <summary>
        /// Empty handler, kept only because it is subscribed in the constructor and removed in
        /// Window_Closed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // A false ConfirmClose cancels the close; this covers the title bar close button as
            // well as the close commands.
            e.Cancel = !ViewModel.ConfirmClose();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stores the final position under the "Position" settings path that
            // Window_DataContextChanged reads from.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).WindowToSettings(this);
            // Detaches every handler attached in the constructor so the window keeps no
            // subscriptions to itself.
            Loaded -= Window_Loaded;
            Closing -= Window_Closing;
            Closed -= Window_Closed;
            DataContextChanged -= Window_DataContextChanged;
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every DataContext replacement, reapplying the saved position with the
            // arguments 900 and 700 passed alongside.
            new WindowPosition(ViewModel.ViewSettings.AddPath("Position")).SettingsToWindow(this, 900, 700);
        }

        #endregion
    }
}
