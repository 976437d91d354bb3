/*
 * Adds one step to the base presenter: when a camera connects while the main form is visible, it
 * reopens the camera settings window if the settings record it as visible.
 */
using Mars.Common;
using Mars.inPhoto.Core.Properties;
using Mars.inPhoto.Core.UI;

namespace Mars.inPhoto.Ps
{
    /// <summary>
    /// Shared, so BuildContainer registers it as a single instance.
    /// </summary>
    [ServiceMeta(Shared = true)]
    public class MainFormPresenter : MainFormPresenterBase
    {
        /// <summary>
        /// The base enables every command this program has.
        /// </summary>
        protected override void UpdateInterfaceInternal(bool enable, bool allowCameraOperations)
        {
        }

        protected override void CameraConnected(bool connected)
        {
            base.CameraConnected(connected);
            if (connected && Settings.Default.CameraSettingsVisible && IsMainFormVisible)
                CameraSettingsUI.Show();
        }
    }
}
