/*
 * Holds one message bar entry: its text, level and the local time it was created, all fixed at
 * construction.
 */
using DataPlus.WPFGUI.WindowView.Main.Constant;

namespace DataPlus.WPFGUI.WindowView.Main.Notification.Model
{
    public class MessageItem
    {
        public MessageItem(string text, MessageLevel level)
        {
            Text = text;
            Level = level;
            Time = DateTime.Now;
        }

        public string Text { get; }

        public MessageLevel Level { get; }

        public DateTime Time { get; }
    }
}
