/*
 * Runs a side-scrolling round in Unity. It lays out the UI canvas, loads level zones from disk or
 * a server, and on each frame in the Playing state scrolls the backgrounds and the current zone's
 * collectables and enemies while adding up distance. LayoutObjectsForCurrentZone turns zone tiles
 * into scene objects, and a new zone is generated whenever the current one nears the camera's
 * right edge. A trigger callback from CollisionDetector routes hits to coin, gem, rag, orb and
 * enemy handling, while store balance callbacks refresh the coin, gem and rag labels. The
 * gameState field gates input and per-frame work, so Start must finish its layout and callback
 * setup before StartGame moves the state to Playing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Soomla;
using Soomla.Store;

using Parse;

public class Game : MonoBehaviour {
    /// <summary>
    /// Fraction of a badge image's height by which its text is lowered below the image's center; a
    /// 50-unit-high badge puts the text 4 units lower.
    /// </summary>
    public static readonly float TextOffsetFactor = 0.08f;
    public readonly int StoreButtonCallToActionAfterRoundsPlayed = 3;

    public Game() {

    }

    /// <summary>
    /// Set in Start to this instance, the same one Current() returns, so other components can reach
    /// the running game without a reference.
    /// </summary>
    public static Game TheGame;
    /// <summary>
    /// Shared random source, used here for the scatter angle of celebratory collectables.
    /// </summary>
    public static readonly System.Random rand = new System.Random();

    public GameObject instructions;
    public GameObject character;
    public GameObject girl;
    public GameObject lep;
    public GameObject wizard;
    public GameObject lightning;
    public GameObject lepPlatform;
    public GameObject wizardPlatform;
    public GameObject rag;
    public GameObject canvas;
    
    public enum GameState {
        LoadingZones,
        WaitingToStart,
        Playing,
        Paused,
        Incentive,
        IncentiveDone,
        Continue,
        FadingToGameOver,
        GameOver,
        Store,
        Powerups
    }

    public GameObject gameOverPanel;
    public GameObject gameOverTotalDistanceLabel;
    public GameObject gameOverTotalDistanceValue;

    public GameObject gameOverHighScoreLabel;
    public GameObject gameOverHighScoreValue;
    public GameObject gameOverDialogue;

    public GameObject gameOverScoreValue;
	public GameObject gameOverCollectedLabel;
	public GameObject gameOverCollectedValue;
	public GameObject gameOverCollectedCoin;
	public GameObject gameOverPlayAgainBtn;
	public GameObject gameOverStoreBtn;

	public GameObject gameOverTotalCoinsValue;
	public GameObject gameOverTotalCoinsCoin;

	public GameObject gameOverScrollLabel;

    public GameObject storePanel;
    public GameObject storeScrollView;
    public GameObject storeScrollViewViewPort;
    public GameObject storeScrollViewContent;

    public GameObject iapPanel;
    public GameObject iapScrollView;
    public GameObject iapScrollViewViewPort;
    public GameObject iapScrollViewContent;
    public GameObject iapBgTop;
    public GameObject iapBgBottom;
    public GameObject iapBgLeft;
    public GameObject iapBgRight;
    public GameObject iapBgMiddle;
    public GameObject iapDoneBtn;

    public GameObject storeCloseBtn;
    public GameObject storeBuyBtn;
    public GameObject storeFreeBtn;
    public GameObject storeRagLabel;
    public GameObject storeRagIcon;
    public GameObject storeTitleLabel;
    public GameObject storeCoinsBgImage;
    public GameObject storeCoinIcon;
    public GameObject storeCoinsLabel;
    
    public GameObject storeGemsBgImage;
    public GameObject storeGemIcon;
    public GameObject storeGemsLabel;

    public GameObject pausePanel;
	public GameObject pausePausedText;
	public GameObject pauseTapToContinueText;

    public GameObject alertPanel;

	public GameObject incentivePanel;

    public GameObject continuePanel;

    public GameObject loadingPanel;
    /// <summary>
    /// Gates both HandleTouch and Update; SetUpZoneGenerator sets it to LoadingZones, then to
    /// WaitingToStart once zones exist.
    /// </summary>
    public GameState gameState;
    public GameObject continueBg;
    public GameObject continueRagBtn;
    public GameObject continueCoinsBtn;
    public GameObject continueVideoAdBtn;
    public GameObject continueRagLabel;
    public GameObject continueCoinsLabel;
    
    public GameObject continueVideoAdLabel;
    public GameObject continueNoThanksBtn;

    public GameObject gameRagCountLabel;
    public GameObject gameRagCountIcon;

    public GameObject gameCoinsBgImage;
    public GameObject gameCoinIcon;
    public GameObject gameCoinsLabel;

    public GameObject gameDistanceBgImage;
    public GameObject gameDistanceMText;
    public GameObject gameDistanceLabel;

    public GameObject gameIncentiveBgImage;
    public GameObject gameIncentiveLabel;
    public GameObject gameIncentive100m;
    public GameObject gameIncentive500m;

    public GameObject incentiveTopLabel;
    public GameObject incentiveBoxBtn;
    public GameObject incentiveTryAgain;
    public GameObject incentiveYouWon;
    public GameObject incentiveYouWonLabel;
    public GameObject incentiveBottomLabel;
    public List<GameObject> incentiveCoinsToAnimate;
    public List<GameObject> incentiveGemsToAnimate;

    public GameObject backgroundSound;
    public GameObject coinSound;
    public List<GameObject> meterMarkers;

    int score;
    int Score {
        get { return score; }
        set {
            score = value;
        }
    }

    private int frameCount;

    /// <summary>
    /// Current scroll speed of the background layer in world units per second; zone objects move at
    /// 0.9 of this.
    /// </summary>
    public float backgroundSpeed;

    public float backgroundStartSpeed;
    /// <summary>
    /// Per-second increase, already divided by 60 in StartGame before UpdateBackground applies it.
    /// </summary>
    private float backgroundSpeedIncrease;
    private float backgroundMaxSpeed;
    /// <summary>
    /// Set when distance crosses a 50 m boundary; LayoutIncentive consumes it to start one flash.
    /// </summary>
    private bool flashIncentive;
    /// <summary>
    /// Raised by UpdateBackground on the frame distance crosses 100 m (or 500 m) and cleared by
    /// LayoutIncentive once the coins are paid.
    /// </summary>
    private bool award100mIncentive;
    private bool award500mIncentive;

    /// <summary>
    /// Peak scroll speed reached halfway through a background change, which lasts
    /// changingBackgroundDuration seconds.
    /// </summary>
    readonly float changingBackgroundMaxSpeed = 370f;
    readonly float changingBackgroundDuration = 4;
    /// <summary>
    /// Speed factor from the previous transition frame, compared with the current one to detect
    /// crossing 0.85 in either direction.
    /// </summary>
    float lastChangingBackgroundSpeedFactor;
    readonly float girlSpeed = 2f;

    /// <summary>
    /// The two side-by-side copies of the current background, kept in left-to-right order by
    /// MoveBackgroundByAmount.
    /// </summary>
    List<GameObject> backgroundImages = new List<GameObject>();

    /// <summary>
    /// Coins in the scene, both scrolling ones and ones flying to the HUD; UpdateCollectables moves
    /// and destroys them.
    /// </summary>
    List<GameObject> collectables = new List<GameObject>();
    void PerformCollectableAnimation(Collectable coin, Vector2 pos) {
        coin.StartMoving(gameTime, pos);
    }

    List<GameObject> beams = new List<GameObject>();
    /// <summary>
    /// One gem and one blue orb are tracked at a time; LayoutObjectsForCurrentZone fills these, and
    /// pickup or scrolling off screen destroys and nulls them.
    /// </summary>
    GameObject gem;
    GameObject blueOrb;
    /// <summary>
    /// Single bullet created in Layout and reused; an enabled collider marks it as in flight.
    /// </summary>
    GameObject bullet;

    float groundY;
    /// <summary>
    /// Coins picked up this round; the HUD shows collectedCoins plus the storeNumberOfCoins
    /// snapshot.
    /// </summary>
    public int collectedCoins;
    public int storeNumberOfCoins;
    public int totalCoinsCollectedInRound;

    bool changingBackground;
    /// <summary>
    /// Backgrounds cycle in this order, with the index wrapping to 0 after the last.
    /// </summary>
    List<string> backgroundNames = new List<string>() {
        "City",
        "Subway"
    };
    int currentBackgroundIndex = 0;

    public int continuesUsed;
    public int seeVideoAdsUsed;

    float bulletSpeed;
    float shootAtInterval;

    public List<GameObject> powerups = new List<GameObject>();
    public List<GameObject> iaps = new List<GameObject>();

    List<ContinueOption> continueOptions;
    public float continueAlertTime;
    public int priceToContinue;

    public ZoneGenerator zoneGenerator;

    void Awake() {
        // Forwards each received Parse push to an Android-side helper class, passing the current
        // Unity activity and the raw string payload.
        ParsePush.ParsePushNotificationReceived += (object sender, ParsePushNotificationEventArgs args) => {
            AndroidJavaClass javaClass = new AndroidJavaClass("com.parse.ParseUnityHelper");
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject> ("currentActivity");
            javaClass.CallStatic ("handleParsePushNotificationReceived", new object[] {
                activityObject,
                args.StringPayload
            });
        };
    }

    void Start () {
        // The static accessors TheGame and Current() return null until these assignments run.
        TheGame = this;

        gameCoinsLabel.SetText(string.Empty);
        gameDistanceLabel.SetText(string.Empty);
        ResetBackground();

        Storage.Init ();
        current = this;

        Application.targetFrameRate = 60;

        Layout ();
        this.LayoutGameOver();

        this.LayoutContinue();

        LayoutPause ();

        this.LayoutIncentivePanel();
        this.AddIncentiveBoxListener();
        this.LayoutIncentiveAwards();

        alertPanel.GetComponent<AlertPanel>().Layout ();
        this.CreateGameOverButtonHandlers();

        CreateStoreCallbacks ();
        CreateCollisionCallback ();

        // Zone loading is started last; it sets gameState to LoadingZones, and straight to
        // WaitingToStart if zones are already on disk.
        SetUpZoneGenerator ();

        character.GetComponent<Character>().SetCharacterToStartingState();
    }

    /// <summary>
    /// A coin balance change refreshes three displays: the in-game counter, the store header and
    /// the game-over panel.
    /// </summary>
    public void HandleCoinCountChanged() {
        LayoutGameCoins();
        this.LayoutStoreCoinsAndGems();
        this.LayoutGameOverCoins();
    }

    public void HandleGemCountChanged() {
        this.LayoutStoreCoinsAndGems();
    }

    void CreateStoreCallbacks() {
        // Routes store currency changes by item id; any other currency is ignored.
        StoreManager.CurrencyBalanceChanged = (VirtualCurrency currency, int balance, int amountAdded) => {
            if (currency.ItemId == RagrunAssets.CoinCurrencyId) {
                HandleCoinCountChanged();
            } else if (currency.ItemId == RagrunAssets.GemCurrencyId) {
                HandleGemCountChanged();
            }
        };

        // Only the rag good refreshes a label, through LayoutRagCount, which updates both the HUD
        // and the store rag counts.
        StoreManager.GoodBalanceChanged = (VirtualGood good, int oldBalance, int newBalance) => {
            if (good.ItemId == RagrunAssets.RagGoodId) {
                LayoutRagCount();
            }
        };
    }

    void CreateCollisionCallback() {
        // Collisions outside Playing are dropped, so hits during pause, incentive or game-over
        // screens have no effect.
        CollisionDetector.OnTriggerEnter = (GameObject obj) => {
            if (gameState != GameState.Playing) {
                return;
            }

            if (obj.name.NameIsEnemy()) {
                // An enemy hit has three outcomes. While invincible, nothing happens. In the
                // normal or rag state, a game over may follow. Otherwise the power-up is lost and
                // brief invincibility gives a window before another hit counts.
                if (character.GetComponent<Character>().IsInvincible) {
                } else if (character.GetComponent<Character>().CharacterIsNormalOrRag()) {
                    this.HandlePossibleGameOver();
                } else {
                    character.GetComponent<Character>().SetCharacterToNormalOrRag();
                    character.GetComponent<Character>().MakeCharacterTemporarilyInvincible();
                }
            } else if (obj.name.NameIsCoin ()) {
                var coin = obj.GetComponent<Collectable>();
                // A coin already flying toward the HUD is skipped so it is not counted twice.
                if (coin.Moving) {
                    return;
                }

                coinSound.GetComponent<AudioSource>().Play();

                collectedCoins++;
                totalCoinsCollectedInRound++;

                LayoutGameCoins();

                // Converts the HUD icon position to a world point. Local canvas coordinates are
                // centered, so adding half the canvas size gives bottom-left-origin pixels: an
                // icon at (-300, 200) on an 800x600 canvas gives (100, 500). Layout sizes the
                // canvas to the camera pixel rect, which lets ScreenToWorldPoint take these
                // values.
                var canvasRect = canvas.GetComponent<RectTransform>();
                Vector2 pos = gameCoinIcon.GetRectTransformLocalPosition();
                pos += canvasRect.sizeDelta / 2;
                pos = Camera.main.ScreenToWorldPoint(pos);

                PerformCollectableAnimation(coin, pos);
            } else if (obj.name.NameIsGem ()) {
                // The gem goes straight to the store balance; its label updates through the
                // CurrencyBalanceChanged callback.
                StoreManager.IncrementGems(1);

                Destroy(gem);
                gem = null;
            } else if (obj.name.NameIsRag()) {
                StoreManager.GiveRag();

                LayoutRagCount();

                // Disabling the collider stops repeat pickups while the rag flies to the HUD;
                // UpdateRag resets the rag when the flight ends.
                rag.SetColliderEnabled(false);

                var canvasRect = canvas.GetComponent<RectTransform>();
                Vector2 pos = gameRagCountIcon.GetRectTransformLocalPosition();
                pos += canvasRect.sizeDelta / 2;
                pos = Camera.main.ScreenToWorldPoint(pos);

                var rc = obj.GetComponent<Collectable>();
                rc.StartMoving(gameTime, pos);
                
                // Picking up a rag changes the character only from the plain normal state;
                // power-up states are kept.
                if (character.GetComponent<Character>().CharacterIsNormal()) {
                    character.GetComponent<Character>().SetCharacterToRag();
                }

            } else if (obj.name.NameIsBlueOrb()) {
                // A blue orb grants a random power-up plus temporary invincibility, then the
                // single tracked orb is removed.
                character.GetComponent<Character>().SetCharacterToRandomPowerUp();
                character.GetComponent<Character>().MakeCharacterTemporarilyInvincible();

                Destroy(blueOrb);
                blueOrb = null;
            }
        };
    }

    void LayoutPause() {
		// Font sizes scale with panel width: a 1000-wide panel gives 140 and 40.
		pausePausedText.SetFontSize(pausePanel.GetRectTransformSize().x * 0.14f);
		pauseTapToContinueText.SetFontSize(pausePanel.GetRectTransformSize().x * 0.04f);

		pausePausedText.SetRectTransformPositionRelativeToParent(0.5f, 0.75f);
		pauseTapToContinueText.SetRectTransformPositionRelativeToParent(0.5f, 0.25f);
    }


    void LogRetry() {
        Debug.Log("retry...");
    }

    void SetUpZoneGenerator () {
        gameState = GameState.LoadingZones;
        // These callbacks stay attached after loading, so a retry from the alert reuses them:
        // success hides the loading panel and allows a start.
        zoneGenerator.DidLoadZonesFromServer = () => {
            loadingPanel.SetAlpha(0f);
            gameState = GameState.WaitingToStart;
        };
        zoneGenerator.DidFailToLoadZonesFromServer = () => {
            
            // The alert offers only "Try Again"; its handler ignores the title and index and
            // always retries the server load.
            AlertHelper.ShowAlert (
                alertPanel.GetComponent<AlertPanel> (),
                "There was an issue downloading level content",
                "Please try again later",
                new string[]{},
                (string title, int index) => {
                    LogRetry();
                    zoneGenerator.LoadZonesFromServer ();
                },
                "Try Again"
            );
        };

        // Disk zones are tried first; the loading panel is shown only when a server download is
        // needed.
        zoneGenerator.LoadZonesFromDisk ();
        if (zoneGenerator.HasZones ()) {
            loadingPanel.SetAlpha(0f);
            gameState = GameState.WaitingToStart;
        } else {
            loadingPanel.SetAlpha(1f);
            zoneGenerator.LoadZonesFromServer ();
        }
    }

    /// <summary>
    /// Loads a background prefab by resource name, scaled to full screen height and aligned with
    /// the screen's left edge.
    /// </summary>
    GameObject CreateBackgroundWithName(string name) {
        var bg = Instantiate(Resources.Load(name)) as GameObject;
        bg.SetHeightToFactorOfScreen(1f);
        bg.SetLeftToFactorOfScreen(0f);

        return bg;
    }

    void ResetBackground() {
        // Always restarts from the first background name and replaces both copies.
        currentBackgroundIndex = 0;

        foreach (var backgroundImage in backgroundImages) {
            Destroy(backgroundImage);
        }
        backgroundImages.Clear();

        var name = backgroundNames[currentBackgroundIndex];

        var bg = CreateBackgroundWithName(name);
        // Tags "1" and "2" identify the two copies; the background change in UpdateBackground
        // finds and swaps each copy by tag, so the tags must stay unique.
        bg.tag = "1";
        backgroundImages.Add(bg);

        var bg2 = CreateBackgroundWithName(name);
        // The second copy starts at the first one's right edge, so the pair tiles with no gap.
        bg2.SetLeft(bg2.GetRight());
        bg2.tag = "2";
        backgroundImages.Add(bg2);
    }

    void Layout () {
        // The canvas is sized to the camera's pixel rect, then scaled by world size over pixel
        // size. For example, 1920 pixels wide with a 20-unit camera width gives a scale of
        // 20/1920, so the canvas spans the camera view.
        canvas.SetRectTransformSize(Camera.main.pixelRect.size);

        canvas.GetComponent<RectTransform>().localScale = new Vector2 (Camera.main.GetWidth () / canvas.GetComponent<RectTransform>().rect.size.x, Camera.main.GetHeight () / canvas.GetComponent<RectTransform>().rect.size.y);
        
        instructions.SetWidthToFactorOfScreen(1f);
        instructions.SetYToFactorOfScreen(0.5f);

        LayoutRagIconAndLabel(gameRagCountIcon, gameRagCountLabel);

        // The bullet must exist before ResetGame, which sizes and parks it.
        bullet = Instantiate(Resources.Load(CollisionDetector.BulletName)) as GameObject;
        ResetGame();

        // groundY is read after ResetGame has positioned the character; SizeOfCoinTile and
        // PositionForTile depend on it.
        groundY = character.GetBottom();

        character.GetComponent<Character>().SetCharacterToNormalOrRag ();
        character.GetComponent<Character>().GroundY = groundY;

        ResetBackground ();

        this.LayoutStore();
		this.LayoutIap();

        LayoutIncentive ();

        // HUD fonts derive from store panel height; a 600-high panel gives 33.
        gameCoinsLabel.SetFontSize(storePanel.GetHeight() * 0.055f);
        gameDistanceLabel.SetFontSize(gameCoinsLabel.GetFontSize());
        gameDistanceMText.SetFontSize(gameCoinsLabel.GetFontSize());

        gameCoinsBgImage.SetRectTransformHeight(storeCloseBtn.GetRectTransformSize().y * 0.8f);
        gameCoinsBgImage.SetRectTransformLocalPositionBottom(storeCloseBtn.GetRectTransformLocalBottom());
        
        gameCoinIcon.SetRectTransformHeight(storeCloseBtn.GetRectTransformSize().y * 0.5f, true);
        gameCoinIcon.SetRectTransformLocalPositionY(storeCoinsBgImage.GetRectTransformLocalPosition().y);
       
        gameDistanceBgImage.SetRectTransformHeight(gameCoinsBgImage.GetRectTransformSize().y);
        gameDistanceBgImage.SetRectTransformLocalPositionBottom(gameCoinsBgImage.GetRectTransformLocalBottom());
        
        gameCoinsLabel.SetRectTransformLocalPositionBottom(storeCloseBtn.GetRectTransformLocalBottom());
        gameDistanceMText.SetRectTransformLocalPositionBottom(storeCloseBtn.GetRectTransformLocalBottom());
        gameDistanceLabel.SetRectTransformLocalPositionBottom(storeCloseBtn.GetRectTransformLocalBottom());

        LayoutRagCount();
        LayoutGameCoins();
        LayoutGameDistance();

        // The incentive badge matches the coin badge height, sits 3% up from its parent's bottom
        // and shares the coin badge's right edge.
        gameIncentiveBgImage.SetRectTransformHeight(gameCoinsBgImage.GetRectTransformSize().y);
        gameIncentiveBgImage.SetRectTransformPositionBottomRelativeToParent(0.03f);
        gameIncentiveBgImage.SetRectTransformLocalPositionRight(gameCoinsBgImage.GetRectTransformLocalRight());
        gameIncentiveLabel.SetFontSize(storePanel.GetHeight() * 0.045f);
        gameIncentiveLabel.SetRectTransformLocalPositionBottom(gameIncentiveBgImage.GetRectTransformLocalBottom());

        LayoutIncentive ();

        // Hide UI Elements
        gameOverPanel.SetAlpha(0f);
        storePanel.SetAlpha(0f);
        iapPanel.SetAlpha(0f);
        continuePanel.SetAlpha(0f);
        pausePanel.SetAlpha(0f);
        alertPanel.SetAlpha(0f);
        incentivePanel.SetAlpha(0f);
    }


    public void LayoutGameCoins() {
        // Layout is redone only when the digit count changes, such as 99 to 100; same-length
        // updates just replace the text.
        var text = (collectedCoins + storeNumberOfCoins).ToString();
        var hasSameTextLength = text.Length == gameCoinsLabel.GetText().Length;
        gameCoinsLabel.SetText(text);

        if (hasSameTextLength) {
            return;
        }

        // Forces a canvas rebuild so the label's width reflects the new text before the badge is
        // sized.
        Canvas.ForceUpdateCanvases();

        // rightX is the store panel's right minus the buy button's right, so passing the panel's
        // right minus rightX right-aligns the badge with the buy button.
        var rightX = storePanel.GetRectTransformLocalRight() - storeBuyBtn.GetRectTransformLocalRight();
        var gap = gameCoinsBgImage.GetRectTransformSize().y / 3;
        LayoutCoinsBgIconAndLabel(gameCoinsBgImage, gameCoinIcon, gameCoinsLabel, storePanel.GetRectTransformLocalRight() - rightX, gap);
    }

    public void LayoutGameDistance() {
        // Whole meters by truncation, so 99.9 shows 99.
        var text = ((int)distance).ToString();
        var hasSameTextLength = text.Length == gameDistanceLabel.GetText().Length;
        gameDistanceLabel.SetText(text);

        if (hasSameTextLength) {
            return;
        }

        Canvas.ForceUpdateCanvases();

        var rightX = storePanel.GetRectTransformLocalRight() - storeBuyBtn.GetRectTransformLocalRight();
        var gap = gameDistanceBgImage.GetRectTransformSize().y / 3;

        var textOffset = gameDistanceBgImage.GetHeight() * TextOffsetFactor;

        gameDistanceMText.SetRectTransformLocalPositionY(gameDistanceBgImage.GetRectTransformLocalPosition().y - textOffset);
        gameDistanceLabel.SetRectTransformLocalPositionY(gameDistanceBgImage.GetRectTransformLocalPosition().y - textOffset);

        // Width is three gaps plus both texts: a 30-high badge gives a gap of 10, so texts 40 and
        // 15 wide make the badge 85.
        gameDistanceBgImage.SetRectTransformWidth(gap * 3 + gameDistanceMText.GetWidth() + gameDistanceLabel.GetWidth());
        // The badge uses the same rightX margin from the panel's left edge, mirroring the coin
        // badge; the number comes first and the M text follows one gap to its right.
        gameDistanceBgImage.SetRectTransformLocalPositionLeft(storePanel.GetRectTransformLocalLeft() + rightX);
        gameDistanceLabel.SetRectTransformLocalPositionLeft(gameDistanceBgImage.GetRectTransformLocalLeft() + gap);
        gameDistanceMText.SetRectTransformLocalPositionLeft(gameDistanceLabel.GetRectTransformLocalRight() + gap);
    }

    /// <summary>
    /// Spawns amount collectables at the 100 m badge and sends each to a random point on a circle
    /// of radius 1.5 times the camera's MaxX. Sin gives x and cos gives y, so angle 0 heads
    /// straight up. They join collectables, so UpdateCollectables animates and destroys them.
    /// </summary>
    public void AnimateCollectablesFromCenterOfScreen(string name, int amount) {
        var pos = gameIncentive100m.GetPosition();
        for (var i = 0; i < amount; i++) {
            var coin = CreateCollectable(name, pos);
            collectables.Add(coin);

            var radius = Camera.main.MaxX () * 1.5f;
            var angPos = rand.NextDouble() * Math.PI * 2;
            var position = new Vector2(pos.x + radius * (float) Math.Sin(angPos), pos.y + radius * (float) Math.Cos(angPos));
            PerformCollectableAnimation(coin.GetComponent<Collectable>(), position);
        }
    }

    public void AnimateCoinsFromCenterOfScreen() {
        AnimateCollectablesFromCenterOfScreen(CollisionDetector.CoinName, 30);
    }

    public void LayoutIncentive () {
        // Passing incentiveDistance while the label is visible shows the incentive panel; hiding
        // the label is what stops it from showing again on later frames.
        if (distance > incentiveDistance && !gameIncentiveBgImage.GetHidden ()) {
            this.ShowIncentivePanel();

            gameIncentiveBgImage.SetHidden(true);
            gameIncentiveLabel.SetHidden(true);
        } else if (distance < incentiveDistance) {
            // Remaining meters, rounded up: with incentiveDistance 250 and distance 123.4 the
            // label ends "in 127m".
            int difDistance = (int) Math.Ceiling(incentiveDistance - distance);

            gameIncentiveLabel.SetText(ParseManager.IncentiveName() + " in " + difDistance + "m");
            Canvas.ForceUpdateCanvases();

            var gap = gameIncentiveBgImage.GetRectTransformSize().y / 3;

            // The label is right-aligned one gap inside the badge, and the badge is label width
            // plus two gaps, so it grows leftward as the text lengthens.
            gameIncentiveLabel.SetRectTransformLocalPositionRight(gameIncentiveBgImage.GetRectTransformLocalRight() - gap);
            gameIncentiveBgImage.SetRectTransformWidth(gameIncentiveLabel.GetRectTransformSize().x + gap * 2);

            if (flashIncentive) {
                // One flash coroutine per 50 m crossing; the flag is cleared at once so it is not
                // restarted every frame.
                StartCoroutine(gameIncentiveLabel.Flash(0.125f, 0f, 8, 0f, () => { }));
                flashIncentive = false;
            }
        }

        // The awards are paid on the frame their milestone is crossed, before or after
        // incentiveDistance, so a flag is never left for the next round.
        if (award100mIncentive || award500mIncentive) {
            // Both awards share one burst of 30 flying coins.
            AnimateCoinsFromCenterOfScreen();
        }

        if (award100mIncentive) {
            // Award coins are added to the round's collected coins and shown through
            // LayoutGameCoins.
            collectedCoins += ParseManager.Incentive100mWinAmount();
            LayoutGameCoins();
            
            gameIncentive100m.SetAlpha(1f);
            StartCoroutine(gameIncentive100m.FadeOut(0.7f, 0.7f, () => { }));
            award100mIncentive = false;
        }

        if (award500mIncentive) {
            collectedCoins += ParseManager.Incentive500mWinAmount();
            LayoutGameCoins();

            gameIncentive500m.SetAlpha(1f);
            StartCoroutine(gameIncentive500m.FadeOut(0.7f, 0.7f, () => { }));
            award500mIncentive = false;
        }
    }

    public void LayoutRagCount() {
        LayoutRagIconAndLabel(gameRagCountIcon, gameRagCountLabel);
        LayoutRagIconAndLabel(storeRagIcon, storeRagLabel);
    }

    public void LayoutRagIconAndLabel(GameObject icon, GameObject label) {
        // Icon height is 8% of the parent, placed 3% in from the parent's left and bottom; the
        // same layout serves the HUD and store rag counters.
        icon.SetRectTransformHeightToFactorOfParent (0.08f);
        icon.SetRectTransformPositionLeftRelativeToParent(0.03f);
        icon.SetRectTransformPositionBottomRelativeToParent(0.03f);

        label.SetFontSize(storePanel.GetHeight() * 0.075f);
        label.SetRectTransformHeight(icon.GetRectTransformSize().y);
        label.SetText("x" +StoreManager.GetNumberOfRags());

        // After the rebuild, the label sits 20% of the icon width to the right of the icon,
        // centered on it vertically.
        Canvas.ForceUpdateCanvases();
        label.SetRectTransformLocalPositionLeft(icon.GetRectTransformLocalRight() + icon.GetRectTransformSize().x * 0.2f);
        label.SetRectTransformLocalPositionY(icon.GetRectTransformLocalPosition().y);
    }

    /// <summary>
    /// Right-aligns a badge at right. Its width is three gaps plus label and icon; the label sits
    /// one gap inside the right edge and the icon one gap left of the label. The text offset uses
    /// storeCoinsBgImage height for every badge.
    /// </summary>
    public void LayoutCoinsBgIconAndLabel(GameObject bg, GameObject icon, GameObject label, float right, float gap) {
        var textOffset = storeCoinsBgImage.GetHeight() * TextOffsetFactor;
        label.SetRectTransformLocalPositionY(bg.GetRectTransformLocalPosition().y - textOffset);

        bg.SetRectTransformWidth(gap * 3 + label.GetWidth() + icon.GetWidth());
        bg.SetRectTransformLocalPositionRight(right);
        label.SetRectTransformLocalPositionRight(bg.GetRectTransformLocalRight() - gap);
        icon.SetRectTransformLocalPositionRight(label.GetRectTransformLocalLeft() - gap);
    }

    void PerformStartGameAnimations() {
        // Only the instructions fade; the round itself starts at once.
        StartCoroutine(instructions.FadeOut(0.25f, () => {}));
    }

    public void StartGame () {
        // The store balance is read again so the HUD total starts from the current coins.
        storeNumberOfCoins = StoreManager.GetNumberOfCoins();
        LayoutGameCoins();

        this.LayoutIncentivePanel();
        
        backgroundStartSpeed = ParseManager.BackgroundStartSpeed();
        // Remote-configured speed values; the increase is divided by 60, so 30 becomes 0.5 units
        // per second, applied in UpdateBackground.
        backgroundSpeedIncrease = ParseManager.BackgroundSpeedIncrease() / 60f;
        backgroundMaxSpeed = ParseManager.BackgroundMaxSpeed();

        backgroundSpeed = backgroundStartSpeed;
        character.GetComponent<Character>().SpeedFactor = 1f;

        // The mount-speed power-up is decided once per round from stored remaining seconds;
        // UpdateBackground uses it to double movement.
        mountSpeedActivated = 0 < Storage.SecondsRemainingForPowerupType (PowerupType.MountSpeed);

        Storage.IncrementNumberOfRoundsPlayed();

        // zoneGenerator.StartGame runs before FirstZone is read below.
        zoneGenerator.StartGame (character.GetComponent<Character>());
        ResetBackground ();
        PerformStartGameAnimations();

        gameCoinsBgImage.SetHidden(false);
        gameCoinIcon.SetHidden(false);
        gameCoinsLabel.SetHidden(false);

        // Hide UI Elements
        gameOverPanel.SetAlpha(0f);
        storePanel.SetAlpha(0f);
        iapPanel.SetAlpha(0f);
        continuePanel.SetAlpha(0f);
        pausePanel.SetAlpha(0f);
        alertPanel.SetAlpha(0f);
        incentivePanel.SetAlpha(0f);

        // The first zone starts at the camera's right edge, so its content scrolls in from off
        // screen.
        gameState = GameState.Playing;

        currentZone = zoneGenerator.FirstZone;
        currentZone.X = Camera.main.MaxX();
        LayoutObjectsForCurrentZone ();

        gameIncentiveBgImage.SetHidden(false);
        gameIncentiveLabel.SetHidden(false);
    }

    public void ResetGame () {
        // incentiveDistance is fetched again on each reset.
        distance = 0;
        incentiveDistance = ParseManager.IncentiveDistance();
        collectedCoins = 0;
        storeNumberOfCoins = StoreManager.GetNumberOfCoins();
        totalCoinsCollectedInRound = 0;

        spawnedHighScoreMarker = false;
        lastMarkerSpawnNumber = 0;

        Score = 0;

        // Each object is destroyed and its reference nulled, so UpdateGem and UpdateBlueOrb stop
        // touching it.
        if (gem != null) {
            Destroy(gem);
        }

        if (blueOrb != null) {
            Destroy (blueOrb);
        }

        gem = null;
        blueOrb = null;
        continuesUsed = 0;
        seeVideoAdsUsed = 0;

        gameTime = 0;
        character.SetHeightToFactorOfScreen (0.2f);
        character.SetXToFactorOfScreen(0.15f);
        character.SetYToFactorOfScreen(0.25f);

        girl.SetHeightToFactorOfScreen (0.2f);
        // Girl, lep, wizard, rag and bullet are parked right of the screen with colliders
        // disabled. The Update methods treat a disabled collider as inactive and skip moving them
        // until LayoutObjectsForCurrentZone enables one.
        girl.SetLeftToFactorOfScreen(1);
        girl.SetBottom(character.GetBottom());
        girl.SetColliderEnabled (false);

        lep.SetHeightToFactorOfScreen (0.2f);
        lep.SetLeftToFactorOfScreen(1.2f);
        lep.SetColliderEnabled (false);

        bullet.SetHeight (lep.GetHeight () * 0.16f);
        bullet.SetLeftToFactorOfScreen(1.2f);
        bullet.SetColliderEnabled (false);

        wizard.SetHeightToFactorOfScreen (0.2f);
        wizard.SetLeftToFactorOfScreen(1.2f);
        wizard.SetColliderEnabled (false);

        ResetRagHeight ();
        rag.SetLeftToFactorOfScreen(1.2f);
        rag.SetColliderEnabled (false);

        // Lightning is sized from the wizard and follows it through UpdateLightningPosition.
        lightning.SetHeight(wizard.GetHeight() * 1.16f);
        UpdateLightningPosition ();
        lightning.SetColliderEnabled (false);

        foreach (var c in collectables) {
            Destroy (c);
        }
        collectables.Clear ();

        foreach (var b in beams) {
            Destroy (b);
        }
        beams.Clear ();

        foreach (var m in meterMarkers) {
            Destroy (m);
        }
        meterMarkers.Clear ();
    }

    void ResetRagHeight () {
        rag.SetHeightToFactorOfScreen (0.075f);
        // Clears the flight flags so the single rag object can be collected again.
        rag.GetComponent<Collectable>().Moving = false;
        rag.GetComponent<Collectable>().FinishedMoving = false;
    }

    void HandleTouch () {
        switch (gameState) {
            case GameState.WaitingToStart:
                // A tap starts the round only when this object has no child named "feature".
                if (Input.GetMouseButtonDown (0) && gameObject.transform.FindChild("feature") == null) {
                    StartGame ();
                }
                break;
            case GameState.Paused:
            case GameState.IncentiveDone:
                // Any tap while paused or after the incentive panel hides both panels and resumes
                // with short invincibility.
                if (Input.GetMouseButtonDown (0)) {
                    pausePanel.SetAlpha(0f);
                    incentivePanel.SetAlpha(0f);
                    gameState = GameState.Playing;
                    character.GetComponent<Character>().MakeCharacterTemporarilyInvincible();
                }
                break;
            case GameState.Playing:
                // In the Playing state, Character handles touch every frame, whether or not a tap
                // occurred.
                character.GetComponent<Character>().HandleTouchPlaying();
                break;
            case GameState.GameOver:
                break;
        }
    }

    void Update () {
        HandleTouch ();
        switch (gameState) {
            case GameState.WaitingToStart:
                break;
            case GameState.Playing:
                // gameTime advances only while Playing, so collectable flights and zone generation
                // use play time that stops during pauses.
                gameTime += Time.deltaTime;
                frameCount++;

                // The background runs first: it advances distance and may generate a new zone
                // before objects move.
                UpdateBackground ();
                character.GetComponent<Character>().UpdateCharacterPosition();
                UpdateCollectables ();
                UpdateGem ();
                UpdateRag ();
                UpdateBlueOrb ();
                UpdateGirl ();
                UpdateLep ();
                UpdateWizard ();
                UpdateBeams ();
                UpdateMeterMarkers ();

                // The UI refreshes after movement, so it reflects this frame's distance and award
                // flags.
                LayoutGameDistance();
                LayoutIncentive();
                TrySpawnMeterMarker();

                break;
            case GameState.GameOver:
                break;
            case GameState.Store:
                // The store state only counts down power-up timers.
                this.UpdatePowerupsTimeRemaining();
                break;
        }
    }

    void UpdateMeterMarkers() {
        if (meterMarkers.Count > 0) {
            // The loop runs in reverse so RemoveAt does not skip the next element.
            for (var i = meterMarkers.Count - 1; i >= 0; i--) {
                var marker = meterMarkers[i];
                // Markers move at the full backgroundSpeed, like the background, not at the 0.9
                // zone speed.
                marker.DeltaX(-backgroundSpeed * Time.deltaTime);

                // A marker is removed only once its right edge is ten widths past the left edge.
                if (marker.GetRight() + marker.GetWidth() * 10f < Camera.main.MinX()) {
                    meterMarkers.RemoveAt(i);
                    Destroy(marker);
                }
            }
        }
    }

    int lastMarkerSpawnNumber;
    bool spawnedHighScoreMarker;

    void TrySpawnMeterMarker() {
        // Distance at the camera's right edge: current distance plus the meters between the
        // character and that edge, so markers appear there.
        var currDistance = distance + ConvertMovementToDistance(Camera.main.MaxX() - character.GetPosition().x);
        var highScore = Storage.GetHighScore();

        // The high-score marker spawns once per round, and only when a high score exists.
        if (!spawnedHighScoreMarker && highScore > 0 && currDistance > highScore) {
          spawnedHighScoreMarker = true;
          CreateMeterMarker(highScore, true);
        }

        // One marker per 100 m, at most one per frame: with lastMarkerSpawnNumber at 200, a marker
        // at 300 spawns once currDistance passes 300.
        if (currDistance > lastMarkerSpawnNumber + 100) {
            lastMarkerSpawnNumber += 100;
            CreateMeterMarker(lastMarkerSpawnNumber);
        }
    }

    void CreateMeterMarker(float number, bool isRecord = false) {
        var obj = Instantiate(Resources.Load("MeterMarker")) as GameObject;
        obj.SetHeightToFactorOfScreen(1f);
        obj.SetYToFactorOfScreen(0.5f);
        meterMarkers.Add(obj);

        if (isRecord) {
          obj.GetComponent<SpriteRenderer>().color = new Color(255f/255f, 215f/255f, 0, 1);
          obj.GetComponent<MeterMarker>().SetRecord();
        } else {
          obj.GetComponent<MeterMarker>().SetNumber((int)number);
        }

        // Placed ahead of the character by the world length of number - distance meters; a 300 m
        // marker at distance 290, with 2 units per meter, lands 20 units ahead.
        obj.SetLeft(character.GetPosition().x + ConvertDistanceToMovement(number - distance));
    }

    void GenerateNextZone() {
        var oldZone = currentZone;

        currentZone = zoneGenerator.GenerateZone(this.gameTime, character.GetComponent<Character>());
        // The new zone starts at the old zone's right edge or four tiles beyond the camera edge,
        // whichever is further right, so it never overlaps the old zone or pops in on screen.
        currentZone.X = Math.Max(oldZone.Right, Camera.main.MaxX() + SizeOfCoinTile() * 4);

        LayoutObjectsForCurrentZone ();
    }

    float ConvertMovementToDistance(float movement) {
        // One meter is CoinWidthsPerMeter tiles. With maxY 5 and groundY -3, a tile is 0.5 units
        // and a meter 2 units, so 1 unit of movement is 0.5 m.
        return movement / (SizeOfCoinTile() * CoinWidthsPerMeter);
    }

    float ConvertDistanceToMovement(float distance) {
        return distance * (SizeOfCoinTile() * CoinWidthsPerMeter);
    }

    float changingBackgroundTime;

    bool mountSpeedActivated;

    void UpdateBackground () {
        if (!changingBackground) {
            var movement = backgroundSpeed * Time.deltaTime;

            // The zone origin moves at the slower object speed, so its tiles stay aligned with
            // their scene objects.
            currentZone.X -= GetSlowBackgroundSpeed() * Time.deltaTime;

            var distanceFromEnd = currentZone.Right - Camera.main.MaxX();
            // No new zone is generated when the zone ends with a background change; the change
            // starts only after that zone has fully left the left edge.
            if (distanceFromEnd < SizeOfCoinTile() * 4 && !currentZone.ChangeBackgroundAfter) {
                GenerateNextZone ();
            }

            if (currentZone.ChangeBackgroundAfter && currentZone.Right < Camera.main.MinX()) {
                changingBackground = true;
                changingBackgroundTime = this.gameTime;
            }

            // Mount speed doubles both the distance gained and the background scroll, but only
            // while the character is in a power-up state.
            if (mountSpeedActivated && !character.GetComponent<Character>().CharacterIsNormalOrRag()) {
                movement *= 2;
            }

            var oldDistance = (int) distance;
            distance += ConvertMovementToDistance(movement);
            // The flash flag is set on each 50 m boundary while the label is visible: going from
            // 49.8 to 50.1 gives 1 > 0.
            if ((int)distance / 50 > oldDistance / 50 && !gameIncentiveBgImage.GetHidden()) {
                flashIncentive = true;
            }

            // These flags are set only on the crossing frame, so each award is raised once per
            // round.
            if (distance >= 100 && oldDistance < 100) {
                award100mIncentive = true;
            } else if (distance >= 500 && oldDistance < 500) {
                award500mIncentive = true;
            }

            MoveBackgroundByAmount (movement);

            // Speed grows linearly up to backgroundMaxSpeed; Character.SpeedFactor is its ratio to
            // the start speed, so 150 over 100 gives 1.5.
            backgroundSpeed = Mathf.Min(backgroundMaxSpeed, backgroundSpeed + backgroundSpeedIncrease * Time.deltaTime);
            character.GetComponent<Character>().SpeedFactor = backgroundSpeed / backgroundStartSpeed;
        } else {
            var timeSinceChangingBackground = this.gameTime - changingBackgroundTime;
            // During a change, no distance is added, speed does not grow and the zone does not
            // move; once it ends, the next zone is generated.
            if (timeSinceChangingBackground >= changingBackgroundDuration) {
                changingBackground = false;
                GenerateNextZone ();
            } else {
                var halfBG = changingBackgroundDuration * 0.5f;
                // The factor rises from 0 to 1 at the midpoint and falls back: with duration 4,
                // t=1 gives 0.5, t=2 gives 1 and t=3 gives 0.5.
                var changeBackgroundSpeedFactor = (halfBG - Mathf.Abs(halfBG - timeSinceChangingBackground)) / halfBG;

                var currSpeed = backgroundSpeed * 1.1f;

                // Speed eases from 1.1 times the normal speed toward changingBackgroundMaxSpeed by
                // the factor squared. With backgroundSpeed 100, t=1 gives 110 + 260 × 0.25 = 175,
                // and t=2 gives 370.
                var newBackgroundSpeed = currSpeed + (changingBackgroundMaxSpeed - currSpeed) * (changeBackgroundSpeedFactor * changeBackgroundSpeedFactor);
                MoveBackgroundByAmount (newBackgroundSpeed * Time.deltaTime);

                // Crossing 0.85 upward, around t=1.7, replaces copy "1" with the next background.
                // Crossing downward, around t=2.3, replaces copy "2" with the same background, so
                // both copies change while scrolling fastest.
                if (lastChangingBackgroundSpeedFactor < 0.85f && changeBackgroundSpeedFactor >= 0.85f) {
                    currentBackgroundIndex++;
                    if (currentBackgroundIndex == backgroundNames.Count) {
                        currentBackgroundIndex = 0;
                    }

                    var newBackground = CreateBackgroundWithName(backgroundNames[currentBackgroundIndex]);
                    newBackground.tag = "1";

                    var oldBackground = backgroundImages.First(bg => bg.tag == "1");
                    // The new image takes the old one's x and list slot, so ordering and tiling
                    // stay intact.
                    newBackground.SetX(oldBackground.GetX());
                    backgroundImages[backgroundImages.IndexOf(oldBackground)] = newBackground;
                    Destroy(oldBackground);
                } else if (lastChangingBackgroundSpeedFactor > 0.85f && changeBackgroundSpeedFactor <= 0.85f) {
                    var newBackground = CreateBackgroundWithName(backgroundNames[currentBackgroundIndex]);
                    newBackground.tag = "2";

                    var oldBackground = backgroundImages.First(bg => bg.tag == "2");
                    newBackground.SetX(oldBackground.GetX());
                    backgroundImages[backgroundImages.IndexOf(oldBackground)] = newBackground;
                    Destroy(oldBackground);
                }

                lastChangingBackgroundSpeedFactor = changeBackgroundSpeedFactor;
            }
        }
    }

    /// <summary>
    /// Leapfrogs the images: each one fully past the left edge moves to the right of the last and
    /// rotates to the list end. The while loop handles a step that pushes more than one off screen.
    /// </summary>
    void MoveBackgroundByAmount (float amount) {
        foreach (var backgroundImage in backgroundImages) {
            backgroundImage.DeltaX(-amount);
        }

        var first = backgroundImages.First();
        while (first.GetRight() < Camera.main.MinX()) {
            first.SetLeft(backgroundImages.Last().GetRight());
            backgroundImages.RemoveAt(0);
            backgroundImages.Add (first);

            first = backgroundImages.First();
        }
    }

    float GetSlowBackgroundSpeed() {
        // Zone objects scroll at 90% of background speed, so 100 becomes 90.
        return backgroundSpeed * 0.9f;
    }

    void UpdateCollectables () {
        if (collectables.Count == 0) {
            return;
        }

        for (var i = collectables.Count - 1; i >= 0; i--) {
            var coinObj = collectables[i];
            var coin = coinObj.GetComponent<Collectable>();
            float movement = - GetSlowBackgroundSpeed () * Time.deltaTime;

            // Three cases: resting coins scroll and are destroyed past the left edge; flying coins
            // follow their animation and also drift while Enlarging; finished coins are destroyed.
            if (!coin.Moving) {
                coinObj.DeltaX (movement);
                if (coinObj.GetRight () < Camera.main.MinX ()) {
                    Destroy (coinObj);
                    collectables.RemoveAt (i);
                }
            } else if (!coin.FinishedMoving) {
                coin.UpdatePosition (gameTime);
                if (coin.Enlarging) {
                    coinObj.DeltaX (movement);
                }
            } else {
                Destroy (coinObj);
                collectables.RemoveAt (i);
            }
        }
    }

    void UpdateGem () {
        // Unity's object test is false for both null and destroyed objects.
        if (!gem) {
            return;
        }

        gem.DeltaX (- GetSlowBackgroundSpeed () * Time.deltaTime);
        if (gem.GetRight () < Camera.main.MinX ()) {
            Destroy (gem);
            gem = null;
        }
    }

    void UpdateRag () {
        var rc = rag.GetComponent<Collectable>();
        float movement = - GetSlowBackgroundSpeed () * Time.deltaTime;

        // The rag is one reused object. With its collider off it stays parked. When active, it
        // scrolls, and if missed it is parked at 1.1 screen widths with its collider off. After
        // its flight it is reset and parked.
        if (!rc.Moving) {
            if (!rag.ColliderEnabled()) {
                return;
            }

            rag.DeltaX (movement);
            if (rag.GetRight () < Camera.main.MinX ()) {
                rag.SetLeftToFactorOfScreen(1.1f);
                rag.SetColliderEnabled(false);
            }
        } else if (!rc.FinishedMoving) {
            rc.UpdatePosition (gameTime);
            if (rc.Enlarging) {
                rag.DeltaX (movement);
            }

        } else {
            ResetRagHeight ();
            rag.SetLeftToFactorOfScreen(1.1f);
        }
    }

    void UpdateBlueOrb () {
        if (!blueOrb) {
            return;
        }

        blueOrb.DeltaX( - GetSlowBackgroundSpeed () * Time.deltaTime);
        if (blueOrb.GetRight () < Camera.main.MinX ()) {
            Destroy (blueOrb);
            blueOrb = null;
        }
    }

    void UpdateGirl () {
        if (!girl.ColliderEnabled()) {
            return;
        }

        // The girl moves with the background and, once her left edge is on screen, faster by
        // girlSpeed scaled by the speed ratio: a ratio of 1.5 adds 3 units per second.
        var speed = backgroundSpeed;
        if (girl.GetLeft () < Camera.main.MaxX ()) {
            speed += this.girlSpeed * (backgroundSpeed / backgroundStartSpeed);
        }

        girl.DeltaX (- speed * Time.deltaTime);
    }

    void UpdateLep () {
        if (lep.ColliderEnabled ()) {
            lep.DeltaX (- GetSlowBackgroundSpeed () * Time.deltaTime);
        }

        if (bullet.ColliderEnabled ()) {
            // An active bullet flies at object speed plus bulletSpeed scaled by the speed ratio.
            bullet.DeltaX (- (GetSlowBackgroundSpeed() + bulletSpeed * (backgroundSpeed / backgroundStartSpeed)) * Time.deltaTime);

        } else {

            // shootFactor is how far the lep has moved in from the right edge, as a fraction of
            // screen width. Halfway across gives 0.5, so a shootAtInterval of 0.3 fires once the
            // lep passes 30%.
            float shootFactor = (Camera.main.MaxX () - lep.GetPosition ().x) / (Camera.main.MaxX () - Camera.main.MinX ());
            if (shootFactor > shootAtInterval) {
                ShootBullet ();
            }
        }
    }

    void ShootBullet () {
        // The bullet starts at 45% of the lep's height, 10% of its width left of its x.
        bullet.SetY (lep.GetBottom () + 0.45f*lep.GetHeight ());
        bullet.SetRight (lep.GetX () - lep.GetWidth () * 0.1f);
        bullet.SetColliderEnabled (true);
    }

    void UpdateWizard () {
        if(!wizard.ColliderEnabled()) {
            return;
        }

        wizard.DeltaX(- GetSlowBackgroundSpeed() * Time.deltaTime);
        UpdateLightningPosition ();
    }

    void UpdateLightningPosition() {
        lightning.SetX(wizard.GetX() - wizard.GetWidth() * 0.3f);
        lightning.SetBottom(wizard.GetBottom() + wizard.GetHeight() * 0.3f);
    }

    void UpdateBeams() {
        if (beams.Count > 0) {
            for (var i = beams.Count - 1; i >= 0; i--) {
                var beam = beams[i];
                beam.DeltaX(-GetSlowBackgroundSpeed() * Time.deltaTime);

                if (beam.GetRight() < Camera.main.MinX()) {
                    beams.RemoveAt(i);
                    Destroy(beam);
                }
            }
        }
    }

    /// <summary>
    /// A meter is CoinWidthsPerMeter tiles, and NumRows tiles fill the height between ground and
    /// the camera top.
    /// </summary>
    static readonly float CoinWidthsPerMeter = 4;
    static readonly float NumRows = 16;
    public float distance, incentiveDistance, gameTime;

    public float SizeOfCoinTile () {
        var maxY = Camera.main.MaxY ();

        // Depends on groundY, which stays 0 until Layout sets it.
        return (maxY - groundY) / NumRows;
    }        
    
    /// <summary>
    /// Row 0 is the top row and row rowCount-1 the bottom, spread evenly between centers half a
    /// tile below the top and half a tile above the ground. With a 0.5 tile and 16 rows the step is
    /// 7.5 / 15 = 0.5; Max(rowCount, 2) keeps a one-row layout from dividing by zero. Column x
    /// centers at zone X plus (x + 0.5) tiles.
    /// </summary>
    Vector2 PositionForTile (int x, int y, int rowCount) {
        var maxY = Camera.main.MaxY ();

        var size = (maxY - groundY) / NumRows;
        var bottomRowY = groundY + size * 0.5f;
        var topRowY = maxY - size * 0.5f;

        return new Vector2 (currentZone.X + (x + 0.5f) * size, topRowY - (topRowY - bottomRowY) * (y / (Math.Max (rowCount, 2) - 1f)));
    }

    GameObject CreateCollectable (string name, Vector2 position) {
        var obj = Instantiate (Resources.Load (name)) as GameObject;
        // Collectables are one tile tall.
        obj.SetHeight (SizeOfCoinTile ());
        obj.SetPosition (position);

        return obj;
    }

    GameObject CreateCoin (Vector2 position) {
        return CreateCollectable (CollisionDetector.CoinName, position);
    }

    GameObject CreateGem (Vector2 position) {
        return CreateCollectable (CollisionDetector.GemName, position);
    }

    Zone currentZone;

    void LayoutObjectsForCurrentZone () {
        // Zone width comes from the tile count of the first row.
        currentZone.Width = SizeOfCoinTile() * currentZone.layout[0].Count;
        for (var y = 0; y < currentZone.layout.Count; y++) {
            var row = currentZone.layout [y];
            var rowCount = currentZone.layout.Count;
            for (var x = 0; x < row.Count; x++) {
                var tile = currentZone.TileAt (x, y);
                var position = PositionForTile (x, y, rowCount);

                if (Zone.ZoneTileIsCoin (tile)) {
                    collectables.Add (CreateCoin (position));
                } else if (Zone.ZoneTileIsBeam(tile)) {
                    var beam = Instantiate(Resources.Load(CollisionDetector.BeamName)) as GameObject;
                    var size = Zone.SizeForBeamTile(tile);
                    // Beam height is 4% of the screen plus 1% per size unit.
                    beam.SetHeightToFactorOfScreen(0.04f + size * 0.01f);
                    beam.SetPosition(position);
                    beam.transform.Rotate(Vector3.forward * Zone.RotationForBeamTile(tile));
                    beams.Add(beam);
                } else if (Zone.ZoneTileIsBlueOrb(tile)) {
                    blueOrb = Instantiate(Resources.Load (CollisionDetector.BlueOrbName)) as GameObject;
                    blueOrb.SetWidthToFactorOfScreen(0.05f);
                    blueOrb.SetPosition(position);
                } else if (Zone.ZoneTileIsRag(tile)) {
                    // The single rag object is moved here, enabled and made visible.
                    rag.SetPosition (position);
                    rag.SetColliderEnabled(true);
                    rag.SetAlpha(1f);
                } else if (Zone.ZoneTileIsGem (tile)) {
                    gem = Instantiate (Resources.Load (CollisionDetector.GemName)) as GameObject;
                    gem.SetWidthToFactorOfScreen(0.05f);
                    gem.SetPosition(position);
                } else if (Zone.ZoneTileIsGirlfriend (tile)) {
                    girl.SetX(position.x);
                    girl.SetColliderEnabled (true);
                } else if (Zone.ZoneTileIsLep (tile)) {
                    lep.SetX (position.x);
                    // The lep's bottom aligns with the bottom of its tile cell.
                    lep.SetBottom (position.y - SizeOfCoinTile() * 0.5f);
                    lep.SetColliderEnabled (true);

                    // Each lep tile sets the bullet speed and shot threshold, and the bullet is
                    // parked and disabled so this lep can shoot.
                    bulletSpeed = Zone.GetLepBulletSpeedInterval (tile) * 15f;
                    shootAtInterval = Zone.GetLepShootBulletInterval (tile);
                    bullet.SetLeftToFactorOfScreen(1.1f);
                    bullet.SetColliderEnabled (false);
                } else if (Zone.ZoneTileIsWizard (tile)) {
                    wizard.SetX (position.x);
                    wizard.SetBottom (position.y - SizeOfCoinTile() * 0.5f);
                    wizard.SetColliderEnabled (true);
                    UpdateLightningPosition ();
                }
            }
        }

        currentZone.Reset ();
    }

    /// <summary>
    /// Returns null until Start has run.
    /// </summary>
    public static Game Current() {
        return current;
    }

    static Game current;
}
