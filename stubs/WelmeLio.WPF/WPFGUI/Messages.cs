// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Windows;
using Microsoft.Win32;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

namespace WelmeLio.Core.WPFGUI.Messages
{
    /// <summary>
    /// Asks for a file; Proceed and FileName tell the answer.
    /// </summary>
    public abstract class MsgShowFile
    {
        public string Title { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }

        public bool Proceed { get; set; }
    }

    /// <summary>
    /// Asks for a file to open.
    /// </summary>
    public class MsgShowOpenFile : MsgShowFile
    {
    }

    /// <summary>
    /// Asks for a file to save to.
    /// </summary>
    public class MsgShowSaveFile : MsgShowFile
    {
    }

    /// <summary>
    /// Handles the messages above and the confirmations with the WPF dialogs.
    /// </summary>
    public static class MessageHandlers
    {
        public static void RegisterTo(Mediator mediator)
        {
            mediator.Register<MsgShowOpenFile>((sender, message) => ShowFileDialog(new OpenFileDialog(), message));
            mediator.Register<MsgShowSaveFile>((sender, message) => ShowFileDialog(new SaveFileDialog(), message));

            mediator.Register<MsgActionConfirmSingle>((sender, message) =>
            {
                MessageBoxResult result = MessageBox.Show(message.Message, message.Name,
                                                          message.ShowCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo);
                message.Proceed = result == MessageBoxResult.Yes;
                message.Cancelled = result == MessageBoxResult.Cancel;
                return true;
            });
        }

        private static bool ShowFileDialog(FileDialog dialog, MsgShowFile message)
        {
            dialog.Title = message.Title;
            dialog.Filter = message.Filter;
            dialog.InitialDirectory = message.InitialDirectory;
            dialog.FileName = message.FileName ?? string.Empty;
            message.Proceed = dialog.ShowDialog() == true;
            message.FileName = dialog.FileName;
            return true;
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
