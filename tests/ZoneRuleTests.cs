/*
 * Checks the zone rules at two levels. Tile helpers and a single Zone's marker handling are tested
 * directly. The generator is tested through a Session whose rounds played and power-up expiry are
 * set in storage before drawing. Draw and Items restart the generator with StartGame and pull
 * zones at a chosen game time, so that hundreds of zones can be counted. The last tests run real
 * rounds or startups against server folders built by Session.Server, to check gem timing, a failed
 * download and old zone data.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Tile = Zone.ZoneTile;

/// <summary>The rules of zones and of the zone generator that a round rests on.</summary>
public class ZoneRuleTests
{
    [Fact]
    public void TileHelpersReadTheDigitsOfATile()
    {
        // Each assertion pins one helper's answer for one fixed tile number, so any change to how
        // tiles are numbered shows up here first.
        Assert.True(Zone.ZoneTileIsBeam((Tile)89));
        Assert.False(Zone.ZoneTileIsBeam((Tile)90));
        Assert.Equal(135f, Zone.RotationForBeamTile((Tile)80));
        Assert.Equal(4f, Zone.SizeForBeamTile((Tile)63));
        Assert.Equal(0.5f, Zone.GetLepBulletSpeedInterval((Tile)2034), 3);
        Assert.Equal(0.03f, Zone.GetLepShootBulletInterval((Tile)2034), 3);
        // 2034 and 1034 differ only in their leading digit, and only 2034 gets a shoot interval.
        Assert.Equal(0f, Zone.GetLepShootBulletInterval((Tile)1034));
        Assert.True(Zone.ZoneTileIsGirlfriend((Tile)1999));
        Assert.False(Zone.ZoneTileIsLep((Tile)3000));
        Assert.True(Zone.ZoneTileIsWizard((Tile)3999));
    }

    [Fact]
    public void AMarkerBecomesOneItemAndResetTurnsItBack()
    {
        var zone = new Zone { layout = Zone.EmptyLayout(4) };
        // Three rag markers and no gem marker, so the calls below can tell a missing marker from a
        // found one.
        zone.layout[2][1] = zone.layout[5][3] = zone.layout[9][0] = (int)Tile.RagPossibleLocation;
        // There is no gem marker yet, and Coin is not a marker, so both calls return false and
        // leave the layout unchanged.
        Assert.False(zone.SetPowerupToRandomSpot(Tile.GemPossibleLocation));
        Assert.False(zone.SetPowerupToRandomSpot(Tile.Coin));
        // Only one of the three markers becomes a Rag, and the other two stay markers, as the
        // counts below check.
        Assert.True(zone.SetPowerupToRandomSpot(Tile.RagPossibleLocation));
        var tiles = zone.layout.SelectMany(row => row).ToList();
        Assert.Equal(1, tiles.Count(t => t == (int)Tile.Rag));
        Assert.Equal(2, tiles.Count(t => t == (int)Tile.RagPossibleLocation));
        zone.layout[0][0] = (int)Tile.GemPossibleLocation;
        Assert.True(zone.SetPowerupToRandomSpot(Tile.GemPossibleLocation));
        // Reset turns every placed item back into its marker. That restores all three rag markers
        // and puts the gem marker back where the Gem was placed.
        zone.Reset();
        Assert.Equal(3, zone.layout.SelectMany(row => row).Count(t => t == (int)Tile.RagPossibleLocation));
        Assert.Equal((int)Tile.GemPossibleLocation, zone.layout[0][0]);
    }

    [Fact]
    public void TheFirstZoneOfARoundDependsOnTheRoundsPlayed()
    {
        using (var session = new Session())
        {
            var character = session.Game.character.GetComponent<Character>();
            var items = new List<Tile>();
            for (var round = 1; round <= 5; round++)
            {
                // The count is raised before each draw, so the first pass draws the first zone of
                // round 1.
                Storage.IncrementNumberOfRoundsPlayed();
                var zone = Zone.GenerateFirstZone(character);
                Assert.Equal(16, zone.layout.Count);
                // This keeps the first non-empty tile of each zone, or the enum's default value if
                // every tile is empty.
                items.Add(zone.layout.SelectMany(row => row).Select(t => (Tile)t).FirstOrDefault(t => t != Tile.Nothing));
                // Only round 1 is checked for the blank default width.
                if (round == 1) { Assert.Equal(Zone.DefaultBlankZoneWidth, zone.layout[0].Count); }
            }
            // items[1] is round 2's zone, which starts with a blue orb; items[4] is round 5's,
            // which starts with a rag.
            Assert.Equal(Tile.BlueOrb, items[1]);
            Assert.Equal(Tile.Rag, items[4]);
        }
    }

    /// <summary>Zone types drawn one after another from the start of a round, at the given time.</summary>
    static List<Zone.ZoneType> Draw(Session session, float gameTime, int count)
    {
        var character = session.Game.character.GetComponent<Character>();
        // StartGame resets the generator, so every call to Draw begins a fresh round, even within
        // one session.
        session.Game.zoneGenerator.StartGame(character);
        // All zones are drawn at the same game time, so only the order of zone types and the
        // generator's own rules vary.
        return Enumerable.Range(0, count).Select(_ => (Zone.ZoneType)session.Game.zoneGenerator.GenerateZone(gameTime, character).zoneType).ToList();
    }

    [Fact]
    public void ZoneTypesFollowOneAnotherByTheirRules()
    {
        using (var session = new Session())
        {
            // 400 draws at time 0 give enough neighbouring pairs for the order rules, and enough
            // draws for a Fun zone to turn up.
            var types = Draw(session, 0, 400);
            var enemies = new[] { Zone.ZoneType.Easy, Zone.ZoneType.Medium, Zone.ZoneType.Hard };
            for (var i = 1; i < types.Count; i++)
            {
                // Every enemy zone must be followed by a coin zone, and a coin zone never by
                // another coin zone.
                if (enemies.Contains(types[i - 1])) { Assert.Equal(Zone.ZoneType.Coin, types[i]); }
                if (types[i - 1] == Zone.ZoneType.Coin) { Assert.NotEqual(Zone.ZoneType.Coin, types[i]); }
            }
            Assert.Contains(Zone.ZoneType.Fun, types);
        }
    }

    [Fact]
    public void EnemyZonesGetHarderOverTime()
    {
        using (var session = new Session())
        {
            var early = Draw(session, 0, 400);
            // At three half-lives in, the late draw should hold no Easy zone, and more Hard zones
            // than Medium ones.
            var late = Draw(session, 3 * ParseManager.ZonesHalfLife(), 400);
            Assert.True(early.Count(t => t == Zone.ZoneType.Easy) > early.Count(t => t == Zone.ZoneType.Hard));
            Assert.DoesNotContain(Zone.ZoneType.Easy, late);
            Assert.True(late.Count(t => t == Zone.ZoneType.Hard) > late.Count(t => t == Zone.ZoneType.Medium));
        }
    }

    /// <summary>
    /// The items that markers become in the zones of a round drawn one a second from its start, by
    /// the second; each zone's items turn back into markers after it, as the game does.
    /// </summary>
    static List<KeyValuePair<int, Tile>> Items(Session session, int seconds)
    {
        var character = session.Game.character.GetComponent<Character>();
        // The generator is restarted so that second 0 is the start of a round.
        session.Game.zoneGenerator.StartGame(character);
        var items = new List<KeyValuePair<int, Tile>>();
        for (var second = 0; second < seconds; second++)
        {
            // The loop index serves as the game time, one zone per second.
            var zone = session.Game.zoneGenerator.GenerateZone(second, character);
            // Only Rag, BlueOrb and Gem tiles are kept, each tagged with the second its zone was
            // drawn.
            items.AddRange(zone.layout.SelectMany(row => row).Select(t => (Tile)t).Where(t => t == Tile.Rag || t == Tile.BlueOrb || t == Tile.Gem).Select(t => new KeyValuePair<int, Tile>(second, t)));
            // The zone is reset after it is read, so that its markers are free again for later
            // draws.
            zone.Reset();
        }
        return items;
    }

    [Fact]
    public void MarkersBecomeOrbsFromTheThirdRoundRagsFromTheFifthAndGemsAfterTheirSpawnTime()
    {
        using (var session = new Session())
        {
            for (var round = 1; round <= 5; round++)
            {
                // The first pass runs with one round played, the last with five.
                Storage.IncrementNumberOfRoundsPlayed();
                var items = Items(session, 600);
                // 600 seconds per round leaves room for orbs from round 3 and rags from round 5.
                Assert.Equal(round >= 3, items.Any(i => i.Value == Tile.BlueOrb));
                Assert.Equal(round >= 5, items.Any(i => i.Value == Tile.Rag));
                if (round == 1)
                {
                    // A gem comes GemSpawnTime (78 s) of play after the last one.
                    var gems = items.Where(i => i.Value == Tile.Gem).Select(i => i.Key).Prepend(0).ToList();
                    // More than two entries means at least two gems besides the prepended 0.
                    Assert.True(gems.Count > 2);
                    Assert.All(gems.Zip(gems.Skip(1), (last, next) => next - last), gap => Assert.True(gap > 78));
                }
            }
            // Rag Chance adds a rag before the first one at 30 s.
            Assert.DoesNotContain(Items(session, 30), i => i.Value == Tile.Rag);
            // The expiry is set 60 s ahead, so Rag Chance is running while the next 30 seconds are
            // drawn.
            PlayerPrefs.SetString("PowerupExpiryTimeKeyRagChance", (TimeManager.SecondsSinceEpoch() + 60).ToString(CultureInfo.InvariantCulture));
            Assert.Contains(Items(session, 30), i => i.Value == Tile.Rag);
        }
    }

    [Fact]
    public void AGemsSpawnTimeCountsThePlayOfEarlierRounds()
    {
        // Each zone holds a gem marker and a girl, and a gem comes a second of play after the last.
        using (var session = new Session(Session.Server("{\"GemSpawnTime\": 1}", Session.Zones(15, 1, 4, 15, 2, 1000))))
        {
            // The first round's only zone comes at its start, and the round lasts longer than a second.
            session.PlayToGameOver();
            // This checks the balance the first round leaves behind.
            Assert.Equal(2, StoreManager.GetNumberOfGems());
            // The second round's first zone from the server comes half a second into it: before a
            // second of its own play, after more than a second in all.
            session.Do("click gameOverPlayAgainBtn");
            // Until plays at most 1.2 s, which is 72 frames at 60 a second.
            Assert.True(session.Until(() => Engine.Objects.Any(o => o.name == "Gem(Clone)"), 1.2f));
        }
    }

    [Fact]
    public void AnUnreachableServerShowsAnAlertWhoseTryAgainRetries()
    {
        // An empty temp folder has no config or zones, so the first load fails.
        var server = Directory.CreateTempSubdirectory().FullName;
        using (var session = new Session(server))
        {
            Assert.Contains("text titleLabel: There was an issue downloading level content", session.Show());
            // After the first retry the server is still empty, so the game stays in LoadingZones.
            session.Do("click cancelButton");
            Assert.Contains("state: LoadingZones", session.Show());
            // Copying the shipped data makes the next retry succeed and reach WaitingToStart.
            foreach (var file in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "ParseData")))
            {
                File.Copy(file, Path.Combine(server, Path.GetFileName(file)));
            }
            session.Do("click cancelButton");
            Assert.Contains("state: WaitingToStart", session.Show());
        }
    }

    [Fact]
    public void ZonesDatOlderThanEighteenHoursIsNotUsed()
    {
        using (var session = new Session())
        {
            // The sync time is set 19 hours back, one hour past the limit.
            PlayerPrefs.SetString("ZonesSyncTimeKey", (TimeManager.SecondsSinceEpoch() - 19 * 3600).ToString(CultureInfo.InvariantCulture));
            // An empty server folder means a new download cannot succeed. The restart can only get
            // past LoadingZones if it used the stored zone data, so staying there shows that data
            // was not used.
            Parse.ParseClient.DataFolder = Directory.CreateTempSubdirectory().FullName;
            session.Restart();
            Assert.Contains("state: LoadingZones", session.Show());
        }
    }
}
