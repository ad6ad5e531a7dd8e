/*
 * Loads a group-position XML file, a player-spawn-point XML file and a map image into static
 * fields, and opens the map in its own window. Each button passes a loader to LoadFile, which asks
 * for a path, reports any exception in a message box and refreshes the status label. Each loader
 * assigns its field only after parsing has finished, so a file that fails leaves what was loaded
 * before. The static getters and ShowingMap let other code read the lists and the window state.
 * Showing the map needs an image and at least one group position.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DayZED2
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static, so the lists and the image outlive any one form and can be read from the map's
        /// thread through the getters.
        /// </summary>
        private static List<PointF> groupPos = new List<PointF>();
        private static List<Point> playerSpawnPoints = new List<Point>();
        private static Bitmap mapImage;

        /// <summary>
        /// True while the map window is open; the map sets it back to false when it closes.
        /// </summary>
        public static bool ShowingMap { get; private set; }

        public Form1()
        {
            InitializeComponent();
            UpdateStatus();
        }

        public static List<PointF> getGroupPos()
        {
            return groupPos;
        }

        public static List<Point> getPlayerSpawnPoints()
        {
            return playerSpawnPoints;
        }

        public static void SetShowingMap(bool showingMap)
        {
            ShowingMap = showingMap;
        }

        /// <summary>
        /// Each &lt;group name="…" pos="x y z"/&gt; becomes (x, z): the map is one pixel per metre and
        /// its Y grows north, as the game's z does.
        /// </summary>
        public static void LoadGroupPos(string path)
        {
            // ToList builds the whole list before the field is replaced, so any of these leaves
            // the old list in place: a failed root check, a missing pos attribute (the null string
            // throws on Split), or a pos with fewer than three parts.
            groupPos = LoadXml(path, "map").Descendants("group").Select(group =>
            {
                string[] pos = ((string)group.Attribute("pos")).Split(' ');
                return new PointF(ParseFloat(pos[0]), ParseFloat(pos[2]));
            }).ToList();
        }

        public static void LoadPlayerSpawnPoints(string path)
        {
            // The cast truncates toward zero, so x="50.9" gives 50 and x="-0.5" gives 0.
            playerSpawnPoints = LoadXml(path, "playerspawnpoints").Descendants("pos")
                .Select(pos => new Point((int)ParseFloat((string)pos.Attribute("x")), (int)ParseFloat((string)pos.Attribute("z"))))
                .ToList();
        }

        public static void LoadMapImage(string path)
        {
            // If the file is not a readable image, the constructor throws and the previous image
            // stays.
            mapImage = new Bitmap(path);
        }

        private static XElement LoadXml(string path, string rootName)
        {
            XElement root = XDocument.Load(path).Root;
            // The string converts to an XName with no namespace, so a root such as <group>, or a
            // <map> in a namespace, is rejected.
            if (root.Name != rootName)
                throw new FormatException($"Die Datei hat das Wurzelelement <{root.Name}>, erwartet wird <{rootName}>.");
            return root;
        }

        // The mission files always write a decimal point, whatever the system's language.
        private static float ParseFloat(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private void LoadFile(string filter, Action<string> load)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = filter })
            {
                // A cancelled dialog returns before UpdateStatus, while a failed load still
                // reaches it.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                try
                {
                    load(dialog.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Die Datei konnte nicht geladen werden:\n" + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            labelStatus.Text = $"Gruppenpositionen: {groupPos.Count}, Spawnpunkte: {playerSpawnPoints.Count}, Karte: "
                + (mapImage == null ? "nicht geladen" : mapImage.Width + " x " + mapImage.Height);
        }

        private void buttonLoadGroupPos_Click(object sender, EventArgs e)
        {
            LoadFile("mapgrouppos.xml|*.xml", LoadGroupPos);
        }

        private void buttonLoadSpawnPoints_Click(object sender, EventArgs e)
        {
            LoadFile("cfgplayerspawnpoints.xml|*.xml", LoadPlayerSpawnPoints);
        }

        private void buttonLoadMap_Click(object sender, EventArgs e)
        {
            LoadFile("Bilder|*.png;*.jpg;*.jpeg;*.bmp;*.tif;*.tiff|Alle Dateien|*.*", LoadMapImage);
        }

        private void buttonShowMap_Click(object sender, EventArgs e)
        {
            if (mapImage == null || groupPos.Count == 0)
            {
                MessageBox.Show("Bitte zuerst eine mapgrouppos.xml mit Gruppenpositionen und ein Kartenbild laden.", "Karte", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A click while the window is open does nothing, so only one map runs at a time.
            if (ShowingMap)
                return;
            SetShowingMap(true);
            // GameWindow.Run blocks its thread, so the map runs on its own and the form stays usable.
            Bitmap image = mapImage;
            new Thread(() =>
            {
                using (DayZEDMap map = new DayZEDMap(800, 600, "DayZED Karte", image))
                    map.Run();
            }).Start();
        }
    }
}
