/*
 * A persistent singleton that refreshes the Parse remote config at most once every 1800 seconds
 * and reads game settings out of it. Awake keeps the first instance across scene loads and starts
 * a fetch if one is due. The fetch runs as a coroutine on that instance and records when it
 * succeeded in local prefs. Every static getter asks ConfigObjectForKey for a key equal to its own
 * method name, found by reflection, and falls back to a hard-coded default. Renaming a getter
 * therefore changes which config key it reads.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;

using Parse;
using Tasks = System.Threading.Tasks;
using Linq = System.Linq;

public class ParseManager : MonoBehaviour
{
    /// <summary>
    /// These are the local prefs keys for the time of the last successful fetch and for whether any
    /// fetch has finished.
    /// </summary>
    static string LastConfigFetchTimeKey = "LastConfigFetchTimeKey";
    static string HasFetchedConfigKey = "HasFetchedConfigKey";

	public static ParseManager instance;
	/// <summary>
	/// This flag is set while a fetch coroutine is running, so a second call cannot start an
	/// overlapping fetch.
	/// </summary>
	static bool fetchingConfig;

    void Awake()
    {
        // The first instance survives scene changes and later copies destroy themselves.
        // FetchConfigIfNeeded is still called from a copy's Awake, but its time check and the
        // running-fetch flag stop a repeated fetch.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        FetchConfigIfNeeded();
    }

    public static bool FetchingConfig
    {
        get
        {
            return fetchingConfig;
        }
    }
    
    #region Methods
    /// <summary>
    /// This is true once any fetch has completed, even a failed one, because the completion handler
    /// sets the flag before checking the result.
    /// </summary>
    public static bool HasFetchedConfig()
    {
        return PlayerPrefs.GetInt(HasFetchedConfigKey) > 0;
    }

    static int SecondsBetweenFetches()
    {
        // 30 mins
        return 1800;
    }

    static void FetchConfigIfNeeded()
    {
        float lastFetchTime = PlayerPrefs.GetFloat(LastConfigFetchTimeKey);
        double now = TimeManager.SecondsSinceEpoch();
        double delta = SecondsBetweenFetches();

        // A fetch runs when no time has been stored or at least 1800 seconds have passed. If the
        // last fetch was at 1000, then at 2500 (1500 elapsed) nothing happens, and at 3000 a fetch
        // starts.
        if (lastFetchTime > 0 && (now - lastFetchTime) < delta) { return; }

        FetchConfig();
    }

    /// <summary>
    /// Fetches the config
    /// </summary>
    static void FetchConfig()
    {
        // FetchConfig needs `instance`, since the coroutine runs on it. Awake assigns `instance`
        // before calling here.
        if (fetchingConfig) { return; }

        fetchingConfig = true;
        instance.StartCoroutine(FetchConfigAsync(delegate(ParseConfig config)
        {
            Debug.Log("fetched config");
            PlayerPrefs.SetInt(HasFetchedConfigKey, 1);

            // Only a successful fetch stores the time, so after a failure the next check tries
            // again. The app-free flag is written only once, from the first successful config.
            if (config != null)
            {
                Storage.SetDouble(LastConfigFetchTimeKey, TimeManager.SecondsSinceEpoch());

                if (!Storage.HasSetAppDownloadedFree())
                {
                    Storage.SetAppDownloadedFree(AppIsFree());
                }
            }
            PlayerPrefs.Save();
            fetchingConfig = false;
        }));
    }

    /// <summary>
    /// Asyncronously fetches the config!
    /// </summary>
    /// <returns>The config async.</returns>
    public static IEnumerator FetchConfigAsync(Action<ParseConfig> completion)
    {
        // The task is polled once per frame until it finishes. A faulted task gives the completion
        // callback a null config.
        var task = ParseConfig.GetAsync();
        while (!task.IsCompleted) yield return null;

        ParseConfig config = null;
        if (!task.IsFaulted)
        {
            config = task.Result;
        }
        completion(config);
    }

    #endregion
    
    #region Config Getters
    /// <summary>
    /// The out value is always assigned: it is the config value when the key exists and the default
    /// otherwise, including when reading the current config throws. The return value is true only
    /// when the key was found.
    /// </summary>
    static bool ConfigObjectForKey<T>(string key, out T result, T defaultValue)
    {
        ParseConfig config = null;

        try
        {
            config = ParseConfig.CurrentConfig;
        }
        catch (Exception e)
        {
            Debug.Log("e: " + e);
            result = defaultValue;
            return false;
        }

        bool exists = false;

        if (config != null)
        {
            exists = config.TryGetValue(key, out result);
            if (!exists)
            {
                result = defaultValue;
            }
        }
        else
        {
            result = defaultValue;
        }

        return exists;
    }

    /// kill switch
	public static bool AppIsLive()
	{
        // The key is this method's name, "AppIsLive". With no config or no key, the result is
        // false.
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        bool result;
        ConfigObjectForKey<bool>(methodBase.Name, out result, false);

        return result;
	}

    /// removes ads
    public static bool AppIsFree()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        bool result;
        ConfigObjectForKey<bool>(methodBase.Name, out result, false);

        return result;
    }

    /// <summary>
    /// Default prices are keyed by mount display titles, such as "Dragon" → 250. A config value
    /// under "MountPrices" replaces this whole table.
    /// </summary>
    public static IDictionary<string, int> MountPrices()
    {
        var key = System.Reflection.MethodInfo.GetCurrentMethod().Name;

        var defaultPrices = new Dictionary<string, int>()
        {
            { Powerup.TitleForType(PowerupType.PermanentMountDragon), 250 },
            { Powerup.TitleForType(PowerupType.PermanentMountKoenigsegg), 100 },
            { Powerup.TitleForType(PowerupType.PermanentMountPegasus), 250 },
            { Powerup.TitleForType(PowerupType.PermanentMountPowersuit), 600 },
            { Powerup.TitleForType(PowerupType.PermanentMountUnicorn), 350 },
            { Powerup.TitleForType(PowerupType.PermanentMountWizard), 450 },
        };

        IDictionary<string, int> result;
        ConfigObjectForKey<IDictionary<string, int>>(key, out result, defaultPrices);
        return result;
    }

    /// <summary>
    /// Returns 0 for a title missing from the table. With the defaults, "Wizard" gives 450.
    /// </summary>
    public static int PriceForMount(string mount)
    {
        var mountPrices = MountPrices();
        if (mountPrices.ContainsKey(mount))
        {
            return mountPrices[mount];
        }

        return 0;
    }

    /// version of the store data. change this to force users to get all products again
    public static int StoreVersion()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 0);

        return result;
    }

    /// <summary>
    /// Tiers other than 1–5 return 0, and so does gem tier 5, for which there is no gem pack.
    /// </summary>
    public static int AmountForTier(int tier, bool isCoin)
    {
        // Tier 2 returns Tier2Coins (350000 by default) when isCoin is true, and Tier2Gems (500 by
        // default) otherwise.
        switch (tier)
        {
            case 1:
                return isCoin ? Tier1Coins() : Tier1Gems();
            case 2:
                return isCoin ? Tier2Coins() : Tier2Gems();
            case 3:
                return isCoin ? Tier3Coins() : Tier3Gems();
			case 4:
                return isCoin ? Tier4Coins() : Tier4Gems();
			case 5:
                return isCoin ? Tier5Coins() : 0;
        }

        return 0;
    }

    #region In Game Currency amounts

    /// <summary>
    /// Each tier getter reads the key named after itself, such as "Tier1Coins", with the number
    /// given here as its default.
    /// </summary>
    public static int Tier1Coins()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 100000);

        return result;
    }

    public static int Tier2Coins()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 350000);

        return result;
    }

    public static int Tier3Coins()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 700000);

        return result;
    }

    public static int Tier4Coins()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 1500000);

        return result;
    }

	public static int Tier5Coins()
	{
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 9999999);

        return result;
        
	}

    /// <summary>
    /// This uses the same lookup by method name as the coin tiers, with the name stored in `key`
    /// first.
    /// </summary>
    public static int Tier1Gems()
    {
        var key = System.Reflection.MethodInfo.GetCurrentMethod().Name;

        int defaultValue = 150;
        int result; 
        ConfigObjectForKey<int>(key, out result, defaultValue);
        return result;
    }

    public static int Tier2Gems()
    {
        var key = System.Reflection.MethodInfo.GetCurrentMethod().Name;

        int defaultValue = 500;
        int result; 
        ConfigObjectForKey<int>(key, out result, defaultValue);
        return result;
    }

    public static int Tier3Gems()
    {
        var key = System.Reflection.MethodInfo.GetCurrentMethod().Name;

        int defaultValue = 900;
        int result; 
        ConfigObjectForKey<int>(key, out result, defaultValue);
        return result;
    }

    public static int Tier4Gems()
    {
        var key = System.Reflection.MethodInfo.GetCurrentMethod().Name;

        int defaultValue = 2000;
        int result; 
        ConfigObjectForKey<int>(key, out result, defaultValue);
        return result;
    }
    #endregion

    /// <summary>
    /// Only these three types have coin prices here. Every other type, including the mounts and gem
    /// conversion, returns 0.
    /// </summary>
    public static int PriceForPowerupType(PowerupType type)
    {
        switch (type)
        {
            case PowerupType.MountSpeed:
                return PriceForMountSpeed();
            case PowerupType.RagChance:
                return PriceForRagChance();
            case PowerupType.Rag:
                return PricePerRag();
        }

        return 0;
    }

    /*
     Prices
        these values are the in game coin prices
     */
    public static int PricePerRag()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 1500);

        return result;
    }

    public static int PriceForMountSpeed()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 15000);

        return result;
    }

    public static int PriceForRagChance()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 2500);

        return result;
    }

    /// <summary>
    /// This is one and a half rag prices, truncated. The default 1500 gives 2250, and a price of
    /// 1001 gives 1501.
    /// </summary>
    public static int PriceToContinue()
    {
        return (int)(PricePerRag() * 1.5f);
    }

    /// <summary>
    /// This is the number of coins one gem converts to. The store button shows it as "→ N" and
    /// stores it as the button's Price.
    /// </summary>
    public static int CoinsPerGem()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 650);

        return result;
    }

    /*
      Power Up Settings
        15 seconds
     */
    public static float PowerupDuration()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        float result;
        ConfigObjectForKey<float>(methodBase.Name, out result, 15.0f);

        return result;
    }

    /// <summary>
    /// ZonesHalfLife defaults to 120 and ZonesOffset below defaults to 0.
    /// </summary>
    public static float ZonesHalfLife()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        float result;
        ConfigObjectForKey<float>(methodBase.Name, out result, 120);

        return result;
    }

    public static float ZonesOffset()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        float result;
        ConfigObjectForKey<float>(methodBase.Name, out result, 0);

        return result;
    }

    /*
      Gems - gems are rare powerups that can buy other premium items    
        78 seconds
     */
    public static float GemSpawnTime()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        float result;
        ConfigObjectForKey<float>(methodBase.Name, out result, 78.0f);

        return result;
    }

    #region Speed Settings

    /*
      Speed - how fast you progress through the game
        9, 1.7, 25
     */
    public static float BackgroundStartSpeed()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        float result;
        ConfigObjectForKey<float>(methodBase.Name, out result, 9f);

        return result;
    }

    public static float BackgroundSpeedIncrease()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        float result;
        ConfigObjectForKey<float>(methodBase.Name, out result, 1.7f);

        return result;
    }

    public static float BackgroundMaxSpeed()
    {
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        float result;
        ConfigObjectForKey<float>(methodBase.Name, out result, 25.0f);

        return result;
    }
    #endregion

    #region  Incentive config
    /*
        All incentive config options
    */
	public static int Incentive100mWinAmount()
	{
        // The incentive getters follow the same pattern. For example, this one reads the key
        // "Incentive100mWinAmount", with a default of 50.
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 50);

        return result;
        
	}

	public static int Incentive500mWinAmount()
	{
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 100);

        return result;
	}

	public static int IncentiveCoinWinAmount()
	{
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 25000);

        return result;
	}

	public static int IncentiveGemWinAmount()
	{
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 50);

        return result;
	}

	public static int IncentiveDistance()
	{
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 1000);

        return result;
	}

	public static int IncentivePrizeAfter()
	{
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        int result;
        ConfigObjectForKey<int>(methodBase.Name, out result, 5);

        return result;
	}

	/// <summary>
	/// This is the one string setting. It falls back to "Mystery Box" when the key is missing.
	/// </summary>
	public static string IncentiveName()
	{
        MethodBase methodBase = System.Reflection.MethodInfo.GetCurrentMethod();

        string result;
        ConfigObjectForKey<string>(methodBase.Name, out result, "Mystery Box");

        return result;
	}
    #endregion
    #endregion
}
