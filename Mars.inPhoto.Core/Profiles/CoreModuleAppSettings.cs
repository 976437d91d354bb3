/*
 * Registers the Core module's settings with the shared profile machinery and relays its profile
 * notifications as static events. The constructor sorts named properties of Settings into a file
 * group and a general group through AddConfigSettings. The overrides supply the module id, the
 * same one the settings provider uses, and Settings.Default as the settings object. Each callback
 * property returns a new delegate that raises the matching static event with this instance as
 * sender, so subscribers only need the static events.
 */
namespace Mars.inPhoto.Core.Profiles
{
    using System;
    using System.Configuration;

    using Mars.Common.Profiles;
    using Mars.Common.Tools;
    using Mars.inPhoto.Core.Properties;

    public class CoreModuleAppSettings : ModuleAppSettings
    {
        /// <summary>
        /// Every event starts with an empty handler, so raising it needs no null check even when
        /// nobody has subscribed.
        /// </summary>
        public static event EventHandler<EventArgs<string>> ProfileChanged = (s, e) => { };

        public static event EventHandler<EventArgs<string>> ProfileUpdated = (s, e) => { };

        public static event EventHandler ProfileSaving = (s, e) => { };

        public static event EventHandler LatestProfileModified = (s, e) => { };

        public CoreModuleAppSettings()
        {
            // Names of properties in Properties.Settings.
            var fileCfg = new[]
                {
                    "ImageFolder", "ImagePrefix", "AskBeforeSave", "FlattenDate", "SeparateYear", "SeparateMonth", "SeparateDay",
                    "OverwriteExistingImage", "UseImageCounter", "ImageCompression", "LimitImageSize", "ImageSizeLimit",
                    "SetImageResolution", "ImageResolution"
                };
            // Like the file list, these strings must match Settings property names exactly. The
            // two lists share no name, so no listed setting ends up in both groups.
            var generalCfg = new[]
                {
                    "HideToTray", "CloseOnCapture", "ShowCaptureToTwainButton", "ShowCaptureToFileButton", "ShowCaptureToClipboardButton",
                    "ShowProfileButton", "ShowCloseButton", "TouchscreenInterface", "Rotation", "EnableImageProcessing",
                    "EnableFaceDetection", "EnableFaceTracking", "FaceTrackingSpeed"
                };

            // Settings named in neither list, such as Profile, Language or the main form position,
            // are not put in either group here.
            this.AddConfigSettings(fileCfg, SettingsType.FileSettings);
            this.AddConfigSettings(generalCfg, SettingsType.GeneralSettings);
        }

        public override string ModuleId
        {
            get { return CoreModuleSettingsProvider.ModuleId; }
        }

        public override ApplicationSettingsBase ModuleSettings
        {
            get { return Settings.Default; }
        }

        public override Action<string> ProfileChangedCallback
        {
            // The Data of the raised args carries the profile name passed to the callback.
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
