/*
 * Defines the Core module's user-scoped settings and the provider that stores them under the
 * module id "Core". A single instance is exposed as Default. Each property reads and writes the
 * base indexer through Get and Set, which use the property's name as the setting key.
 * DefaultSettingValue gives the text that is parsed when nothing is stored. Where and how values
 * are loaded and saved is left to CoreModuleSettingsProvider, which the SettingsProvider attribute
 * names.
 */
namespace Mars.inPhoto.Core.Properties
{
    using System.Configuration;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    using Mars.Common.Profiles;

    /// <summary>
    /// Core user settings; the services add theirs in Settings.Services.cs.
    /// </summary>
    [SettingsProvider(typeof(CoreModuleSettingsProvider))]
    public sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks this instance so that access to its values is locked, and returns the
        /// same object, which is why the cast to Settings works. Every caller shares this one
        /// instance.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the AskBeforeSave getter reads
        /// this["AskBeforeSave"]. The cast throws if the stored value is not a T, so each property
        /// type must match the type the value is stored as.
        /// </summary>
        private T Get<T>([CallerMemberName] string name = null)
        {
            return (T)this[name];
        }

        /// <summary>
        /// The value comes first because the optional name parameter has to come last. In a setter
        /// the name is the property's own, so setting Profile writes this["Profile"].
        /// </summary>
        private void Set(object value, [CallerMemberName] string name = null)
        {
            this[name] = value;
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool AskBeforeSave { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string CameraName { get { return this.Get<string>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CameraSettingsVisible { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool CloseOnCapture { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CompactMode { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableFaceDetection { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableFaceTracking { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool EnableImageProcessing { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("5")]
        public int FaceTrackingSpeed { get { return this.Get<int>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool FlattenDate { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool HideToTray { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int ImageCompression { get { return this.Get<int>(); } set { this.Set(value); } }

        /// <summary>
        /// Starts at 1. Unlike UseImageCounter, it is in neither the file group nor the general
        /// group of CoreModuleAppSettings.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public int ImageCounter { get { return this.Get<int>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ImageFolder { get { return this.Get<string>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("")]
        public string ImagePrefix { get { return this.Get<string>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("300")]
        public int ImageResolution { get { return this.Get<int>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("500")]
        public int ImageSizeLimit { get { return this.Get<int>(); } set { this.Set(value); } }

        /// <summary>
        /// A plain string defaulting to "en"; nothing here checks that it names a real culture.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("en")]
        public string Language { get { return this.Get<string>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LimitImageSize { get { return this.Get<bool>(); } set { this.Set(value); } }

        /// <summary>
        /// The default text "0, 0" is parsed into Point (0, 0); MainFormSize below uses the same
        /// form for Size.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Point MainFormLocation { get { return this.Get<Point>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("0, 0")]
        public Size MainFormSize { get { return this.Get<Size>(); } set { this.Set(value); } }

        /// <summary>
        /// Enum defaults are written as member names, so "Normal" becomes FormWindowState.Normal.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Normal")]
        public FormWindowState MainFormWindowState { get { return this.Get<FormWindowState>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("90")]
        public int MaxImageCompression { get { return this.Get<int>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool NextCameraAuto { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool OverwriteExistingImage { get { return this.Get<bool>(); } set { this.Set(value); } }

        /// <summary>
        /// An empty string means no current profile. ShowUpdateProfile then starts a new profile,
        /// and the manager writes an empty string after deleting the current one.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string Profile { get { return this.Get<string>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("None")]
        public Rotation Rotation { get { return this.Get<Rotation>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SeparateDay { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SeparateMonth { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SeparateYear { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SetImageResolution { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCaptureToClipboardButton { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCaptureToFileButton { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCaptureToTwainButton { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowCloseButton { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShowProfileButton { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool TouchscreenInterface { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool UseImageCounter { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool ZebraClipToFaceRect { get { return this.Get<bool>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("235")]
        public int ZebraMaxLightness { get { return this.Get<int>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("20")]
        public int ZebraMinLightness { get { return this.Get<int>(); } set { this.Set(value); } }

        /// <summary>
        /// Color defaults are parsed from known color names, here Red and, below, Blue.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Red")]
        public Color ZebraOverExpositionColor { get { return this.Get<Color>(); } set { this.Set(value); } }

        [UserScopedSetting, DefaultSettingValue("Blue")]
        public Color ZebraUnderExpositionColor { get { return this.Get<Color>(); } set { this.Set(value); } }
    }

    /// <summary>
    /// Binds the shared CoreSettingsProvider base to the "Core" module id. It needs a public
    /// parameterless constructor because the SettingsProvider attribute creates it from its type.
    /// </summary>
    internal class CoreModuleSettingsProvider : CoreSettingsProvider
    {
        /// <summary>
        /// CoreModuleAppSettings.ModuleId also returns this value, so the profile side and the
        /// settings provider use the same id.
        /// </summary>
        public const string ModuleId = "Core";

        public CoreModuleSettingsProvider() : base(ModuleId)
        {
        }
    }
}
