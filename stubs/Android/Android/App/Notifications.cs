// Stand-in for android.app notifications (Android.App): Notification, NotificationChannel, NotificationImportance and
// the app's NotificationManager, which keeps the channels and the notifications shown and prints each one, one line:
// "[notification] <title>: <text>". As on Android 8+, a notification for a channel never created is dropped (and said so).

using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;

namespace Android.App
{
    public partial class Notification : Java.Lang.Object
    {
        internal Notification()
        {
        }

        public string ChannelId { get; internal set; }

        public string Title { get; internal set; }

        public string Text { get; internal set; }

        /// <summary>The expanded text of a BigTextStyle, or null.</summary>
        public string BigText { get; internal set; }

        public int SmallIcon { get; internal set; }

        public int Priority { get; internal set; }

        public bool AutoCancel { get; internal set; }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4
    }

    public partial class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }

        public string Name { get; set; }

        public NotificationImportance Importance { get; }

        public string Description { get; set; }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();

        private readonly object gate = new object();
        private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        private readonly Dictionary<int, Notification> shown = new Dictionary<int, Notification>();

        private NotificationManager()
        {
        }

        /// <summary>
        /// The context is ignored and every call gives the one shared manager, whereas Android
        /// looks the service up through the context.
        /// </summary>
        public static NotificationManager FromContext(Android.Content.Context context) => Instance;

        /// <summary>The notifications on show, by id (a Notify with the same id replaces the earlier one).</summary>
        public IReadOnlyDictionary<int, Notification> ActiveNotifications
        {
            get
            {
                // Android's GetActiveNotifications gives an array of status bar entries; this stub
                // gives a snapshot copy keyed by id instead.
                lock (gate)
                    return new Dictionary<int, Notification>(shown);
            }
        }

        /// <summary>Creates the channel, or updates its name and description when the id exists already.</summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            if (channel == null)
                throw new ArgumentNullException(nameof(channel));
            lock (gate)
            {
                if (channels.TryGetValue(channel.Id, out var existing))
                {
                    existing.Name = channel.Name;
                    existing.Description = channel.Description;
                }
                else
                {
                    channels[channel.Id] = channel;
                }
            }
            Console.WriteLine("[notification-channel] " + channel.Id + ": " + channel.Name + " (" + channel.Importance + ")");
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (gate)
                return channelId != null && channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        public void Notify(int id, Notification notification)
        {
            if (notification == null)
                throw new ArgumentNullException(nameof(notification));
            string line = OneLine(notification.Title) + ": " + OneLine(notification.Text);
            lock (gate)
            {
                bool needsChannel = Build.VERSION.SdkInt >= BuildVersionCodes.O;
                if (needsChannel && (notification.ChannelId == null || !channels.ContainsKey(notification.ChannelId)))
                {
                    Console.WriteLine("[notification] dropped, no channel \"" + notification.ChannelId + "\": " + line);
                    return;
                }
                shown[id] = notification;
            }
            // Android posts the notification to the status bar. This stub only stores it under its
            // id and writes the one-line console text.
            Console.WriteLine("[notification] " + line);
        }

        public void Cancel(int id)
        {
            lock (gate)
                shown.Remove(id);
        }

        private static string OneLine(string text) =>
            string.Join(" / ", (text ?? string.Empty).Replace("\r", string.Empty).Split('\n').Where(l => l.Length > 0));
    }
}
