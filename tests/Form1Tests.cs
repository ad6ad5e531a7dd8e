/*
 * Checks the XML loaders against fixture files in a data folder next to the test assembly. The
 * tests cover axis order, parsing that does not depend on the thread's culture, and rejection of
 * wrong files without losing data already loaded. The loaded lists are static, so each test loads
 * its own fixtures first.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace DayZED2.Tests
{
    public class Form1Tests
    {
        public static string Data(string name)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(Form1Tests).Assembly.Location), "data", name);
        }

        [Fact]
        public void GroupPositionsLoadAsXzInFileOrderOnAGermanSystem()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // German formatting uses a comma as the decimal separator, so this shows that "120.5"
            // is still read with a point. The culture is restored before the assert.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Form1.LoadGroupPos(Data("mapgrouppos.xml"));
            Thread.CurrentThread.CurrentCulture = culture;
            Assert.Equal(new[] { new PointF(120.5f, 340.75f), new PointF(300f, 80.25f), new PointF(310.9f, 85.5f) }, Form1.getGroupPos());
        }

        [Fact]
        public void PlayerSpawnPointsLoadAsXz()
        {
            Form1.LoadPlayerSpawnPoints(Data("cfgplayerspawnpoints.xml"));
            Assert.Equal(new[] { new Point(50, 60), new Point(350, 250) }, Form1.getPlayerSpawnPoints());
        }

        [Fact]
        public void AFileThatIsNotTheExpectedXmlThrowsAndKeepsWhatWasLoaded()
        {
            Form1.LoadGroupPos(Data("mapgrouppos.xml"));
            Form1.LoadPlayerSpawnPoints(Data("cfgplayerspawnpoints.xml"));
            Assert.Throws<FormatException>(() => Form1.LoadGroupPos(Data("cfgplayerspawnpoints.xml")));
            Assert.Throws<FormatException>(() => Form1.LoadPlayerSpawnPoints(Data("mapgrouppos.xml")));
            // The assembly itself is not XML, so loading fails before the root check is reached.
            Assert.ThrowsAny<Exception>(() => Form1.LoadGroupPos(typeof(Form1).Assembly.Location));
            Assert.Equal(3, Form1.getGroupPos().Count);
            Assert.Equal(2, Form1.getPlayerSpawnPoints().Count);
        }
    }
}
