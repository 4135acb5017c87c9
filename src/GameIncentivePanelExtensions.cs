/*
 * Runs the incentive mystery box. ShowIncentivePanel creates hidden coin and gem images, shows the
 * panel, sets the game state to Incentive and counts one more incentive attained.
 * LayoutIncentivePanel resets the labels, sizes and the box's scale and alpha. A tap on the box
 * decides win or loss and grows the box toward the panel's width; partway through, it reveals the
 * result, pays out on a win and fades the box out, then sets the state to IncentiveDone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public static class GameIncentivePanelExtensions
{
	/// <summary>
	/// This is the number of coin images, and also the number of gem images, made for each showing.
	/// </summary>
	private static readonly int NumberToAnimate = 30;

	public static void AddIncentiveBoxListener (this Game self)
	{
		self.incentiveBoxBtn.GetComponent<Button> ().onClick.AddListener (() => {
			// The box grows from scale one once tapped, so a tap while it opens is ignored and the
			// prize is rolled once.
			if (self.incentiveBoxBtn.transform.localScale.x != 1f) {
				return;
			}
			var prize = ParseManager.IncentivePrizeAfter ();
			var attained = Storage.GetNumberOfIncentivesAttained ();
			var win = false;
			// The count was already raised by ShowIncentivePanel, so it includes this showing.
			// With a prize number of 3, showings 1 and 2 lose, showing 3 wins, and every later
			// showing wins on 20 of the 100 values from Next(100).
			if (attained == prize) {
				win = true;
			} else if (attained > prize) {
				win = Game.rand.Next (100) < 20;
			}
			// This is the scale that makes the box as wide as the panel, for example 800 / 200 =
			// 4.
			var scaleAmount = self.incentivePanel.GetWidth () / self.incentiveBoxBtn.GetRectTransformSize ().x;
			var fadingOut = false;
			self.StartCoroutine (self.incentiveBoxBtn.ScaleTo (new Vector2 (scaleAmount, scaleAmount), 1.0f, () => {
				var newScale = self.incentiveBoxBtn.transform.localScale.x;
				// The flag lets the reveal run at most once per tap, however often this callback
				// runs.
				if (!fadingOut) {
					// The result shows once the growing box is wider than the "you won" image it
					// would cover.
					if (self.incentiveBoxBtn.GetRectTransformSize ().x * newScale > self.incentiveYouWon.GetRectTransformSize ().x) {
						fadingOut = true;
						if (win) {
							var numCoins = ParseManager.IncentiveCoinWinAmount ();
							var numGems = ParseManager.IncentiveGemWinAmount ();
							self.incentiveYouWon.SetHidden (false);
							self.incentiveYouWonLabel.SetHidden (false);
							self.incentiveYouWonLabel.SetText (numCoins.ToString () + " coins   " + numGems + " gems");
							self.incentiveTopLabel.SetText ("Congratulations!");
							self.incentiveBottomLabel.SetText ("Money in the bank");
							self.AnimateImagesToOutsideOfIncentivePanel (self.incentiveCoinsToAnimate);
							self.AnimateImagesToOutsideOfIncentivePanel (self.incentiveGemsToAnimate);
							// Coins go to this run's collected count, and gems go through the
							// store.
							self.collectedCoins += numCoins;
							self.LayoutGameCoins ();
							StoreManager.IncrementGems (numGems);
							self.LayoutStoreCoinsAndGems ();
						} else {
							// Nothing flies out on a loss, so this showing's images are released.
							self.incentiveCoinsToAnimate.ForEach (UnityEngine.Object.Destroy);
							self.incentiveGemsToAnimate.ForEach (UnityEngine.Object.Destroy);
							self.incentiveTryAgain.SetHidden (false);
							self.incentiveTopLabel.SetText ("Better luck next time...");
							self.incentiveBottomLabel.SetText ("You don't want to miss the\nMystery prize, trust me. Try again!");
						}
						// The fade is passed 1 minus the share of growth already done. With a
						// target of 4 and a current scale of 2.5, this gives 1 - 1.5/3 = 0.5.
						self.StartCoroutine (self.incentiveBoxBtn.FadeOut (1.0f - (newScale - 1.0f) / (scaleAmount - 1.0f), 0.0f, () => {
							Debug.Log ("incentive done finally");
							self.gameState = Game.GameState.IncentiveDone;
						}));
					}
				}
			}, () => {
				
			}));
		});
	}

	public static void AnimateImagesToOutsideOfIncentivePanel (this Game self, List<GameObject> objects)
	{
		// Each coroutine destroys its own image when its move ends.
		foreach (var image in objects) {
			image.SetHidden (false);
			// Each image flies to a random point on a circle with a radius of 0.75 of the panel
			// width. Sin is used for x and cos for y, so an angle of 0 points straight up from the
			// centre.
			float r = self.incentivePanel.GetRectTransformSize ().x * 0.75f;
			double radians = Game.rand.NextDouble () * Math.PI * 2;
			var center = self.incentiveYouWon.GetRectTransformLocalPosition ();
			var destination = new Vector2 (center.x + r * (float)Math.Sin (radians), center.y + r * (float)Math.Cos (radians));
			self.StartCoroutine (image.MoveTo (destination, 1.0f, () => {
				UnityEngine.Object.Destroy (image);
			}));
		}
	}

	public static void LayoutIncentivePanel (this Game self)
	{
		self.incentiveTopLabel.SetText (ParseManager.IncentiveName ());
		self.incentiveBottomLabel.SetText ("Tap to open");
		// Canvases are rebuilt after the label text changes and before the labels are sized and
		// placed.
		Canvas.ForceUpdateCanvases ();
		self.incentiveTopLabel.SetFontSize (self.incentivePanel.GetWidth () * 0.07f);
		self.incentiveBottomLabel.SetFontSize (self.incentivePanel.GetWidth () * 0.05f);
		self.incentiveTopLabel.SetRectTransformPositionRelativeToParent (0.5f, 0.85f);
		self.incentiveBottomLabel.SetRectTransformPositionRelativeToParent (0.5f, 0.15f);
		self.incentiveBoxBtn.SetRectTransformWidthToFactorOfParent (0.25f);
		self.incentiveBoxBtn.SetRectTransformPositionRelativeToParent (0.5f, 0.5f);
		self.incentiveYouWon.SetRectTransformHeight (self.incentiveBoxBtn.GetRectTransformSize ().y, true);
		self.incentiveYouWon.SetRectTransformPositionRelativeToParent (0.5f, 0.5f);
		self.incentiveTryAgain.SetRectTransformHeight (self.incentiveBoxBtn.GetRectTransformSize ().y, true);
		self.incentiveTryAgain.SetRectTransformPositionRelativeToParent (0.5f, 0.5f);
		self.incentiveYouWonLabel.SetFontSize (self.incentivePanel.GetWidth () * 0.03f);
		self.incentiveYouWonLabel.SetRectTransformLocalPositionX (self.incentiveYouWon.GetRectTransformLocalPosition ().x);
		// The label sits 19/113 of the image's height above its bottom, so 19 units for a 113-tall
		// image.
		self.incentiveYouWonLabel.SetRectTransformLocalPositionY (self.incentiveYouWon.GetRectTransformLocalBottom () + self.incentiveYouWon.GetRectTransformSize ().y * 19.0f / 113.0f);
		self.incentiveBoxBtn.SetHidden (false);
		self.incentiveBoxBtn.SetAlpha (1.0f);
		// Scale is set back to one so the tap guard accepts the next tap.
		self.incentiveBoxBtn.transform.localScale = Vector3.one;
		self.incentiveYouWon.SetHidden (true);
		self.incentiveYouWonLabel.SetHidden (true);
		self.incentiveTryAgain.SetHidden (true);
	}

	private static GameObject CoinOrGemImage (this Game self, bool isCoin)
	{
		var toReturn = UnityEngine.Object.Instantiate (Resources.Load (isCoin ? "CoinImage" : "GemImage")) as GameObject;
		toReturn.GetComponent<RectTransform> ().SetParent (self.incentivePanel.GetComponent<RectTransform> (), false);
		// The image's width fraction is the coin tile's world size divided by the camera's world
		// width.
		toReturn.SetRectTransformWidthToFactorOfParent (self.SizeOfCoinTile () / (Camera.main.MaxX () - Camera.main.MinX ()));
		// Each image starts hidden at the centre of the "you won" image, which is where the flight
		// outward begins.
		var center = self.incentiveYouWon.GetRectTransformPosition ();
		toReturn.SetRectTransformPosition (center);
		toReturn.SetHidden (true);
		return toReturn;
	}

	public static void ShowIncentivePanel (this Game self)
	{
		// New lists are made on each showing; the previous showing's images were destroyed when
		// they flew out or when it lost.
		self.incentiveCoinsToAnimate = new List<GameObject> ();
		self.incentiveGemsToAnimate = new List<GameObject> ();
		for (int i = 0; i < NumberToAnimate; i++) {
			self.incentiveCoinsToAnimate.Add (self.CoinOrGemImage (true));
			self.incentiveGemsToAnimate.Add (self.CoinOrGemImage (false));
		}
		self.incentivePanel.SetAlpha (1.0f);
		self.gameState = Game.GameState.Incentive;
		Storage.IncrementNumberOfIncentivesAttained ();
	}

	public static void LayoutIncentiveAwards(this Game self)
	{
		// Both award images start hidden by alpha, are 70% of the screen wide, and are centred on
		// both axes.
		self.gameIncentive100m.SetAlpha (0.0f);
		self.gameIncentive500m.SetAlpha (0.0f);

		self.gameIncentive100m.SetWidthToFactorOfScreen(0.7f);
		self.gameIncentive500m.SetWidthToFactorOfScreen(0.7f);
		self.gameIncentive100m.SetXToFactorOfScreen (0.5f);
		self.gameIncentive500m.SetYToFactorOfScreen (0.5f);

		self.gameIncentive100m.SetYToFactorOfScreen (0.5f);
		self.gameIncentive500m.SetXToFactorOfScreen (0.5f);
}

}
