/*
 * Keeps one persistent ad object that starts the Appodeal SDK for interstitial and non-skippable
 * video ads and registers itself as the listener for non-skippable and rewarded video callbacks.
 * Static methods let game code show an interstitial, subject to storage checks, or a video once
 * one has loaded. A caller that needs to react to a video's end assigns VideoAdDidFinish before
 * calling ShowVideo.
 */
using UnityEngine;
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AdManager : MonoBehaviour, IRewardedVideoAdListener, INonSkippableVideoAdListener
{
	/// <summary>
	/// Ad types are combined with bitwise OR at initialization, so each must be a distinct bit: 1 |
	/// 128 gives 129.
	/// </summary>
	const int InterstitialAdType = 1;
	const int NonSkippableVideoAdType = 128;

	/// <summary>
	/// Invoked once per video, from whichever of its finished and closed callbacks comes first,
	/// then cleared; the caller sets it again before the next video.
	/// </summary>
	public static Action VideoAdDidFinish = null;
	string appKey  = "YOUR_APPODEAL_APP_KEY";

	public static AdManager instance = null;

	/// <summary>
	/// The first AdManager becomes the shared instance and survives scene loads, while any later
	/// copy destroys its own game object.
	/// </summary>
	void Awake () 
	{
		if(instance == null) 
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			Destroy(this.gameObject);
		}

		InitAppodeal ();
	}

	void InitAppodeal ()
	{
		bool isTestMode = false;

		if (isTestMode) 
		{
			appKey = "YOUR_APPODEAL_TEST_APP_KEY";
		}
		Appodeal.disableLocationPermissionCheck();
		Appodeal.initialize(appKey, InterstitialAdType | NonSkippableVideoAdType);
		// Both registrations pass the static instance, so the SDK reports video events to the
		// first AdManager.
		Appodeal.setNonSkippableVideoCallbacks(instance);
		Appodeal.setRewardedVideoCallbacks(instance);
	}

	/// <summary>
	/// An interstitial is shown only for the free download and only after at least two rounds have
	/// been played. Otherwise the call does nothing.
	/// </summary>
	public static void ShowInterstitial ()
	{
		if (!Storage.AppDownloadedFree ())
		{
			return;
		}

		if (Storage.GetNumberOfRoundsPlayed () < 2)
		{
			return;
		}

		Appodeal.show(InterstitialAdType);
	}

	public static bool CanShowVideo ()
	{
		return Appodeal.isLoaded (NonSkippableVideoAdType);
	}

	/// <summary>
	/// Returns false without showing anything when no non-skippable video has loaded, so the caller
	/// can choose another path. True means a show was requested.
	/// </summary>
	public static bool ShowVideo ()
	{
		if (!CanShowVideo ()) 
		{
			return false;
		}
		Appodeal.show(NonSkippableVideoAdType);
		return true;
	}

	#region NonSkippableVideoAd callback handlers
	
	public void onNonSkippableVideoLoaded() 
	{
		Debug.Log ("onNonSkippableVideoLoaded");
	}
	
	public void onNonSkippableVideoFailedToLoad() 
	{
		Debug.Log ("onNonSkippableVideoFailedToLoad");
	}
	
	public void onNonSkippableVideoShown() 
	{
		Debug.Log ("onNonSkippableVideoShown");
	}
	
	public void onNonSkippableVideoFinished() 
	{
		Debug.Log ("onNonSkippableVideoFinished");

		if (VideoAdDidFinish != null)
		{
			VideoAdDidFinish ();
			VideoAdDidFinish = null;
		}
	}
	
	public void onNonSkippableVideoClosed() 
	{
		Debug.Log ("onNonSkippableVideoClosed");

		if (VideoAdDidFinish != null)
		{
			VideoAdDidFinish ();
			VideoAdDidFinish = null;
		}
	}
	#endregion	

	#region RewardedVideoAd callback handlers

	public void onRewardedVideoLoaded() 
	{
		Debug.Log ("onRewardedVideoLoaded");
	}

	public void onRewardedVideoFailedToLoad() 
	{
		Debug.Log ("onRewardedVideoFailedToLoad");
	}

	public void onRewardedVideoShown() 
	{
		Debug.Log ("onRewardedVideoShown");
	}

	public void onRewardedVideoFinished(int amount, string name) 
	{
		Debug.Log ("onRewardedVideoFinished");
		if (VideoAdDidFinish != null)
		{
			VideoAdDidFinish ();
			VideoAdDidFinish = null;
		}
	}

	public void onRewardedVideoClosed()
	{
		Debug.Log ("onRewardedVideoClosed");
		if (VideoAdDidFinish != null)
		{
			VideoAdDidFinish ();
			VideoAdDidFinish = null;
		}
	}

	#endregion
}
