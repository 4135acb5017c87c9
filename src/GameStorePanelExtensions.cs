/*
 * Builds and refreshes the store panel as extension methods on Game. LayoutStore sizes the scroll
 * view, places the buttons, title, rag label and coin/gem counters from the panel's edges, and
 * wires their click handlers. It first calls LayoutPowerups, which fills self.powerups;
 * UpdateStorePrices, UpdatePermanentMounts and UpdatePowerupsTimeRemaining later walk that list.
 * Tapping a tile opens an alert chosen by powerup type, and confirming it spends coins or gems
 * through StoreManager, records the result in Storage and refreshes the counters. When funds are
 * short, a shared alert offers the free-offer flow or the IAP panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

using StoreItem = GameStorePanelExtensions.StoreItem;

public static class GameStorePanelExtensions {

  public enum StoreItem {
    ConvertToGem,
    PowerUpsTime,
    MountSpeed,
    Rag,
    RagChance,
    PermamentMount
  }

  /// <summary>
  /// These strings are both the option labels in ShowInsufficientFundsAlert and the values its
  /// callback compares against, so changing one text changes both.
  /// </summary>
  private static readonly string FreeGemsCoinsButtonTitle = "Free gems/coins";
  private static readonly string BuyGemsCoinsButtonTitle = "Buy gems/coins";

	/// <summary>
	/// Later widgets are placed from widgets laid out earlier (buy from close, free from buy,
	/// counters from close), so the order of these steps matters. AddListener appends, so each call
	/// registers one more handler on the same buttons.
	/// </summary>
	public static void LayoutStore( this Game self ) {
    
    self.storeScrollView.SetRectTransformSize(self.storePanel.GetSize());
		self.storeScrollViewViewPort.SetRectTransformSize(self.storePanel.GetSize());

    // Runs first because it fills self.powerups, which UpdatePermanentMounts below iterates.
    self.LayoutPowerups();

    self.storeCloseBtn.SetRectTransformHeightToFactorOfParent(0.09983897f, true);
    // One padding derived from the close button width is reused for the buy, free and rag margins
    // and for the title height; e.g. a button 62 wide gives 62 * 0.4032258 = 25.
    var closeBtnPadding = self.storeCloseBtn.GetWidth() * 0.4032258f;
    self.storeCloseBtn.SetRectTransformLocalPositionLeft(self.storePanel.GetRectTransformLocalLeft() + closeBtnPadding);
		self.storeCloseBtn.SetRectTransformLocalPositionTop(self.storePanel.GetRectTransformLocalTop() - closeBtnPadding);
    // The store is hidden by setting its alpha to 0 rather than deactivating it, so the state
    // change below is what routes input back to the game over panel.
    self.storeCloseBtn.GetComponent<Button>().onClick.AddListener(() => {
      StoreManager.StopInAppBilling();

			// Bring back the gameOverPanel
			// Set the game state to be gameOver so that we get pointer event to the game over panel (panel under the store panel)
			self.gameOverPanel.SetAlphaImage(0.8509804f);
			self.storePanel.SetAlpha(0f);
			self.gameState = Game.GameState.GameOver;
    });

    self.storeBuyBtn.SetRectTransformHeightToFactorOfParent(0.08695652f, true);
    var storeBuyBtnPadding = closeBtnPadding;
    // Anchors the buy button to the panel's bottom-right corner, inset by the same padding as the
    // close button's top-left inset.
    self.storeBuyBtn.SetRectTransformLocalPositionRight(self.storePanel.GetRectTransformLocalRight() - storeBuyBtnPadding);
    self.storeBuyBtn.SetRectTransformLocalPositionBottom(self.storePanel.GetRectTransformLocalBottom() + storeBuyBtnPadding);
    self.storeBuyBtn.GetComponent<Button>().onClick.AddListener( () => self.HandleBuyCoinsGems() );

    // Needs the buy button already sized and placed: the free button copies its height, sits one
    // padding to its left and shares its bottom edge.
    self.storeFreeBtn.SetRectTransformHeight(self.storeBuyBtn.GetRectTransformSize().y, true);
    self.storeFreeBtn.SetRectTransformLocalPositionRight(self.storeBuyBtn.GetRectTransformLocalLeft() - storeBuyBtnPadding);
    self.storeFreeBtn.SetRectTransformLocalPositionBottom(self.storeBuyBtn.GetRectTransformLocalBottom());
    self.storeFreeBtn.GetComponent<Button>().onClick.AddListener(() => self.HandleFreeCoinsGems());

    self.storeTitleLabel.SetRectTransformWidthToFactorOfParent(0.5f);
    // The title band is tall enough for the close button plus padding above and below; e.g.
    // padding 25 and a button 62 tall give 25 * 2 + 62 = 112.
    self.storeTitleLabel.SetRectTransformHeight(closeBtnPadding * 2 + self.storeCloseBtn.GetRectTransformSize().y);
    self.storeTitleLabel.SetRectTransformLocalPosition(new Vector2(self.storePanel.GetRectTransformPosition().y, self.storePanel.GetRectTransformLocalTop() - self.storeTitleLabel.GetRectTransformSize().y / 2));
    self.storeTitleLabel.SetFontSize(self.storePanel.GetHeight() * 0.075f);

    // The rag label takes the bottom-left corner, mirroring the buy button's bottom-right inset.
    var ragPadding = closeBtnPadding;
    self.storeRagLabel.SetRectTransformHeightToFactorOfParent(0.1f);
    self.storeRagLabel.SetRectTransformWidthToFactorOfParent(0.5f);
    self.storeRagLabel.SetRectTransformLocalPositionLeft(self.storePanel.GetRectTransformLocalLeft() + ragPadding);
    self.storeRagLabel.SetRectTransformLocalPositionBottom(self.storePanel.GetRectTransformLocalBottom() + ragPadding);
    self.storeRagLabel.SetFontSize(self.storePanel.GetHeight() * 0.075f);

    // Dims the currently selected mount tile and resets the character to match the stored
    // selection.
    self.UpdatePermanentMounts();

    // Layout store labeles/icons
    self.storeCoinsLabel.SetFontSize(self.storePanel.GetHeight() * 0.055f);
    self.storeGemsLabel.SetFontSize(self.storePanel.GetHeight() * 0.055f);

    // Coin bg
    self.storeCoinsBgImage.SetRectTransformHeight(self.storeCloseBtn.GetRectTransformSize().y * 0.8f);
    self.storeCoinsBgImage.SetRectTransformLocalPositionBottom(self.storeCloseBtn.GetRectTransformLocalBottom());
    
    // Gems bg
    self.storeGemsBgImage.SetRectTransformHeight(self.storeCloseBtn.GetRectTransformSize().y * 0.8f);
    self.storeGemsBgImage.SetRectTransformLocalPositionBottom(self.storeCloseBtn.GetRectTransformLocalBottom());
    
    // Center coin/gem items
    self.storeCoinsLabel.SetRectTransformLocalPositionBottom(self.storeCloseBtn.GetRectTransformLocalBottom());
    self.storeGemsLabel.SetRectTransformLocalPositionBottom(self.storeCloseBtn.GetRectTransformLocalBottom());

    // Coin icon
    self.storeCoinIcon.SetRectTransformHeight(self.storeCloseBtn.GetRectTransformSize().y * 0.5f, true);
    self.storeCoinIcon.SetRectTransformLocalPositionY(self.storeCoinsBgImage.GetRectTransformLocalPosition().y);
    
    // Gem icon
    self.storeGemIcon.SetRectTransformHeight(self.storeCloseBtn.GetRectTransformSize().y * 0.5f, true);
    self.storeGemIcon.SetRectTransformLocalPositionY(self.storeGemsBgImage.GetRectTransformLocalPosition().y);
    
    // Runs after the heights above are set, because it derives widths and gaps from those heights
    // and from the current label text.
    self.LayoutStoreCoinsAndGems();
    self.LayoutRagIconAndLabel(self.storeRagIcon, self.storeRagLabel);

    // Assigning DidDismiss replaces any earlier handler. After the offer content closes, the
    // player is warned that earnings can arrive late, and the gem display is refreshed straight
    // away.
    TapjoyManager.DidDismiss = () => {
      AlertHelper.ShowAlert(
        self.alertPanel.GetComponent<AlertPanel>(),
        $"If you completed any tasks for free coins/gems, they may not reflect in your balance immediately",
        $"Please wait a few moments for your balance to update to the new amount based on your earnings for completed tasks!",
        new string[] {}, 
        (title, index) => {},
        "I understand!"
      );

      self.HandleGemCountChanged();
    };
	}

  public static void HandleBuyCoinsGems( this Game self ) {
    // Snapping to 1, the right end, first gives the coroutine below a fixed start before it
    // scrolls toward 0.
    var scrollRect = self.iapScrollView.GetComponent<ScrollRect>();
    scrollRect.horizontalNormalizedPosition = 1f;

    self.StartCoroutine(
      self.iapScrollView.ScrollToHorizontal(0.0f, 0.8f, 0.05f, null, () => {})
    );

    self.UpdateIapPrices();
    StoreManager.UpdateAssetsIfNeeded(); 
    // The panels are switched by alpha alone: the store is hidden and the IAP panel shown.
    self.storePanel.SetAlpha(0f);
    self.iapPanel.SetAlpha(1f);
  }

  public static void HandleFreeCoinsGems(this Game self) {
    // When content is not ready, a connection is requested as well as showing the alert, so a
    // later tap can find content ready.
    if (TapjoyManager.ContentIsReady()) {
      TapjoyManager.ShowContent();
    } else {
      TapjoyManager.ConnectIfNeeded();
      AlertHelper.ShowAlert(
        self.alertPanel.GetComponent<AlertPanel>(),
        "Content not ready",
        "Please try again later",
        new string[] { },
        (title, index) => { },
        "Dismiss"
      );
    }
  }

  /// <summary>
  /// Uses two passes. The first moves each tile into the scroll content, sizes it and derives
  /// padding and spacing from its width. The second places the tiles left to right. Padding and
  /// spacing keep the values from the last tile in the list. With no tiles, every value stays 0 and
  /// the content width becomes 0.
  /// </summary>
  public static void LayoutPowerups(this Game self) {

    self.powerups = Powerup.StorePowerups();
    var contentRectTransform = self.storeScrollViewContent.GetComponent<RectTransform>();
    var xPos = 0.0f; 
    float padding = 0.0f;
    float spacing = 0.0f;

    float powerupWidth = 0.0f;
    
    foreach(var powerup in self.powerups) {
      var rect = powerup.GetComponent<RectTransform>();
      rect.SetParent(contentRectTransform, false);
      // Tile height is this fraction of the scroll content's height; the width follows from the
      // height.
      float powerupHeight = 0.61191624f;
      powerup.SetRectTransformHeightToFactorOfParent(powerupHeight, true);

      powerupWidth = powerup.GetWidth();

      padding = powerupWidth * 0.2457627f;
      spacing = powerupWidth * 0.076271184f;

      // The foreach variable is fresh on each iteration in C#, so each listener acts on its own
      // tile. The permanent-mount check comes first, so a mount tile never reaches the type
      // branches below.
      powerup.GetComponent<Button>().onClick.AddListener(() => {
        var powerupComponent = powerup.GetComponent<Powerup>();

        Debug.Log( powerupComponent.Type );
        
        if(powerupComponent.IsPermanentMount()) {
          self.ShowAlertForPermanentMount(powerup);
        } else if(powerupComponent.Type == PowerupType.ConvertGemToCoins) {
          self.ShowAlertForConvertGemToCoins(powerupComponent);
        } else if(powerupComponent.Type == PowerupType.Rag) {
          self.ShowAlertForRag(powerupComponent);
        } else if(powerupComponent.Type == PowerupType.MountSpeed || powerupComponent.Type == PowerupType.RagChance) {
          self.ShowAlertForExpiringPowerup(powerupComponent);
        } else { 
          Debug.LogWarning("No powerup type found" );
        }
      });
    };

    // Content width = 2 * padding + n * width + (n - 1) * spacing. E.g. 4 tiles 118 wide give
    // padding 29 and spacing 9, so 58 + 472 + 27 = 557.
    self.storeScrollViewContent.SetRectTransformWidth(padding * 2 + powerupWidth * self.powerups.Count + spacing * (self.powerups.Count - 1));
    
    foreach(var powerup in self.powerups) {
      // xPos is 0 only before the first tile, so only the first tile starts at the left padding.
      if(xPos == 0.0f) { xPos = padding; }
      powerup.SetRectTransformLocalPositionLeft(xPos);
      powerup.SetRectTransformPositionYRelativeToParent(0.5f);

      // Each tile after the first starts one spacing to the right of the previous tile's right
      // edge.
      if(powerup != self.powerups.Last()) { 
        xPos = powerup.GetRectTransformLocalRight() + spacing;
      } else { 
        xPos = powerup.GetRectTransformLocalRight() + padding; // Last one
      }

      powerup.LayoutPowerupInfo();
    }

    // Prices are written after layout so each tile's info reflects the current tile state.
    self.UpdateStorePrices();
  }

  /// <summary>
  /// There are three outcomes. Tapping the selected mount deselects it by storing
  /// ConvertGemToCoins, so no mount tile matches and all return to full alpha. A locked mount
  /// offers an unlock when gems are at least the price. An unlocked mount becomes the selection at
  /// once.
  /// </summary>
  private static void ShowAlertForPermanentMount( this Game self, GameObject powerupImage ) {
    var powerup = powerupImage.GetComponent<Powerup>();

    if( Storage.GetSelectedMount() == powerup.Type ) {
      Storage.SetSelectedMount(PowerupType.ConvertGemToCoins);
      self.UpdatePermanentMounts();
    } else if(powerup.IsLocked()) {
      if( StoreManager.GetNumberOfGems() >= powerup.Price ) {
        var alertTitle = $"Permanent {powerup.Title} Mount";
        // The plural form is dropped only for a price of exactly 1; 0 or 2 gems read "gems".
        var message = $"Once this power-up is enabled you will start EVERY round with a {powerup.Title} mount. The power-up can be disabled/re-enabled at any time.\n\nThis power-up is currently locked. Would you like to unlock for {powerup.Price} gem{ ( ( powerup.Price != 1 ) ? "s" : string.Empty ) }?";

        AlertHelper.ShowAlert(
          self.alertPanel.GetComponent<AlertPanel>(), 
          alertTitle, 
          message, 
          new string[] { "Unlock" }, 
          (title, index) => {
            // Gems are deducted before the purchase is recorded and the mount selected; the tile's
            // price info is then hidden and the counters refreshed.
            StoreManager.DecrementGems(powerup.Price);
            Storage.PurchasePermanentMount(powerup);
            Storage.SetSelectedMount(powerup.Type);
            self.UpdatePermanentMounts();
            powerupImage.HidePowerupInfo();
            self.HandleGemCountChanged();
          },
          "Cancel"
        );
      } else {
        self.ShowInsufficientFundsAlert();
      }
    } else {
      Storage.SetSelectedMount( powerup.Type );
      self.UpdatePermanentMounts();
    }
  }

  private static void ShowAlertForConvertGemToCoins( this Game self, Powerup powerup ) {
    // At least one gem is needed, and each confirmation converts exactly one gem at the rate
    // ParseManager reports.
    if( StoreManager.GetNumberOfGems() > 0 ) {
      var coinsPerGem = ParseManager.CoinsPerGem();
      var message = $"If you have excess gems, you can convert them to coins.\n\nWould you like to convert ONE gem to {coinsPerGem} coins?";

      AlertHelper.ShowAlert(
          self.alertPanel.GetComponent<AlertPanel>(), 
          powerup.Title, 
          message, 
          new string[] { "Convert 1 gem" }, 
          (title, index) => {
            StoreManager.BuyCoinsWithGem();
            self.HandleCoinCountChanged();
          },
          "Cancel"
      );
    } else {
      self.ShowInsufficientFundsAlert();
    }
  }

  private static void ShowAlertForRag( this Game self, Powerup powerup  ) {
    // Affordability is checked before the maximum, so a player without enough coins gets the funds
    // alert even when already holding the maximum number of rags.
    if( StoreManager.CanAffordRag() ) {
      if( StoreManager.HasMaxRags() ) {
        AlertHelper.ShowAlert(
          self.alertPanel.GetComponent<AlertPanel>(),
          powerup.Title,
          $"You have the maxmimum of 9 rag already.",
          new string[] { },
          (title, index) => { },
          "Dismiss"
        );
      } else {
        var pricePerRag = ParseManager.PricePerRag();
        var currentRags = StoreManager.GetNumberOfRags();
        var message = $"Rags are extra lives. Upon a game over you may use a rag to continue game play.\n\nYou currently have { currentRags } rag{ ( ( currentRags != 1 ) ? "s" : string.Empty ) } and you can have up to 9 rags at a time.\n\nWould you like to purchase an additional rag for {pricePerRag} coins?";

        AlertHelper.ShowAlert(
          self.alertPanel.GetComponent<AlertPanel>(),
          powerup.Title,
          message,
          new string[] { "Buy" },
          (title, index) => { 
            StoreManager.BuyRag();
            self.HandleCoinCountChanged();
            // Refreshes the displayed rag count after the purchase.
            self.LayoutRagCount();
          },
          "Cancel"
        );
      }
    } else {
      self.ShowInsufficientFundsAlert();
    }
  }

  private static void ShowAlertForExpiringPowerup( this Game self, Powerup powerup ) {
    // While the powerup is still running, tapping only shows its description. Once it has expired,
    // it can be bought again if the coin balance is at least its price.
    var secondsRemaining = Storage.SecondsRemainingForPowerupType(powerup.Type);
    if( secondsRemaining > 0 ) {
      AlertHelper.ShowAlert(
        self.alertPanel.GetComponent<AlertPanel>(),
        powerup.Title,
        Powerup.DescriptionForExpiringPowerupType(powerup.Type),
        new string[] { },
        (title, index) => {},
        "Dismiss"
      );
    } else {
      var price = ParseManager.PriceForPowerupType(powerup.Type);

      if( StoreManager.GetNumberOfCoins() >= price ) {
        var message = Powerup.DescriptionForExpiringPowerupType(powerup.Type) + $"\n\nWould you like to buy for {price} coins?";

        AlertHelper.ShowAlert(
          self.alertPanel.GetComponent<AlertPanel>(),
          powerup.Title,
          message,
          new string[] { "Buy" },
          (title, index) => {
            StoreManager.DecrementCoins(price);
            Storage.BuyExpiringPowerup(powerup);
            // RagChance is the only expiring type that also sets a just-bought flag.
            if( powerup.Type == PowerupType.RagChance ) {
              Storage.SetJustBoughtRagChance();
            }
            self.HandleCoinCountChanged();
          },
          "Cancel"
        );
      } else {
        self.ShowInsufficientFundsAlert();
      }
    }
  }

  private static void ShowInsufficientFundsAlert( this Game self ) {
    var options = new string[]{};

    // The free-offer option appears only when ParseManager reports the app is live; buying is
    // always offered.
    if( ParseManager.AppIsLive() ) {
      options = new string[]{
          FreeGemsCoinsButtonTitle,
          BuyGemsCoinsButtonTitle
      };
    } else {
      options = new string[]{
        BuyGemsCoinsButtonTitle
      };
    }

    AlertHelper.ShowAlert(
      self.alertPanel.GetComponent<AlertPanel>(),
      "Not enough funds",
      "Would you like to get more gems/coins?",
      options,
      (title, index) => {
        // Options are matched by title, and any option other than the free one opens the IAP
        // panel.
        if( title == FreeGemsCoinsButtonTitle ) {
          self.HandleFreeCoinsGems();
        } else {
          self.HandleBuyCoinsGems();
        }
      },
      "Cancel"
    );
  }

	/// <summary>
	/// Texts are set first because the widths below depend on the rendered label sizes.
	/// </summary>
	public static void LayoutStoreCoinsAndGems( this Game self ) {
    self.storeCoinsLabel.SetText(StoreManager.GetNumberOfCoins().ToString());
    self.storeGemsLabel.SetText(StoreManager.GetNumberOfGems().ToString());

		// We need to force update the canvases since the text size (and getting the position) returns a smaller width otherwise than what it should be
		Canvas.ForceUpdateCanvases();

		// This equals the buy button's right inset, so the gem counter's right edge lines up with
		// the buy button's.
		var rightPaddingForGemsContainer = self.storePanel.GetRectTransformLocalRight() - self.storeBuyBtn.GetRectTransformLocalRight();
		// The gap is a third of the background height, with three gaps across the width. E.g.
		// height 48 gives gap 16; with label 60 and icon 24 the width is 48 + 60 + 24 = 132.
		var gemsPadding = self.storeGemsBgImage.GetRectTransformSize().y / 3;
		self.storeGemsBgImage.SetRectTransformWidth(gemsPadding * 3 + self.storeGemsLabel.GetWidth() + self.storeGemIcon.GetWidth());
		self.storeGemsBgImage.SetRectTransformLocalPositionRight(self.storePanel.GetRectTransformLocalRight() - rightPaddingForGemsContainer);
		// Packs right to left: the label sits one gap inside the background's right edge, and the
		// icon sits one gap left of the label.
		self.storeGemsLabel.SetRectTransformLocalPositionRight(self.storeGemsBgImage.GetRectTransformLocalRight() - gemsPadding);
		self.storeGemIcon.SetRectTransformLocalPositionRight(self.storeGemsLabel.GetRectTransformLocalLeft() - gemsPadding);
		// The label is shifted down by a fixed fraction of the background height.
		var offset = self.storeGemsBgImage.GetHeight() * Game.TextOffsetFactor;
		self.storeGemsLabel.SetRectTransformLocalPositionY(self.storeGemsBgImage.GetRectTransformLocalPosition().y - offset);

		// The coin group's right edge is placed one inset to the left of the gem background.
		self.LayoutCoinsBgIconAndLabel(self.storeCoinsBgImage, self.storeCoinIcon, self.storeCoinsLabel, self.storeGemsBgImage.GetRectTransformLocalLeft() - rightPaddingForGemsContainer, gemsPadding);
		
		// Center the title on the store panel if does not overlap coins/gems; otherwise position to left of coins bg
		self.storeTitleLabel.SetRectTransformPositionXRelativeToParent(0.5f);
		// Overlap counts the same inset as a required gap between the title and the coin
		// background.
		var isOverlappingCenter = self.storeTitleLabel.GetRectTransformLocalRight() + rightPaddingForGemsContainer > self.storeCoinsBgImage.GetRectTransformLocalLeft();
		if( isOverlappingCenter ) {
			self.storeTitleLabel.SetRectTransformLocalPositionRight(self.storeCoinsBgImage.GetRectTransformLocalLeft() - rightPaddingForGemsContainer);
		}
  }

  /// <summary>
  /// Sets prices for the gem-to-coin, rag and permanent-mount tiles. Expiring powerups are skipped
  /// here and are priced by UpdatePowerupsTimeRemaining. Mount prices are looked up by tile title.
  /// </summary>
  public static void UpdateStorePrices( this Game self ) {
    var mountPrices = ParseManager.MountPrices();

    foreach(var powerupImage in self.powerups) {
      var powerup = powerupImage.GetComponent<Powerup>();

      if(powerup.Type == PowerupType.ConvertGemToCoins) {
        powerupImage.SetPowerupGemToCoins();
      } else if (powerup.Type == PowerupType.Rag) {
        powerupImage.SetPowerupCoinPrice(ParseManager.PricePerRag());
      } else if (powerup.IsPermanentMount()) {
        if(powerup.IsLocked()) {
          var permanentMountPrice = mountPrices[powerup.Title];
          powerupImage.SetPowerupGemPrice(permanentMountPrice);
        } else { 
          // Unlocked mounts need no price, so their info is hidden.
          powerupImage.HidePowerupInfo();
        }
      }
    }
  }

  /// <summary>
  /// Only one mount is stored as selected, so at most one mount tile is dimmed to half alpha. The
  /// character is then reset so it matches the stored selection.
  /// </summary>
  public static void UpdatePermanentMounts( this Game self ) {
    foreach(var powerupImage in self.powerups) {
      var powerup = powerupImage.GetComponent<Powerup>();
      if(powerup.IsPermanentMount()) {
        if(Storage.GetSelectedMount() == powerup.Type) {
          powerupImage.SetAlpha(0.5f);
        } else {
          powerupImage.SetAlpha(1.0f);
        }
      }
    }

    // Make state consistent with store selection
    self.character.GetComponent<Character>().SetCharacterToStartingState();
  }

  /// <summary>
  /// Each call rewrites every expiring tile: a countdown while time remains, or the coin price once
  /// it has run out.
  /// </summary>
  public static void UpdatePowerupsTimeRemaining( this Game self ) {
    foreach(var powerupImage in self.powerups) {
      var type = powerupImage.GetPowerupType();
      if( type == PowerupType.MountSpeed || type == PowerupType.RagChance ) {
        var secondsRemaining = Storage.SecondsRemainingForPowerupType(type);
        if(secondsRemaining > 0 ) {
          powerupImage.SetPowerupTimeLeft(secondsRemaining);
        } else {
          powerupImage.SetPowerupCoinPrice(ParseManager.PriceForPowerupType(type));
        }
      }
    }
  }
}
