// Stand-in for the Soomla store library (SoomlaStore, StoreInfo, StoreEvents, IStoreAssets): the
// virtual economy is done for real over PlayerPrefs; market billing is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
    /// <summary>The game's store definition: currencies, goods and currency packs.</summary>
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    /// <summary>Store entry point. The billing service has nothing to start, as no market is reached.</summary>
    public static class SoomlaStore
    {
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.SetStoreAssets(storeAssets);
            StoreEvents.OnSoomlaStoreInitialized();
        }

        public static void StartIabServiceInBg() { }

        public static void StopIabServiceInBg() { }
    }

    /// <summary>
    /// Serves the items of the current assets. Lookups go by item id; for the currency packs the
    /// market product id is the same string.
    /// </summary>
    public static class StoreInfo
    {
        public static List<VirtualGood> Goods { get; private set; } = new List<VirtualGood>();
        public static Dictionary<string, PurchasableVirtualItem> PurchasableItems { get; private set; } = new Dictionary<string, PurchasableVirtualItem>();
        private static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

        public static void SetStoreAssets(IStoreAssets storeAssets)
        {
            Goods = storeAssets.GetGoods().ToList();
            PurchasableItems = Goods.Cast<PurchasableVirtualItem>().Concat(storeAssets.GetCurrencyPacks()).ToDictionary(i => i.ItemId);
            items = storeAssets.GetCurrencies().Cast<VirtualItem>().Concat(PurchasableItems.Values).ToDictionary(i => i.ItemId);
        }

        public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId) => PurchasableItems[productId];

        /// <summary>Any item of the assets (currencies too), for prices and packs that name one by id.</summary>
        internal static VirtualItem GetItemByItemId(string itemId) => items[itemId];
    }

    /// <summary>
    /// Store events in the library's own style: static delegate fields that start empty, so they can
    /// be raised without a null check and subscribed with +=.
    /// </summary>
    public static class StoreEvents
    {
        public static Action OnSoomlaStoreInitialized = delegate { };
        public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged = delegate { };
        public static Action<VirtualGood, int, int> OnGoodBalanceChanged = delegate { };
        public static Action<int> OnUnexpectedStoreError = delegate { };
        public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
        public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
        public static Action<PurchasableVirtualItem, string> OnMarketPurchaseDeferred = delegate { };
        public static Action<PurchasableVirtualItem, string> OnItemPurchased = delegate { };
        public static Action<PurchasableVirtualItem> OnItemPurchaseStarted = delegate { };
    }
}
