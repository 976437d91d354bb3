namespace Mars.inPhoto.Core.Properties
{
    using System.Configuration;

    /// <summary>
    /// Settings of the Core services: the admin lock.
    /// </summary>
    public sealed partial class Settings
    {
        /// <summary>
        /// Base64 SHA-256 of the UTF-8 password; empty when no password is set.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string AdminPasswordHash { get { return (string)this["AdminPasswordHash"]; } set { this["AdminPasswordHash"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LockedMode { get { return (bool)this["LockedMode"]; } set { this["LockedMode"] = value; } }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool LockOnExit { get { return (bool)this["LockOnExit"]; } set { this["LockOnExit"] = value; } }
    }
}
