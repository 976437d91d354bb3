// Stand-in for a compact camera attached over USB, a device that cannot be had here.
// MARS_CAMERA_COUNT cameras are attached (default 1, 0 = none); each shows the picture in
// MARS_CAMERA_SCENE (a plain grey scene without it). A file named "shoot" that appears beside the
// scene picture presses the camera's shoot button.
namespace Stubs.Camera
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Threading;

    public class SimulatedCamera
    {
        public const int MaxZoom = 10;

        static readonly List<SimulatedCamera> cameras = new List<SimulatedCamera>();

        readonly Dictionary<string, string> parameters = new Dictionary<string, string>();
        readonly object sync = new object();
        Bitmap scene;
        volatile Thread thread;
        volatile bool paused;

        SimulatedCamera(int number)
        {
            this.Number = number;
            this.BatteryPercent = 100;
        }

        /// <summary>
        /// The cameras attached now.
        /// </summary>
        public static IList<SimulatedCamera> Attached
        {
            get
            {
                int count;
                if (!int.TryParse(Environment.GetEnvironmentVariable("MARS_CAMERA_COUNT"), out count))
                    count = 1;

                lock (cameras)
                {
                    while (cameras.Count < count)
                        cameras.Add(new SimulatedCamera(cameras.Count + 1));
                    return cameras.Take(Math.Max(count, 0)).ToList();
                }
            }
        }

        public int Number { get; private set; }
        public string Id { get { return "SIM" + this.Number; } }
        public string Name { get { return "Simulated camera " + this.Number; } }
        public string Model { get { return "Simulated compact camera"; } }
        public bool IsAttached { get { return Attached.Contains(this); } }
        public bool IsStreaming { get { return this.thread != null; } }
        public int BatteryPercent { get; private set; }

        public event EventHandler<Bitmap> Frame = (s, e) => { };
        public event EventHandler ShootButtonPressed = (s, e) => { };
        public event EventHandler<string> ParameterChanged = (s, e) => { };

        /// <summary>
        /// Raised from the streaming thread when the camera is no longer attached.
        /// </summary>
        public event EventHandler Lost = (s, e) => { };

        static string ScenePath
        {
            get { return Environment.GetEnvironmentVariable("MARS_CAMERA_SCENE"); }
        }

        public void Open()
        {
            if (!this.IsAttached)
                throw new IOException(this.Name + " is not attached");

            lock (this.sync)
            {
                if (this.scene != null)
                    return;
                var path = ScenePath;
                if (!string.IsNullOrEmpty(path))
                {
                    using (var file = Image.FromFile(path))
                        this.scene = new Bitmap(file);
                    return;
                }
                this.scene = new Bitmap(640, 480);
                using (var g = Graphics.FromImage(this.scene))
                {
                    g.Clear(Color.FromArgb(128, 128, 128));
                    g.FillEllipse(Brushes.DarkGray, 240, 120, 160, 220);
                }
            }
        }

        /// <summary>
        /// Streams frames that fit in frameSize, about 12 a second, until Stop.
        /// </summary>
        public void StartStreaming(Size frameSize)
        {
            this.Open();
            this.thread = new Thread(() => this.Stream(frameSize)) { IsBackground = true, Name = this.Name };
            this.thread.Start();
        }

        public void Pause(bool pause)
        {
            this.paused = pause;
        }

        /// <summary>
        /// The streaming thread ends after the frame it may be sending now.
        /// </summary>
        public void Stop()
        {
            this.thread = null;
        }

        void Stream(Size frameSize)
        {
            var current = Thread.CurrentThread;
            while (this.thread == current)
            {
                if (!this.IsAttached)
                {
                    this.thread = null;
                    this.Lost(this, EventArgs.Empty);
                    return;
                }

                var shootFile = string.IsNullOrEmpty(ScenePath) ? null : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(ScenePath)), "shoot");
                if (shootFile != null && File.Exists(shootFile))
                {
                    File.Delete(shootFile);
                    this.ShootButtonPressed(this, EventArgs.Empty);
                }

                if (!this.paused)
                {
                    var size = this.SceneSize;
                    double fit = Math.Min((double)frameSize.Width / size.Width, (double)frameSize.Height / size.Height);
                    this.Frame(this, this.Render(new Size((int)(size.Width * fit), (int)(size.Height * fit))));
                }

                Thread.Sleep(80);
            }
        }

        Size SceneSize
        {
            get { lock (this.sync) return this.scene.Size; }
        }

        /// <summary>
        /// The scene at the given size; the zoom crops its centre.
        /// </summary>
        Bitmap Render(Size size)
        {
            int zoom;
            int.TryParse(this.GetParam("Zoom_id"), out zoom);
            var result = new Bitmap(size.Width, size.Height);
            lock (this.sync)
            using (var g = Graphics.FromImage(result))
            {
                double factor = 1 + Math.Max(0, Math.Min(zoom, MaxZoom)) * 0.2;
                var w = this.scene.Width / factor;
                var h = this.scene.Height / factor;
                var source = new RectangleF((float)((this.scene.Width - w) / 2), (float)((this.scene.Height - h) / 2), (float)w, (float)h);
                g.InterpolationMode = InterpolationMode.HighQualityBilinear;
                g.DrawImage(this.scene, new Rectangle(Point.Empty, size), source, GraphicsUnit.Pixel);
            }
            return result;
        }

        /// <summary>
        /// Takes a picture at the scene's full size and returns the JPEG file it was written to.
        /// </summary>
        public string Shoot()
        {
            this.Open();
            var file = Path.Combine(Path.GetTempPath(), "sim_" + Guid.NewGuid().ToString("N") + ".jpg");
            using (var picture = this.Render(this.SceneSize))
                picture.Save(file, ImageFormat.Jpeg);
            this.BatteryPercent = Math.Max(0, this.BatteryPercent - 1);
            return file;
        }

        /// <summary>
        /// Refocuses and meters anew: the simulated lens takes a moment.
        /// </summary>
        public void RefocusAeAf()
        {
            Thread.Sleep(300);
        }

        public void SetParam(string name, string value)
        {
            lock (this.parameters)
                this.parameters[name] = value;
            this.ParameterChanged(this, name);
        }

        public string GetParam(string name)
        {
            string value;
            lock (this.parameters)
                return this.parameters.TryGetValue(name, out value) ? value : null;
        }
    }
}
