/*
 * Lays out the in-app purchase panel and its row of purchase tiles, and fills each tile's price
 * text. LayoutIap sizes the scroll view to the panel, frames a middle background with top, bottom,
 * left and right strips, and places the done button inside the top strip. It then calls
 * LayoutIaps, which loads the tiles into self.iaps, sizes them and places them side by side in the
 * scroll content. UpdateIapPrices reads that same list, so it must run after LayoutIaps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Soomla.Store;

public static class GameIapPanelExtensions
{
	public static void LayoutIap(this Game self)
	{
		self.iapScrollView.SetRectTransformSize (self.iapPanel.GetSize ());
		self.iapScrollViewViewPort.SetRectTransformSize (self.iapPanel.GetSize ());

		self.iapBgTop.SetRectTransformWidthToFactorOfParent(1.0f);
		self.iapBgBottom.SetRectTransformWidthToFactorOfParent(1.0f);
		self.iapBgTop.SetRectTransformPositionRelativeToParent(0.5f, 1.0f);
		self.iapBgBottom.SetRectTransformPositionRelativeToParent(0.5f, 0.0f);
		// The side strips span the gap between the top strip's bottom and the bottom strip's top,
		// plus 10% of the bottom strip's height, so they reach into the bottom strip.
		self.iapBgLeft.SetRectTransformHeight(self.iapBgTop.GetRectTransformLocalBottom() - self.iapBgBottom.GetRectTransformLocalTop() + (self.iapBgBottom.GetHeight() * 0.10f), false);
		// Both side strips use the same fixed fraction of the top strip's width, so they always
		// match.
		self.iapBgLeft.SetRectTransformWidth(self.iapBgTop.GetWidth() * 0.028242677f);
		self.iapBgLeft.SetRectTransformPositionXRelativeToParent(0.0f);
		self.iapBgRight.SetRectTransformHeight(self.iapBgLeft.GetHeight(), false); 
		self.iapBgRight.SetRectTransformWidth(self.iapBgTop.GetWidth() * 0.028242677f);
		self.iapBgRight.SetRectTransformPositionXRelativeToParent(1.0f);
		self.iapBgLeft.SetRectTransformLocalPositionTop(self.iapBgTop.GetRectTransformLocalBottom());
		self.iapBgRight.SetRectTransformLocalPositionTop(self.iapBgLeft.GetRectTransformLocalTop());
		// The middle fills the space left between the four strips, so the side strips must be
		// sized and placed before this line reads their edges.
		self.iapBgMiddle.SetRectTransformSize(new Vector2(self.iapBgRight.GetRectTransformLocalLeft() - self.iapBgLeft.GetRectTransformLocalRight(), self.iapBgTop.GetRectTransformLocalBottom() - self.iapBgBottom.GetRectTransformLocalTop()) );


		self.iapBgMiddle.SetRectTransformLocalPositionLeft(self.iapBgLeft.GetRectTransformLocalRight());
		self.iapBgMiddle.SetRectTransformLocalPositionTop(self.iapBgTop.GetRectTransformLocalBottom());

		// The button's height is 60/102 of the top strip's height, so a 102-tall strip gives a
		// 60-tall button.
		self.iapDoneBtn.SetRectTransformHeight(self.iapBgTop.GetHeight() * 60.0f / 102.0f, true);
		// The margin is 8/60 of the button's height (8 units for a 60-tall button), and the same
		// margin is used against the right strip on the next line.
		self.iapDoneBtn.SetRectTransformLocalPositionBottom(self.iapBgTop.GetRectTransformLocalBottom() + self.iapDoneBtn.GetRectTransformSize().y * 8.0f/60.0f);
		self.iapDoneBtn.SetRectTransformLocalPositionRight(self.iapBgRight.GetRectTransformLocalLeft() - self.iapDoneBtn.GetRectTransformSize().y * 8.0f/60.0f);

		Debug.Log ("self.iapBgRight.GetRectTransformLocalLeft() = " + self.iapBgRight.GetRectTransformLocalLeft ());
		Debug.Log ("self.iapDoneBtn.GetRectTransformLocalRight() = " + self.iapDoneBtn.GetRectTransformLocalRight ());

		// Done refreshes the coin count, hides this panel by alpha, shows the store panel and
		// stops billing.
		self.iapDoneBtn.GetComponent<Button> ().onClick.AddListener(() => {
			self.HandleCoinCountChanged();
			self.iapPanel.SetAlpha(0.0f);
			self.storePanel.SetAlpha(1.0f);
			StoreManager.StopInAppBilling();
		});

		self.LayoutIaps ();
	}

	public static void UpdateIapPrices(this Game self)
	{
		foreach (var iap in self.iaps) {
			var iapComponent = iap.GetComponent<Iap> ();
			var purchasableItem = StoreInfo.GetPurchasableItemWithProductId (iapComponent.InAppId ());
			var marketItem = ((PurchaseWithMarket)purchasableItem.PurchaseType).MarketItem;  
			// This builds a label such as "(500 coins)", and a price line goes below it.
			var label = "(" + iapComponent.Amount + " " + (iapComponent.IsCoinIap () ? "coins" : "gems") + ")";
			// The store's localized price is used when it is present, and the tile's own default
			// text is used when it is null or empty.
			if (marketItem.MarketPriceAndCurrency != null && marketItem.MarketPriceAndCurrency.Length > 0) {
				iapComponent.PriceLabel.SetText (label + "\n" + marketItem.MarketPriceAndCurrency);
			} else {
				iapComponent.PriceLabel.SetText (label + "\n" + iapComponent.DefaultPriceString);
			}
			iapComponent.TitleLabel.SetText (iapComponent.Title);
			iap.LayoutText ();
		}
	}

	public static void LayoutIaps(this Game self)
	{
		self.iaps = Iap.Iaps ();

		var iapTransform = self.iapScrollViewContent.GetComponent<RectTransform> ();
		float x = 0;

		float paddingBetweenIaps = 0;
		float paddingOutside = 0;
		float iapWidth = 0;


        foreach (var iap in self.iaps)
        {
            iap.GetComponent<RectTransform>().SetParent(iapTransform, false);
            // Every tile is 235/596 of the content's height; the two paddings below scale with the
            // tile's width.
            iap.SetRectTransformHeightToFactorOfParent(235.0f / 596.0f);//iap's height as part of scrollview height 
            iapWidth = iap.GetWidth();
            paddingBetweenIaps = iapWidth * 86.0f / 235.0f;
            // The paddings keep the values from the last tile in the list. For a 235-wide tile,
            // the gap is 86 and the outside margin is 62.
            paddingOutside = iapWidth * 62.0f / 235.0f;
           
            iap.GetComponent<Button> ().onClick.AddListener (() => {
				var iapComponent = iap.GetComponent<Iap> ();
				StoreManager.BuyIap (iapComponent);
			});
		}

			// The content width is two outside margins plus the tiles plus the gaps between them.
			// For three 235-wide tiles this is 124 + 705 + 172 = 1001. With no tiles, every term
			// is zero.
			self.iapScrollViewContent.SetRectTransformWidth(paddingOutside * 2.0f + iapWidth * self.iaps.Count  + paddingBetweenIaps * (self.iaps.Count - 1));

		foreach (var iapObj in self.iaps) {
			// x is still zero only for the first tile, which starts one outside margin in from the
			// left.
			if (x == 0) {
				x = paddingOutside;
			}
			iapObj.SetRectTransformLocalPositionLeft (x);
			// Every tile is placed at 0.56 of the content's height.
			iapObj.SetRectTransformPositionYRelativeToParent (0.56f);
			if (iapObj != self.iaps.Last ()) {
				x = iapObj.GetRectTransformLocalRight () + paddingBetweenIaps;
			} else {
				x = iapObj.GetRectTransformLocalRight () + paddingOutside;
			}
			iapObj.SetFontSize ();
		}
	}
}
