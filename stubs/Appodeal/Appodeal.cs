// Stand-in for the Appodeal ads library (AppodealAds.Unity.Api): ad services are not rebuilt.
// Initializing a set of ad types makes those types count as loaded; showing one prints a line
// and, for the non-skippable video, reports it to the registered listener as a played video.
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        /// <summary>Ad type bits, combined with bitwise OR as in the library.</summary>
        public const int INTERSTITIAL = 1;
        public const int NON_SKIPPABLE_VIDEO = 128;

        static int initializedTypes = 0;
        static INonSkippableVideoAdListener nonSkippableVideoListener = null;

        /// <summary>Nothing to do: the stand-in asks for no location.</summary>
        public static void disableLocationPermissionCheck()
        {
        }

        public static void initialize(string appKey, int adTypes)
        {
            initializedTypes |= adTypes;
            Debug.Log("Appodeal: initialized with key " + appKey + " for ad types " + adTypes);
        }

        public static void setNonSkippableVideoCallbacks(INonSkippableVideoAdListener listener)
        {
            nonSkippableVideoListener = listener;
        }

        /// <summary>
        /// Accepted but not kept: the stand-in reports type 128 as a non-skippable video, so no
        /// rewarded video is ever played.
        /// </summary>
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
        }

        /// <summary>An initialized type stays loaded, as the library caches the next ad after a show.</summary>
        public static bool isLoaded(int adTypes)
        {
            return (initializedTypes & adTypes) != 0;
        }

        /// <summary>Shows one ad of the given types; false, doing nothing, when none is initialized.</summary>
        public static bool show(int adTypes)
        {
            int types = initializedTypes & adTypes;

            if ((types & NON_SKIPPABLE_VIDEO) != 0)
            {
                Debug.Log("Appodeal: video ad played");
                if (nonSkippableVideoListener != null)
                {
                    nonSkippableVideoListener.onNonSkippableVideoShown();
                    nonSkippableVideoListener.onNonSkippableVideoFinished();
                    nonSkippableVideoListener.onNonSkippableVideoClosed();
                }
                return true;
            }

            if ((types & INTERSTITIAL) != 0)
            {
                Debug.Log("Appodeal: interstitial shown");
                return true;
            }

            return false;
        }
    }
}
