// Stand-in for the Parse client library: push notifications. No service sends them; the host
// hands a payload to Deliver, which raises the event as an arriving push would.
using System;

namespace Parse
{
    /// <summary>
    /// Raises ParsePushNotificationReceived for each delivered push.
    /// </summary>
    public static class ParsePush
    {
        public static event EventHandler<ParsePushNotificationEventArgs> ParsePushNotificationReceived;

        public static void Deliver(string payload)
        {
            ParsePushNotificationReceived?.Invoke(null, new ParsePushNotificationEventArgs(payload));
        }
    }

    public class ParsePushNotificationEventArgs : EventArgs
    {
        public ParsePushNotificationEventArgs(string stringPayload)
        {
            StringPayload = stringPayload;
        }

        public string StringPayload { get; private set; }
    }
}
