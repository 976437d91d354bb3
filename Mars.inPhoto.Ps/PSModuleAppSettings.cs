/*
 * Registers the module with id "Ps" in the profile store. Its camera-parameter settings are listed
 * as camera settings, and its Settings.Default is the module's settings object. Each store
 * callback raises one of four static events.
 */
using System;
using System.Configuration;
using Mars.Common.Profiles;
using Mars.Common.Tools;

namespace Mars.inPhoto.Ps
{
    public class PSModuleAppSettings : ModuleAppSettings
    {
        /// <summary>
        /// Each event starts with an empty handler, so the callbacks can raise it without a null
        /// check even when nobody listens.
        /// </summary>
        public static event EventHandler<EventArgs<string>> ProfileChanged = (s, e) => { };

        public static event EventHandler<EventArgs<string>> ProfileUpdated = (s, e) => { };

        public static event EventHandler ProfileSaving = (s, e) => { };

        public static event EventHandler LatestProfileModified = (s, e) => { };

        public const string PSModuleId = "Ps";

        public PSModuleAppSettings()
        {
            // These names must match properties of Properties.Settings; ControlRecPause is left
            // out of the list.
            var cameraCfg = new[] { "CPISOSpeed", "CPFocusingZone", "CPExpComp", "CPFlashComp", "CPZoom", "CPMeteringType", "CPResolution",
                                    "CPImageQuality", "CPWhiteBalance", "CPFlashMode", "CPAV", "CPTV", "CPRedEyeCorr", "CPFlashPower" };
            AddConfigSettings(cameraCfg, SettingsType.CameraSettings);
        }

        public override string ModuleId
        {
            get { return PSModuleId; }
        }

        public override ApplicationSettingsBase ModuleSettings
        {
            get { return Properties.Settings.Default; }
        }

        public override Action<string> ProfileChangedCallback
        {
            // Each get builds a new delegate that raises ProfileChanged with this instance as
            // sender and the profile name as Data.
            get { return name => ProfileChanged(this, new EventArgs<string> { Data = name }); }
        }

        public override Action<string> ProfileUpdatedCallback
        {
            get { return name => ProfileUpdated(this, new EventArgs<string> { Data = name }); }
        }

        public override Action ProfileSavingCallback
        {
            get { return () => ProfileSaving(this, EventArgs.Empty); }
        }

        public override Action LatestProfileModifiedCallback
        {
            get { return () => LatestProfileModified(this, EventArgs.Empty); }
        }
    }
}
