/*
 * Singleton MonoBehaviour that wires Soomla store events to the game: Awake subscribes its
 * handlers, records the catalog version and initializes the store with RagrunAssets. Static
 * helpers read and change coin, gem and rag balances through the catalog's items. Balance-change
 * events are re-raised through the static CurrencyBalanceChanged and GoodBalanceChanged actions.
 * Market purchases start a device activity indicator, which the purchase, cancel and error
 * handlers stop.
 */
using System;
using UnityEngine;
using Soomla;
using Soomla.Store;
using System.Linq;
using System.Collections.Generic;

public class StoreManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; Initialize dereferences it, so it must be assigned before Initialize
    /// runs.
    /// </summary>
    public static StoreManager instance = null;
    // Actions
    public static Action<VirtualCurrency,  int, int> CurrencyBalanceChanged;
    public static Action<VirtualGood, int, int> GoodBalanceChanged;
    
    public static int Version;
    /// <summary>
    /// A later StoreManager destroys its own object, so the first one survives scene loads.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }
        
        Initialize();
    }
    
    
    private static void Initialize(){
        // Two different handlers both listen to OnUnexpectedStoreError, so an error stops the
        // indicator and also logs twice.
        StoreEvents.OnSoomlaStoreInitialized += instance.OnSoomlaStoreInitialized;
        StoreEvents.OnCurrencyBalanceChanged += instance.OnCurrencyBalanceChanged;
        StoreEvents.OnUnexpectedStoreError += instance.OnUnexpectedStoreError;
        StoreEvents.OnMarketPurchase += instance.OnSoomlaMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled += instance.OnSoomlaMarketPurchaseCancelled;
        StoreEvents.OnItemPurchased += instance.OnSoomlaItemPurchased;
        StoreEvents.OnItemPurchaseStarted += instance.OnSoomlaItemPurchaseStarted;
        StoreEvents.OnMarketPurchaseDeferred += instance.OnSoomlaPurchaseDeferred;
        StoreEvents.OnGoodBalanceChanged += instance.OnSoomlaGoodBalanceChanged;
        StoreEvents.OnUnexpectedStoreError += instance.OnSoomlaUnexpectedStoreError;
        // Version is recorded before SoomlaStore.Initialize, so later update checks compare
        // against the catalog actually loaded.
        RagrunAssets rfStoreAssets = new RagrunAssets();
        Version = rfStoreAssets.GetVersion();
        SoomlaStore.Initialize(rfStoreAssets);
    }

    public static void UpdateAssetsIfNeeded()
    {
        // Only a higher remote version reloads the catalog; an equal or lower one leaves the store
        // assets as they are.
        if (ParseManager.StoreVersion () > Version)
        {
            RagrunAssets rfStoreAssets = new RagrunAssets();
            Version = rfStoreAssets.GetVersion();
            StoreInfo.SetStoreAssets(rfStoreAssets);
        }

    }

    public static void BuyIap(Iap iap) {
        // Rebuilds the id made by RagrunAssets.InAppId; a coin IAP of tier 2, for example, looks
        // up "coins2".
        string iapString = (iap.IsCoinIap()) ? "coins" + iap.Tier() : "gems" + iap.Tier();

		VirtualItem item = StoreInfo.PurchasableItems [iapString];
		((PurchasableVirtualItem)item).Buy("buy");


        // Started after the purchase request; the market purchase, cancellation and
        // unexpected-error handlers stop it.
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        Handheld.StartActivityIndicator();
    }

    public static void BuyMarketItem(string marketItem) {
    }

    public void OnUnexpectedStoreError(int errorCode) {
        Handheld.StopActivityIndicator();
        Debug.Log("@store error " + errorCode);
    }

    public void OnSoomlaStoreInitialized(){
        // First-launch grant: a player who has not launched before and holds no gems receives 2
        // gems.
        if (!Storage.HasLaunched() && GetNumberOfGems() == 0) {
            StoreManager.IncrementGems(2);
        }
    }

    public void OnCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded){
        // The null check is needed because the static action has no subscribers until other code
        // attaches one.
        if (CurrencyBalanceChanged != null){
            CurrencyBalanceChanged(virtualCurrency, balance, amountAdded);
        }
    }

    public void OnSoomlaMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra) {
        Handheld.StopActivityIndicator();
        Debug.Log("@store onSoomlaMarketPurchase:" );
    }

    public void OnSoomlaMarketPurchaseCancelled(PurchasableVirtualItem pvi){
        Handheld.StopActivityIndicator();
        Debug.Log("@store OnSoomlaMarketPurchaseCancelled:" );
    }
    
    public void OnSoomlaItemPurchased(PurchasableVirtualItem pvi, string payload){
        Debug.Log("@store onSoomlaItemPurchased:" );
    }
    
    public void OnSoomlaItemPurchaseStarted(PurchasableVirtualItem pvi){
        Debug.Log("@store onSoomlaItemPurchaseStarted:" );
    }

    public void OnSoomlaPurchaseDeferred(PurchasableVirtualItem pvi, string s){
        Debug.Log("@store OnSoomlaPurchaseDeferred:" );
    }

    public void OnSoomlaUnexpectedStoreError(int errorCode){
        Debug.Log("@store OnSoomlaUnexpectedStoreError:" );
    }
    
    public void OnSoomlaGoodBalanceChanged(VirtualGood good, int oldBalance, int newBalance){
        if (GoodBalanceChanged != null){
            GoodBalanceChanged(good, oldBalance, newBalance);
        }
    }


    /** Coins **/

    private static VirtualCurrency GetCoinCurrency(){
        return RagrunAssets.COIN_CURRENCY;
    }

    public static int GetNumberOfCoins(){
        VirtualCurrency coinCurrency = GetCoinCurrency ();
        return coinCurrency.GetBalance();
    }

    public static void IncrementCoins(int amount) {
        VirtualCurrency coinCurrency = GetCoinCurrency ();
        coinCurrency.Give(amount);
    }

    public static void DecrementCoins(int amount) {
        VirtualCurrency coinCurrency = GetCoinCurrency ();
        int numberOfCoins = GetNumberOfCoins ();
        // Clamps to the current balance, so with 30 coins a request for 50 takes 30 and leaves 0.
        if (amount > numberOfCoins) {
            amount = numberOfCoins;
        }

        coinCurrency.Take(amount);
    }


    /** Gems **/

    private static VirtualCurrency GetGemCurrency(){
        return RagrunAssets.GEM_CURRENCY;
    }
    
    public static int GetNumberOfGems() {
        VirtualCurrency gemCurrency = GetGemCurrency ();
        return gemCurrency.GetBalance();
    }

    public static void IncrementGems(int amount = 1) {
        VirtualCurrency gemCurrency = GetGemCurrency ();
        gemCurrency.Give(amount);

    }

    public static void DecrementGems(int amount = 1) {
        VirtualCurrency gemCurrency = GetGemCurrency ();
        // Unlike DecrementCoins, this does not clamp the amount to the balance.
        gemCurrency.Take(amount);
    }

    public static bool BuyCoinsWithGem() {
        // With no gems, nothing changes and the method returns false; otherwise one gem becomes
        // CoinsPerGem coins.
        if (GetNumberOfGems () == 0) {
            return false;
        }

        StoreManager.IncrementCoins (ParseManager.CoinsPerGem ());
        StoreManager.DecrementGems ();

        return true;
    }
    
    
    
    /** Rags **/
    private static VirtualGood GetRagGood() {
        // Takes the first registered good; RagrunAssets.GetGoods lists RAG_GOOD first, so
        // reordering that array can change which good the rag helpers use.
        return StoreInfo.Goods.First();
    }
    
    public static int GetNumberOfRags() {
        VirtualGood ragGood = GetRagGood ();
        return ragGood.GetBalance();
    }

    public static bool CanAffordRag() {
        return GetNumberOfCoins() >= ParseManager.PricePerRag();
    }


    public static bool HasMaxRags() {
        return GetNumberOfRags() >= 9;
    }



    public static void BuyRag()	{
        VirtualGood ragGood = GetRagGood ();
        // Pays through RAG_GOOD's purchase type, which is priced in coins at PricePerRag, the same
        // price CanAffordRag checks.
        ragGood.Buy("rag");
    }

    public static void GiveRag(){
        VirtualGood ragGood = GetRagGood ();
        ragGood.Give(1);
    }

    public static void LoseRag() {
        VirtualGood ragGood = GetRagGood ();
        ragGood.Take(1);
    }

    public static void StartInAppBilling() {
		SoomlaStore.StartIabServiceInBg ();
    }

    public static void StopInAppBilling() {
		SoomlaStore.StopIabServiceInBg();
    }


}
