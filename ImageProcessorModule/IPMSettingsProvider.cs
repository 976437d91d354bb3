/*
 * Core settings provider bound to this module's id through IMPModuleId.
 */
using System.Windows.Forms;

using Mars.Common.Profiles;

namespace ImageProcessorModule
{
    internal class IPMSettingsProvider : CoreSettingsProvider
    {
        public IPMSettingsProvider() : base(IMPModuleAppSettings.IMPModuleId)
        {
        }
    }
}
