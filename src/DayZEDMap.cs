/*
 * Shows a bitmap map in an OpenTK window and lets the user pan, zoom and pick points on it. OnLoad
 * takes spawn points and group positions from Form1 and uploads the image as a texture. Each
 * OnRenderFrame letterboxes the viewport to the image's aspect ratio and builds an orthographic
 * projection from the shared viewportX, viewportY and zoomFactor. It then draws the textured quad
 * and red, green and blue point markers in map-pixel coordinates. Mouse handlers change that pan
 * and zoom state and re-clamp it through FixViewportLimits, and a left click stores the group
 * position nearest the clicked map point for the blue marker; displayWidth and displayHeight are
 * set only while a frame renders, so the mouse mapping and the limits use the last frame's values.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.Eventing.Reader;

using System.Drawing.Imaging; //BitmapData

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using OpenTK.Input;
using OpenTK.Audio;
using SixLabors.ImageSharp.PixelFormats;


namespace DayZED2
{
    class DayZEDMap : GameWindow
    {
        int textureId;
        Bitmap bitmap;
        Bitmap _image;        
        /// <summary>
        /// Set between a right button press and its release; while it is set, mouse moves pan the
        /// map.
        /// </summary>
        private bool rightMouseButtonDown = false;

        /// <summary>
        /// Window position of the previous drag event, so each move pans by the distance since the
        /// last one.
        /// </summary>
        private Point lastMousePos;
        /// <summary>
        /// Pan offset in display pixels; the projection divides it by zoomFactor, so viewportX =
        /// -200 at zoom 2 starts the view at map x 100.
        /// </summary>
        private float viewportX = 0;
        private float viewportY = 0;
        /// <summary>
        /// Display pixels per map pixel, held between 0.05 and 20 by OnMouseWheel.
        /// </summary>
        private float zoomFactor = 1.0f;
        private List<PointF> allGroupPos = new List<PointF>();
        private List<Point> allPlayerSpawnpoints = new List<Point>();
        /// <summary>
        /// Selected group position drawn in blue; it starts at the map origin, so a blue dot shows
        /// at (0, 0) until the first left click.
        /// </summary>
        private PointF nearestPoint = new PointF(0.0f, 0.0f);
        // The size of the letterboxed viewport of the last frame, in window pixels.
        private int displayWidth, displayHeight;
        /// <summary>
        /// The bitmap is only stored here; it is uploaded as a texture in OnLoad.
        /// </summary>
        public DayZEDMap(int width, int height, string title, Bitmap image)
            : base(width, height, GraphicsMode.Default, title)
        {
            _image = image;
        }

        private int vao, vbo, ebo;
        private int vertexCount;
        private float imageAspect;
        protected override void OnLoad(EventArgs e)
        {
            // Marker lists are taken from Form1 when the window loads; the draw methods render
            // whatever these fields hold.
            allGroupPos = Form1.getGroupPos();
            allPlayerSpawnpoints = Form1.getPlayerSpawnPoints();
            base.OnLoad(e);

            GL.ClearColor(Color.Black);

            // Each vertex holds five floats, x, y, z then u, v, for a quad covering the image in
            // map pixels; the two triangles in indices cover it.
            float[] vertices = {
    0.0f,           0.0f,           0.0f,   0.0f, 0.0f,
    _image.Width,   0.0f,           0.0f,   1.0f, 0.0f,
    _image.Width, _image.Height,    0.0f,   1.0f, 1.0f,
    0.0f,         _image.Height,    0.0f,   0.0f, 1.0f
    };

            int[] indices = { 0, 1, 2, 2, 3, 0 };

            GL.GenVertexArrays(1, out vao);
            GL.BindVertexArray(vao);

            GL.GenBuffers(1, out vbo);
            GL.BindBuffer(BufferTarget.ArrayBuffer, vbo);
            GL.BufferData(BufferTarget.ArrayBuffer, vertices.Length * sizeof(float), vertices, BufferUsageHint.StaticDraw);

            GL.GenBuffers(1, out ebo);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, ebo);
            GL.BufferData(BufferTarget.ElementArrayBuffer, indices.Length * sizeof(int), indices, BufferUsageHint.StaticDraw);


            GL.EnableVertexAttribArray(0);
            // Attribute 0 is the position, three floats at offset 0 with a 20-byte stride;
            // attribute 1 is the texture coordinate, two floats starting 12 bytes in.
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 5 * sizeof(float), 0);

            GL.EnableVertexAttribArray(1);
            GL.VertexAttribPointer(1, 2, VertexAttribPointerType.Float, false, 5 * sizeof(float), 3 * sizeof(float));

            // Four vertices, since each takes five floats.
            vertexCount = vertices.Length / 5;

            // Width over height, so a 2000x1000 image gives 2.0; OnRenderFrame letterboxes the
            // viewport with it.
            imageAspect = (float)this._image.Width / (float)this._image.Height;

            LoadTexture();
        }

        private void LoadTexture()
        {
            Console.WriteLine("LoadingTexture...");
            Console.WriteLine("ImageSize: " + this._image.Width + " x " + this._image.Height);
            // The texture id stays in textureId and is bound again on every frame.
            GL.GenTextures(1, out textureId);
            GL.BindTexture(TextureTarget.Texture2D, textureId);

            BitmapData bitmapData = this._image.LockBits(
            new Rectangle(0, 0, this._image.Width, this._image.Height),
            ImageLockMode.ReadOnly,
            System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // LockBits converts to 32-bit ARGB here (BGRA bytes in memory), so the buffer layout
            // matches PixelFormat.Bgra with UnsignedByte whatever the source format was.
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgb, bitmapData.Width, bitmapData.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, bitmapData.Scan0);
            // TexImage2D has copied the pixels by now, so the bitmap can be unlocked.
            this._image.UnlockBits(bitmapData);

            // Nearest filtering keeps map pixels sharp when zoomed in, and as the min filter it
            // means the texture needs no mipmap levels to be usable.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)All.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)All.Nearest);

            // Errors are only logged; loading goes on either way.
            var error = GL.GetError();
            if (error != ErrorCode.NoError)
            {
                Console.WriteLine($"OpenGL Error (Texture Loading): {error}");
            }

            GL.Enable(EnableCap.Texture2D);
        }
        protected override void OnRenderFrame(FrameEventArgs e)
        {
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            GL.BindTexture(TextureTarget.Texture2D, textureId);


            // Fit to width first and, if that is too tall, fit to height instead. For example, a
            // 1000x1000 image in an 800x600 window gives 800x800, too tall, so 600x600 with a
            // 100-pixel band left and right.
            displayWidth = this.Width;
            displayHeight = (int)(this.Width / imageAspect);

            if (displayHeight > this.Height)
            {
                displayWidth = (int)(this.Height * imageAspect);
                displayHeight = this.Height;
            }

            int offsetX = (this.Width - displayWidth) / 2;
            int offsetY = (this.Height - displayHeight) / 2;

            // The viewport is letterboxed to the image's aspect ratio and centred. For example, a
            // 2000x1000 image in an 800x600 window gives 800x400 with a 100-pixel band above and
            // below. The mouse mapping and the pan limits use displayWidth/displayHeight.
            GL.Viewport(offsetX, offsetY, displayWidth, displayHeight);

            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();

            // The ortho box spans displayWidth / zoom map pixels, starting at -viewportX / zoom.
            // For example, viewportX = -200, zoom 2 and displayWidth 800 give left 100 and right
            // 500, so 400 map pixels fill 800 display pixels.
            float zoomLevel = this.zoomFactor;
            float left = -this.viewportX / zoomLevel;
            float right = left + displayWidth / zoomLevel;
            float bottom = -this.viewportY / zoomLevel;
            float top = bottom + displayHeight / zoomLevel;

            GL.Ortho(left, right, bottom, top, -1, 1);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();

            GL.Enable(EnableCap.Texture2D);
            GL.Begin(PrimitiveType.Quads);
            // Texture t runs against y: bitmap rows start at the top but GL's y grows upward, so
            // the bitmap's last row lands at y = 0, the image shows upright and map y counts from
            // its bottom edge.
            GL.TexCoord2(0.0f, 1.0f); GL.Vertex2(0, 0);
            GL.TexCoord2(1.0f, 1.0f); GL.Vertex2(_image.Width, 0);
            GL.TexCoord2(1.0f, 0.0f); GL.Vertex2(_image.Width, _image.Height);
            GL.TexCoord2(0.0f, 0.0f); GL.Vertex2(0, _image.Height);

            GL.End();
            GL.Disable(EnableCap.Texture2D);
            // Markers are drawn after the map quad so they land on top of it, untextured so they
            // keep their own colours. They share the projection, so they are in map-pixel coordinates.
            drawPlayerSpawnpoints();

            drawGroupPos();
            drawNearestPoint();
            SwapBuffers();
        }
        /// <summary>
        /// Drawn last, so the blue selection sits on top of a green marker at the same place.
        /// Colour and size go back to white and 1 because the default texture mode multiplies the
        /// map's texels by the current colour, and a leftover colour would tint the next frame's
        /// map.
        /// </summary>
        protected void drawNearestPoint() {
            GL.Color3(System.Drawing.Color.Blue);
            GL.PointSize(10.0f);
            GL.Begin(PrimitiveType.Points);
            GL.Vertex2(nearestPoint.X, nearestPoint.Y);
            GL.End();
            GL.Color3(System.Drawing.Color.White);
            GL.PointSize(1.0f);
        }
        /// <summary>
        /// Each spawn point is its own one-vertex batch of 10-pixel points in map pixels, in the
        /// same red, white and size order as the other markers.
        /// </summary>
        protected void drawPlayerSpawnpoints()
        {
            GL.Color3(System.Drawing.Color.Red.R / 255.0f, System.Drawing.Color.Red.G / 255.0f, System.Drawing.Color.Red.B / 255.0f);
            GL.PointSize(10.0f);
            foreach (Point mappingLocation in allPlayerSpawnpoints)
            {
                GL.Begin(PrimitiveType.Points);
                GL.Vertex2(mappingLocation.X, mappingLocation.Y);
                GL.End();
            }
            GL.Color3(System.Drawing.Color.White);
            GL.PointSize(1.0f);
        }

        protected void drawGroupPos()
        {
            
           GL.Color3(System.Drawing.Color.Green);
            GL.PointSize(10.0f);
            // Green points come from allGroupPos, the list that GetSelection searches in
            // Form1.getGroupPos().
            if (allGroupPos.Any())
            {

                foreach (PointF mappingLocation in allGroupPos)
                {

                    GL.Begin(PrimitiveType.Points);
                    GL.Vertex2(mappingLocation.X, mappingLocation.Y);
                    GL.End();
                }
            }

            GL.Color3(System.Drawing.Color.White);
            GL.PointSize(1.0f);

        }

        protected override void OnUpdateFrame(FrameEventArgs e)
        {
            base.OnUpdateFrame(e);
        }
        /// <summary>
        /// Right press starts a drag, middle press resets zoom and left press selects; the logged Y
        /// is flipped to GL's upward direction.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e) {
            base.OnMouseDown(e);
            Console.WriteLine($"Mauskoordinaten im Bild: {e.X}, {Height - e.Y}");
            if (e.Button == MouseButton.Right)
            {
                rightMouseButtonDown = true;
                lastMousePos = new Point(e.X, e.Y);
            }
            if (e.Button == MouseButton.Middle)
            {
                // This resets zoom; the pan offset is kept but re-clamped to the new limits.
                this.zoomFactor = 1.0f;
                FixViewportLimits();
            }
            if (e.Button == MouseButton.Left) {
                // GetMouseMapCoordinates flips Y itself, so the raw window position is passed.
                GetSelection(GetMouseMapCoordinates(new Point(e.X, e.Y)));
            }
        }
        /// <summary>
        /// The clicked map point comes as whole map pixels, since GetMouseMapCoordinates returns a
        /// Point, and is converted to PointF for the search.
        /// </summary>
        protected void GetSelection(PointF mousePosition) {
            PointF nextChosenGroupPosition = new PointF();
            Console.WriteLine("Origin Point is: " + mousePosition);
            // With no group positions loaded, the selection stays as it is.
            if (!Form1.getGroupPos().Any()) return;
            nextChosenGroupPosition = GetNearestElement(mousePosition, Form1.getGroupPos());
            this.nearestPoint = nextChosenGroupPosition;
            Console.WriteLine("Nearest Point is: " + nextChosenGroupPosition);
        }
        /// <summary>
        /// Linear scan that keeps the closest point so far; the comparison is strict, so on a tie
        /// the earlier point wins. For example, from (0, 0) over (3, 4), (1, 1), (-1, 1) the
        /// distances are 5, 1.41 and 1.41, so (1, 1) is returned.
        /// </summary>
        protected PointF GetNearestElement(PointF origin, List<PointF> points)
        {
            if (points.Count == 0)
                throw new ArgumentException("Die Liste der Punkte darf nicht leer sein.", nameof(points));

            PointF nearestPoint = points[0];
            float shortestDistance = Distance(origin, nearestPoint);

            foreach (PointF point in points)
            {
                float currentDistance = Distance(origin, point);
                if (currentDistance < shortestDistance)
                {
                    nearestPoint = point;
                    shortestDistance = currentDistance;
                }
            }

            return nearestPoint;
        }
        /// <summary>
        /// Euclidean distance, so (0, 0) to (3, 4) gives 5.
        /// </summary>
        private float Distance(PointF point1, PointF point2)
        {
            float dx = point1.X - point2.X;
            float dy = point1.Y - point2.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }
        /// <summary>
        /// Only a right release ends the drag; other buttons hold no state here.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);

            if (e.Button == MouseButton.Right)
            {
                rightMouseButtonDown = false;
            }
        }

        /// <summary>
        /// OnRenderFrame sets the viewport and projection again on every frame, so these settings
        /// only hold until the next frame is drawn.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            GL.Viewport(0, 0, Width, Height);
            float aspect = (float)Width / (float)Height;

            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadIdentity();

            GL.Ortho(-aspect, aspect, -1, 1, -1, 1);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadIdentity();
        }
        protected override void OnMouseMove(MouseMoveEventArgs e)
        {
            base.OnMouseMove(e);

            if (rightMouseButtonDown)
            {
                // Window Y grows downward while the pan uses GL's upward Y, so Y is subtracted.
                // Dragging 10 pixels right and 10 down raises viewportX by 10 and lowers viewportY
                // by 10, and the map follows the cursor.
                int deltaX = e.X - lastMousePos.X;
                int deltaY = e.Y - lastMousePos.Y;


                viewportX += deltaX;
                viewportY -= deltaY;


                FixViewportLimits();

                lastMousePos = new Point(e.X, e.Y);
            }
            Point mouseMapPos = GetMouseMapCoordinates(new Point(e.X, e.Y));
        }

        /// <summary>
        /// Pan is kept within [-(image size * zoom - viewport size), 0] on each axis. For example, a
        /// 2000-pixel-wide image at zoom 1 in an 800-pixel-wide viewport allows viewportX from -1200 to 0.
        /// </summary>
        protected  void FixViewportLimits()
        {
            // When the scaled image is smaller than the display, the limit goes negative, the
            // later checks win and the offset becomes the positive gap. For example, a 2000-pixel
            // image at zoom 0.2 in an 800-pixel viewport gives a limit of -400, so viewportX ends
            // at 400 and the image sits against the right edge.
            float maxMoveLimitX = (_image.Width * this.zoomFactor) - displayWidth;
            float maxMoveLimitY = (_image.Height * this.zoomFactor) - displayHeight;
            if (viewportX > 0) viewportX = 0;
            if (viewportY > 0) viewportY = 0;
            if (viewportX < -maxMoveLimitX) viewportX = -maxMoveLimitX;
            if (viewportY < -maxMoveLimitY) viewportY = -maxMoveLimitY;
        }
        /// <summary>
        /// Any negative delta zooms out by 10% and any positive one zooms in by 10%, whatever its
        /// size; a zero delta leaves the zoom as it is, and the adjustment below then comes out 0.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            Point mouseMapPosBeforeZoom = GetMouseMapCoordinates(new Point(e.X, Height - e.Y));
            float oldZoom = zoomFactor;
            if (e.Delta < 0)
            {
                zoomFactor *= 0.9f;
            }
            else if (e.Delta > 0)
            {
                zoomFactor *= 1.1f;
            }
            // Clamped after scaling, so once at 0.05 or 20, further steps in that direction have
            // no effect.
            if (zoomFactor < 0.05f) zoomFactor = 0.05f;
            if (zoomFactor > 20.0f) zoomFactor = 20.0f;

            float cursorX = e.X;
            float cursorY = Height - e.Y;


            // The shift is the cursor's distance from the window centre times the change in
            // 1/zoom, negated. For example, cursorX 600 in an 800-wide window, zooming from 1 to
            // 1.1, gives 200 * (1 - 0.909) = 18.2, so viewportX drops by about 18.2.
            float adjustmentX = (float)((cursorX - (Width / 2)) * (1.0f / oldZoom - 1.0f / zoomFactor)) * -1;
            float adjustmentY = (float)((cursorY - (Height / 2)) * (1.0f / oldZoom - 1.0f / zoomFactor)) * -1;


            viewportX += adjustmentX;
            viewportY += adjustmentY;

            FixViewportLimits();

            Point mouseMapPosAfterZoom = GetMouseMapCoordinates(new Point(e.X, Height - e.Y));


            float beforeTransformX = (mouseMapPosBeforeZoom.X - mouseMapPosBeforeZoom.Y) * zoomFactor;
            float afterTransformX = (mouseMapPosAfterZoom.X - mouseMapPosAfterZoom.Y) * zoomFactor;

            ClampViewportToWindow();
            Console.WriteLine("New Zoomfactor: " + zoomFactor);
        }
        private void ClampViewportToWindow()
        {
        }
        /// <summary>
        /// Screen Y is flipped to GL's bottom-up Y, then the letterbox band and the pan are removed
        /// and the result divided by zoom. For example, x = 100 with no band, viewportX = -200 and
        /// zoom 2 give mapX = 150. Points outside the window return (-1, -1).
        /// </summary>
        private Point GetMouseMapCoordinates(Point screenPoint)
        {
            // Upper bounds are strict, so x = Width already counts as outside.
            if (screenPoint.X >= 0 && screenPoint.X < Width && screenPoint.Y >= 0 && screenPoint.Y < Height)
            {
                // The letterbox band is halved with integer division, as in OnRenderFrame, and the
                // casts truncate toward zero, so x = 101 with viewportX = -200 at zoom 2 gives
                // 150.5 and then 150.
                int mapX = (int)((screenPoint.X - (Width - displayWidth) / 2 - viewportX) / zoomFactor);
                int mapY = (int)((this.Height - screenPoint.Y - (Height - displayHeight) / 2 - viewportY) / zoomFactor);

                return new Point(mapX, mapY);
            }
            return new Point(-1, -1);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Runs after the base handling; CleanupResources passes false to Form1.SetShowingMap.
            CleanupResources();
        }
        private void CleanupResources()
        {
            Form1.SetShowingMap(false);
        }
    }
}
