/*
 * Declares twelve routed UI commands for the proxy editing window, all created once in the static
 * constructor. Each command gets a display text, a name taken from its field via nameof, this
 * class as owner, an image resource key and help text. All except ImportProxies and ExportProxies
 * also receive a keyboard gesture. The commands fall into three groups: per-item editing,
 * whole-list actions and window save or close actions.
 */
using DataApp.Shared.WPFGUI.Command.Model;

using System.Windows.Input;

namespace DataPlus.WPFGUI.WindowView.ProxyConfigEdit.Commands
{
    public static class ProxyEditCommands
    {
        /// <summary>
        /// Public, static and writable fields. The static constructor assigns them before first
        /// access to any member of this class, so readers see the created instances.
        /// </summary>
        public static RoutedUICommandEx AddProxy;
        public static RoutedUICommandEx DuplicateProxy;
        public static RoutedUICommandEx DeleteProxy;
        public static RoutedUICommandEx MoveProxyUp;
        public static RoutedUICommandEx MoveProxyDown;

        /// <summary>
        /// Commands acting on the whole proxy list, plus the guide.
        /// </summary>
        public static RoutedUICommandEx ResetProxies;
        public static RoutedUICommandEx ImportProxies;
        public static RoutedUICommandEx ExportProxies;
        public static RoutedUICommandEx ShowGuide;

        /// <summary>
        /// Window-level commands; only SaveProxies keeps the window open.
        /// </summary>
        public static RoutedUICommandEx SaveProxies;
        public static RoutedUICommandEx SaveCloseProxies;
        public static RoutedUICommandEx CloseProxies;

        static ProxyEditCommands()
        {
            // Key.OemPlus is the plus/equals key on the main keyboard; the keypad plus is Key.Add
            // and does not trigger this command.
            AddProxy = new RoutedUICommandEx("Proxy Add", nameof(AddProxy), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.OemPlus, ModifierKeys.Control) },
                ImageResource = "button-add",
                HelpText = "Add a new CSV Proxy",
            };
            // Ctrl+D duplicates the selection.
            DuplicateProxy = new RoutedUICommandEx("Proxy Duplicate", nameof(DuplicateProxy), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.D, ModifierKeys.Control) },
                ImageResource = "clipboard-copy",
                HelpText = "Duplicate the selected Proxy",
            };
            // Key.OemMinus is the main-keyboard minus; Ctrl with the keypad minus (Key.Subtract)
            // does not match this gesture.
            DeleteProxy = new RoutedUICommandEx("Proxy Delete", nameof(DeleteProxy), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.OemMinus, ModifierKeys.Control) },
                ImageResource = "button-remove",
                HelpText = "Delete the currently selected Proxy",
            };
            // Alt with the Up or Down arrow moves the selected proxy; these two commands are the
            // only ones using Alt.
            MoveProxyUp = new RoutedUICommandEx("Proxy Move Up", nameof(MoveProxyUp), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.Up, ModifierKeys.Alt) },
                ImageResource = "angle-up",
                HelpText = "Move the currently selected Proxy up",
            };
            MoveProxyDown = new RoutedUICommandEx("Proxy Move Down", nameof(MoveProxyDown), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.Down, ModifierKeys.Alt) },
                ImageResource = "angle-down",
                HelpText = "Move the currently selected Proxy down",
            };
            // Ctrl+R; it shares the "data-import" image key with ImportProxies.
            ResetProxies = new RoutedUICommandEx("Proxies Reset", nameof(ResetProxies), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.R, ModifierKeys.Control) },
                ImageResource = "data-import",
                HelpText = "Reset the Proxies to their defaults",
            };
            // No input gesture is set, so this command and ExportProxies have no keyboard
            // shortcut.
            ImportProxies = new RoutedUICommandEx("Import Proxies", nameof(ImportProxies), typeof(ProxyEditCommands))
            {
                ImageResource = "data-import",
                HelpText = "Import Proxies from a previously exported file",
            };
            ExportProxies = new RoutedUICommandEx("Export Proxies", nameof(ExportProxies), typeof(ProxyEditCommands))
            {
                ImageResource = "data-export",
                HelpText = "Export Proxies to a file for exchange or backup",
            };
            ShowGuide = new RoutedUICommandEx("Show Guide", nameof(ShowGuide), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.I, ModifierKeys.Control) },
                ImageResource = "button-info",
                HelpText = "Show the home page quick guide",
            };

            // Ctrl+S saves and leaves the window open.
            SaveProxies = new RoutedUICommandEx("Proxies Save", nameof(SaveProxies), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.S, ModifierKeys.Control) },
                ImageResource = "save-filled",
                HelpText = "Save the current Proxies",
            };
            // Ctrl+F4 saves then closes; it differs from CloseProxies only by the Control
            // modifier, so plain F4 closes without saving.
            SaveCloseProxies = new RoutedUICommandEx("Proxies Save Close", nameof(SaveCloseProxies), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.F4, ModifierKeys.Control) },
                ImageResource = "save-filled-close-window",
                HelpText = "Save the current Proxies and close the window",
            };
            // Plain F4 with no modifier; the help text states that changes are not saved.
            CloseProxies = new RoutedUICommandEx("Proxies Close", nameof(CloseProxies), typeof(ProxyEditCommands))
            {
                InputGestures = { new KeyGesture(Key.F4) },
                ImageResource = "close",
                HelpText = "Close the window without saving any changes",
            };
        }
    }
}
