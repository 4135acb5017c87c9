/*
 * Lays out and runs the end-of-round screen, and decides whether a loss first goes through the
 * continue prompt. HandlePossibleGameOver banks the round's coins and either opens the continue
 * prompt or calls HandleGameOver. HandleGameOver records statistics, fills in the result texts,
 * resets the game and fades the panel in, moving gameState from FadingToGameOver to GameOver when
 * the fade ends. LayoutGameOver places components in order because later ones read positions of
 * earlier ones. CreateGameOverButtonHandlers wires Play Again and Store. Both the layout and
 * HandleGameOver can start a flashing call to action on the store button once enough rounds have
 * been played.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class GameGameOverExtensions {

    public static void StartCallToActionOnGameOverStoreButton (this Game self) {
        // The flash runs as a coroutine owned by the Game component.
        self.StartCoroutine(self.gameOverStoreBtn.Flash(1f / 3f, 0f, int.MaxValue, 0.4f));
    }


    /*
	 * Layout and Initialization
	 */
    // Note the order we process components in this function matters, because later calculations
    // may be relative to the location of earlier components
    public static void LayoutGameOver (this Game self) {

        // Layout score value components
        self.gameOverTotalDistanceLabel.SetRectTransformHeightToFactorOfParent(0.035f, true);
        // The label takes 3.5% of its parent's height and half its width, inset slightly from the
        // top-left.
        self.gameOverTotalDistanceLabel.SetRectTransformWidthToFactorOfParent(0.5f, true);

        // Slightly adjust down and to the right from the upper left corner to avoid rounded corners on Samsung devices
        self.gameOverTotalDistanceLabel.SetTopLeftRelativeToParent(0.01f, 0.98f);
        // The font is 3.5% of the panel height, so a 1280-tall panel gives 44.8.
        self.gameOverTotalDistanceLabel.SetFontSize(self.gameOverPanel.GetHeight() * 0.035f);


        self.gameOverTotalDistanceValue.SetRectTransformHeightToFactorOfParent(0.06f, true);
        self.gameOverTotalDistanceValue.SetRectTransformWidthToFactorOfParent(0.5f, true);
        
        self.gameOverTotalDistanceValue.SetRectTransformPositionLeftRelativeToParent(0.01f);
        // The value's top is set to the label's bottom so it sits directly beneath; the label must
        // be placed first.
        self.gameOverTotalDistanceValue.SetRectTransformLocalPositionTop(self.gameOverTotalDistanceLabel.GetRectTransformLocalBottomLeft().y);
        self.gameOverTotalDistanceValue.SetFontSize(self.gameOverPanel.GetHeight() * 0.045f);
    

        // The high score label mirrors the total distance label's size and font but is anchored at
        // the top-right.
        self.gameOverHighScoreLabel.SetRectTransformSize(self.gameOverTotalDistanceLabel.GetSize());
        self.gameOverHighScoreLabel.SetTopRightRelativeToParent(0.99f, 0.98f);
        self.gameOverHighScoreLabel.SetFontSize(self.gameOverTotalDistanceLabel.GetFontSize());
        
        self.gameOverHighScoreValue.SetRectTransformSize(self.gameOverTotalDistanceValue.GetSize());
        self.gameOverHighScoreValue.SetRectTransformPositionRightRelativeToParent(0.99f);
        
        // Aligning this top with the total distance value's top keeps both score rows level.
        self.gameOverHighScoreValue.SetRectTransformLocalPositionTop(self.gameOverTotalDistanceValue.GetRectTransformLocalTopLeft().y);
        self.gameOverHighScoreValue.SetFontSize(self.gameOverTotalDistanceValue.GetFontSize());
        
        
        // The dialogue is 45% of the parent height, centred horizontally, with its top at 89% of
        // the parent.
        self.gameOverDialogue.SetRectTransformHeightToFactorOfParent(0.45f, true);
        self.gameOverDialogue.SetRectTransformPositionXRelativeToParent(0.5f);
        self.gameOverDialogue.SetRectTransformPositionTopRelativeToParent(0.89f);
        

        self.gameOverScoreValue.SetRectTransformLocalPositionX (self.gameOverDialogue.GetRectTransformLocalPosition().x);
        // The score sits at the dialogue's horizontal centre, 5% of the dialogue height below its
        // centre, and spans its full width.
        self.gameOverScoreValue.SetRectTransformLocalPositionY (self.gameOverDialogue.GetRectTransformLocalPosition().y - self.gameOverDialogue.GetHeight() * 0.05f);
        self.gameOverScoreValue.SetRectTransformWidth(self.gameOverDialogue.GetWidth(), false);
        self.gameOverScoreValue.SetFontSize(self.gameOverPanel.GetHeight() * 0.045f);


        // The collected label is as wide as the dialogue and 20% of its height; the value copies
        // that size.
        self.gameOverCollectedLabel.SetRectTransformSize(new Vector2(self.gameOverDialogue.GetWidth(), self.gameOverDialogue.GetHeight()*0.2f));
        self.gameOverCollectedValue.SetRectTransformSize(self.gameOverCollectedLabel.GetSize());
        
        // The label's top meets the score's bottom, and the value shares the label's top, so both
        // form one row before HandleGameOver centres them horizontally.
        self.gameOverCollectedLabel.SetRectTransformLocalPositionTop(self.gameOverScoreValue.GetRectTransformLocalBottomLeft().y);
        self.gameOverCollectedValue.SetRectTransformLocalPositionTop(self.gameOverCollectedLabel.GetRectTransformLocalTopLeft().y);
        self.gameOverCollectedLabel.SetFontSize(self.gameOverPanel.GetHeight() * 0.04f);
        self.gameOverCollectedValue.SetFontSize(self.gameOverCollectedLabel.GetFontSize());
        
        self.gameOverCollectedCoin.SetRectTransformHeightToFactorOfParent(0.03125f, true);
        // The coin icon's vertical centre matches the collected label's centre.
        self.gameOverCollectedCoin.SetRectTransformLocalPositionY(self.gameOverCollectedLabel.GetRectTransformLocalPosition().y);


        // Play Again and Store buttons
        self.gameOverPlayAgainBtn.SetRectTransformHeightToFactorOfParent(0.13f, true);
        // The store button shares Play Again's height.
        self.gameOverStoreBtn.SetRectTransformHeight(self.gameOverPlayAgainBtn.GetRectTransformSize().y, true);
        
        // Play Again's top sits 10% of its height below the dialogue; the store button's top
        // matches it.
        self.gameOverPlayAgainBtn.SetRectTransformLocalPositionTop(self.gameOverDialogue.GetRectTransformLocalBottomLeft().y - self.gameOverPlayAgainBtn.GetHeight() * 0.1f);
        self.gameOverStoreBtn.SetRectTransformLocalPositionTop(self.gameOverPlayAgainBtn.GetRectTransformLocalTop());

        self.gameOverPlayAgainBtn.SetRectTransformPositionXRelativeToParent(0.5f);
        // Both buttons are centred, then moved 0.57 of their width in opposite directions, leaving
        // a gap of 0.14 width. With a width of 200, the centres land at -114 and +114, the inner
        // edges at -14 and +14, and the gap is 28.
        self.gameOverPlayAgainBtn.SetRectTransformLocalPositionX(self.gameOverPlayAgainBtn.GetRectTransformLocalPosition().x - self.gameOverPlayAgainBtn.GetWidth()*0.57f);
			
        self.gameOverStoreBtn.SetRectTransformPositionXRelativeToParent(0.5f);
        self.gameOverStoreBtn.SetRectTransformLocalPositionX(self.gameOverStoreBtn.GetRectTransformLocalPosition().x + self.gameOverStoreBtn.GetWidth()*0.57f);


        // Layout total coins label and coin value components
        self.gameOverTotalCoinsValue.SetRectTransformHeightToFactorOfParent(0.045f, true);
        self.gameOverTotalCoinsValue.SetFontSize(self.gameOverPanel.GetHeight() * 0.055f);
        
        // The total coins value starts 20% of the button height below Play Again's bottom.
        self.gameOverTotalCoinsValue.SetRectTransformLocalPositionTop(self.gameOverPlayAgainBtn.GetRectTransformLocalBottomLeft().y - self.gameOverPlayAgainBtn.GetHeight()*0.2f);
        
        self.gameOverTotalCoinsCoin.SetRectTransformHeightToFactorOfParent(0.0421875f, true);
        // Only the icon's vertical position is set here; LayoutGameOverCoins places both items
        // horizontally.
        self.gameOverTotalCoinsCoin.SetRectTransformLocalPositionY(self.gameOverTotalCoinsValue.GetRectTransformLocalPosition().y);


        // Layout Scroll
        self.gameOverScrollLabel.SetRectTransformHeightToFactorOfParent(0.08f, true);
        
        self.gameOverScrollLabel.SetRectTransformPositionBottomRelativeToParent(0.03f);
        self.gameOverScrollLabel.SetRectTransformPositionXRelativeToParent(0.5f);
        self.gameOverScrollLabel.SetFontSize(self.gameOverPanel.GetHeight() * 0.04f);
        // The scroll label starts fully transparent.
        self.gameOverScrollLabel.SetAlpha(0f);


        // Uses >= so players already past the threshold see the flash from startup, while
        // HandleGameOver uses == to start it on the round that reaches it.
        if (Storage.GetNumberOfRoundsPlayed() >= self.StoreButtonCallToActionAfterRoundsPlayed) {
            self.StartCallToActionOnGameOverStoreButton();
        }
    }
        

    public static void CreateGameOverButtonHandlers (this Game self) {
        // Play Again
        var fadingOut = false;
        // fadingOut is captured by the closure and so is shared across clicks until the fade's
        // completion callback clears it.
        self.gameOverPlayAgainBtn.GetComponent<Button>().onClick.AddListener (()=>{
            // Ignores clicks while the panel is fading in or out or when another state is active, so
            // a round cannot be started twice.
            if (self.gameState != Game.GameState.GameOver || fadingOut) {
                return;
            }

            fadingOut = true;
            // StartGame runs only after the 0.2-second fade-out completes.
            self.StartCoroutine(self.gameOverPanel.FadeOut (0.2f, () => {
                fadingOut = false;
                self.StartGame ();
            }));
        });


        // Store
        self.gameOverStoreBtn.GetComponent<Button>().onClick.AddListener (()=> {
            // Prepares the store before showing it: connects Tapjoy if needed, refreshes prices
            // and balances, and shows the free button only when the app is live.
            TapjoyManager.ConnectIfNeeded ();

            self.UpdateStorePrices ();
            self.LayoutStoreCoinsAndGems ();
            self.storeFreeBtn.SetHidden(!ParseManager.AppIsLive());

            var storeScrollView = self.storeScrollView.GetComponent<ScrollRect> ();
            // The scroll view jumps to its right end, then a coroutine scrolls it back to the left
            // end.
            storeScrollView.horizontalNormalizedPosition = 1;
            self.StartCoroutine(self.storeScrollView.ScrollToHorizontal (0, 0.8f, 0.05f, null, () => {}));
            
            // Only the game-over panel's image is made transparent while the store panel appears
            // and the state becomes Store.
            self.gameOverPanel.SetAlphaImage(0f);
            self.storePanel.SetAlpha(1f);
            self.gameState = Game.GameState.Store;

            // In-app billing starts after the store has become visible.
            StoreManager.StartInAppBilling ();
        });
    }
        

    public static void HandlePossibleGameOver (this Game self) {
        // The round's coins are added to the store balance and the cached count before the
        // decision, then zeroed, so a later loss in the same round does not bank them a second
        // time.
        StoreManager.IncrementCoins(self.collectedCoins);
        self.storeNumberOfCoins += self.collectedCoins;
        self.collectedCoins = 0;


        if (self.CanContinue()) {
            // Records the fixed-time clock at the moment the prompt opens.
            self.continueAlertTime = Time.fixedTime;
            self.gameState = Game.GameState.Continue;
            

            // Building the options also caches the price the coin button will deduct.
            self.ShowContinueWithOptions(self.ContinueOptions());
        } else  {
            self.HandleGameOver();
        }
    }

    
    public static void LayoutGameOverCoins (this Game self) {
        // The canvas is refreshed after the text changes so the value's new size is used when
        // centring.
        self.gameOverTotalCoinsValue.SetText (NumberFormatter.FormatNumber(StoreManager.GetNumberOfCoins()));
        Canvas.ForceUpdateCanvases();
        
        // We lay out the coin image horizontally with the coin value
        var coinsAndCoinsValueItems = new List<GameObject>();
        coinsAndCoinsValueItems.Add(self.gameOverTotalCoinsValue);
        coinsAndCoinsValueItems.Add(self.gameOverTotalCoinsCoin);

        // The items are centred across the dialogue with a gap of 1.5% of its width, value on the
        // left and coin on the right.
        coinsAndCoinsValueItems.LayoutHorizontallyCentered(self.gameOverDialogue, 0.015f*self.gameOverDialogue.GetWidth());
    }

    public static void HandleGameOver (this Game self) {

        // Uses == so the flash starts once, on the round that reaches the threshold.
        if (Storage.GetNumberOfRoundsPlayed() == self.StoreButtonCallToActionAfterRoundsPlayed) {
            self.StartCallToActionOnGameOverStoreButton();
        }

        // Statistics are saved before the texts read them, so total distance and high score
        // include this round.
        Storage.SetHighScoreIfHighest (self.distance);
        Storage.IncrementTotalDistance (self.distance);
        Storage.IncrementTotalGameTime (self.gameTime);

        self.continuePanel.SetAlpha(0f);
        self.instructions.SetAlpha(1f);

        self.gameOverTotalDistanceValue.SetText (NumberFormatter.FormatDistance(Storage.GetTotalDistance ()));
        self.gameOverHighScoreValue.SetText (NumberFormatter.FormatDistance(Storage.GetHighScore ()));
        self.gameOverScoreValue.SetText (NumberFormatter.FormatDistance(self.distance));
        self.gameOverCollectedValue.SetText (NumberFormatter.FormatNumber(self.totalCoinsCollectedInRound));
        self.LayoutGameOverCoins();
        
        var collectedItems = new List<GameObject>();
        collectedItems.Add(self.gameOverCollectedLabel);
        collectedItems.Add(self.gameOverCollectedValue);
        collectedItems.Add(self.gameOverCollectedCoin);
        // Label, value and coin are centred as one row with the same 1.5% spacing.
        collectedItems.LayoutHorizontallyCentered(self.gameOverDialogue, 0.015f*self.gameOverDialogue.GetWidth());

        // Runs only after every read of this round's distance, time and coin totals above.
        self.ResetGame();


        // While the 0.5-second fade runs, the state is FadingToGameOver, so Play Again ignores
        // clicks until the callback sets GameOver and hides the in-game coin display.
        self.gameState = Game.GameState.FadingToGameOver;
        self.StartCoroutine(self.gameOverPanel.FadeIn (0.5f, () => {
            self.gameState = Game.GameState.GameOver;
            self.gameCoinsBgImage.SetHidden(true);
            self.gameCoinIcon.SetHidden(true);
            self.gameCoinsLabel.SetHidden(true);
        }));


        // The character is reset and an interstitial is requested while the panel is still fading
        // in.
        self.character.GetComponent<Character>().SetCharacterToStartingState ();
        AdManager.ShowInterstitial ();
    }
}
