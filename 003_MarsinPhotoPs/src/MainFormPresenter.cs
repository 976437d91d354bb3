using Mars.Common;
using Mars.inPhoto.Core.Properties;
using Mars.inPhoto.Core.UI;

namespace Mars.inPhoto.Ps
{
    [ServiceMeta(Shared = true)]
    public class MainFormPresenter : MainFormPresenterBase
    {
        /// <summary>
        /// The base enables every command this program has; the settings commands stay off while locked.
        /// </summary>
        protected override void UpdateInterfaceInternal(bool enable, bool allowCameraOperations)
        {
            miOptions.Enabled = miProcessingSettings.Enabled = btnProcessingSettings.Enabled = enable && !AuthService.LockedMode;
        }

        protected override void CameraConnected(bool connected)
        {
            base.CameraConnected(connected);
            if (connected && Settings.Default.CameraSettingsVisible && IsMainFormVisible)
                CameraSettingsUI.Show();
        }
    }
}
