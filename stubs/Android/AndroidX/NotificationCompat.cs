// Stand-in for AndroidX NotificationCompat (AndroidX.Core.App): the builder that makes an Android.App.Notification
// (channel, icon, title, text, priority, big-text style, auto-cancel).

using Android.App;
using Android.Content;

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public const int PriorityDefault = 0;

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification notification);
        }

        public class BigTextStyle : Style
        {
            private string bigText;

            public BigTextStyle BigText(string text)
            {
                bigText = text;
                return this;
            }

            internal override void Apply(Notification notification) => notification.BigText = bigText;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly string channelId;
            private int smallIcon;
            private string title;
            private string text;
            private int priority;
            private Style style;
            private bool autoCancel;

            public Builder(Context context, string channelId)
            {
                Context = context;
                this.channelId = channelId;
            }

            public Context Context { get; }

            public Builder SetSmallIcon(int icon)
            {
                smallIcon = icon;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                this.title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                this.text = text;
                return this;
            }

            public Builder SetPriority(int priority)
            {
                this.priority = priority;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                this.style = style;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                this.autoCancel = autoCancel;
                return this;
            }

            public Notification Build()
            {
                // Build copies the builder's values straight onto the notification, with
                // auto-cancel as its own AutoCancel value; Android's builder instead assembles the
                // notification through the platform builder and records auto-cancel as
                // FLAG_AUTO_CANCEL in the notification's flags.
                var notification = new Notification
                {
                    ChannelId = channelId,
                    SmallIcon = smallIcon,
                    Title = title,
                    Text = text,
                    Priority = priority,
                    AutoCancel = autoCancel
                };
                style?.Apply(notification);
                return notification;
            }
        }
    }
}
