using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's saved progress, purchases and settings in PlayerPrefs. Every write is saved at
/// once, so values outlive the program.
/// </summary>
public static class Storage
{
    private static readonly string HasLaunchedKey = "HasLaunchedKey";
    private static readonly string NumberOfRoundsPlayedKey = "NumberOfRoundsPlayedKey";
    private static readonly string HighScoreKey = "HighScoreKey";
    private static readonly string TotalDistanceKey = "TotalDistanceKey";
    private static readonly string TotalGameTimeKey = "TotalGameTimeKey";
    private static readonly string NumberOfIncentivesAttainedKey = "NumberOfIncentivesAttainedKey";
    private static readonly string AppDownloadedFreeKey = "AppDownloadedFreeKey";
    private static readonly string ZonesSyncTimeKey = "ZonesSyncTimeKey";
    private static readonly string GemSpawnGameTimeKey = "GemSpawnGameTimeKey";
    private static readonly string JustBoughtRagChanceKey = "JustBoughtRagChanceKey";
    private static readonly string SelectedMountKey = "SelectedMountKey";
    // These two are followed by the power-up type's name, e.g. "PowerupExpiryTimeKeyMountSpeed".
    private static readonly string PowerupExpiryTimeKey = "PowerupExpiryTimeKey";
    private static readonly string PermanentMountPurchasedKey = "PermanentMountPurchasedKey";

    /// <summary>
    /// An expiring power-up runs for one hour, as the store's descriptions say.
    /// </summary>
    private static readonly int ExpiringPowerupSeconds = 60 * 60;

    /// <summary>
    /// Called by Game.Start. The store grants the starter gems before this, while HasLaunched is
    /// still false on a first start.
    /// </summary>
    public static void Init()
    {
        SetInt(HasLaunchedKey, 1);
    }

    public static bool HasLaunched()
    {
        return PlayerPrefs.GetInt(HasLaunchedKey) > 0;
    }

    public static int GetNumberOfRoundsPlayed()
    {
        return PlayerPrefs.GetInt(NumberOfRoundsPlayedKey);
    }

    public static void IncrementNumberOfRoundsPlayed()
    {
        SetInt(NumberOfRoundsPlayedKey, GetNumberOfRoundsPlayed() + 1);
    }

    public static float GetHighScore()
    {
        return PlayerPrefs.GetFloat(HighScoreKey);
    }

    public static void SetHighScoreIfHighest(float distance)
    {
        if (distance > GetHighScore()) { SetFloat(HighScoreKey, distance); }
    }

    public static float GetTotalDistance()
    {
        return PlayerPrefs.GetFloat(TotalDistanceKey);
    }

    public static void IncrementTotalDistance(float distance)
    {
        SetFloat(TotalDistanceKey, GetTotalDistance() + distance);
    }

    public static float GetTotalGameTime()
    {
        return PlayerPrefs.GetFloat(TotalGameTimeKey);
    }

    public static void IncrementTotalGameTime(float gameTime)
    {
        SetFloat(TotalGameTimeKey, GetTotalGameTime() + gameTime);
    }

    public static int GetNumberOfIncentivesAttained()
    {
        return PlayerPrefs.GetInt(NumberOfIncentivesAttainedKey);
    }

    public static void IncrementNumberOfIncentivesAttained()
    {
        SetInt(NumberOfIncentivesAttainedKey, GetNumberOfIncentivesAttained() + 1);
    }

    /// <summary>
    /// False until the first config has arrived, so no interstitials are shown before then.
    /// </summary>
    public static bool AppDownloadedFree()
    {
        return PlayerPrefs.GetInt(AppDownloadedFreeKey) > 0;
    }

    public static bool HasSetAppDownloadedFree()
    {
        return PlayerPrefs.HasKey(AppDownloadedFreeKey);
    }

    public static void SetAppDownloadedFree(bool free)
    {
        SetInt(AppDownloadedFreeKey, free ? 1 : 0);
    }

    /// <summary>
    /// Stored as a float, because ParseManager reads the value back with PlayerPrefs.GetFloat.
    /// </summary>
    public static void SetDouble(string key, double value)
    {
        SetFloat(key, (float)value);
    }

    public static void SetZonesSyncTimeToNow()
    {
        SetTime(ZonesSyncTimeKey, TimeManager.SecondsSinceEpoch());
    }

    /// <summary>
    /// Seconds since the epoch, 0 when the zones were never synced.
    /// </summary>
    public static double GetZonesSyncTime()
    {
        return GetTime(ZonesSyncTimeKey);
    }

    public static float GetGemSpawnGameTime()
    {
        return PlayerPrefs.GetFloat(GemSpawnGameTimeKey);
    }

    public static void SetGemSpawnGameTime(float gameTime)
    {
        SetFloat(GemSpawnGameTimeKey, gameTime);
    }

    /// <summary>
    /// Buying again restarts the hour from now.
    /// </summary>
    public static void BuyExpiringPowerup(Powerup powerup)
    {
        SetTime(PowerupExpiryTimeKey + powerup.Type, TimeManager.SecondsSinceEpoch() + ExpiringPowerupSeconds);
    }

    /// <summary>
    /// Whole seconds left by the wall clock, so the time runs out between rounds too. 0 when it has
    /// run out or was never bought.
    /// </summary>
    public static int SecondsRemainingForPowerupType(PowerupType type)
    {
        return (int)Math.Max(0, GetTime(PowerupExpiryTimeKey + type) - TimeManager.SecondsSinceEpoch());
    }

    public static void SetJustBoughtRagChance()
    {
        SetInt(JustBoughtRagChanceKey, 1);
    }

    public static bool JustBoughtRagChance()
    {
        return PlayerPrefs.GetInt(JustBoughtRagChanceKey) > 0;
    }

    public static void ResetJustBoughtRagChance()
    {
        SetInt(JustBoughtRagChanceKey, 0);
    }

    public static bool HasPurchasedPermanentMount(Powerup powerup)
    {
        return PlayerPrefs.GetInt(PermanentMountPurchasedKey + powerup.Type) > 0;
    }

    public static void PurchasePermanentMount(Powerup powerup)
    {
        SetInt(PermanentMountPurchasedKey + powerup.Type, 1);
    }

    /// <summary>
    /// ConvertGemToCoins stands for no mount.
    /// </summary>
    public static PowerupType GetSelectedMount()
    {
        return (PowerupType)PlayerPrefs.GetInt(SelectedMountKey, (int)PowerupType.ConvertGemToCoins);
    }

    public static void SetSelectedMount(PowerupType type)
    {
        SetInt(SelectedMountKey, (int)type);
    }

    static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Seconds since the epoch are too large for a float's precision (about two minutes at today's
    /// values), so times are kept as round-trip strings.
    /// </summary>
    static void SetTime(string key, double seconds)
    {
        PlayerPrefs.SetString(key, seconds.ToString("R", CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    static double GetTime(string key)
    {
        return double.Parse(PlayerPrefs.GetString(key, "0"), CultureInfo.InvariantCulture);
    }
}
