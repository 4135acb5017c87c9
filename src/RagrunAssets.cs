/*
 * Defines the store catalog handed to the Soomla store: coin and gem currencies, coin and gem
 * packs bought through the platform market, a rag good bought with coins, and a lifetime no-ads
 * good. Pack sizes, the rag price and the catalog version come from ParseManager, and pack prices
 * come from the per-tier default tables below. Each pack uses InAppId as both its item id and its
 * market product id, and StoreManager rebuilds that id when buying.
 */
using Soomla;
using Soomla.Store;



public class RagrunAssets : IStoreAssets 
{
	
	/// <summary>
	/// The packs and the rag price read these ids, so they must stay above those initializers,
	/// because static initializers run in textual order.
	/// </summary>
	public static readonly string CoinCurrencyId = "coin_currency_ID";
	public static readonly string GemCurrencyId = "gem_currency_ID";
	
	// Currencies
	public static VirtualCurrency COIN_CURRENCY   = new VirtualCurrency("Coin", "Coin currency", CoinCurrencyId);
	public static VirtualCurrency GEM_CURRENCY   = new VirtualCurrency("Gem", "Gem currency", GemCurrencyId);
	
	// Coin currency packs
	public static VirtualCurrencyPack COIN_PACK_1 = CreateCoinsVirtualCurrencyPack (1, ParseManager.Tier1Coins(), DefaultPriceForCoinTier(1));
	/// <summary>
	/// Each pack amount is read from ParseManager once, during static initialization; tier 2, for
	/// example, becomes item "coins2" priced 2.99.
	/// </summary>
	public static VirtualCurrencyPack COIN_PACK_2 = CreateCoinsVirtualCurrencyPack (2, ParseManager.Tier2Coins(), DefaultPriceForCoinTier(2));
	public static VirtualCurrencyPack COIN_PACK_3 = CreateCoinsVirtualCurrencyPack (3, ParseManager.Tier3Coins(), DefaultPriceForCoinTier(3));
	public static VirtualCurrencyPack COIN_PACK_4 = CreateCoinsVirtualCurrencyPack (4, ParseManager.Tier4Coins(), DefaultPriceForCoinTier(4));
	public static VirtualCurrencyPack COIN_PACK_5 = CreateCoinsVirtualCurrencyPack (5, ParseManager.Tier5Coins(), DefaultPriceForCoinTier(5));
	
	
	// Gem currency packs
	public static VirtualCurrencyPack GEM_PACK_1 = CreateGemsVirtualCurrencyPack (1, ParseManager.Tier1Gems(), DefaultPriceForGemTier(1));
	/// <summary>
	/// Gem packs cover only tiers 1 to 4, matching the four cases in DefaultPriceForGemTier.
	/// </summary>
	public static VirtualCurrencyPack GEM_PACK_2 = CreateGemsVirtualCurrencyPack (2, ParseManager.Tier2Gems(), DefaultPriceForGemTier(2));
	public static VirtualCurrencyPack GEM_PACK_3 = CreateGemsVirtualCurrencyPack (3, ParseManager.Tier3Gems(), DefaultPriceForGemTier(3));
	public static VirtualCurrencyPack GEM_PACK_4 = CreateGemsVirtualCurrencyPack (4, ParseManager.Tier4Gems(), DefaultPriceForGemTier(4));
	
	public static readonly string RagGoodId = "rag_good_ID";
	/// <summary>
	/// Priced in coin currency units at ParseManager.PricePerRag, read during static
	/// initialization.
	/// </summary>
	public static VirtualGood RAG_GOOD = new SingleUseVG(
		"Rag",
		"Extra Life",
		RagGoodId,
		new PurchaseWithVirtualItem(CoinCurrencyId, ParseManager.PricePerRag())
	);

	public static VirtualGood NO_ADS_LTVG = new LifetimeVG(
		"No Ads",
		"No More Ads!",
		"no_ads_ID",
		new PurchaseWithMarket("com.example.ragrun.removeads", 0.99));


	/// <summary>
	/// StoreManager compares this value with a later ParseManager.StoreVersion reading to decide
	/// whether to reload the catalog.
	/// </summary>
	public int GetVersion(){
		return ParseManager.StoreVersion ();
	}

	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[] { COIN_CURRENCY, GEM_CURRENCY}; 
	}
	
	public VirtualGood[] GetGoods() 
	{
		return new VirtualGood[] {RAG_GOOD, NO_ADS_LTVG};
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		return new VirtualCurrencyPack[] { COIN_PACK_1,  COIN_PACK_2, COIN_PACK_3, COIN_PACK_4, COIN_PACK_5, GEM_PACK_1, GEM_PACK_2, GEM_PACK_3, GEM_PACK_4};
	}
	
	public VirtualCategory[] GetCategories() {
		return new VirtualCategory[]{};
	}

	/// <summary>
	/// For example, tier 3 with isCoin false gives "gems3"; StoreManager.BuyIap builds the same
	/// strings.
	/// </summary>
	public static string InAppId(int tier, bool isCoin){
		return isCoin ?  "coins" + tier : "gems" + tier;
	}

	/// <summary>
	/// The name and description embed the amount, so 500 coins yields "500 Coins", and buying the
	/// pack credits that amount to the coin currency.
	/// </summary>
	private static VirtualCurrencyPack CreateCoinsVirtualCurrencyPack(int tier, int amount, double price){
		string inAppId = RagrunAssets.InAppId (tier, true);
		return new VirtualCurrencyPack (
			amount + " Coins",  //  name
			amount + " coin currency units",  // description
			inAppId, 			//  item id
			amount,  			// coins
			CoinCurrencyId,  	//  to be added to coin currency
			new PurchaseWithMarket (inAppId, price)
		);
	}

	/// <summary>
	/// Tiers outside 1 to 5 fall through to the default and get price 0.
	/// </summary>
	public static float DefaultPriceForCoinTier(int tier) {
		switch(tier) {
		case 1: return 0.99f;
		case 2: return 2.99f;
		case 3: return 4.99f;
		case 4: return 9.99f;
		case 5: return 24.99f;
		default: return 0;
		}
	}


	/// <summary>
	/// Same construction as the coin pack, but the pack credits the gem currency.
	/// </summary>
	private static VirtualCurrencyPack CreateGemsVirtualCurrencyPack(int tier, int amount, double price){

		string inAppId = RagrunAssets.InAppId (tier, false);
		return new VirtualCurrencyPack (
			amount + " Gems",  //  name
			amount + " gem currency units",  // description
			inAppId, 			//  item id
			amount,  			// gems
			GemCurrencyId,  	//  to be added to gem currency
			new PurchaseWithMarket (inAppId, price)
			);
	}

	/// <summary>
	/// Tier 5 and above return 0, since gems define only four tiers.
	/// </summary>
	public static float DefaultPriceForGemTier(int tier) {
		switch(tier) {
		case 1: return 0.99f;
		case 2: return 2.99f;
		case 3: return 4.99f;
		case 4: return 9.99f;
		default : return 0;
		}
	}
}
