/*
 * Describes the in-app purchase tiers and builds one store tile for each. The enum lists coin
 * tiers before gem tiers. Setting Type derives a tile's title, default price, amount and price
 * text from its tier. Iaps creates one tile per tier in enum order. The extension class sizes a
 * tile's labels and stacks them inside it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Iap : MonoBehaviour {

	/// <summary>
	/// IsCoinIap and Tier compare against GemsTier1, so coin tiers must stay before it.
	/// NumberOfIaps is the loop bound in Iaps, so new tiers go before it.
	/// </summary>
	public enum IapType {
		CoinsTier1,
		CoinsTier2,
		CoinsTier3,
		CoinsTier4,
    CoinsTier5,
		GemsTier1,
		GemsTier2,
		GemsTier3,
		GemsTier4,
		NumberOfIaps
	}

	public string Title { get; private set; }
	public float Price { get; set; }

  public GameObject TitleLabel;
  public GameObject PriceLabel;

	public int Amount;
	public string DefaultPriceString;

	private Iap.IapType type;

	/// <summary>
	/// Returns rich-text markup: the tier word plus " of " in the title colour, followed by "Coins"
	/// or "Gems" in its own colour.
	/// </summary>
	public static string HTMLTitle(string title, bool isCoins) {
		var coinColor = "<color=#edbc4b>Coins</color>";
		var gemColor = "<color=#bd44b0>Gems</color>";
		var titleColor = "#5dd2ee";
		return "<color=" + titleColor + ">" + title + " of </color>" + (isCoins ? coinColor : gemColor);
	}

	public static string TitleForType(Iap.IapType type) {
		switch (type) {
		case Iap.IapType.CoinsTier1:
			return Iap.HTMLTitle ("Pile", true);
		case Iap.IapType.CoinsTier2:
			return Iap.HTMLTitle ("Bag", true);
		case Iap.IapType.CoinsTier3:
			return Iap.HTMLTitle ("Chest", true);
		case Iap.IapType.CoinsTier4:
			return Iap.HTMLTitle ("Vault", true);
		case Iap.IapType.CoinsTier5:
			return Iap.HTMLTitle ("Dungeon", true);
		case Iap.IapType.GemsTier1:
			return Iap.HTMLTitle ("Handful", false);
		case Iap.IapType.GemsTier2:
			return Iap.HTMLTitle ("Pile", false);
		case Iap.IapType.GemsTier3:
			return Iap.HTMLTitle ("Chest", false);
		case Iap.IapType.GemsTier4:
			return Iap.HTMLTitle ("Vault", false);
		// Reached for NumberOfIaps, which has no title.
		default:
			return string.Empty;
		}
	}

	public static string ImageNameForType(Iap.IapType type) {
		switch (type) {
		case Iap.IapType.CoinsTier1:
			return "iap_pileOfCoins";
		case Iap.IapType.CoinsTier2:
			return "iap_bagOfCoins";
		case Iap.IapType.CoinsTier3:
			return "iap_chestOfCoins";
		case Iap.IapType.CoinsTier4:
			return "iap_vaultOfCoins";
		case Iap.IapType.CoinsTier5:
			return "iap_dungeonOfCoins";
		case Iap.IapType.GemsTier1:
			return "iap_handfulOfGems";
		case Iap.IapType.GemsTier2:
			return "iap_pileOfGems";
		case Iap.IapType.GemsTier3:
			return "iap_chestOfGems";
		case Iap.IapType.GemsTier4:
			return "iap_vaultOfGems";
		default:
			return string.Empty;
		}
	}

	public Iap.IapType Type {
		get {
			return this.type;
		}
		
		// The type is stored first because Tier and IsCoinIap read it. Price and
		// DefaultPriceString come from the same default tier price, while Amount comes from
		// ParseManager.
		set {
			this.type = value;
			this.Title = Iap.TitleForType(value);

			if (this.type < Iap.IapType.GemsTier1) {
				this.Price = RagrunAssets.DefaultPriceForCoinTier(this.Tier());
			} else {
				this.Price = RagrunAssets.DefaultPriceForGemTier(this.Tier());
			}

			this.Amount = ParseManager.AmountForTier(this.Tier(), this.IsCoinIap());

			if (this.IsCoinIap()) {
				this.DefaultPriceString = "$" + RagrunAssets.DefaultPriceForCoinTier(this.Tier());
			} else {
				this.DefaultPriceString = "$" + RagrunAssets.DefaultPriceForGemTier(this.Tier());
			}
		}
	}

  public void SetImage() {
    this.gameObject.SetImage(this.ImageName());
  }

  public bool IsCoinIap() {
    return this.Type < Iap.IapType.GemsTier1;
  }

  /// <summary>
  /// Coin tiers are numbered 1 to 5 and gem tiers 1 to 4; e.g. GemsTier3 (value 7) gives 7 - 5 + 1
  /// = 3.
  /// </summary>
  public int Tier() {
    if (this.Type < Iap.IapType.GemsTier1) {
      return (int)this.Type + 1;
    } else {
      return (int)this.Type - (int)Iap.IapType.GemsTier1 + 1;
    }
  }

  public string InAppId() {
    return RagrunAssets.InAppId(this.Tier(), this.IsCoinIap());
  }

  private string ImageName() {
    return Iap.ImageNameForType(this.Type);
  }

	/// <summary>
	/// Each call instantiates a fresh "iap" prefab per tier and resets its scale to 1. Type is set
	/// before SetImage because the image name comes from Type.
	/// </summary>
	public static List<GameObject> Iaps() {
		var iaps = new List<GameObject>();
		for (var i = 0; i < (int)Iap.IapType.NumberOfIaps; i++) {
      var iapGameObject = Instantiate(Resources.Load("iap")) as GameObject;
			iapGameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
			var iap = iapGameObject.GetComponent<Iap>();
			iap.Type = (Iap.IapType)i;
      iap.SetImage();

			iaps.Add(iapGameObject);
		}

		return iaps;
	}
}


public static class GameObjectIapExtensions {
  public static void SetFontSize( this GameObject self ) {
    var iap = self.GetComponent<Iap>();
    // Reads the parent's height, so the tile must already have a parent; e.g. a parent 400 tall
    // gives a font size of 20.
    float fontSize = self.gameObject.transform.parent.gameObject.GetHeight() * 0.05f;

    iap.TitleLabel.SetFontSize(fontSize);
    iap.PriceLabel.SetFontSize(fontSize);
  }

  public static void LayoutText( this GameObject self ) {
    var iap = self.GetComponent<Iap>();

    // We need to force the canvas to update since the size of the iap text may not be up to date until the frame is over
    Canvas.ForceUpdateCanvases();

    // Both labels are pinned to the parent's left and the title to its top. The title is then
    // moved down by 0.8 of its height, and the price is placed below it by half of the price
    // label's own height.
    iap.TitleLabel.SetRectTransformPositionLeftRelativeToParent(0.0f);
    iap.PriceLabel.SetRectTransformPositionLeftRelativeToParent(0.0f);
    iap.TitleLabel.SetRectTransformPositionTopRelativeToParent(0.0f);
    iap.TitleLabel.SetRectTransformLocalPositionTop(iap.TitleLabel.GetRectTransformLocalTop() - iap.TitleLabel.GetRectTransformSize().y * 0.8f);
    iap.PriceLabel.SetRectTransformLocalPositionTop(iap.TitleLabel.GetRectTransformLocalBottom() - iap.PriceLabel.GetRectTransformSize().y * 0.5f);
  }
}
