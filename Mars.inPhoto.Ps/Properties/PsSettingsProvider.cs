using Mars.Common.Profiles;

namespace Mars.inPhoto.Ps.Properties
{
    /// <summary>
    /// Binds CoreSettingsProvider to this module's id, PSModuleId.
    /// </summary>
    internal class PsSettingsProvider : CoreSettingsProvider
    {
        public PsSettingsProvider() : base(PSModuleAppSettings.PSModuleId)
        {
        }
    }
}
