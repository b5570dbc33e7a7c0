/*
 * Defines the routed UI commands for locations and the files selected in them. Each command is
 * built once in the static constructor, which runs before any of these fields is first read. Each
 * gets display text, a name, an image resource key, help text and, for some, a keyboard gesture.
 * Views and the main view model bind to the static fields, so every binding shares one instance
 * per command.
 */
using DataApp.Shared.WPFGUI.Command.Model;

using System.Windows.Input;

namespace DataPlus.WPFGUI.Commands
{
    public static class ApplicationExCommands
    {
        public static RoutedUICommandEx LocationOpen;
        public static RoutedUICommandEx LocationClose;
        public static RoutedUICommandEx LocationRefresh;
        public static RoutedUICommandEx LocationReveal;
        public static RoutedUICommandEx LocationCopyPath;
        public static RoutedUICommandEx LocationCopyPathRelative;
        public static RoutedUICommandEx LocationRename;
        public static RoutedUICommandEx LocationDelete;

        /// <summary>
        /// nameof makes each command's name match its field, so renaming a field also renames its
        /// command.
        /// </summary>
        static ApplicationExCommands()
        {
            // Ctrl+L is the only gesture with a modifier in this set.
            LocationOpen = new RoutedUICommandEx("Open Location", nameof(LocationOpen), typeof(ApplicationExCommands))
            {
                InputGestures = { new KeyGesture(Key.L, ModifierKeys.Control) },
                ImageResource = "folder-open",
                HelpText = "Open a folder as a location",
            };
            // Close, Refresh, Reveal and both copy commands have no gesture of their own, only an
            // image and help text.
            LocationClose = new RoutedUICommandEx("Close Location", nameof(LocationClose), typeof(ApplicationExCommands))
            {
                ImageResource = "close",
                HelpText = "Close the location",
            };
            LocationRefresh = new RoutedUICommandEx("Refresh", nameof(LocationRefresh), typeof(ApplicationExCommands))
            {
                ImageResource = "refresh",
                HelpText = "List the location's files again",
            };
            LocationReveal = new RoutedUICommandEx("Reveal", nameof(LocationReveal), typeof(ApplicationExCommands))
            {
                ImageResource = "folder-reveal",
                HelpText = "Show the selected file in Explorer",
            };
            LocationCopyPath = new RoutedUICommandEx("Copy Path", nameof(LocationCopyPath), typeof(ApplicationExCommands))
            {
                ImageResource = "clipboard-copy",
                HelpText = "Copy the full path of the selected file",
            };
            // Shares the clipboard-copy image with Copy Path, so only the text and help tell the
            // two apart.
            LocationCopyPathRelative = new RoutedUICommandEx("Copy Relative Path", nameof(LocationCopyPathRelative), typeof(ApplicationExCommands))
            {
                ImageResource = "clipboard-copy",
                HelpText = "Copy the path of the selected file within its location",
            };
            // Rename and Delete use plain F2 and Delete keys with no modifier.
            LocationRename = new RoutedUICommandEx("Rename", nameof(LocationRename), typeof(ApplicationExCommands))
            {
                InputGestures = { new KeyGesture(Key.F2) },
                ImageResource = "rename",
                HelpText = "Rename the selected file",
            };
            LocationDelete = new RoutedUICommandEx("Delete", nameof(LocationDelete), typeof(ApplicationExCommands))
            {
                InputGestures = { new KeyGesture(Key.Delete) },
                ImageResource = "button-remove",
                HelpText = "Delete the selected file",
            };
        }
    }
}
