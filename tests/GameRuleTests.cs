/*
 * Checks game rules end to end through a Session: Session.Server builds the config the game reads,
 * taps, clicks and waits go in through Do, and the results are read from the screen text (Show),
 * the printed log (Output), or static managers such as ParseManager, StoreManager and Storage.
 * Each test opens its own session in a using block. Several tests call Restart partway through to
 * start the game again over the same saved data, which is how config caching, the mystery box
 * attempt count and stored flags are reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The rules of the config, the continue prompt, the mystery box, game over, the character and the rag.</summary>
public class GameRuleTests
{
    [Fact]
    public void ConfigGettersFallBackToTheirDefaults()
    {
        // An empty temporary folder gives the session no config values, so every getter below must
        // return its built-in default.
        using (var session = new Session(Directory.CreateTempSubdirectory().FullName))
        {
            Assert.Equal(1000, ParseManager.IncentiveDistance());
            Assert.Equal("Mystery Box", ParseManager.IncentiveName());
            Assert.False(ParseManager.AppIsLive());
            Assert.Equal(250, ParseManager.PriceForMount("Dragon"));
            // A mount name with no price, such as Bicycle here, is priced at zero rather than
            // failing.
            Assert.Equal(0, ParseManager.PriceForMount("Bicycle"));
        }
        // Setting only PricePerRag moves several prices at once: the Dragon goes from 250 to 300,
        // and the continue price goes from the 2250 seen in other tests to 1500.
        using (var session = new Session(Session.Server("{\"PricePerRag\": 1000}")))
        {
            Assert.Equal(300, ParseManager.PriceForMount("Dragon"));
            Assert.Equal(1500, ParseManager.PriceToContinue());
            Assert.Equal(650, ParseManager.CoinsPerGem());
        }
    }

    [Fact]
    public void TheConfigIsFetchedAtMostEveryThirtyMinutesAndAppIsFreeIsKeptFromTheFirst()
    {
        using (var session = new Session(Session.Server("{\"IncentiveName\": \"Crate\", \"AppIsFree\": false}")))
        {
            // The Parse client is pointed at a second config with other values before the restart,
            // yet the game still shows Crate, because the restart comes within thirty minutes of
            // the first fetch.
            Parse.ParseClient.DataFolder = Session.Server("{\"IncentiveName\": \"Chest\", \"AppIsFree\": true}");
            session.Restart();
            Assert.Contains("text gameIncentiveLabel: Crate in", session.Show());
            // A float keeps the time to about a minute.
            PlayerPrefs.SetFloat("LastConfigFetchTimeKey", (float)(TimeManager.SecondsSinceEpoch() - 32 * 60));
            // With the last fetch time set 32 minutes back, this restart is past the thirty-minute
            // limit and fetches the second config, so the label shows Chest.
            session.Restart();
            Assert.Contains("text gameIncentiveLabel: Chest in", session.Show());
            // The second config says AppIsFree is true, but the stored flag stays false from the
            // first fetch.
            Assert.False(Storage.AppDownloadedFree());
        }
    }

    [Fact]
    public void InterstitialsFollowGameOverFromTheSecondRoundOfAFreeDownload()
    {
        foreach (var free in new[] { true, false })
        {
            // Runs the same two rounds once for a free download and once for a paid one; only the
            // free case may show an interstitial after the second game over.
            using (var session = new Session(Session.Server("{\"AppIsFree\": " + free.ToString().ToLower() + "}", Session.GirlZones)))
            {
                session.PlayToGameOver();
                // The first round's game over shows no interstitial in either case.
                Assert.DoesNotContain("interstitial", session.Output);
                session.Do("click gameOverPlayAgainBtn");
                session.PlayToGameOver();
                Assert.Equal(free, session.Output.Contains("interstitial"));
            }
        }
    }

    [Fact]
    public void TheStoreButtonFlashesFromTheThirdRound()
    {
        using (var session = new Session(Session.Server("{}", Session.GirlZones)))
        {
            var button = session.Game.gameOverStoreBtn;
            for (var round = 1; round <= 3; round++)
            {
                if (round > 1) { session.Do("click gameOverPlayAgainBtn"); }
                session.PlayToGameOver();
                // After a short wait, the store button's alpha is below 1 only from round 3 on,
                // and that is how the flashing is detected.
                session.Do("wait 0.2");
                Assert.Equal(round >= 3, button.GetAlpha() < 1f);
            }
        }
    }

    [Fact]
    public void CoinAndVideoContinuesRunOutAfterTwoUsesEach()
    {
        using (var session = new Session(Session.Server("{}", Session.GirlZones)))
        {
            // Gives enough coins for two coin continues at 2250 each, so the coins button
            // disappears because of the use limit and not because the balance runs out.
            StoreManager.IncrementCoins(10000);
            session.Do("tap");
            // The continue used each time the run ends: two by coins, then two by video; null
            // marks the point where no continue prompt appears.
            foreach (var option in new[] { "continueCoinsBtn", "continueCoinsBtn", "continueVideoAdBtn", "continueVideoAdBtn", null })
            {
                Assert.True(session.Until(() => session.Game.gameState != Game.GameState.Playing));
                var screen = session.Show();
                // The coins button is offered only while coin continues remain, so it is gone from
                // the third prompt on.
                Assert.Equal(option == "continueCoinsBtn", screen.Contains("button continueCoinsBtn"));
                if (option == null)
                {
                    // With all four continues used, the run goes straight to fading to game over.
                    Assert.Equal(Game.GameState.FadingToGameOver, session.Game.gameState);
                    break;
                }
                var coins = Regex.Match(screen, "text gameCoinsLabel: (\\d+)").Groups[1].Value;
                session.Do("click " + option, "tap");
                Assert.Contains("state: Playing", session.Show());
                if (option == "continueCoinsBtn")
                {
                    // Each coin continue takes exactly 2250 from the balance read before the
                    // click.
                    Assert.Contains("text gameCoinsLabel: " + (int.Parse(coins) - 2250), session.Show());
                }
            }
        }
    }

    [Fact]
    public void TheMysteryBoxLosesBeforeThePrizeAttemptWinsOnItAndWinsByChanceAfterIt()
    {
        // The box opens 5 m into a run, and IncentivePrizeAfter 2 makes the second attempt the
        // prize attempt.
        using (var session = new Session(Session.Server("{\"IncentiveDistance\": 5, \"IncentivePrizeAfter\": 2}", Session.Zones())))
        {
            // One attempt a round, each round in a new start of the game.
            var wins = new List<bool>();
            for (var attempt = 1; attempt <= 12; attempt++)
            {
                var gems = StoreManager.GetNumberOfGems();
                session.Do("tap");
                session.Until(() => session.Game.gameState == Game.GameState.Incentive);
                session.Do("click incentiveBoxBtn", "wait 2");
                var won = !session.Show().Contains("text incentiveTopLabel: Better luck next time...");
                // A win is read from the top label and must match a rise in gems, so the test
                // fails if a shown win pays no gems.
                Assert.Equal(won, StoreManager.GetNumberOfGems() > gems);
                // The coin and gem images that fly out of the panel do not outlive the showing.
                Assert.DoesNotContain(Engine.Objects, o => o.name == "CoinImage(Clone)" || o.name == "GemImage(Clone)");
                wins.Add(won);
                session.Restart();
            }
            // Attempt 1 loses and attempt 2 wins; at least one of the ten later attempts must
            // lose, so wins after the prize attempt are not certain.
            Assert.False(wins[0]);
            Assert.True(wins[1]);
            Assert.Contains(false, wins.Skip(2));
        }
    }

    [Fact]
    public void ARagThatIsNotTakenIsGoneOnceItPassesTheLeftEdge()
    {
        // A rag above the running character, near the start of each zone.
        using (var session = new Session(Session.Server("{}", Session.Zones(3, 1, 13))))
        {
            var rag = session.Game.rag;
            session.Do("tap");
            // The rag must pass the left edge within 2, lose its collider within a further 1.5,
            // and never be counted as taken.
            Assert.True(session.Until(() => rag.GetLeft() < 0, 2));
            Assert.True(session.Until(() => !rag.ColliderEnabled(), 1.5f));
            Assert.Equal(0, StoreManager.GetNumberOfRags());
        }
    }

    [Fact]
    public void AnOrbsMountRunsOutAfterItsDuration()
    {
        // A one-second power-up, checked at 0.5 s and again at 1.1 s.
        using (var session = new Session(Session.Server("{\"PowerupDuration\": 1}", Session.Zones())))
        {
            var character = session.Game.character;
            StoreManager.GiveRag();
            session.Do("tap");
            // Forces a random mount at once instead of waiting for an orb to be reached.
            character.GetComponent<Character>().SetCharacterToRandomPowerUp();
            session.Do("wait 0.5");
            Assert.False(character.GetComponent<Character>().CharacterIsNormalOrRag());
            // A player who owns a rag comes back in rag form.
            session.Do("wait 0.6");
            Assert.True(character.GetComponent<Character>().CharacterIsRag());
        }
    }
}
