/*
 * Adds the localized strings used by the Core services: about box, password prompts, dialog
 * buttons, help messages, profile prompts, time-lapse and voice texts. Each property passes its
 * own name to Get, so the property name is the resource key. Renaming a property changes which
 * entry is looked up.
 */
namespace Mars.inPhoto.Core.Properties
{
    public partial class Resources
    {
        public static string About_Licensed { get { return Get(); } }
        public static string About_Version { get { return Get(); } }
        public static string Auth_EnterPassword { get { return Get(); } }
        public static string Auth_NewPassword { get { return Get(); } }
        public static string Auth_PasswordsDiffer { get { return Get(); } }
        public static string Auth_RepeatPassword { get { return Get(); } }
        public static string Auth_WrongPassword { get { return Get(); } }
        public static string Dlg_Cancel { get { return Get(); } }
        public static string Dlg_Ok { get { return Get(); } }
        public static string Dlg_SelectCamera { get { return Get(); } }
        public static string Help_NotOpened { get { return Get(); } }
        public static string Help_ReportWritten { get { return Get(); } }
        public static string Profile_Delete { get { return Get(); } }
        /// <summary>
        /// Formatted with the profile name as the only argument, so the entry may use {0} but no
        /// higher index.
        /// </summary>
        public static string Profile_DeleteConfirm { get { return Get(); } }
        public static string Profile_EnterName { get { return Get(); } }
        public static string Profile_Load { get { return Get(); } }
        /// <summary>
        /// Also formatted with just the profile name, so the same {0}-only rule applies.
        /// </summary>
        public static string Profile_UpdateConfirm { get { return Get(); } }
        public static string Tlc_Count { get { return Get(); } }
        public static string Tlc_Interval { get { return Get(); } }
        public static string Tlc_Start { get { return Get(); } }
        public static string Tlc_Stop { get { return Get(); } }
        public static string Tlc_Title { get { return Get(); } }
        public static string Voice_LookAtCamera { get { return Get(); } }
    }
}
