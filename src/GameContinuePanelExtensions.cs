/*
 * Builds and runs the prompt that lets a player resume a lost round by spending a rag, spending
 * coins or watching a video ad. LayoutContinue sizes and places the panel's buttons and labels
 * once and attaches their click handlers. ContinueOptions checks each way to continue and returns
 * those available, and ShowContinueWithOptions shows them centred on the background. The checks
 * and handlers share counters on the Game instance: continuesUsed and seeVideoAdsUsed limit
 * repeats. priceToContinue is stored when options are built and later deducted by the coin
 * handler, so ContinueOptions must run before that button can be clicked.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;



public static class GameContinuePanelExtensions {

    /// <summary>
    /// CanContinueWithCoins compares with &gt;=, so a value of 2 offers coins only while
    /// continuesUsed is 0 or 1.
    /// </summary>
    public static readonly int MaxContinues = 2;
    public static readonly int MaxSeeVideoAds = 2;


    /*
     * Layout and Initialization
     */
    public static void LayoutContinue (this Game self) {
        // The background takes a fixed fraction of its parent's height and is centred in it.
        self.continueBg.SetRectTransformHeightToFactorOfParent(0.7171315f, true);
        self.continueBg.SetRectTransformPositionRelativeToParent(0.5f, 0.5f);
        
        self.continueRagBtn.SetRectTransformHeightToFactorOfParent(0.24435592f, true);
        // The coin and video buttons copy the rag button's height, so the rag button must be sized
        // first.
        self.continueCoinsBtn.SetRectTransformHeight(self.continueRagBtn.GetRectTransformSize().y, true);
        self.continueVideoAdBtn.SetRectTransformHeight(self.continueRagBtn.GetRectTransformSize().y, true);

        // Label fonts are 7% of the background height, so a 500-unit background gives size 35. The
        // other labels copy this size.
        self.continueRagLabel.SetFontSize(self.continueBg.GetRectTransformSize().y * 0.07f);
        self.continueCoinsLabel.SetFontSize(self.continueRagLabel.GetFontSize());
        self.continueVideoAdLabel.SetFontSize(self.continueRagLabel.GetFontSize());
        // Forces the canvas to apply the sizes set above before the positions below read them
        // back.
        Canvas.ForceUpdateCanvases();


        self.continueRagBtn.SetRectTransformPositionYRelativeToParent(0.5f);
        self.continueCoinsBtn.SetRectTransformLocalPositionY(self.continueRagBtn.GetRectTransformLocalPosition().y);
        self.continueVideoAdBtn.SetRectTransformLocalPositionY(self.continueRagBtn.GetRectTransformLocalPosition().y);

        // Each label's top sits 10% of its button's height below the button's bottom. For example,
        // a 100-tall button with its bottom at -50 puts the label top at -60.
        self.continueRagLabel.SetRectTransformLocalPositionTop(self.continueRagBtn.GetRectTransformLocalBottom() - self.continueRagBtn.GetRectTransformSize().y * 0.10f);
        self.continueCoinsLabel.SetRectTransformLocalPositionTop(self.continueCoinsBtn.GetRectTransformLocalBottom() - self.continueCoinsBtn.GetRectTransformSize().y * 0.10f);
        self.continueVideoAdLabel.SetRectTransformLocalPositionTop(self.continueVideoAdBtn.GetRectTransformLocalBottom() - self.continueVideoAdBtn.GetRectTransformSize().y * 0.10f);

        
        // The button is 73/540 of the background height and is inset by 13/73 of its own height,
        // which is 13/540 of the background. A 540 background gives a 73 button with 13 padding
        // from the bottom-right corner.
        self.continueNoThanksBtn.SetRectTransformHeight(self.continueBg.GetRectTransformSize().y * 73f / 540f, true);

        var noThanksButtonPadding = self.continueNoThanksBtn.GetRectTransformSize().y * 13f / 73f;
        self.continueNoThanksBtn.SetRectTransformLocalPositionRight(self.continueBg.GetRectTransformLocalRight() - noThanksButtonPadding);
        self.continueNoThanksBtn.SetRectTransformLocalPositionBottom(self.continueBg.GetRectTransformLocalBottom() + noThanksButtonPadding);

        
        
        // Button Handlers
        self.continueRagBtn.GetComponent<Button>().onClick.AddListener(()=>{
            // Spends one rag and grants temporary invincibility. If the character is in rag form
            // and no rags remain after spending, it returns to normal before play resumes.
            self.continuePanel.SetAlpha(0f);
            
            StoreManager.LoseRag();
            self.character.GetComponent<Character>().MakeCharacterTemporarilyInvincible();
            if(self.character.GetComponent<Character>().CharacterIsRag()
                && StoreManager.GetNumberOfRags() == 0){
                self.character.GetComponent<Character>().SetCharacterToNormal();
            }

            self.gameState = Game.GameState.Playing;
        });
        
        // Deducts the price cached by ContinueOptions from the round's collectedCoins and
        // refreshes the in-game coin display.
        self.continueCoinsBtn.GetComponent<Button>().onClick.AddListener(()=>{
            self.continuePanel.SetAlpha(0f);
            
            self.continuesUsed += 1;
            self.collectedCoins -= self.priceToContinue;
            
            self.LayoutGameCoins();
            self.character.GetComponent<Character>().MakeCharacterTemporarilyInvincible();

            self.gameState = Game.GameState.Playing;
        });
        
        // If a video was shown, the game pauses with the pause panel visible and the ad counter
        // rises; no invincibility is given on this path. If none was shown, play resumes at once
        // with invincibility.
        self.continueVideoAdBtn.GetComponent<Button>().onClick.AddListener(()=>{
            self.continuePanel.SetAlpha(0f);

            var didShowVideo = AdManager.ShowVideo();
            
            if (didShowVideo) {
                self.gameState = Game.GameState.Paused;
                self.pausePanel.SetAlpha(1f);
                self.seeVideoAdsUsed += 1;
                
            } else {
                self.character.GetComponent<Character>().MakeCharacterTemporarilyInvincible();
                self.gameState = Game.GameState.Playing;
            }
        });
        
        // Declining ends the round through the full game-over flow.
        self.continueNoThanksBtn.GetComponent<Button>().onClick.AddListener(()=>{
            self.HandleGameOver();
        });
    }
    
    
    
    // Shows the continue prompt with the images specified in the list
    public static void ShowContinueWithOptions (this Game self, List<ContinueOption> options) {
        // Hides every option first so only the ones in the list reappear; an empty list leaves
        // just the background and the decline button.
        self.continueRagBtn.SetHidden(true);
        self.continueRagLabel.SetHidden(true);
        self.continueCoinsBtn.SetHidden(true);
        self.continueCoinsLabel.SetHidden(true);
        self.continueVideoAdBtn.SetHidden(true);
        self.continueVideoAdLabel.SetHidden(true);
        
        // Spacing is derived from the rag button's width, so the three buttons are expected to
        // share a width; a width of 190 gives about 66 padding.
        var buttonWidth = self.continueRagBtn.GetRectTransformSize().x;
        // For layout, there is a set padding between buttons
        var padding = 0.34736842f * buttonWidth;
        
        
        // Show and Layout active buttons
        var activeButtons = options.Select(i => i.Button).ToList();
        // The list order sets left-to-right order, which ContinueOptions makes rag, coins, video.
        var activeLabels = options.Select(i => i.Label).ToList();
        var labelText = options.Select(i => i.Text).ToList();
        
        activeButtons.ForEach(i => i.SetHidden(false));
        activeLabels.ForEach(i => i.SetHidden(false));
        activeButtons.LayoutHorizontallyCentered(self.continueBg, padding);
        
        // Update Text and position
        for (var i = 0; i < activeLabels.Count; i++) {
            var label = activeLabels[i];
            var button = activeButtons[i];
            
            label.SetText(labelText[i]);
            // Each label is centred under its button by copying the button's x, which requires the
            // horizontal layout above to have run. Indexes match because all three lists come from
            // the same options.
            label.SetRectTransformLocalPositionX(button.GetRectTransformLocalPosition().x);
        }


        // Finally, make the panel visible
        self.continuePanel.SetAlpha(1f);
        
        // Replaces any earlier video-finished callback with one that does nothing.
        AdManager.VideoAdDidFinish = () => {};
    }


    public static bool CanContinueWithRag (this Game self) {
        // True when the store holds at least one rag.
        return StoreManager.GetNumberOfRags() > 0;
    }

    public static bool CanContinueWithCoins (this Game self) {
        // Once the cap is reached, the price is not fetched. Otherwise the store's coin balance,
        // not the round's coins, is compared with the current price.
        var hasReachedMaxConsecutiveContinues = self.continuesUsed >= MaxContinues;
        if (hasReachedMaxConsecutiveContinues) {
            return false;
            
        } else {
            var priceToContinue = ParseManager.PriceToContinue();

            return StoreManager.GetNumberOfCoins() >= priceToContinue;
        }
    }

    public static bool CanContinueWithVideoAd (this Game self) {
        // No more video continues once MaxSeeVideoAds videos have been shown; otherwise AdManager
        // decides.
        var hasReachedMaxConsecutiveSeeVideoAd = self.seeVideoAdsUsed >= MaxSeeVideoAds;
        
        if (hasReachedMaxConsecutiveSeeVideoAd) {
            return false;
            
        } else {
            return AdManager.CanShowVideo();
        }
    }

    public static bool CanContinue (this Game self) {
        // Evaluation short-circuits, so later checks are skipped once one succeeds.
        return self.CanContinueWithRag() || self.CanContinueWithCoins() || self.CanContinueWithVideoAd();
    }

    public static List<ContinueOption> ContinueOptions (this Game self) {
        var options = new List<ContinueOption>();

        if (self.CanContinueWithRag()) {
            options.Add(new ContinueOption("1 rag", self.continueRagBtn, self.continueRagLabel));
        }

        if (self.CanContinueWithCoins()) {
            // The price is fetched again and cached; the coin button deducts this cached value,
            // and the label shows it, e.g. a price of 50 reads "50 coins".
            self.priceToContinue = ParseManager.PriceToContinue();

            options.Add(new ContinueOption(self.priceToContinue + " coins", self.continueCoinsBtn, self.continueCoinsLabel));
        }

        if (self.CanContinueWithVideoAd()) {
            options.Add(new ContinueOption("Video Ad", self.continueVideoAdBtn, self.continueVideoAdLabel));
        }

        return options;
    }
}
