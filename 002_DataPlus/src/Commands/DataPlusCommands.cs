/*
 * Defines the routed UI commands for the document and the operation, each created once in the
 * static constructor with text, a name taken from its field, an image key, help text and a key
 * gesture. Start and Stop share F9 and are told apart only by the Shift modifier.
 */
using DataApp.Shared.WPFGUI.Command.Model;

using System.Windows.Input;

namespace DataPlus.WPFGUI.Commands
{
    public static class DataPlusCommands
    {
        public static RoutedUICommandEx DocumentOpen;
        public static RoutedUICommandEx DocumentReload;
        public static RoutedUICommandEx ShowGuide;

        public static RoutedUICommandEx OperationStart;
        public static RoutedUICommandEx OperationStop;

        static DataPlusCommands()
        {
            // Ctrl+O opens the file dialog; the main view model binds it to its document-open
            // action.
            DocumentOpen = new RoutedUICommandEx("Open", nameof(DocumentOpen), typeof(DataPlusCommands))
            {
                InputGestures = { new KeyGesture(Key.O, ModifierKeys.Control) },
                ImageResource = "document-open",
                HelpText = "Open a delimited file as the document",
            };
            // F5 reads the current file again; the view model disables it while the source file
            // does not exist.
            DocumentReload = new RoutedUICommandEx("Reload", nameof(DocumentReload), typeof(DataPlusCommands))
            {
                InputGestures = { new KeyGesture(Key.F5) },
                ImageResource = "document-reload",
                HelpText = "Read the document again from its file",
            };
            ShowGuide = new RoutedUICommandEx("Guide", nameof(ShowGuide), typeof(DataPlusCommands))
            {
                InputGestures = { new KeyGesture(Key.F1) },
                ImageResource = "button-info",
                HelpText = "Show the quick guide",
            };
            // Plain F9 starts and Shift+F9 stops, so a change to one gesture should keep the pair
            // distinct.
            OperationStart = new RoutedUICommandEx("Start", nameof(OperationStart), typeof(DataPlusCommands))
            {
                InputGestures = { new KeyGesture(Key.F9) },
                ImageResource = "operation-start",
                HelpText = "Run the operation over the whole document and write the output file",
            };
            OperationStop = new RoutedUICommandEx("Stop", nameof(OperationStop), typeof(DataPlusCommands))
            {
                InputGestures = { new KeyGesture(Key.F9, ModifierKeys.Shift) },
                ImageResource = "operation-stop",
                HelpText = "Stop the running operation",
            };
        }
    }
}
