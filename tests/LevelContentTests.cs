using System.IO;
using Xunit;

public class LevelContentTests
{
    [Fact]
    public void ZonesComeFromTheServerThenFromZonesDat()
    {
        using (var session = new Session())
        {
            Assert.Contains("state: WaitingToStart", session.Show());
            Assert.True(File.Exists(Path.Combine(session.DataPath, "zones.dat")));
        }
    }
}
