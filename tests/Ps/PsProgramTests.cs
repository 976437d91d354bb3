namespace Mars.Tests.Ps
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;

    using Autofac;

    using Mars.Common;
    using Mars.Common.LangRes;
    using Mars.inPhoto.Core;
    using Mars.inPhoto.Core.Controls;
    using Mars.inPhoto.Core.UI;
    using Mars.inPhoto.Ps;
    using Mars.inPhoto.Ps.Camera;
    using Stubs.Camera;

    using Xunit;

    using CoreResources = Mars.inPhoto.Core.Properties.Resources;
    using CoreSettings = Mars.inPhoto.Core.Properties.Settings;
    using PsSettings = Mars.inPhoto.Ps.Properties.Settings;

    /// <summary>
    /// The program as Program.Main starts it, on its own UI thread, with two simulated cameras.
    /// </summary>
    public class PsProgramFixture : IDisposable
    {
        private readonly Thread ui;
        private readonly ManualResetEvent started = new ManualResetEvent(false);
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
            Environment.SetEnvironmentVariable("MARS_CAMERA_COUNT", "2");
            Environment.SetEnvironmentVariable("MARS_CAMERA_SCENE", null);
            this.ui = new Thread(() =>
            {
                this.Form = new MainForm();
                this.Container = Program.BuildContainer(this.Form);
                this.Controller = this.Container.Resolve<ApplicationController>();
                this.Container.Resolve<IMainFormPresenter>().SetMainForm(this.Form);
                this.Form.Shown += (s, e) => this.started.Set();
                Application.Run(this.Form);
            });
            this.ui.SetApartmentState(ApartmentState.STA);
            this.ui.Start();
            Assert.True(this.started.WaitOne(60000), "the main window did not show");
            this.WaitFor(() => this.LiveView.Image != null);
        }

        public LiveViewSurface LiveView
        {
            get { return this.Ui(() => this.Form.MainPanel.Controls.OfType<LiveViewSurface>().First()); }
        }

        public T Ui<T>(Func<T> f)
        {
            return (T)this.Form.Invoke(f);
        }

        public void Click(string text)
        {
            this.Ui(() =>
            {
                var items = this.Form.MainMenu.Items.OfType<ToolStripMenuItem>().ToList();
                for (int i = 0; i < items.Count; i++)
                {
                    items.AddRange(items[i].DropDownItems.OfType<ToolStripMenuItem>());
                }

                items.First(x => x.Text == text).PerformClick();
                return 0;
            });
        }

        public void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// The settings files the program wrote go unless they were there before.
        /// </summary>
        public void Dispose()
        {
            this.Click(CoreResources.Main_MenuExit);
            this.ui.Join();
            this.Container.Dispose();
            foreach (var file in this.newFiles)
            {
                File.Delete(file);
            }
        }
    }

    public class PsProgramTests : IClassFixture<PsProgramFixture>
    {
        private readonly PsProgramFixture program;

        public PsProgramTests(PsProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public void StartsInDemoModeWithMenusButtonsAndLiveView()
        {
            Assert.EndsWith(TxtRes.DemoMode, this.program.Ui(() => this.program.Form.Text));
            Assert.True(this.program.Ui(() => this.program.Form.MainMenu.Items.Count) > 4);
            Assert.True(this.program.Ui(() => this.program.Form.RightPanel.Controls[0].Controls.Count) > 4);
            Assert.True(this.program.Controller.IsCameraConnected);
            Assert.NotNull(this.program.LiveView.Image);
        }

        [Fact]
        public void RotateRightTurnsThePreviewAndIsKept()
        {
            this.program.Click(CoreResources.Main_ResetRotation);
            this.program.Click(CoreResources.Main_RotateRight);
            try
            {
                Assert.Equal(Rotation.Rotate90, CoreSettings.Default.Rotation);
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
            var device = SimulatedCamera.Attached.First(x => x.Id == this.program.Controller.CurrentCameraID);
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

                Assert.Equal("400", device.GetParam("ISOSpeed_id"));
                Assert.Equal("400", PsSettings.Default.CPISOSpeed);
            }
            finally
            {
                this.program.Click(CoreResources.Main_MenuCameraSettings);
                PsSettings.Default.CPISOSpeed = before;
                PsSettings.Default.Save();
            }
        }

        [Fact]
        public void UpdateAeAfDisablesTheCommandsWhileTheCameraRefocuses()
        {
            var presenter = (MainFormPresenterBase)this.program.Container.Resolve<IMainFormPresenter>();
            this.program.WaitFor(() => this.program.Ui(() => presenter.IsUpdateAeAfEnabled));
            this.program.Form.BeginInvoke(new Action(presenter.UpdateAeAf));
            this.program.WaitFor(() => !presenter.IsUpdateAeAfEnabled && !presenter.IsCaptureToFileEnabled);
            this.program.WaitFor(() => this.program.Ui(() => presenter.IsUpdateAeAfEnabled && presenter.IsCaptureToFileEnabled));
        }

        [Fact]
        public void NextCameraSwitchesToTheOtherCamera()
        {
            var first = this.program.Controller.CurrentCameraID;
            this.program.Click(CoreResources.NextCamera);
            this.program.WaitFor(() => this.program.Controller.CurrentCameraID != null && this.program.Controller.CurrentCameraID != first);
            Assert.True(SimulatedCamera.Attached.Single(x => x.Id == this.program.Controller.CurrentCameraID).IsStreaming);
            Assert.False(SimulatedCamera.Attached.Single(x => x.Id == first).IsStreaming);

            this.program.Click(CoreResources.NextCamera);
            this.program.WaitFor(() => this.program.Controller.CurrentCameraID == first);
        }

        [Fact]
        public void UnpluggingTheCurrentCameraReconnectsToTheOneLeft()
        {
            if (this.program.Controller.CurrentCameraID != "SIM2")
            {
                this.program.Click(CoreResources.NextCamera);
                this.program.WaitFor(() => this.program.Controller.CurrentCameraID == "SIM2");
            }

            Environment.SetEnvironmentVariable("MARS_CAMERA_COUNT", "1");
            try
            {
                this.program.WaitFor(() => this.program.Controller.CurrentCameraID == "SIM1");
            }
            finally
            {
                Environment.SetEnvironmentVariable("MARS_CAMERA_COUNT", "2");
            }
        }
    }
}
