/*
 * Plays through each part of the game once through a Session, as a player would: taps, clicks on
 * named buttons and timed waits go in, and the checks read the screen text from Show, the printed
 * log from Output, or static managers such as StoreManager and Storage. Most tests build a server
 * config with Session.Server and a zone layout with Session.Zones or GirlZones, so that a run
 * meets only the content that test needs. Session.InStore is used for the store tests. Restart
 * starts the game again over the same saved data, and the persistence and mount tests depend on
 * this. Number pulls numeric label values out of the screen text.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// One short test for each job of the game, as a person plays it: level content, remote config, a
/// round, the character, pick-ups, enemies, the continue prompt, the mystery box, game over, the
/// store, bundles, free gems, persistence, push, pause and the log segment.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Reads the number after a named label in the screen text and skips an optional x prefix; for
    /// example, "text gameRagCountLabel: x1" gives 1. If the label is missing, the group is empty
    /// and int.Parse throws, which fails the test.
    /// </summary>
    static int Number(string screen, string name)
    {
        return int.Parse(Regex.Match(screen, "text " + Regex.Escape(name) + ": x?(\\d+)").Groups[1].Value);
    }

    [Fact]
    public void LevelContentComesFromTheServerThenFromZonesDat()
    {
        // After the first start, zones.dat must exist in the session's data folder. The Parse
        // client is then pointed at an empty temporary folder, and the restart must still reach
        // WaitingToStart without any server content.
        using (var session = new Session())
        {
            Assert.Contains("state: WaitingToStart", session.Show());
            Assert.True(File.Exists(Path.Combine(session.DataPath, "zones.dat")));

            Parse.ParseClient.DataFolder = Directory.CreateTempSubdirectory().FullName;
            session.Restart();
            Assert.Contains("state: WaitingToStart", session.Show());
        }
    }

    [Fact]
    public void RemoteConfigIsWhatTheGameShows()
    {
        using (var session = new Session(Session.Server("{\"IncentiveName\": \"Golden Crate\", \"IncentiveDistance\": 300, \"AppIsLive\": false}")))
        {
            // The configured name and distance appear together in the in-run label as name in
            // distance m.
            Assert.Contains("text gameIncentiveLabel: Golden Crate in 300m", session.Show());
            session.PlayToGameOver();
            session.Do("click gameOverStoreBtn");
            Assert.Contains("state: Store", session.Show());
            // With AppIsLive false, the store has no free-gems button.
            Assert.DoesNotContain("storeFreeBtn", session.Show());
        }
    }

    [Fact]
    public void ARoundScrollsSpeedsUpCountsAndChangesBackground()
    {
        // A large speed increase lets the background reach its maximum within 2 s, and a very far
        // box distance keeps the mystery box out of this run.
        var server = Session.Server("{\"BackgroundSpeedIncrease\": 600, \"IncentiveDistance\": 100000}", Session.Zones());
        using (var session = new Session(server))
        {
            Storage.SetHighScoreIfHighest(150);
            session.Do("tap", "wait 2");
            Assert.Equal(ParseManager.BackgroundMaxSpeed(), session.Game.backgroundSpeed);
            // 240 waits of 0.25 s give 60 s of play; every screen is joined into one text, so a
            // marker seen at any moment is found.
            var screens = string.Join("\n", Enumerable.Range(0, 240).Select(_ => { session.Do("wait 0.25"); return session.Show(); }));
            Assert.Contains("marker '100 m'", screens);
            // The high score of 150 set beforehand makes the Record marker appear during the run.
            Assert.Contains("marker 'Record'", screens);
            Assert.DoesNotContain("marker 'Record' x", screens);
            // The background changes to a Subway clone at some point in the minute.
            Assert.Contains("Subway(Clone)(Subway)", screens);
            Assert.Contains("state: Playing", session.Show());
            // After a minute the distance is past 500 m, so the 500 m award has been given.
            Assert.True(Number(session.Show(), "gameDistanceLabel") > 500);
            // The awards at 100 m and 500 m are the only coins in these zones.
            Assert.Contains("text gameCoinsLabel: 150", session.Show());
        }
    }

    [Fact]
    public void TheCharacterJumpsOverAnEnemyOnTheGround()
    {
        using (var session = new Session(Session.Server("{}", Session.GirlZones)))
        {
            var character = session.Game.character;
            var girl = session.Game.girl;
            // The character's bottom while standing is taken as ground level for the jump checks.
            var ground = character.GetBottom();
            session.Do("tap");
            // Waits until the girl is active and less than 2.5 units ahead, close enough that a
            // jump now clears her.
            Assert.True(session.Until(() => girl.ColliderEnabled() && girl.GetLeft() - character.GetRight() < 2.5f));
            session.Do("tap");
            // Right after the tap, the character has left the ground.
            Assert.True(character.GetBottom() > ground);
            // A tap in the air does not jump again: the character is back on the ground in time.
            session.Do("wait 0.2", "tap");
            Assert.True(session.Until(() => character.GetBottom() < ground + 0.01f, 0.6f));
            // The girl ends up behind the character and the run is still in play, so she was
            // cleared without a hit.
            Assert.True(session.Until(() => girl.GetRight() < character.GetLeft(), 2));
            Assert.Contains("state: Playing", session.Show());
        }
    }

    [Fact]
    public void PickUpsAddCoinsGemsAndRagsAndAnOrbGivesAMount()
    {
        // Along the ground, near the start of each zone so that they are reached before the next
        // zone moves the rag: two coins, a rag, a blue orb, and a gem marker that zones fill at once.
        using (var session = new Session(Session.Server("{\"GemSpawnTime\": 0}", Session.Zones(15, 1, 1, 15, 2, 1, 15, 4, 13, 15, 7, 12, 15, 10, 4))))
        {
            var character = session.Game.character.GetComponent<Character>();
            var gems = StoreManager.GetNumberOfGems();
            session.Do("tap");

            // A coin that is taken flies off to the counter, and is gone once there.
            GameObject coin = null;
            // coin is assigned inside the condition, so it holds the first coin that has been
            // taken and is flying, and its end can be checked later.
            Assert.True(session.Until(() => (coin = Engine.Objects.FirstOrDefault(o => o.name == "Coin(Clone)" && o.GetComponent<Collectable>().Moving)) != null, 4));
            // The rag is reached first and turns the character to rag form; the orb then gives a
            // mount.
            Assert.True(session.Until(() => character.CharacterIsRag(), 1));
            Assert.Contains("text gameRagCountLabel: x1", session.Show());
            Assert.True(session.Until(() => !character.CharacterIsNormalOrRag(), 1));
            // The flying coin is destroyed once it reaches the counter.
            Assert.True(session.Until(() => !coin, 1));
            Assert.True(session.Until(() => StoreManager.GetNumberOfGems() > gems));
            // Each pick-up counts once.
            var screen = session.Show();
            // Two coins give exactly 2, with one rag and one gem, so no pick-up was counted twice
            // while it flew off.
            Assert.Equal(2, Number(screen, "gameCoinsLabel"));
            Assert.Contains("text gameRagCountLabel: x1", screen);
            Assert.Equal(gems + 1, StoreManager.GetNumberOfGems());

            // The next zone's rag, taken on the mount, adds a rag and keeps the mount.
            Assert.True(session.Until(() => StoreManager.GetNumberOfRags() == 2, 4));
            // The character is still mounted after taking the rag.
            Assert.False(character.CharacterIsNormalOrRag());
        }
    }

    [Fact]
    public void EachEnemyDropsAMountThenEndsTheRun()
    {
        // A girl, a lep that shoots as soon as it comes in, a wizard and a beam, on the ground.
        foreach (var enemy in new[] { 1000, 2039, 3000, 59 })
        {
            // Each enemy gets a fresh session with its own zone layout.
            using (var session = new Session(Session.Server("{}", Session.Zones(15, 2, enemy))))
            {
                StoreManager.GiveRag();
                Storage.SetSelectedMount(PowerupType.PermanentMountUnicorn);
                // A stored rag and the unicorn as the selected mount, then a restart, so the run
                // begins on the unicorn.
                session.Restart();
                Assert.Contains("character(character_unicorn)", session.Show());
                session.Do("tap");
                var character = session.Game.character.GetComponent<Character>();
                // The first hit throws the character off the unicorn into rag form instead of
                // ending the run.
                Assert.True(session.Until(() => character.CharacterIsRag()));
                // Thrown off, the character is invincible for a while.
                session.Do("wait 0.5");
                Assert.Equal(Game.GameState.Playing, session.Game.gameState);
                // A later hit ends the run at the continue prompt.
                Assert.True(session.Until(() => session.Game.gameState == Game.GameState.Continue));
                // The lep is still ahead: its bullet hit.
                Assert.True(session.Game.lep.GetLeft() > session.Game.character.GetRight());
            }
        }
    }

    [Fact]
    public void TheContinuePromptOffersARagCoinsAndAVideo()
    {
        using (var session = new Session(Session.Server("{}", Session.GirlZones)))
        {
            // 5000 coins covers the 2250-coin continue, so that button is offered; the stored rag
            // makes the rag option appear and, after the restart, puts the character in rag form.
            StoreManager.IncrementCoins(5000);
            StoreManager.GiveRag();
            session.Restart();
            Assert.Contains("character(character_rag)", session.Show());
            session.PlayToContinue();
            var screen = session.Show();
            Assert.Contains("text continueRagLabel: 1 rag", screen);
            Assert.Contains("text continueCoinsLabel: 2250 coins", screen);
            Assert.Contains("text continueVideoAdLabel: Video Ad", screen);
            // Continuing with the rag spends it: the count drops to x0 and the character goes back
            // to normal form.
            session.Do("click continueRagBtn");
            Assert.Contains("state: Playing", session.Show());
            Assert.Contains("text gameRagCountLabel: x0", session.Show());
            Assert.Contains("character(character_normal)", session.Show());
        }
    }

    [Fact]
    public void TheMysteryBoxOpensPastItsDistanceAndWins()
    {
        // IncentivePrizeAfter 1 makes this first attempt the prize attempt.
        using (var session = new Session(Session.Server("{\"IncentiveDistance\": 20, \"IncentivePrizeAfter\": 1}", Session.Zones())))
        {
            var gems = StoreManager.GetNumberOfGems();
            session.Do("tap");
            Assert.Contains("text gameIncentiveLabel: Mystery Box in 20m", session.Show());
            Assert.True(session.Until(() => session.Game.gameState == Game.GameState.Incentive));
            Assert.Contains("text incentiveBottomLabel: Tap to open", session.Show());
            // A second tap while the box opens wins nothing more.
            session.Do("click incentiveBoxBtn", "click incentiveBoxBtn", "wait 2");
            var screen = session.Show();
            Assert.Contains("text incentiveTopLabel: Congratulations!", screen);
            // The prize is 25000 coins and 50 gems.
            Assert.Contains("text incentiveYouWonLabel: 25000 coins   50 gems", screen);
            Assert.Contains("state: IncentiveDone", screen);
            session.Do("tap");
            Assert.Contains("state: Playing", session.Show());
            // The coin label holds the 25000 plus anything collected in the run, so it is checked
            // as a range starting at 25000.
            Assert.InRange(Number(session.Show(), "gameCoinsLabel"), 25000, 49999);
            // Exactly 50 gems were added, so the second click paid nothing.
            Assert.Equal(gems + 50, StoreManager.GetNumberOfGems());
        }
    }

    [Fact]
    public void GameOverShowsTheRoundAndPlaysAgain()
    {
        using (var session = new Session(Session.Server("{}", Session.Zones(15, 1, 1, 15, 12, 1000))))
        {
            session.PlayToGameOver();
            var screen = session.Show();
            // The score is read with its unit, meter or meters; in a first round it must equal
            // both the high score and the total distance.
            var distance = Regex.Match(screen, "text gameOverScoreValue: (\\d+ meters?)").Groups[1].Value;
            Assert.NotEmpty(distance);
            Assert.Contains("text gameOverHighScoreValue: " + distance, screen);
            Assert.Contains("text gameOverTotalDistanceValue: " + distance, screen);
            Assert.True(Number(screen, "gameOverCollectedValue") > 0);
            // Total coins include the coins collected this round.
            Assert.True(Number(screen, "gameOverTotalCoinsValue") >= Number(screen, "gameOverCollectedValue"));
            // A second click while the panel fades out starts no second round.
            session.Do("click gameOverPlayAgainBtn", "click gameOverPlayAgainBtn", "wait 0.5");
            Assert.Contains("state: Playing", session.Show());
            // Only one new round was counted, so the second click was ignored.
            Assert.Equal(2, Storage.GetNumberOfRoundsPlayed());
        }
    }

    [Fact]
    public void TheStoreSellsARagForCoinsAndClosesToGameOver()
    {
        using (var session = Session.InStore(coins: 5000))
        {
            var screen = session.Show();
            // Ten item buttons are numbered after a #, and the nine prices below must each appear
            // as a whole label line.
            Assert.Equal(10, Regex.Matches(screen, "button StoreItemButton\\(Clone\\)#").Count);
            foreach (var price in new[] { "1500", "15000", "2500", "300", "100", "250", "600", "350", "450" })
            {
                Assert.Contains("/TextLabel: " + price + "\n", screen);
            }
            var coins = Number(screen, "storeCoinsLabel");
            // Item 4 and its first action buy a rag for 1500 coins.
            session.Do("click StoreItemButton(Clone)#4", "click action1Button");
            Assert.Equal(coins - 1500, Number(session.Show(), "storeCoinsLabel"));
            Assert.Contains("text storeRagLabel: x1", session.Show());
            session.Do("click storeCloseBtn");
            Assert.Contains("state: GameOver", session.Show());
        }
    }

    [Fact]
    public void BundlesListNineAndTheUnpaidMarketChangesNothing()
    {
        using (var session = Session.InStore())
        {
            session.Do("click storeBuyBtn");
            var screen = session.Show();
            // The buy screen lists nine bundle buttons.
            Assert.Equal(9, Regex.Matches(screen, "button iap\\(Clone\\)#").Count);
            // Default prices, written in the device's culture.
            Assert.Contains("iap(Clone)#1/PriceLabel: (100000 coins) / $" + 0.99, screen);
            Assert.Contains("iap(Clone)#9/PriceLabel: (2000 gems) / $" + 9.99, screen);
            var coins = StoreManager.GetNumberOfCoins();
            session.Do("click iap(Clone)#1");
            // With no paying market the purchase is cancelled, and the coin count stays as it was.
            Assert.Equal(coins, StoreManager.GetNumberOfCoins());
            Assert.Contains("cancelled", session.Output);
            session.Do("click iapDoneBtn");
            Assert.Contains("state: Store", session.Show());
            // Done returns to the store with its buy button shown again.
            Assert.Contains("button storeBuyBtn", session.Show());
        }
    }

    [Fact]
    public void FreeGemsShowTheOfferwallOnceItsContentIsReady()
    {
        using (var session = Session.InStore())
        {
            // The content is requested when the store opens, and again after each showing.
            session.Do("wait 3", "click storeFreeBtn");
            Assert.Contains("offerwall", session.Output);
            Assert.Contains("text titleLabel: If you completed any tasks for free coins/gems", session.Show());
            // Right after a showing, the content is not ready, because it is requested again only
            // after each showing.
            session.Do("click cancelButton", "click storeFreeBtn");
            Assert.Contains("text titleLabel: Content not ready", session.Show());
            session.Do("click cancelButton", "wait 3", "click storeFreeBtn");
            // After another wait the offerwall shows again, so Output holds two offerwall lines in
            // all.
            Assert.Equal(2, Regex.Matches(session.Output, "offerwall").Count);
        }
    }

    [Fact]
    public void AFirstLaunchGetsTwoGemsAndProgressOutlivesARestart()
    {
        using (var session = new Session(Session.Server("{}", Session.Zones(15, 1, 1, 15, 12, 1000))))
        {
            // A first launch starts with 2 gems.
            Assert.Equal(2, StoreManager.GetNumberOfGems());
            // The first round goes on after two videos, so that the second is the shorter.
            session.Do("tap");
            for (var video = 0; video < 2; video++)
            {
                session.Until(() => session.Game.gameState == Game.GameState.Continue);
                session.Do("click continueVideoAdBtn", "tap");
            }
            session.PlayToGameOver();
            StoreManager.GiveRag();
            // Spending both gems and storing a rag and the Pegasus mount sets values that the
            // restart must keep.
            StoreManager.DecrementGems(2);
            Storage.SetSelectedMount(PowerupType.PermanentMountPegasus);
            var before = session.Show();
            session.Restart();
            // The second round uses no videos, so it ends sooner than the first.
            session.PlayToGameOver();
            var after = session.Show();
            Assert.Equal(0, StoreManager.GetNumberOfGems());
            Assert.Equal(1, StoreManager.GetNumberOfRags());
            Assert.Equal(2, Storage.GetNumberOfRoundsPlayed());
            Assert.Contains("character(character_pegasus)", after);
            Assert.True(Number(after, "gameOverTotalCoinsValue") > Number(before, "gameOverTotalCoinsValue"));
            // The shorter second round leaves the first round's score as the high score, while the
            // totals keep growing.
            Assert.True(Number(after, "gameOverScoreValue") < Number(before, "gameOverScoreValue"));
            Assert.Equal(Number(before, "gameOverScoreValue"), Number(after, "gameOverHighScoreValue"));
            Assert.True(Number(after, "gameOverTotalDistanceValue") > Number(before, "gameOverTotalDistanceValue"));
        }
    }

    [Fact]
    public void APushIsHandedToTheAndroidHelper()
    {
        using (var session = new Session())
        {
            session.Do("push {\"alert\": \"hello\"}");
            // The expected line is the text AndroidJavaClass.CallStatic prints: class, method,
            // then the arguments joined by commas; the activity shows as the class name plus
            // currentActivity, which is the ToString of the object GetStatic returns.
            Assert.Contains("android: com.parse.ParseUnityHelper.handleParsePushNotificationReceived(com.unity3d.player.UnityPlayer.currentActivity, {\"alert\": \"hello\"})", session.Output);
        }
    }

    [Fact]
    public void AfterAVideoTheGameWaitsPausedForATap()
    {
        using (var session = new Session(Session.Server("{}", Session.GirlZones)))
        {
            session.PlayToContinue();
            // After a video-ad continue, the game waits in Paused until a tap.
            session.Do("click continueVideoAdBtn", "wait 1");
            var screen = session.Show();
            Assert.Contains("state: Paused", screen);
            Assert.Contains("text pausePausedText: Paused", screen);
            Assert.Contains("text pauseTapToContinueText: Tap to continue", screen);
            session.Do("tap");
            Assert.Contains("state: Playing", session.Show());
            // After the tap, the character is invincible.
            Assert.True(session.Game.character.GetComponent<Character>().IsInvincible);
        }
    }

    [Fact]
    public void ALogGetsItsCapsABranchOutsideTheBandAndIsDestroyedWhole()
    {
        using (var session = new Session())
        {
            // A plain parent object, used to check that the caps are created as its children.
            var parent = new GameObject("logs").transform;
            var log = Log.Create(parent);
            log.gameObject.SetWidth(10);
            // A short wait lets the log place its caps.
            session.Do("wait 0.1");
            var leftCap = Engine.Objects.Single(o => o.name == "leftCap(Clone)");
            var rightCap = Engine.Objects.Single(o => o.name == "rightCap(Clone)");
            // Each cap sits at its own edge of a log 10 units wide, to 3 decimal places, and
            // shares the log's parent.
            Assert.Equal(log.gameObject.GetLeft(), leftCap.GetX(), 3);
            Assert.Equal(log.gameObject.GetRight(), rightCap.GetX(), 3);
            Assert.Equal(parent, leftCap.transform.parent);

            // A branch asked for outside the band from -4 to 4 lands at least 4 from zero on x.
            log.GenerateBranch(-4, 4);
            var branch = Engine.Objects.Single(o => o.name == "branch(Clone)");
            Assert.True(Math.Abs(branch.GetX()) >= 4);

            // Destroying the log removes its caps, its branch and the log itself.
            log.Destroy();
            Assert.DoesNotContain(Engine.Objects, o => o.name.StartsWith("leftCap") || o.name.StartsWith("rightCap") || o.name.StartsWith("branch") || o.name.StartsWith("Log"));
        }
    }
}
