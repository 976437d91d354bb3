/*
 * Exercises the profile machinery against the real data folder. CoreSettingsProvider must keep
 * typed settings across instances, and ProfileStore saves, loads and deletes named profiles while
 * calling a registered module's callbacks in a set order. Each test instance uses its own
 * GUID-based profile name. Dispose removes the provider's file and that profile's XML, then
 * removes the Profiles folder only if this test created it and no profiles remain.
 */
namespace Mars.Tests.Common
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Drawing;
    using System.IO;
    using Mars.Common;
    using Mars.Common.Profiles;
    using Xunit;

    public class CommonProfilesTests : IDisposable
    {
        private readonly string profile = "CommonTests" + Guid.NewGuid().ToString("N");
        private readonly string folder = Path.Combine(AppInfo.DataFolder, "Profiles");
        private readonly bool hadFolder;

        public CommonProfilesTests()
        {
            // Recorded before the folder is created, so Dispose can tell whether it was already
            // there.
            this.hadFolder = Directory.Exists(this.folder);
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            File.Delete(new TestProvider().FileName);
            File.Delete(Path.Combine(this.folder, this.profile + ".xml"));
            // Directory.Delete without recursion fails on a folder that still has files, so the
            // folder goes only when it was made here and ProfileStore lists no profiles.
            if (!this.hadFolder && ProfileStore.Names.Length == 0)
            {
                Directory.Delete(this.folder);
            }
        }

        [Fact]
        public void ProviderKeepsValuesAcrossInstancesAndGivesDefaults()
        {
            // Only Ratio is set before the first Save. A fresh instance therefore reads 1.5, while
            // every other property shows its DefaultSettingValue string parsed to its type:
            // Point.Empty, White, 1f, 30u and Monday.
            var settings = new TestSettings { Ratio = 1.5m };
            settings.Save();
            Assert.Equal(new object[] { 1.5m, Point.Empty, Color.White, 1f, 30u, DayOfWeek.Monday }, Values(new TestSettings()));

            settings.Location = new Point(3, -4);
            settings.Back = Color.Red;
            settings.Gamma = 0.25f;
            settings.Radius = 7;
            settings.Day = DayOfWeek.Friday;
            settings.Save();
            Assert.Equal(new object[] { 1.5m, new Point(3, -4), Color.Red, 0.25f, 7u, DayOfWeek.Friday }, Values(new TestSettings()));
        }

        [Fact]
        public void SavesLoadsAndReportsModifiedConfigSetting()
        {
            var module = new TestModule();
            ProfileStore.Register(module);
            module.Settings.Ratio = 5m;
            // Cleared so that the assertion below sees only what Save calls.
            module.Calls.Clear();

            ProfileStore.Save(this.profile);
            // Save calls the saving callback first, then the updated callback with the profile
            // name.
            Assert.Equal(new[] { "saving", "updated " + this.profile }, module.Calls);
            Assert.Contains(this.profile, ProfileStore.Names);

            module.Calls.Clear();
            // Gamma is not among the names given to AddConfigSettings, so changing it calls
            // nothing. Ratio is among them, so changing it after the save reports that the latest
            // profile was modified.
            module.Settings.Gamma = 2f;
            Assert.Empty(module.Calls);
            module.Settings.Ratio = 7m;
            Assert.Equal(new[] { "modified" }, module.Calls);

            module.Calls.Clear();
            ProfileStore.Load(this.profile);
            Assert.Equal(5m, module.Settings.Ratio);
            // Load puts back the saved Ratio of 5 over the later 7 and calls only the changed
            // callback, passing the profile name.
            Assert.Equal(new[] { "changed " + this.profile }, module.Calls);

            ProfileStore.Delete(this.profile);
            Assert.DoesNotContain(this.profile, ProfileStore.Names);
        }

        private static object[] Values(TestSettings s)
        {
            return new object[] { s.Ratio, s.Location, s.Back, s.Gamma, s.Radius, s.Day };
        }

        private class TestModule : ModuleAppSettings
        {
            public readonly List<string> Calls = new List<string>();
            public readonly TestSettings Settings = new TestSettings();

            public TestModule()
            {
                // Only Ratio is registered, and the test relies on this to tell tracked changes
                // from untracked ones.
                this.AddConfigSettings(new[] { "Ratio" }, SettingsType.CropSettings);
            }

            public override string ModuleId { get { return "CommonTests"; } }

            public override ApplicationSettingsBase ModuleSettings { get { return this.Settings; } }

            /// <summary>
            /// Each callback just records its call, with the profile name where one is passed, so
            /// the tests can check both content and order.
            /// </summary>
            public override Action<string> ProfileChangedCallback { get { return n => this.Calls.Add("changed " + n); } }

            public override Action<string> ProfileUpdatedCallback { get { return n => this.Calls.Add("updated " + n); } }

            public override Action ProfileSavingCallback { get { return () => this.Calls.Add("saving"); } }

            public override Action LatestProfileModifiedCallback { get { return () => this.Calls.Add("modified"); } }
        }

        private class TestProvider : CoreSettingsProvider
        {
            public TestProvider() : base("CommonTests")
            {
            }
        }

        [SettingsProvider(typeof(TestProvider))]
        private class TestSettings : ApplicationSettingsBase
        {
            [UserScopedSetting, DefaultSettingValue("3")]
            public decimal Ratio { get { return (decimal)this["Ratio"]; } set { this["Ratio"] = value; } }

            [UserScopedSetting, DefaultSettingValue("0, 0")]
            public Point Location { get { return (Point)this["Location"]; } set { this["Location"] = value; } }

            [UserScopedSetting, DefaultSettingValue("White")]
            public Color Back { get { return (Color)this["Back"]; } set { this["Back"] = value; } }

            [UserScopedSetting, DefaultSettingValue("1")]
            public float Gamma { get { return (float)this["Gamma"]; } set { this["Gamma"] = value; } }

            [UserScopedSetting, DefaultSettingValue("30")]
            public uint Radius { get { return (uint)this["Radius"]; } set { this["Radius"] = value; } }

            [UserScopedSetting, DefaultSettingValue("Monday")]
            public DayOfWeek Day { get { return (DayOfWeek)this["Day"]; } set { this["Day"] = value; } }
        }
    }
}
