/*
 * Owns at most one settings window, created on Show and forgotten when it closes. The lock state
 * is kept in a field so a window made later starts with it, and camera property changes, moved
 * onto the UI scheduler, refresh any open window. FormVisible sends true when a window opens and
 * false when it closes, except when closed with the main window or by a camera switch; as a plain
 * subject it replays nothing to late subscribers.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Forms;
using Mars.Common;
using Mars.inPhoto.Core.Services;
using Mars.inPhoto.Core.UI;

namespace Mars.inPhoto.Ps.Camera
{
    [ServiceMeta(Shared = true)]
    public class CameraSettingsUI : ICameraSettingsUI, IService
    {
        readonly ApplicationController controller;
        readonly IMainForm mainForm;
        readonly Subject<bool> formVisible = new Subject<bool>();
        CameraSettingsForm form;
        bool locked;

        public CameraSettingsUI(ApplicationController controller, IMainForm mainForm, IScheduler uiScheduler)
        {
            this.controller = controller;
            this.mainForm = mainForm;
            controller.CameraPropertyChanged
                .ObserveOn(uiScheduler)
                .Subscribe(_ =>
                {
                    if (form != null)
                        form.RefreshValues();
                });
        }

        public IObservable<bool> FormVisible { get { return formVisible; } }

        public void Show()
        {
            if (form == null)
            {
                form = new CameraSettingsForm(controller);
                // The camera at opening time, compared on close to tell a user close from one
                // caused by switching cameras.
                var cameraId = controller.CurrentCameraID;
                form.FormClosed += (s, e) =>
                {
                    form = null;
                    // closed along with the main window, or by Close() because another camera is connected:
                    // the choice is not recorded, and it opens again on the next start or with the new camera
                    if (e.CloseReason != CloseReason.FormOwnerClosing && (!controller.IsCameraConnected || controller.CurrentCameraID == cameraId))
                        formVisible.OnNext(false);
                };
                form.SetLocked(locked);
                // The main form becomes the owner, so the window stays above it; the cast needs
                // the IMainForm implementation to be a window.
                form.Show((IWin32Window)mainForm);
                formVisible.OnNext(true);
            }
            form.Activate();
        }

        public void Close()
        {
            if (form != null)
                form.Close();
        }

        public void SetVisible(bool visible)
        {
            // Hides or shows without closing, so FormClosed does not run and FormVisible is not
            // changed.
            if (form != null)
                form.Visible = visible;
        }

        public void SetLocked(bool locked)
        {
            this.locked = locked;
            if (form != null)
                form.SetLocked(locked);
        }
    }
}
