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
        Assert.True(Zone.ZoneTileIsBeam((Tile)89));
        Assert.False(Zone.ZoneTileIsBeam((Tile)90));
        Assert.Equal(135f, Zone.RotationForBeamTile((Tile)80));
        Assert.Equal(4f, Zone.SizeForBeamTile((Tile)63));
        Assert.Equal(0.5f, Zone.GetLepBulletSpeedInterval((Tile)2034), 3);
        Assert.Equal(0.03f, Zone.GetLepShootBulletInterval((Tile)2034), 3);
        Assert.Equal(0f, Zone.GetLepShootBulletInterval((Tile)1034));
        Assert.True(Zone.ZoneTileIsGirlfriend((Tile)1999));
        Assert.False(Zone.ZoneTileIsLep((Tile)3000));
        Assert.True(Zone.ZoneTileIsWizard((Tile)3999));
    }

    [Fact]
    public void AMarkerBecomesOneItemAndResetTurnsItBack()
    {
        var zone = new Zone { layout = Zone.EmptyLayout(4) };
        zone.layout[2][1] = zone.layout[5][3] = zone.layout[9][0] = (int)Tile.RagPossibleLocation;
        Assert.False(zone.SetPowerupToRandomSpot(Tile.GemPossibleLocation));
        Assert.False(zone.SetPowerupToRandomSpot(Tile.Coin));
        Assert.True(zone.SetPowerupToRandomSpot(Tile.RagPossibleLocation));
        var tiles = zone.layout.SelectMany(row => row).ToList();
        Assert.Equal(1, tiles.Count(t => t == (int)Tile.Rag));
        Assert.Equal(2, tiles.Count(t => t == (int)Tile.RagPossibleLocation));
        zone.Reset();
        Assert.Equal(3, zone.layout.SelectMany(row => row).Count(t => t == (int)Tile.RagPossibleLocation));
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
                Storage.IncrementNumberOfRoundsPlayed();
                var zone = Zone.GenerateFirstZone(character);
                Assert.Equal(16, zone.layout.Count);
                items.Add(zone.layout.SelectMany(row => row).Select(t => (Tile)t).FirstOrDefault(t => t != Tile.Nothing));
                if (round == 1) { Assert.Equal(Zone.DefaultBlankZoneWidth, zone.layout[0].Count); }
            }
            Assert.Equal(Tile.BlueOrb, items[1]);
            Assert.Equal(Tile.Rag, items[4]);
        }
    }

    /// <summary>Zone types drawn one after another from the start of a round, at the given time.</summary>
    static List<Zone.ZoneType> Draw(Session session, float gameTime, int count)
    {
        var character = session.Game.character.GetComponent<Character>();
        session.Game.zoneGenerator.StartGame(character);
        return Enumerable.Range(0, count).Select(_ => (Zone.ZoneType)session.Game.zoneGenerator.GenerateZone(gameTime, character).zoneType).ToList();
    }

    [Fact]
    public void ZoneTypesFollowOneAnotherByTheirRules()
    {
        using (var session = new Session())
        {
            var types = Draw(session, 0, 400);
            var enemies = new[] { Zone.ZoneType.Easy, Zone.ZoneType.Medium, Zone.ZoneType.Hard };
            for (var i = 1; i < types.Count; i++)
            {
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
            var late = Draw(session, 3 * ParseManager.ZonesHalfLife(), 400);
            Assert.True(early.Count(t => t == Zone.ZoneType.Easy) > early.Count(t => t == Zone.ZoneType.Hard));
            Assert.DoesNotContain(Zone.ZoneType.Easy, late);
            Assert.True(late.Count(t => t == Zone.ZoneType.Hard) > late.Count(t => t == Zone.ZoneType.Medium));
        }
    }

    [Fact]
    public void AnUnreachableServerShowsAnAlertWhoseTryAgainRetries()
    {
        var server = Directory.CreateTempSubdirectory().FullName;
        using (var session = new Session(server))
        {
            Assert.Contains("text titleLabel: There was an issue downloading level content", session.Show());
            session.Do("click cancelButton");
            Assert.Contains("state: LoadingZones", session.Show());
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
            PlayerPrefs.SetString("ZonesSyncTimeKey", (TimeManager.SecondsSinceEpoch() - 19 * 3600).ToString(CultureInfo.InvariantCulture));
            Parse.ParseClient.DataFolder = Directory.CreateTempSubdirectory().FullName;
            session.Restart();
            Assert.Contains("state: LoadingZones", session.Show());
        }
    }
}
