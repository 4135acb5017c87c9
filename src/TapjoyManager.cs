using UnityEngine;
using System;
using TapjoyUnity;

/// <summary>
/// Connects to the offerwall service, keeps the offerwall's content requested, shows it, and
/// forwards its dismissal to DidDismiss. The state and handlers are static, so the store can use
/// them whether or not Awake has run.
/// </summary>
public class TapjoyManager : MonoBehaviour
{
	const string OfferwallPlacementName = "Offerwall";

	/// <summary>
	/// Invoked when the player closes the offerwall.
	/// </summary>
	public static Action DidDismiss = null;

	public static TapjoyManager instance = null;

	static TJPlacement offerwallPlacement = null;

	/// <summary>
	/// Set when the content is requested, and cleared when the shown content is dismissed, since
	/// showing uses it up. While set, the content is either on its way or ready.
	/// </summary>
	static bool contentRequested = false;
	static bool handlersAdded = false;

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

		// A new start has no content yet.
		offerwallPlacement = null;
		contentRequested = false;
		AddHandlersIfNeeded ();
	}

	/// <summary>
	/// Adds the handlers once, from Awake or from the first call, whichever comes first.
	/// </summary>
	static void AddHandlersIfNeeded ()
	{
		if (handlersAdded)
		{
			return;
		}
		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		TJPlacement.OnContentDismiss += HandleContentDismiss;
		handlersAdded = true;
	}

	/// <summary>
	/// Connects on the first call, which requests the content once connected; later calls request
	/// the content again if it is neither ready nor on its way.
	/// </summary>
	public static void ConnectIfNeeded ()
	{
		AddHandlersIfNeeded ();

		if (!Tapjoy.IsConnected)
		{
			Tapjoy.Connect ();
		}
		else
		{
			RequestContentIfNeeded ();
		}
	}

	static void RequestContentIfNeeded ()
	{
		if (contentRequested)
		{
			return;
		}
		if (offerwallPlacement == null)
		{
			offerwallPlacement = TJPlacement.CreatePlacement (OfferwallPlacementName);
		}
		offerwallPlacement.RequestContent ();
		contentRequested = true;
	}

	public static bool ContentIsReady ()
	{
		return offerwallPlacement != null && offerwallPlacement.IsContentReady ();
	}

	/// <summary>
	/// Callers check ContentIsReady first, so the placement exists here.
	/// </summary>
	public static void ShowContent ()
	{
		offerwallPlacement.ShowContent ();
	}

	#region Tapjoy callback handlers

	static void HandleConnectSuccess () 
	{
		Debug.Log ("HandleConnectSuccess");
		RequestContentIfNeeded ();
	}

	static void HandleContentDismiss (TJPlacement placement) 
	{
		Debug.Log ("HandleContentDismiss");
		contentRequested = false;

		if (DidDismiss != null)
		{
			DidDismiss ();
		}
	}

	#endregion
}
