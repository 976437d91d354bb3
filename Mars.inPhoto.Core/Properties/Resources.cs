/*
 * Supplies localized strings and two small images for the Core module. Every string property
 * resolves through Get, which uses the calling property's name as the resource key and reads it
 * from a ResourceManager created on first use. The images are drawn in code on each access instead
 * of being read from resources.
 */
namespace Mars.inPhoto.Core.Properties
{
    using System.Drawing;
    using System.Resources;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Strings of Resources.resx (and its cultures). Core services add theirs in
    /// Resources.Services.cs.
    /// </summary>
    public partial class Resources
    {
        /// <summary>
        /// Stays null until the ResourceManager getter first runs.
        /// </summary>
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                // Keyed on the Resources type, so it looks for resources embedded in this assembly
                // under that type's full name.
                return resourceManager ?? (resourceManager = new ResourceManager(typeof(Resources)));
            }
        }

        /// <summary>
        /// Blank placeholders: the menu items show their text. The Help item shows only its image,
        /// so that one is a plain filled square.
        /// </summary>
        public static Bitmap AdminPasswordImage
        {
            // Returns a new, fully transparent 16x16 bitmap on every read. Each caller gets its
            // own instance to dispose.
            get { return new Bitmap(16, 16); }
        }

        public static Bitmap HelpImage
        {
            get
            {
                // As with AdminPasswordImage, every access creates a new bitmap, so repeated reads
                // allocate repeated images.
                var image = new Bitmap(16, 16);
                using (var g = Graphics.FromImage(image))
                {
                    // Clear fills every pixel, which gives a solid 16x16 square in one color.
                    g.Clear(Color.SteelBlue);
                }

                return image;
            }
        }

        /// <summary>
        /// CallerMemberName fills name with the caller's member name, so the getter of Common_Error
        /// calls Get("Common_Error"). Calling Get without an argument from any other member would
        /// look up that member's name instead.
        /// </summary>
        internal static string Get([CallerMemberName] string name = null)
        {
            // GetString uses the current UI culture and falls back to the neutral resources. It
            // returns null when the key exists in none of them, so a property without an entry
            // yields null.
            return ResourceManager.GetString(name);
        }

        /// <summary>
        /// Each property below is a one-line key lookup. Its name must match a resx entry exactly,
        /// including case, because the manager does not ignore case by default.
        /// </summary>
        public static string Common_Error { get { return Get(); } }
        public static string Common_Info { get { return Get(); } }
        public static string Common_Warning { get { return Get(); } }
        public static string ImageSizeLimitTooLow { get { return Get(); } }
        public static string Main_About { get { return Get(); } }
        public static string Main_BlockOnExit { get { return Get(); } }
        public static string Main_BlockParameters { get { return Get(); } }
        public static string Main_CameraFound { get { return Get(); } }
        public static string Main_CameraSettings { get { return Get(); } }
        public static string Main_Capture { get { return Get(); } }
        public static string Main_CaptureToClipboard { get { return Get(); } }
        public static string Main_CaptureToFile { get { return Get(); } }
        public static string Main_CaptureToTwain { get { return Get(); } }
        public static string Main_Capturing { get { return Get(); } }
        public static string Main_CheckForUpdates { get { return Get(); } }
        /// <summary>
        /// Also used as the caption of the profile manager's Close button.
        /// </summary>
        public static string Main_Close { get { return Get(); } }
        public static string Main_CompactMode { get { return Get(); } }
        public static string Main_EnterTimerSeconds { get { return Get(); } }
        public static string Main_ExposureControl { get { return Get(); } }
        public static string Main_FatalError { get { return Get(); } }
        public static string Main_Help { get { return Get(); } }
        public static string Main_InitializingCamera { get { return Get(); } }
        public static string Main_Loading { get { return Get(); } }
        public static string Main_MenuActualSize { get { return Get(); } }
        public static string Main_MenuAdmin { get { return Get(); } }
        public static string Main_MenuCamera { get { return Get(); } }
        public static string Main_MenuCameraSettings { get { return Get(); } }
        public static string Main_MenuExit { get { return Get(); } }
        public static string Main_MenuFile { get { return Get(); } }
        public static string Main_MenuLiveView { get { return Get(); } }
        /// <summary>
        /// Also used as the title of the name prompt in ProfilesUI.NewProfile.
        /// </summary>
        public static string Main_MenuNewProfile { get { return Get(); } }
        public static string Main_MenuOptions { get { return Get(); } }
        public static string Main_MenuProcessingSettings { get { return Get(); } }
        public static string Main_MenuReconnectCamera { get { return Get(); } }
        public static string Main_MenuSelectCamera { get { return Get(); } }
        public static string Main_MenuUpdateProfile { get { return Get(); } }
        public static string Main_MenuView { get { return Get(); } }
        public static string Main_Password { get { return Get(); } }
        public static string Main_ProcessingSettings { get { return Get(); } }
        public static string Main_Profile { get { return Get(); } }
        public static string Main_ResetRotation { get { return Get(); } }
        public static string Main_RotateLeft { get { return Get(); } }
        public static string Main_RotateRight { get { return Get(); } }
        public static string Main_SendErrorReport { get { return Get(); } }
        public static string Main_SetCrossHair { get { return Get(); } }
        public static string Main_SetGrid { get { return Get(); } }
        public static string Main_TimeLapseCapture { get { return Get(); } }
        public static string Main_Timer { get { return Get(); } }
        public static string Main_Timer10sec { get { return Get(); } }
        public static string Main_Timer2sec { get { return Get(); } }
        public static string Main_Timer3sec { get { return Get(); } }
        public static string Main_Timer5sec { get { return Get(); } }
        public static string Main_TimerCustom { get { return Get(); } }
        public static string Main_TimerOff { get { return Get(); } }
        public static string Main_UnblockParameters { get { return Get(); } }
        public static string Main_UnsupportedCameraConnected { get { return Get(); } }
        public static string Main_UpdateAeAf { get { return Get(); } }
        public static string Main_WindowMode { get { return Get(); } }
        public static string NextCamera { get { return Get(); } }
        public static string NextCameraAuto { get { return Get(); } }
        public static string Options_EnableFaceDetection { get { return Get(); } }
        public static string Options_EnableFaceTracking { get { return Get(); } }
        public static string Options_EnableImageProcessing { get { return Get(); } }
        public static string Options_ExposureControlRestart { get { return Get(); } }
        public static string Options_FaceTrackingSpeed { get { return Get(); } }
        public static string Options_LanguageSelected { get { return Get(); } }
        public static string Options_Processing { get { return Get(); } }
        public static string Options_ResetDefault { get { return Get(); } }
        public static string Options_WrongFolder { get { return Get(); } }
        public static string Options_WrongPrefix { get { return Get(); } }
        public static string Options_ZebraClipToFaceRect { get { return Get(); } }
        public static string Options_ZebraMaxLightness { get { return Get(); } }
        public static string Options_ZebraMinLightness { get { return Get(); } }
        public static string PreviousCamera { get { return Get(); } }
        public static string ProfileManager { get { return Get(); } }
        public static string Protection_KeyNotFound { get { return Get(); } }
        public static string SaveFileError { get { return Get(); } }
        public static string Status_NoCamera { get { return Get(); } }
        public static string Tray_Close { get { return Get(); } }
        /// <summary>
        /// Like every property here, it looks up the resource on each access, so the text follows a
        /// change of the current UI culture on the next read.
        /// </summary>
        public static string Tray_Restore { get { return Get(); } }
    }
}
