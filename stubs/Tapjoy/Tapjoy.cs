// Stand-in for the Tapjoy offerwall library (TapjoyUnity): connecting, requesting a placement's
// content and showing it. No network: the connection succeeds at once, requested content arrives
// a moment of game time later, and a shown offerwall is dismissed at once.
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public delegate void OnConnectSuccessHandler();
        public static event OnConnectSuccessHandler OnConnectSuccess;

        public static bool IsConnected { get; private set; }

        public static void Connect()
        {
            IsConnected = true;
            Debug.Log("Tapjoy: connected");
            OnConnectSuccess();
        }
    }

    public class TJPlacement
    {
        public delegate void OnContentDismissHandler(TJPlacement placement);
        public static event OnContentDismissHandler OnContentDismiss;

        /// <summary>Game seconds a content request takes to be answered, as a network answer would.</summary>
        const float ContentArrivalSeconds = 2f;

        readonly string name;
        bool requested = false;
        float requestTime = 0f;

        TJPlacement(string name)
        {
            this.name = name;
        }

        public static TJPlacement CreatePlacement(string eventName)
        {
            return new TJPlacement(eventName);
        }

        public void RequestContent()
        {
            requested = true;
            requestTime = Time.time;
        }

        public bool IsContentReady()
        {
            return requested && Time.time - requestTime >= ContentArrivalSeconds;
        }

        /// <summary>
        /// Showing uses the content up, so the placement must be requested again before its next
        /// show.
        /// </summary>
        public void ShowContent()
        {
            requested = false;
            Debug.Log("Tapjoy: offerwall " + name + " shown");
            OnContentDismiss(this);
        }
    }
}
