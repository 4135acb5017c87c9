using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>One short test for each job in shared/JOBS.md, as a person plays it.</summary>
public class JobTests
{
    static int Number(string screen, string name)
    {
        return int.Parse(Regex.Match(screen, "text " + Regex.Escape(name) + ": x?(\\d+)").Groups[1].Value);
    }

    [Fact]
    public void LevelContentComesFromTheServerThenFromZonesDat()
    {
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
            Assert.Contains("text gameIncentiveLabel: Golden Crate in 300m", session.Show());
            session.PlayToGameOver();
            session.Do("click gameOverStoreBtn");
            Assert.Contains("state: Store", session.Show());
            Assert.DoesNotContain("storeFreeBtn", session.Show());
        }
    }

    [Fact]
    public void ARoundScrollsSpeedsUpCountsAndChangesBackground()
    {
        var server = Session.Server("{\"BackgroundSpeedIncrease\": 600, \"IncentiveDistance\": 100000}", Session.Zones());
        using (var session = new Session(server))
        {
            Storage.SetHighScoreIfHighest(150);
            session.Do("tap", "wait 2");
            Assert.Equal(ParseManager.BackgroundMaxSpeed(), session.Game.backgroundSpeed);
            var screens = string.Join("\n", Enumerable.Range(0, 240).Select(_ => { session.Do("wait 0.25"); return session.Show(); }));
            Assert.Contains("marker '100 m'", screens);
            Assert.Contains("marker 'Record'", screens);
            Assert.Contains("Subway(Clone)(Subway)", screens);
            Assert.Contains("state: Playing", session.Show());
            Assert.True(Number(session.Show(), "gameDistanceLabel") > 500);
        }
    }
}
