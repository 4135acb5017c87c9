/*
 * Drives the store through Session.InStore, which plays a round on girl zones to game over and
 * opens the store with the given coins, gems and rags. Each test clicks items by their index among
 * the cloned store buttons, then reads balances from StoreManager and labels from the printed
 * screen. Item #4 is checked against short funds and the rag cap, #2 as the Mount Speed power-up,
 * #3 as Rag Chance, #5 as the mount, and #1 as the gem conversion. Each test runs in its own
 * session, disposed at its end, since tests share one engine.
 */
using System;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// The store's checks: funds, the rag cap, a running power-up, Rag Chance's rag, mounts with Mount
/// Speed, and the gem conversion.
/// </summary>
public class StoreRuleTests
{
    [Fact]
    public void ShortFundsOfferFreeOrBoughtGemsAndCoins()
    {
        // With nothing added, item #4 cannot be bought. The store answers with a dialog that
        // offers two ways to get funds and has no store close button.
        using (var session = Session.InStore())
        {
            session.Do("click StoreItemButton(Clone)#4");
            var screen = session.Show();
            Assert.Contains("text titleLabel: Not enough funds", screen);
            Assert.Contains("text action1ButtonLabel: Free gems/coins", screen);
            Assert.Contains("text action2ButtonLabel: Buy gems/coins", screen);
            Assert.DoesNotContain("button storeCloseBtn", screen);
            // The second action leads to the purchase screen, recognised by its done button.
            session.Do("click action2Button");
            Assert.Contains("button iapDoneBtn", session.Show());
        }
    }

    [Fact]
    public void NoMoreThanNineRags()
    {
        // Nine rags are given before the store opens, so even with ample coins the dialog only
        // states the cap and offers no buy action.
        using (var session = Session.InStore(coins: 100000, rags: 9))
        {
            session.Do("click StoreItemButton(Clone)#4");
            Assert.Contains("text messageLabel: You have the maxmimum of 9 rag already.", session.Show());
            Assert.DoesNotContain("button action1Button", session.Show());
        }
    }

    [Fact]
    public void AnExpiringPowerupRunsForAnHourAndIsOfferedAgainWhenItHasRunOut()
    {
        using (var session = Session.InStore(coins: 20000))
        {
            // The balance is read after the store opens, so the check below holds whatever the
            // round added, less the 15000 price.
            var coins = StoreManager.GetNumberOfCoins();
            session.Do("click StoreItemButton(Clone)#2", "click action1Button", "wait 1");
            Assert.Contains("text storeCoinsLabel: " + (coins - 15000) + "\n", session.Show());
            // After a one-second wait, the hour-long timer reads 59:5x, or still 60:00 if the
            // label has not ticked yet.
            Assert.Matches("StoreItemButton\\(Clone\\)#2/TextLabel: (59:5\\d|60:00)", session.Show());
            // Clicking the running power-up offers only Dismiss, so it cannot be bought again
            // while it runs.
            session.Do("click StoreItemButton(Clone)#2");
            Assert.Contains("text cancelButtonLabel: Dismiss", session.Show());
            Assert.DoesNotContain("button action1Button", session.Show());

            session.Do("click cancelButton");
            // Moving the stored expiry one second into the past ends the power-up without an
            // hour's wait. The invariant culture keeps the number's format independent of the
            // machine's locale.
            PlayerPrefs.SetString("PowerupExpiryTimeKeyMountSpeed", (TimeManager.SecondsSinceEpoch() - 1).ToString(CultureInfo.InvariantCulture));
            session.Do("wait 0.1");
            Assert.Equal(0, Storage.SecondsRemainingForPowerupType(PowerupType.MountSpeed));
            // Once the power-up has run out, the item shows its price again.
            Assert.Contains("StoreItemButton(Clone)#2/TextLabel: 15000", session.Show());
        }
    }

