// Stand-in for the UTNotifications local-notification plug-in (UTNotifications.Manager): an inert recorder.
// Nothing is ever shown; it keeps what is scheduled and whether notifications are enabled, for tests to read.
using System;
using System.Collections.Generic;

namespace UTNotifications {
    /// <summary>One ScheduleNotificationRepeating call, as recorded.</summary>
    public sealed class ScheduledNotification {
        public DateTime FireDate { get; private set; }
        /// <summary>Seconds between repeats.</summary>
        public int RepeatInterval { get; private set; }
        public string ContentTitle { get; private set; }
        public string ContentText { get; private set; }
        public int NotifyId { get; private set; }
        public IDictionary<string, string> UserData { get; private set; }
        public string NotificationProfile { get; private set; }
        public int BadgeNumber { get; private set; }

        internal ScheduledNotification(DateTime fireDate, int repeatInterval, string contentTitle, string contentText, int notifyId,
                                       IDictionary<string, string> userData, string notificationProfile, int badgeNumber) {
            FireDate = fireDate;
            RepeatInterval = repeatInterval;
            ContentTitle = contentTitle;
            ContentText = contentText;
            NotifyId = notifyId;
            UserData = userData == null ? null : new Dictionary<string, string>(userData);
            NotificationProfile = notificationProfile;
            BadgeNumber = badgeNumber;
        }
    }

    public class Manager {
        private static Manager instance;
        private readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

        private Manager() {
            NotificationsEnabled = true;
        }

        public static Manager Instance {
            get {
                if (instance == null)
                    instance = new Manager();
                return instance;
            }
        }

        /// <summary>True once Initialize has been called.</summary>
        public bool Initialized { get; private set; }

        /// <summary>Last value given to SetNotificationsEnabled; true at start.</summary>
        public bool NotificationsEnabled { get; private set; }

        /// <summary>The notifications scheduled and not cancelled, in scheduling order.</summary>
        public IReadOnlyList<ScheduledNotification> ScheduledNotifications {
            get { return scheduled.AsReadOnly(); }
        }

        /// <summary>Always succeeds.</summary>
        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false) {
            Initialized = true;
            return true;
        }

        public void CancelAllNotifications() {
            scheduled.Clear();
        }

        public void SetNotificationsEnabled(bool enabled) {
            NotificationsEnabled = enabled;
        }

        /// <summary>Records the notification; one with the same notifyId is replaced (it keeps its place).</summary>
        public void ScheduleNotificationRepeating(DateTime fireDate, int repeatInterval, string contentTitle, string contentText, int notifyId,
                                                  IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1) {
            ScheduledNotification n = new ScheduledNotification(fireDate, repeatInterval, contentTitle, contentText, notifyId,
                                                                userData, notificationProfile, badgeNumber);
            int i = scheduled.FindIndex(x => x.NotifyId == notifyId);
            if (i < 0)
                scheduled.Add(n);
            else
                scheduled[i] = n;
        }

        /// <summary>Test hook: a fresh Instance (not initialized, enabled, nothing scheduled).</summary>
        public static void ResetForTests() {
            instance = null;
        }
    }
}
