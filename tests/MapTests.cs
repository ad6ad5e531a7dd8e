using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using Xunit;

namespace DayZED2.Tests
{
    // A map, by default 400x300 with its top half black and bottom half white, in a 400x300 window,
    // with the markers of the test files.
    class TestMap : DayZEDMap
    {
        readonly StringWriter output = new StringWriter();

        public TestMap(int imageWidth = 400, int imageHeight = 300) : base(400, 300, "Test", NewImage(imageWidth, imageHeight))
        {
            Form1.LoadGroupPos(Form1Tests.Data("mapgrouppos.xml"));
            Form1.LoadPlayerSpawnPoints(Form1Tests.Data("cfgplayerspawnpoints.xml"));
            OnLoad(EventArgs.Empty);
            // The first frame sets the viewport that the mouse and the pan limits rest on.
            OnRenderFrame(new FrameEventArgs());
            Console.SetOut(output);
        }

        static Bitmap NewImage(int width, int height)
        {
            Bitmap image = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(Brushes.Black, 0, 0, 400, 150);
            }
            return image;
        }

        public void Click(MouseButton button, int x, int y) => OnMouseDown(new MouseButtonEventArgs(x, y, button, true));
        public void Wheel(int delta) => OnMouseWheel(new MouseWheelEventArgs(200, 150, 0, delta));
        public void Drag(int x, int y)
        {
            Click(MouseButton.Right, 200, 150);
            OnMouseMove(new MouseMoveEventArgs(x, y, x - 200, y - 150));
        }
        public PointF Nearest(PointF origin, params PointF[] points) => GetNearestElement(origin, points.ToList());

        // The last value that the window printed after the given text.
        public string Printed(string text) => Regex.Matches(output.ToString(), Regex.Escape(text) + "(.*)").Cast<Match>().Last().Groups[1].Value.Trim();

        public Color Pixel(int x, int y)
        {
            // A new frame shows the state after the last mouse event.
            OnRenderFrame(new FrameEventArgs());
            // Mesa keeps the back buffer as drawn after the swap.
            GL.ReadBuffer(ReadBufferMode.Back);
            byte[] rgb = new byte[3];
            GL.ReadPixels(x, y, 1, 1, OpenTK.Graphics.OpenGL.PixelFormat.Rgb, PixelType.UnsignedByte, rgb);
            return Color.FromArgb(rgb[0], rgb[1], rgb[2]);
        }
    }

    public class MapTests
    {
        [Fact]
        public void AFrameShowsTheImageUprightAndEachMarkerInItsColour()
        {
            using (TestMap map = new TestMap())
            {
                map.Click(MouseButton.Left, 313, 300 - 87);
                Assert.Equal(Color.FromArgb(255, 255, 255), map.Pixel(200, 20));
                Assert.Equal(Color.FromArgb(0, 0, 0), map.Pixel(200, 280));
                Assert.Equal(Color.FromArgb(255, 0, 0), map.Pixel(50, 60));
                Assert.Equal(Color.FromArgb(0, 128, 0), map.Pixel(297, 78));
                Assert.Equal(Color.FromArgb(0, 0, 255), map.Pixel(313, 87));
            }
        }

        [Fact]
        public void ALeftClickSelectsTheNearestGroupPosition()
        {
            using (TestMap map = new TestMap())
            {
                map.Click(MouseButton.Left, 299, 300 - 81);
                Assert.Equal("{X=300, Y=80.25}", map.Printed("Nearest Point is:"));
                Assert.Equal(new PointF(0, 0), map.Nearest(new PointF(5, 0), new PointF(0, 0), new PointF(10, 0)));
                string empty = Path.GetTempFileName();
                File.WriteAllText(empty, "<map />");
                Form1.LoadGroupPos(empty);
                // With no group positions loaded, a left click keeps the selection and throws nothing.
                map.Click(MouseButton.Left, 10, 10);
            }
            // A square map is shown in a centred 300x300 viewport with a 50-pixel band at each side,
            // and panned up to its right edge.
            using (TestMap map = new TestMap(600, 600))
            {
                map.Click(MouseButton.Left, 50, 299);
                Assert.Equal("{X=0, Y=1}", map.Printed("Origin Point is:"));
                map.Drag(-5000, -5000);
                map.Click(MouseButton.Left, 349, 299);
                Assert.Equal("{X=599, Y=1}", map.Printed("Origin Point is:"));
            }
        }

        [Fact]
        public void ZoomAndPanStayWithinTheirLimits()
        {
            using (TestMap map = new TestMap())
            {
                for (int i = 0; i < 40; i++) map.Wheel(1);
                Assert.Equal("20", map.Printed("New Zoomfactor:"));
                for (int i = 0; i < 80; i++) map.Wheel(-1);
                Assert.Equal("0.05", map.Printed("New Zoomfactor:"));
                map.Click(MouseButton.Middle, 200, 150);
                for (int i = 0; i < 8; i++) map.Wheel(1);
                // Dragged far beyond the map's bottom-right corner, the window's corner stays on it.
                map.Drag(-5000, -5000);
                map.Click(MouseButton.Left, 399, 299);
                Assert.Equal("{X=399, Y=0}", map.Printed("Origin Point is:"));
                map.Drag(5000, 5000);
                map.Click(MouseButton.Left, 0, 0);
                Assert.Equal("{X=0, Y=300}", map.Printed("Origin Point is:"));
                map.Drag(-5000, 5000);
                map.Click(MouseButton.Middle, 200, 150);
                map.Click(MouseButton.Left, 0, 299);
                Assert.Equal("{X=0, Y=1}", map.Printed("Origin Point is:"));
            }
        }

        [Fact]
        public void ClosingTheWindowTellsForm1()
        {
            using (TestMap map = new TestMap())
            {
                Form1.SetShowingMap(true);
                map.Close();
                // The close request comes back through the X server as an event.
                for (int i = 0; i < 50 && Form1.ShowingMap; i++) { System.Threading.Thread.Sleep(20); map.ProcessEvents(); }
                Assert.False(Form1.ShowingMap);
            }
        }
    }
}
