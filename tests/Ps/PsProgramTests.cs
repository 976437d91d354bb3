/*
 * PsProgramFixture starts the Ps program's MainForm and Autofac container on their own STA thread.
 * It sets environment variables for two simulated cameras and a generated scene, then waits until
 * the window shows and the live view has a picture. Tests reach the form only through Ui, which
 * runs code on the UI thread with Control.Invoke, and they poll with WaitFor for effects that
 * arrive later. One fixture serves all tests of a class, so each test puts back the toggles,
 * settings and camera it changes, mostly in finally blocks. Dispose exits the program, joins the
 * thread, disposes the container and deletes settings files the run created.
 */
namespace Mars.Tests.Ps
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;

    using Autofac;

    using Mars.Common;
    using Mars.Common.LangRes;
    using Mars.inPhoto.Core;
    using Mars.inPhoto.Core.Controls;
    using Mars.inPhoto.Core.Processing;
    using Mars.inPhoto.Core.Twain;
    using Mars.inPhoto.Core.UI;
    using Mars.inPhoto.Ps;
    using Mars.inPhoto.Ps.Camera;
    using Mars.Tests.Core;
    using Stubs.Camera;

    using Xunit;

    using CoreResources = Mars.inPhoto.Core.Properties.Resources;
    using CoreSettings = Mars.inPhoto.Core.Properties.Settings;
    using IpmSettings = ImageProcessorModule.Properties.Settings;
    using PsSettings = Mars.inPhoto.Ps.Properties.Settings;

    /// <summary>
    /// The program as Program.Main starts it, on its own UI thread, with two simulated cameras that see face.jpg
    /// on the left of a wider grey scene.
    /// Captures go to the settings scope's folder; the window stays after a capture.
    /// </summary>
    public class PsProgramFixture : CoreSettingsScope
    {
        private readonly Thread ui;
        /// <summary>
        /// Set by the form's Shown handler; the constructor blocks on it.
        /// </summary>
        private readonly ManualResetEvent started = new ManualResetEvent(false);
        /// <summary>
        /// Only the settings files missing before the program starts, so Dispose deletes those and
        /// leaves files that were there before.
        /// </summary>
        private readonly string[] newFiles;

        public MainForm Form { get; private set; }
        public IContainer Container { get; private set; }
        public ApplicationController Controller { get; private set; }

        public PsProgramFixture()
        {
            this.newFiles = new[] { "Core", "Ps" }
                .Select(x => Path.Combine(AppInfo.DataFolder, x + ".settings.xml"))
                .Where(x => !File.Exists(x))
                .ToArray();
            // Set before the program starts. A test later lowers the count while the program runs,
            // to take a camera away.
            Environment.SetEnvironmentVariable("MARS_CAMERA_COUNT", "2");
            var scene = Path.Combine(this.Dir, "scene.png");
            // A 360×240 grey picture with face.jpg drawn into its left 240×240 square.
            using (var picture = new Bitmap(360, 240))
            using (var g = Graphics.FromImage(picture))
            {
                g.Clear(Color.Gray);
                g.DrawImage(Ipm.IpmImageProcessorTests.Face(), 0, 0, 240, 240);
                picture.Save(scene);
            }

            Environment.SetEnvironmentVariable("MARS_CAMERA_SCENE", scene);
            CoreSettings.Default.EnableImageProcessing = true;
            CoreSettings.Default.CloseOnCapture = false;
            CoreSettings.Default.CameraSettingsVisible = false;
            // The form, container and controller are all made on this thread, so it owns them, and
            // Application.Run gives it a message loop.
            this.ui = new Thread(() =>
            {
                this.Form = new MainForm();
                this.Container = Program.BuildContainer(this.Form);
                this.Controller = this.Container.Resolve<ApplicationController>();
                this.Container.Resolve<IMainFormPresenter>().SetMainForm(this.Form);
                this.Form.Shown += (s, e) => this.started.Set();
                Application.Run(this.Form);
            });
            // WinForms needs a single-threaded apartment, and the apartment must be set before
            // Start.
            this.ui.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive if it never leaves
            // Application.Run.
            this.ui.IsBackground = true;
            this.ui.Start();
            Assert.True(this.started.WaitOne(60000), "the main window did not show");
            this.WaitFor(() => this.LiveView.Image != null);
        }

        public MainFormPresenterBase Presenter
        {
            get { return (MainFormPresenterBase)this.Container.Resolve<IMainFormPresenter>(); }
        }

        /// <summary>
        /// The current camera as the UI thread sees it: a camera switch runs there, so it is not seen half done.
        /// </summary>
        public string CameraId
        {
            get { return this.Ui(() => this.Controller.CurrentCameraID); }
        }

        public LiveViewSurface LiveView
        {
            get { return this.Ui(() => this.Form.MainPanel.Controls.OfType<LiveViewSurface>().First()); }
        }

        public T Ui<T>(Func<T> f)
        {
            // Invoke blocks until f has run on the UI thread and returns its result as an object,
            // which is cast back to T.
            return (T)this.Form.Invoke(f);
        }

        public void Click(string text)
        {
            // Ui needs a return value, so the action returns a dummy 0.
            this.Ui(() =>
            {
                this.Item(text).PerformClick();
                return 0;
            });
        }

        /// <summary>
        /// The main menu's item with this text, at any depth; on the UI thread.
        /// </summary>
        public ToolStripMenuItem Item(string text)
        {
            // The list grows while the index walks it, so each item's drop-down children are added
            // and visited in turn: a breadth-first search with top-level items first. First throws
            // if no text matches exactly.
            var items = this.Form.MainMenu.Items.OfType<ToolStripMenuItem>().ToList();
            for (int i = 0; i < items.Count; i++)
            {
                items.AddRange(items[i].DropDownItems.OfType<ToolStripMenuItem>());
            }

            return items.First(x => x.Text == text);
        }

        public static Func<Color, bool> Is(Color colour)
        {
            // Compares ARGB values, because Color equality also compares names, and Color.Green
            // would not equal a pixel read back with the same value.
            return x => x.ToArgb() == colour.ToArgb();
        }

        public static bool Any(Bitmap image, Func<Color, bool> test)
        {
            // Scans in row order, mapping index i to x = i % width and y = i / width. With width
            // 360, i = 725 gives (5, 2). The scan stops at the first match.
            return Enumerable.Range(0, image.Width * image.Height).Any(i => test(image.GetPixel(i % image.Width, i / image.Width)));
        }

        /// <summary>
        /// Whether a pixel of the live view's current picture passes the test.
        /// </summary>
        public bool Shows(Func<Color, bool> test)
        {
            return this.Ui(() => Any((Bitmap)this.LiveView.Image, test));
        }

        public void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            // Checks the condition every 50 ms on the calling thread and fails the test after 30
            // s. Conditions that touch controls must wrap themselves in Ui.
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The settings files the program wrote go unless they were there before.
        /// </summary>
        public override void Dispose()
        {
            // The tray test ends the program itself, so the form may already be disposed.
            if (!this.Form.IsDisposed)
            {
                this.Click(CoreResources.Main_MenuExit);
            }

            // in this process the UI thread does not always leave Application.Run after the window closes
            this.ui.Join(10000);
            // The container is disposed only after the UI thread has had its chance to finish.
            this.Container.Dispose();
            base.Dispose();
            foreach (var file in this.newFiles)
            {
                File.Delete(file);
            }
        }
    }

    /// <summary>
    /// Implements ICaptureDestination so the controller can send a capture straight to the test.
    /// Send copies it into a new Bitmap that the test keeps.
    /// </summary>
    public class PsProgramTests : IClassFixture<PsProgramFixture>, ICaptureDestination
    {
        private readonly PsProgramFixture program;
        private Bitmap captured;

        public PsProgramTests(PsProgramFixture program)
        {
            this.program = program;
        }

        public CaptureResult Send(Image image, IEnumerable<PropertyItem> propertyItems)
        {
            this.captured = new Bitmap(image);
            return CaptureResult.Success;
        }

        [Fact]
        public void StartsInDemoModeWithMenusButtonsAndLiveView()
        {
            Assert.EndsWith(TxtRes.DemoMode, this.program.Ui(() => this.program.Form.Text));
            Assert.True(this.program.Ui(() => this.program.Form.MainMenu.Items.Count) > 4);

            // the Help square lies left of the separator beside it, so a click anywhere on it opens Help
            var help = this.program.Ui(() => this.program.Form.MainMenu.Items.Cast<ToolStripItem>().Where(x => x.Alignment == ToolStripItemAlignment.Right).Select(x => x.Bounds).ToList());
            Assert.True(help[2].Right <= help[1].Left);
            Assert.True(this.program.Ui(() => this.program.Form.RightPanel.Controls[0].Controls.Count) > 4);
            Assert.True(this.program.Controller.IsCameraConnected);
            Assert.NotNull(this.program.LiveView.Image);
        }

        [Fact]
        public void RotateRightTurnsThePreviewAndIsKept()
        {
            // Resetting first makes the start None whatever earlier tests did, so one right turn
            // gives exactly Rotate90.
            this.program.Click(CoreResources.Main_ResetRotation);
            this.program.Click(CoreResources.Main_RotateRight);
            try
            {
                Assert.Equal(Rotation.Rotate90, CoreSettings.Default.Rotation);
                // The 360×240 scene is wider than it is high, so after a quarter turn the preview
                // becomes taller than wide.
                this.program.WaitFor(() => this.program.Ui(() => this.program.LiveView.Image.Height > this.program.LiveView.Image.Width));
            }
            finally
            {
                this.program.Click(CoreResources.Main_ResetRotation);
            }

            Assert.Equal(Rotation.None, CoreSettings.Default.Rotation);
        }

        [Fact]
        public void CameraSettingsChangeReachesTheCameraAndIsKept()
        {
            // The simulated device behind the current camera, used to read the parameter the
            // camera received.
            var device = SimulatedCamera.Attached.First(x => x.Id == this.program.CameraId);
            var before = PsSettings.Default.CPISOSpeed;
            this.program.Click(CoreResources.Main_MenuCameraSettings);
            try
            {
                this.program.Ui(() =>
                {
                    var form = Application.OpenForms.OfType<CameraSettingsForm>().Single();
                    form.Controls[0].Controls.OfType<ComboBox>().First().SelectedItem = "400";
                    return 0;
                });

                // The choice must reach both the camera parameter and the persisted Ps setting.
                Assert.Equal("400", device.GetParam("ISOSpeed_id"));
                Assert.Equal("400", PsSettings.Default.CPISOSpeed);

                // another camera chosen as the Select dialog does: the window closes with the old one and opens with the new
                var other = this.program.Controller.CameraList.Get().First(x => x.ID != device.Id);
                this.program.Ui(() => { this.program.Controller.ConnectCamera(other); return 0; });
                // Waits until the switch is done and a settings window is open again for the new
                // camera.
                this.program.WaitFor(() => this.program.Ui(() => this.program.Controller.CurrentCameraID == other.ID && Application.OpenForms.OfType<CameraSettingsForm>().Any()));
            }
            finally
            {
                this.program.Click(CoreResources.Main_MenuCameraSettings);
                // Puts back the ISO value and saves it, so the settings file does not keep 400.
                PsSettings.Default.CPISOSpeed = before;
                PsSettings.Default.Save();
            }
        }

        [Fact]
        public void LiveViewGreysOutsideTheCropFramesItByFitAndMarksAMissedFace()
        {
            // Waits for a pure green pixel. The corner pixel (2,2) must have zero saturation, and
            // some pixel must have R more than 60 above B.
            this.program.WaitFor(() => this.program.Shows(PsProgramFixture.Is(Color.Green)));
            Assert.True(this.program.Ui(() => ((Bitmap)this.program.LiveView.Image).GetPixel(2, 2)).GetSaturation() == 0);
            Assert.True(this.program.Shows(x => x.R > x.B + 60));

            // Changed from the test thread while the program runs. Zoom 10 makes the crop too
            // large for the frame, as IpmImageProcessorTests shows, so the test waits for pure
            // red. After a right turn it waits for pure yellow at (20,20) and no pure red.
            IpmSettings.Default.ZoomV2 = 10;
            try
            {
                this.program.WaitFor(() => this.program.Shows(PsProgramFixture.Is(Color.Red)));
                this.program.Click(CoreResources.Main_RotateRight);
                this.program.WaitFor(() => this.program.Ui(() => ((Bitmap)this.program.LiveView.Image).GetPixel(20, 20)) == Color.FromArgb(255, 255, 0)
                    && !this.program.Shows(PsProgramFixture.Is(Color.Red)));
            }
            finally
            {
                // Reload drops the unsaved zoom change.
                IpmSettings.Default.Reload();
                this.program.Click(CoreResources.Main_ResetRotation);
            }
        }

        [Fact]
        public void ExposureControlPaintsZebraOnThePreviewButNotOnTheCapture()
        {
            Func<Color, bool> blue = PsProgramFixture.Is(Color.Blue), red = PsProgramFixture.Is(Color.Red);
            this.program.Click(CoreResources.Main_ExposureControl);
            try
            {
                // The zebra shows as pure blue and pure red pixels in the preview. The capture
                // sent to Send must have neither.
                this.program.WaitFor(() => this.program.Shows(blue) && this.program.Shows(red));
                this.program.Ui(() => this.program.Controller.CaptureImage(this));
                this.program.WaitFor(() => this.captured != null);
                Assert.False(PsProgramFixture.Any(this.captured, x => blue(x) || red(x)));
            }
            finally
            {
                this.program.Click(CoreResources.Main_ExposureControl);
            }
        }

        [Fact]
        public void CaptureRequestTakesOnePictureWithTheNextFrame()
        {
            // After the named file appears, the test waits 1 s more and expects only one jpg, so
            // later frames did not add pictures. Deleting it keeps the folder empty for other
            // captures.
            this.program.Presenter.Capture();
            var file = Path.Combine(this.program.Dir, "cap_0007.jpg");
            this.program.WaitFor(() => File.Exists(file));
            Thread.Sleep(1000);
            Assert.Single(Directory.GetFiles(this.program.Dir, "*.jpg"));
            File.Delete(file);
        }

        [Fact]
        public void CompactModeHidesButtonsAndMenuAndPreviewSizeScalesTheLiveView()
        {
            // Counts the visible controls in the right panel's first container.
            Func<int> buttons = () => this.program.Ui(() => this.program.Form.RightPanel.Controls[0].Controls.Cast<Control>().Count(x => x.Visible));
            var before = buttons();
            this.program.Click(CoreResources.Main_CompactMode);
            try
            {
                // Compact mode hides exactly three of them, along with the main menu, and gives
                // the live view a context menu.
                Assert.Equal(before - 3, buttons());
                Assert.False(this.program.Ui(() => this.program.Form.MainMenu.Visible));
                Assert.NotNull(this.program.Ui(() => this.program.LiveView.ContextMenu));
            }
            finally
            {
                // Left through the presenter, because compact mode hides the main menu.
                this.program.Ui(() => { this.program.Presenter.SetCompactMode(false); return 0; });
            }

            // the window's frame is measured once at start, so the live view may come out a few pixels larger
            this.program.Click("200%");
            var size = this.program.Ui(() => this.program.LiveView.Size);
            // At 200% the live view should be about 640×480, with a few extra pixels allowed.
            Assert.InRange(size.Width, 640, 660);
            Assert.InRange(size.Height, 480, 495);
        }

        [Fact]
        public void UpdateAeAfDisablesTheCommandsWhileTheCameraRefocuses()
        {
            var presenter = this.program.Presenter;
            this.program.WaitFor(() => this.program.Ui(() => presenter.IsUpdateAeAfEnabled));
            // BeginInvoke queues UpdateAeAf on the UI thread without waiting, so the test thread
            // can see the commands go disabled and then enabled again.
            this.program.Form.BeginInvoke(new Action(presenter.UpdateAeAf));
            this.program.WaitFor(() => !presenter.IsUpdateAeAfEnabled && !presenter.IsCaptureToFileEnabled);
            this.program.WaitFor(() => this.program.Ui(() => presenter.IsUpdateAeAfEnabled && presenter.IsCaptureToFileEnabled));
        }

        [Fact]
        public void LockingSettingsTurnsOffTheSettingsCommandsUntilUnlocked()
        {
            // Both the Options and Processing Settings menu items must be enabled.
            Func<bool> settingsEnabled = () => this.program.Ui(() =>
                this.program.Item(CoreResources.Main_MenuOptions).Enabled && this.program.Item(CoreResources.Main_MenuProcessingSettings).Enabled);
            this.program.Click(CoreResources.Main_BlockParameters);
            try
            {
                Assert.False(settingsEnabled());
            }
            finally
            {
                this.program.Click(CoreResources.Main_UnblockParameters);
            }

            Assert.True(settingsEnabled());
        }

        [Fact]
        public void NextCameraSwitchesToTheOtherCamera()
        {
            var first = this.program.CameraId;
            this.program.Click(CoreResources.NextCamera);
            this.program.WaitFor(() => this.program.CameraId != null && this.program.CameraId != first);
            // Only the newly chosen camera streams, and the one left behind stops.
            Assert.True(SimulatedCamera.Attached.Single(x => x.Id == this.program.CameraId).IsStreaming);
            Assert.False(SimulatedCamera.Attached.Single(x => x.Id == first).IsStreaming);

            this.program.Click(CoreResources.NextCamera);
            this.program.WaitFor(() => this.program.CameraId == first);
        }

        [Fact]
        public void UnpluggingTheCurrentCameraReconnectsToTheOneLeft()
        {
            // Moves to SIM2 first, so that lowering the count to 1 takes away the current camera
            // and the program must fall back to SIM1.
            if (this.program.CameraId != "SIM2")
            {
                this.program.Click(CoreResources.NextCamera);
                this.program.WaitFor(() => this.program.CameraId == "SIM2");
            }

            Environment.SetEnvironmentVariable("MARS_CAMERA_COUNT", "1");
            try
            {
                this.program.WaitFor(() => this.program.CameraId == "SIM1");
            }
            finally
            {
                // Puts back two cameras for the other tests.
                Environment.SetEnvironmentVariable("MARS_CAMERA_COUNT", "2");
            }
        }

        [Fact]
        public void CaptureToTwainOnlyInTwainModeWritesThePictureAndSignalsTheDataSource()
        {
            var presenter = this.program.Presenter;
            // Outside TWAIN mode the command is off.
            Assert.False(this.program.Ui(() => presenter.IsCaptureToTwainEnabled));
            // Deleted first, so the File.Exists check below proves a new write.
            File.Delete(TwainMessenger.ImageFile);
            // A named semaphore that starts at 0 with a maximum of 1, so WaitOne succeeds only
            // once the program signals it.
            using (var ready = new Semaphore(0, 1, AppInfo.ProductName + ".ImageReady"))
            {
                Func<bool> enabled = () => this.program.Ui(() => presenter.IsCaptureToTwainEnabled);
                presenter.OnTwainStart();
                try
                {
                    this.program.WaitFor(enabled);
                    this.program.Click(CoreResources.Main_CaptureToTwain);
                    Assert.True(ready.WaitOne(30000));
                    Assert.True(File.Exists(TwainMessenger.ImageFile));
                    this.program.WaitFor(enabled);
                }
                finally
                {
                    presenter.OnTwainEnd();
                    this.program.WaitFor(() => !enabled());
                }
            }
        }
    }

    /// <summary>
    /// These tests have their own class, so they get their own fixture. Their last step ends the
    /// program, which would break the fixture shared by PsProgramTests.
    /// </summary>
    public class PsProgramTrayTests : IClassFixture<PsProgramFixture>
    {
        private readonly PsProgramFixture program;

        public PsProgramTrayTests(PsProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public void CloseHidesToTheTrayAndEndsTheProgramWithoutHideToTray()
        {
            CoreSettings.Default.HideToTray = true;
            this.program.Ui(() => { this.program.Form.Close(); return 0; });
            Assert.False(this.program.Ui(() => this.program.Form.Visible));
            // With HideToTray on, Close only hides the window and shows the tray icon.
            Assert.True(this.program.Ui(() => this.program.Form.TrayIcon.Visible));

            this.program.Ui(() => { this.program.Form.TrayMenu.Items.Cast<ToolStripItem>().First(x => x.Text == CoreResources.Tray_Restore).PerformClick(); return 0; });
            Assert.True(this.program.Ui(() => this.program.Form.Visible));

            CoreSettings.Default.HideToTray = false;
            this.program.Ui(() => { this.program.Form.Close(); return 0; });
            // With HideToTray off, Close ends the program and the form is disposed.
            this.program.WaitFor(() => this.program.Form.IsDisposed);
        }
    }
}