    [Fact]
    public void RagChanceBoughtAfterTheFifthRoundPutsARagInTheNextRoundsFirstZoneOnly()
    {
        using (var session = Session.InStore(coins: 5000))
        {
            // The loop counts rounds two to five, so Rag Chance is bought with five rounds on
            // record.
            for (var round = 2; round <= 5; round++) { Storage.IncrementNumberOfRoundsPlayed(); }
            session.Do("click StoreItemButton(Clone)#3", "click action1Button", "click storeCloseBtn", "click gameOverPlayAgainBtn", "wait 1");
            // One second into the next round, a rag is on screen.
            Assert.Contains("rag(rag)", session.Show());
            session.PlayToGameOver();
            session.Do("click gameOverPlayAgainBtn", "wait 1");
            Assert.Contains("state: Playing", session.Show());
            // The round after that starts without a rag, so the bought rag is used once.
            Assert.DoesNotContain("rag(rag)", session.Show());
        }
    }

    [Fact]
    public void AMountIsUnlockedWithGemsOnceThenDeselectedAndSelectedForTheNextRoundWhereMountSpeedDoublesTheDistance()
    {
        using (var session = Session.InStore(coins: 15000, gems: 1000))
        {
            session.Do("click StoreItemButton(Clone)#6", "click cancelButton");
            // This balance, taken after opening and cancelling #6, is the base for the mount's
            // price: 1002 less 702 is 300 gems.
            Assert.Equal(1002, StoreManager.GetNumberOfGems());
            session.Do("click StoreItemButton(Clone)#5", "click action1Button");
            Assert.Equal(702, StoreManager.GetNumberOfGems());
            Assert.Contains("character(character_dragon)", session.Show());
            // Clicking an unlocked mount again switches it off, and a further click switches it
            // back on. The unchanged 702 shows neither click charges.
            session.Do("click StoreItemButton(Clone)#5");
            Assert.Contains("character(character_normal)", session.Show());
            session.Do("click StoreItemButton(Clone)#5");
            Assert.Contains("character(character_dragon)", session.Show());
            Assert.Equal(702, StoreManager.GetNumberOfGems());
            // Mount Speed is bought before the round so that the distance check below runs with
            // it.
            session.Do("click StoreItemButton(Clone)#2", "click action1Button");
            session.Do("click storeCloseBtn", "click gameOverPlayAgainBtn", "wait 0.5");
            Assert.Contains("state: Playing", session.Show());
            Assert.Contains("character(character_dragon)", session.Show());

            // With Mount Speed, the distance grows twice as fast on the mount as once the girl has
            // thrown the character off it.
            Func<float> halfASecond = () => { var start = session.Game.distance; session.Do("wait 0.5"); return session.Game.distance - start; };
            var onTheMount = halfASecond();
            // Until plays up to 5 s, 300 frames, until the girl has thrown the character back to
            // its normal form. The next half-second is then measured on foot.
            Assert.True(session.Until(() => session.Game.character.GetComponent<Character>().CharacterIsNormal(), 5));
            // With Mount Speed the mount covers about twice the distance, so the ratio must fall
            // between 1.8 and 2.2.
            Assert.InRange(onTheMount / halfASecond(), 1.8f, 2.2f);

            // After a restart on the same device, the store shows the mount under its permanent
            // id.
            session.Restart();
            session.PlayToGameOver();
            session.Do("click gameOverStoreBtn");
            Assert.Contains("button StoreItemButton(Clone)#5 [store_permanent_mount_dragon]", session.Show());
        }
    }

    [Fact]
    public void AGemConvertsToCoins()
    {
        using (var session = Session.InStore())
        {
            var coins = StoreManager.GetNumberOfCoins();
            // One conversion takes a gem and adds 650 coins. After a second conversion, the next
            // click finds funds short.
            session.Do("click StoreItemButton(Clone)#1", "click action1Button");
            Assert.Contains("text storeGemsLabel: 1", session.Show());
            Assert.Contains("text storeCoinsLabel: " + (coins + 650), session.Show());
            session.Do("click StoreItemButton(Clone)#1", "click action1Button", "click StoreItemButton(Clone)#1");
            Assert.Contains("text titleLabel: Not enough funds", session.Show());
        }
    }
}
