// Stand-in for the Soomla store library's purchase types: paying with a virtual item is done for
// real; the market (billing) is not reached and answers unpaid.
using UnityEngine;

namespace Soomla.Store
{
    public abstract class PurchaseType
    {
        internal abstract void Buy(PurchasableVirtualItem item, string payload);
    }

    /// <summary>Price paid in another item of the store, e.g. a rag for coins.</summary>
    public class PurchaseWithVirtualItem : PurchaseType
    {
        public string TargetItemId;
        public int Amount;

        public PurchaseWithVirtualItem(string targetItemId, int amount)
        {
            TargetItemId = targetItemId;
            Amount = amount;
        }

        internal override void Buy(PurchasableVirtualItem item, string payload)
        {
            StoreEvents.OnItemPurchaseStarted(item);
            StoreInfo.GetItemByItemId(TargetItemId).Take(Amount);
            item.Give(1);
            StoreEvents.OnItemPurchased(item, payload);
        }
    }

    /// <summary>
    /// The market's view of a product. No market answers, so MarketPriceAndCurrency stays null and
    /// the game shows its default prices.
    /// </summary>
    public class MarketItem
    {
        public string ProductId;
        public string MarketPriceAndCurrency;

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
        }
    }

    /// <summary>Price paid through the market (billing), which this stand-in does not reach.</summary>
    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }

        internal override void Buy(PurchasableVirtualItem item, string payload)
        {
            StoreEvents.OnItemPurchaseStarted(item);
            Debug.Log("market: purchase of " + MarketItem.ProductId + " cancelled (billing stand-in answers unpaid)");
            StoreEvents.OnMarketPurchaseCancelled(item);
        }
    }
}
