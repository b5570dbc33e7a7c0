// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Windows;
using Microsoft.Win32;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.Core.WPFGUI.Messages
{
    /// <summary>
    /// Asks for a file to open; Proceed and FileName tell the answer.
    /// </summary>
    public class MsgShowOpenFile
    {
        public string Title { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }

        public bool Proceed { get; set; }
    }

    /// <summary>
    /// Asks for a file to save to; Proceed and FileName tell the answer.
    /// </summary>
    public class MsgShowSaveFile
    {
        public string Title { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }

        public bool Proceed { get; set; }
    }

    /// <summary>
    /// Handles the messages above and the confirmations with the WPF dialogs.
    /// </summary>
    public static class MessageHandlers
    {
        public static void RegisterTo(Mediator mediator)
        {
            mediator.Register<MsgShowOpenFile>((sender, message) =>
            {
                OpenFileDialog dialog = new OpenFileDialog
                {
                    Title = message.Title,
                    Filter = message.Filter,
                    InitialDirectory = message.InitialDirectory,
                    FileName = message.FileName ?? string.Empty
                };
                message.Proceed = dialog.ShowDialog() == true;
                message.FileName = dialog.FileName;
                return true;
            });

            mediator.Register<MsgShowSaveFile>((sender, message) =>
            {
                SaveFileDialog dialog = new SaveFileDialog
                {
                    Title = message.Title,
                    Filter = message.Filter,
                    InitialDirectory = message.InitialDirectory,
                    FileName = message.FileName ?? string.Empty
                };
                message.Proceed = dialog.ShowDialog() == true;
                message.FileName = dialog.FileName;
                return true;
            });

            mediator.Register<MsgActionConfirmSingle>((sender, message) =>
            {
                MessageBoxResult result = MessageBox.Show(message.Message, message.Name,
                                                          message.ShowCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo);
                message.Proceed = result == MessageBoxResult.Yes;
                message.Cancelled = result == MessageBoxResult.Cancel;
                return true;
            });
        }
    }
}

namespace WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages
{
    /// <summary>
    /// Asks the user to confirm one action: Proceed when yes, Cancelled when cancel was chosen.
    /// </summary>
    public class MsgActionConfirmSingle
    {
        public string Name { get; set; }

        public string Message { get; set; }

        public bool ShowCancel { get; set; }

        public bool Proceed { get; set; }

        public bool Cancelled { get; set; }
    }
}
