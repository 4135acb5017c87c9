// Stand-in for the Soomla store library's virtual items: balances are kept per item id in
// PlayerPrefs, so they outlive the program.
using System;
using UnityEngine;

namespace Soomla.Store
{
    /// <summary>Anything with a balance. Give and Take store the new balance and report the change.</summary>
    public abstract class VirtualItem
    {
        /// <summary>PlayerPrefs key of a balance is this prefix plus the item id.</summary>
        private const string BalanceKeyPrefix = "soomla_balance_";

        public string ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            ItemId = itemId;
        }

        public int GetBalance() => PlayerPrefs.GetInt(BalanceKeyPrefix + ItemId, 0);

        public virtual int Give(int amount) => SetBalance(GetBalance() + amount);

        public virtual int Take(int amount) => SetBalance(GetBalance() - amount);

        protected virtual int SetBalance(int balance)
        {
            int oldBalance = GetBalance();
            PlayerPrefs.SetInt(BalanceKeyPrefix + ItemId, balance);
            PlayerPrefs.Save();
            BalanceChanged(oldBalance, balance);
            return balance;
        }

        protected abstract void BalanceChanged(int oldBalance, int newBalance);
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }

        protected override void BalanceChanged(int oldBalance, int newBalance)
        {
            StoreEvents.OnCurrencyBalanceChanged(this, newBalance, newBalance - oldBalance);
        }
    }

    /// <summary>An item that can be bought; how it is paid for is its PurchaseType.</summary>
    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }

        public void Buy(string payload) => PurchaseType.Buy(this, payload);
    }

    /// <summary>A bundle of a currency; it has no balance of its own, giving it gives its currency.</summary>
    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }

        public override int Give(int amount) => StoreInfo.GetItemByItemId(CurrencyItemId).Give(CurrencyAmount * amount);

        public override int Take(int amount) => StoreInfo.GetItemByItemId(CurrencyItemId).Take(CurrencyAmount * amount);

        protected override void BalanceChanged(int oldBalance, int newBalance) { }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }

        protected override void BalanceChanged(int oldBalance, int newBalance)
        {
            StoreEvents.OnGoodBalanceChanged(this, oldBalance, newBalance);
        }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
    }

    /// <summary>Owned or not: its balance is at most 1.</summary>
    public class LifetimeVG : VirtualGood
    {
        public LifetimeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }

        protected override int SetBalance(int balance) => base.SetBalance(Math.Min(balance, 1));
    }

    /// <summary>Groups goods in the real library; the game declares none.</summary>
    public class VirtualCategory { }
}
