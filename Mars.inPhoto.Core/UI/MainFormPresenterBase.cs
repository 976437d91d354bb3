/*
 * Runs a camera application's main window as a presenter. SetMainForm receives the form, builds
 * the menus, tray menu, live view surface and command buttons, and hooks form events, profile and
 * setting change streams and TWAIN start and end notifications. OnShown then subscribes to the
 * application controller's preview, capture and connection streams on UIScheduler and starts
 * connecting to a camera. From then on UpdateInterface enables menu items and buttons from the
 * camera, lock and TWAIN state. Capture requests go through CaptureInCurrentMode to a file, TWAIN
 * or clipboard destination, bracketed by OnCaptureBefore and OnCaptureAfter, which also feed the
 * isCapturing stream.
 */
using System;
using System.Linq;
using System.Drawing;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using Autofac;

using Mars.Common;
using Mars.Common.Controls;
using Mars.Common.Tools;
using Mars.Common.Logging;
using Mars.Common.Exceptions;
using Mars.Common.LangRes;

using Mars.inPhoto.Core.Controls;
using Mars.inPhoto.Core.Messaging;
using Mars.inPhoto.Core.Properties;
using Mars.inPhoto.Core.UI.InfoBar;
using Mars.inPhoto.Core.Concurrency;
using Mars.inPhoto.Core.Processing;
using Mars.inPhoto.Core.Services;
using Mars.inPhoto.Core.Protection;
using Mars.inPhoto.Core.Overlay;
using Mars.inPhoto.Core.Profiles;
using Mars.inPhoto.Core.Twain;
using Mars.inPhoto.Core.Messaging.Twain;
using Mars.inPhoto.Core.Options;
using Mars.inPhoto.Core.CaptureDestinations;
using Mars.inPhoto.Core.Tlc;

using ImageProcessorModule;

using Size = System.Drawing.Size;
using Image = System.Drawing.Image;
using Button = System.Windows.Forms.Button;

using Panel = System.Windows.Forms.Panel;

using System.Reactive.Subjects;
using System.Reactive.Concurrency;

namespace Mars.inPhoto.Core.UI
{
	/// <summary>
	/// Subclasses must supply UpdateInterfaceInternal and can extend the menu, buttons and form
	/// through the virtual hooks. SetMainForm must be called before Activate and before any form
	/// event fires, because nearly every member dereferences mainForm.
	/// </summary>
	[ServiceMeta(Shared = true)]
	public abstract class MainFormPresenterBase : IService, IMainFormPresenter, IMessageHandler, IHasOverlay, IUICommandsHandler, ICameraCommandsHandler
	{
		/// <summary>
		/// Stored as menu item Tags by AddTimerCommands. OnTimerChanged treats 0 as "timer
		/// disabled" and -1 as "ask the user for a number"; the other tags are positive second
		/// counts, so they cannot clash with either value.
		/// </summary>
		private const int TimerOff = 0;
		private const int TimerCustom = -1;

		/// <summary>
		/// Top-level menus built by CreateMainMenuItems; BuildMainMenu puts them on the menu strip
		/// and SetCompactMode reuses them as the live view context menu.
		/// </summary>
		private List<MenuItemAdapter> menuItems;

		/// <summary>
		/// Created in CreateMainMenuItems; the camera switch, timer and time-lapse commands are
		/// appended to it afterwards, so it must exist before BuildMainMenu calls those methods.
		/// </summary>
		protected MenuItemAdapter menuCamera;

		protected MenuItemAdapter miAdminLockSettings;

		protected MenuItemAdapter miAdminPassword;

		protected MenuItemAdapter miLiveViewExposureControl;
		protected MenuItemAdapter miUpdateAeAf;
		/// <summary>
		/// The Enabled flags of the capture menu items are what IsCaptureToTwainEnabled,
		/// IsCaptureToFileEnabled and CaptureToClipboard check before capturing.
		/// </summary>
		protected MenuItemAdapter miCaptureToTwain;
		protected MenuItemAdapter miCaptureToFile;
		protected MenuItemAdapter miCaptureToClipboard;

		protected MenuItemAdapter miReconnect;
		protected MenuItemAdapter miRotateRight;
		protected MenuItemAdapter miRotateLeft;
		protected MenuItemAdapter miRotationReset;
		protected MenuItemAdapter miCameraSettings;

		protected MenuItemAdapter miSelectCamera;

		protected MenuItemAdapter miSetGrid;
		protected MenuItemAdapter miSetCrossHair;
		protected MenuItemAdapter miWindowMode;
		protected MenuItemAdapter miCompactMode;

		protected MenuItemAdapter miNewProfile;
		protected MenuItemAdapter miUpdateProfile;
		protected MenuItemAdapter miProfileManager;

		protected MenuItemAdapter miOptions;
		protected MenuItemAdapter miProcessingSettings;
		protected MenuItemAdapter miLockOnExit;

		/// <summary>
		/// Stays null unless AppInfo.IsCapture, since AddTimerCommands returns early otherwise.
		/// </summary>
		protected MenuItemAdapter miTimer;

		/// <summary>
		/// These three stay null unless AppInfo.IsCapture; only AddCameraSwitchCommands assigns
		/// them.
		/// </summary>
		protected MenuItemAdapter miPrevCamera;
		protected MenuItemAdapter miNextCamera;

		protected MenuItemAdapter miNextCameraAuto;

		/// <summary>
		/// Assigned only by AddTlcCommands and only when AppInfo.IsCapture.
		/// </summary>
		protected MenuItemAdapter miTimeLapseCapture;

		/// <summary>
		/// Each button field is assigned inside the configure callback that GetButtons pairs with
		/// it, when BuildButtons hands the list to the commands panel.
		/// </summary>
		protected CommandLink btnCaptureToTwain;
		protected CommandLink btnCaptureToFile;
		protected CommandLink btnRotateRight, btnRotateLeft;
		protected CommandLink btnUpdateAeAf;
		protected CommandLink btnCameraSettings;
		protected CommandLink btnProcessingSettings;
		protected CommandLink btnClose;
		protected CommandLink btnSelectProfile;
		protected CommandLink btnCaptureToClipboard;

		private CommandsPanel commandsPanel;

		/// <summary>
		/// Set once by SetMainForm; everything that touches the window goes through this reference.
		/// </summary>
		private IMainForm mainForm;

		/// <summary>
		/// OnSizeChanged pushes the state on every size change. OnShown subscribes through
		/// DistinctUntilChanged, so Normal, Normal, Minimized calls WindowStateChanged only twice.
		/// Values pushed before that subscription exists are dropped, because a Subject keeps no
		/// history.
		/// </summary>
		private readonly Subject<FormWindowState> windowState = new Subject<FormWindowState>();
		/// <summary>
		/// OnCaptureBefore pushes true; OnCaptureAfter and a camera disconnect push false.
		/// </summary>
		private readonly Subject<bool> isCapturing = new Subject<bool>();

		/// <summary>
		/// Set by Capture and consumed by OnNextPreviewFrame, so a requested capture waits for a
		/// frame that arrives while capture is allowed.
		/// </summary>
		private bool shouldCapture;

		/// <summary>
		/// startedMode changes only in SetTwainMode and records a TWAIN launch. appMode is the
		/// current mode, switched by ChangeAppMode and set to Terminating when the form really
		/// closes.
		/// </summary>
		private ApplicationMode startedMode = ApplicationMode.Standalone;
		private ApplicationMode appMode = ApplicationMode.Standalone;

		protected bool IsTwainMode
		{
			get { return appMode == ApplicationMode.TWAIN; }
		}

		/// <summary>
		/// Window chrome size (form minus live view), measured in OnLoad. With a 800x600 form and a
		/// 640x480 live view it is 160x120, and PreviewSizeChanged adds it to a requested preview
		/// size.
		/// </summary>
		private Size sizeWithoutPlayer;
		private LiveViewSurface liveViewSurface;
		/// <summary>
		/// Starts false, so SetCompactMode(false) before any change returns immediately without
		/// touching menus or settings.
		/// </summary>
		private bool isCompactMode;

		private OverlayController overlayController;

		public Icon Icon { get; set; }

		public IApplicationController ApplicationController { get; set; }

		public IBusyIndicatorService BusyIndicator { get; set; }

		public IStatusService StatusService { get; set; }

		public IScheduler UIScheduler { get; set; }

		public ICameraSettingsUI CameraSettingsUI { get; set; }

		public IMessagingService MessagingService { get; set; }

		public IAuthorizationService AuthService { get; set; }

		public IProfilesUI ProfilesUI { get; set; }

		public ITimeLapseCaptureUI TimeLapseCaptureUI { get; set; }

		public Func<IHelpService> HelpServiceFactory { get; set; }
		
		public Func<IUpdaterService> UpdaterServiceFactory { get; set; }

		public Func<IAboutService> AboutServiceFactory { get; set; }

		public Func<IOptionsService> OptionsServiceFactory { get; set; }

		public IVoiceService VoiceService { get; set; }

		public ITimerService TimerService { get; set; }

		/// <summary>
		/// Lazy, so the info bar updater is only created on the first Update call in OnLoad,
		/// OnResize or UpdateInterface.
		/// </summary>
		public Lazy<CommonInfoUpdater> InfoBarUpdater { get; set; }

		public FileCaptureDestination FileCaptureDestination { get; set; }

		public TwainCaptureDestination TwainCaptureDestination { get; set; }

		public ClipboardCaptureDestination ClipboardCaptureDestination { get; set; }

		public bool IsCameraConnected
		{
			get { return ApplicationController.IsCameraConnected; }
		}

		public Size PreviewFrameSize
		{
			get { return ApplicationController.PreviewFrameSize; }
		}

		public Size LiveViewSize
		{
			get { return liveViewSurface.Size; }
		}

		public IObservable<bool> IsCapturing
		{
			get { return isCapturing; }
		}

		/// <summary>
		/// Emits once each time capturing ends. DistinctUntilChanged passes the first value, so a
		/// very first false (for example from a disconnect before any capture) also emits. The
		/// sequence true, false, false emits once.
		/// </summary>
		private readonly IObservable<Unit> captureCompleted;
		public IObservable<Unit> CaptureCompleted
		{
			get { return captureCompleted; }
		}

		protected bool IsMainFormVisible
		{
			get { return mainForm.Visible && mainForm.WindowState != FormWindowState.Minimized; }
		}

		protected MainFormPresenterBase()
		{
			// Built from the isCapturing subject in the constructor, so subscribers can attach
			// before any form exists.
			captureCompleted = isCapturing
				.DistinctUntilChanged()
				.Where(x => !x)
				.Select(_ => Unit.Default);
		}

		public void OnTwainStart()
		{
			// ChangeAppMode touches menu items and buttons, so it is run through UIScheduler.
			UIScheduler.Schedule(() => ChangeAppMode(ApplicationMode.TWAIN));
		}

		public void OnTwainEnd()
		{
			// After exit has begun, appMode must stay Terminating. A late TWAIN end would
			// otherwise switch it back to Standalone and could call CloseMainForm a second time.
			if (appMode == ApplicationMode.Terminating)
			{
				return;
			}

			UIScheduler.Schedule(() => ChangeAppMode(ApplicationMode.Standalone));
		}

		private void ChangeAppMode(ApplicationMode mode)
		{
			appMode = mode;
			// TWAIN capture needs both TWAIN mode and a connected camera; in Standalone both the
			// menu item and the button are disabled.
			bool isEnabled = IsTwainMode && IsCameraConnected;
			miCaptureToTwain.Enabled = btnCaptureToTwain.Enabled = isEnabled;
			// A session launched for TWAIN closes the window once TWAIN ends, but only when
			// CloseOnCapture is set.
			if (startedMode == ApplicationMode.TWAIN && appMode == ApplicationMode.Standalone && Settings.Default.CloseOnCapture)
			{
				CloseMainForm();
			}
		}

		public void Activate()
		{
			UIScheduler.Schedule(ShowMainForm);
		}

		public void Capture()
		{
			// Only records the request; the capture runs from OnNextPreviewFrame once a frame
			// arrives and the current mode's capture command is enabled.
			shouldCapture = true;
		}

		public void Shutdown()
		{
			// Any open image processor form is closed on its own control's thread and waited for
			// before the application exits. SingleOrDefault expects at most one such form and
			// throws if several are open.
			var imageProcessor = Application.OpenForms.OfType<ImageProcessorForm>().SingleOrDefault();
			if (imageProcessor != null)
			{
				new ControlScheduler(imageProcessor)
					.ScheduleAndWait(imageProcessor.Close);
			}
			Application.Exit();
		}

		private void ShowMainForm()
		{
			if (!mainForm.Visible)
			{
				mainForm.Show();
			}
			// Runs even when the form was already visible, so Activate always brings the window
			// forward.
			UnmanagedUtilities.BringAppToFront(mainForm.Handle);
		}

		public void SetTwainMode()
		{
			// Setting both fields lets a later return to Standalone close the window when
			// CloseOnCapture is set (see ChangeAppMode).
			startedMode = appMode = ApplicationMode.TWAIN;
		}

		public void SetShouldCapture()
		{
			Capture();
		}

		public void SetMainForm(IMainForm form)
		{
			// The order matters: controls must exist before text and icon are set, before settings
			// streams can update btnSelectProfile, and before the overlay controller draws on the
			// live view. Form and TWAIN events are hooked last.
			mainForm = form;

			InitControls();
			InitTextAndIcon();

			SubscribeToSettingsChanges();
			overlayController = new OverlayController(this);

			SubscribeToMainFormEvents();
			SubscribeToTwainEvents();
		}

		private void SubscribeToMainFormEvents()
		{
			mainForm.Load += OnLoad;
			mainForm.Shown += OnShown;
			mainForm.FormClosing += OnFormClosing;
			mainForm.FormClosed += OnFormClosed;
			mainForm.VisibleChanged += OnFormVisibleChanged;
			mainForm.SizeChanged += OnSizeChanged;
			mainForm.ResizeBegin += OnResizeBegin;
			mainForm.Resize += OnResize;
			mainForm.ResizeEnd += OnResizeEnd;
		}

		private void SubscribeToTwainEvents()
		{
			// The lambdas drop the sender and arguments and reuse the public entry points, which
			// marshal onto UIScheduler themselves.
			TwainMessenger.Instance.OnTwainStart += (s, e) => OnTwainStart();
			TwainMessenger.Instance.OnTwainEnd += (s, e) => OnTwainEnd();
		}

		private void SubscribeToSettingsChanges()
		{
			// A profile switch reapplies layout from Settings.Default and records the new name,
			// which is carried in the event data.
			Observable.FromEventPattern<EventArgs<string>>(
					h => CoreModuleAppSettings.ProfileChanged += h,
					h => CoreModuleAppSettings.ProfileChanged -= h)
				.Select(args => args.EventArgs.Data)
				.ObserveOn(UIScheduler)
				.Subscribe(ProfileChanged);

			// Updates to other profiles are ignored. The name check runs on the raising thread;
			// only the header refresh is moved to UIScheduler.
			Observable.FromEventPattern<EventArgs<string>>(
					h => CoreModuleAppSettings.ProfileUpdated += h,
					h => CoreModuleAppSettings.ProfileUpdated -= h)
				.Select(args => args.EventArgs.Data)
				.Where(name => profileName == name)
				.ObserveOn(UIScheduler)
				.Subscribe(name => CurrentProfileUpdated());

			// Before a profile is saved, the current window position, size and state are written
			// into Settings.Default and saved.
			Observable.FromEventPattern(
					h => CoreModuleAppSettings.ProfileSaving += h,
					h => CoreModuleAppSettings.ProfileSaving -= h)
				.ObserveOn(UIScheduler)
				.Subscribe(_ => ProfileSaving());

			Observable.FromEventPattern(
					h => CoreModuleAppSettings.LatestProfileModified += h,
					h => CoreModuleAppSettings.LatestProfileModified -= h)
				.ObserveOn(UIScheduler)
				.Subscribe(_ => ProfileModified());

			// ObserveOn comes before Select, so Settings.Default.Profile is read on the UI
			// scheduler. Only a change to null or empty resets the displayed profile.
			Observable.FromEventPattern<PropertyChangedEventArgs>(Settings.Default, "PropertyChanged")
				.Where(e => e.EventArgs.PropertyName == "Profile")
				.ObserveOn(UIScheduler)
				.Select(_ => Settings.Default.Profile)
				.Where(string.IsNullOrEmpty)
				.Subscribe(_ => CurrentProfileReset());

			// Toggling the touchscreen setting switches the command buttons' bordered style
			// immediately.
			Observable.FromEventPattern<PropertyChangedEventArgs>(Settings.Default, "PropertyChanged")
				.Where(e => e.EventArgs.PropertyName == "TouchscreenInterface")
				.ObserveOn(UIScheduler)
				.Subscribe(_ => ApplyTouchscreenInterface());
		}

		/// <summary>
		/// Name shown on the profile button. Set by ProfileChanged, cleared by CurrentProfileReset;
		/// null or empty shows the plain caption.
		/// </summary>
		private string profileName;

		/// <summary>
		/// Kept so that OnFormClosed can dispose the camera settings visibility subscription.
		/// </summary>
		private IDisposable cameraSettingsVisibleSubscription;

		private void InitControls()
		{
			// The main menu comes first because BuildTrayMenu and the buttons don't depend on it.
			// InitMainPanel must create liveViewSurface before BuildButtons and CustomizeUI, which
			// subclasses may use to reach it.
			BuildMainMenu();
			BuildTrayMenu();
			InitMainPanel();
			BuildButtons();

			CustomizeUI(mainForm);
		}

		/// <summary>
		/// Hook called once all menus, the live view and the buttons exist.
		/// </summary>
		protected virtual void CustomizeUI(IMainForm mainForm)
		{
		}

		private void ApplySettings()
		{
			var formLocation = Settings.Default.MainFormLocation;
			// Negative saved coordinates are clamped, so (-8, 20) becomes (0, 20). An empty
			// location keeps the form's own placement.
			if (!formLocation.IsEmpty)
			{
				formLocation.X = Math.Max(formLocation.X, 0);
				formLocation.Y = Math.Max(formLocation.Y, 0);
				mainForm.Location = formLocation;
			}

			var formSize = Settings.Default.MainFormSize;
			// A saved size is applied only if it is not smaller than the minimum size OnLoad
			// computes. With a 480x360 minimum, a saved 300x400 is ignored.
			if (!formSize.IsEmpty && formSize.Width >= mainForm.MinimumSize.Width && formSize.Height >= mainForm.MinimumSize.Height)
			{
				mainForm.Size = Settings.Default.MainFormSize;
			}

			mainForm.WindowState = Settings.Default.MainFormWindowState;

			// Returns early if the compact state already matches.
			SetCompactMode(Settings.Default.CompactMode);
			ApplicationController.ApplyRotationSettings();

		}

		private void ProfileChanged(string profileName)
		{
			// Layout, compact mode and rotation are reapplied before the new name is shown, and
			// the modified marker is cleared.
			ApplySettings();
			this.profileName = profileName;
			ShowProfileName(false);
		}

		private void ShowProfileName(bool isModified)
		{
			// Without a profile the button shows just the Main_Profile caption.
			if (string.IsNullOrEmpty(profileName))
			{
				btnSelectProfile.HeaderText = Resources.Main_Profile;
				return;
			}

			// For profile "Lab" the header reads "<Main_Profile>: Lab", with a trailing '*' when
			// isModified.
			btnSelectProfile.HeaderText = string.Format("{0}: {1}", Resources.Main_Profile, profileName);
			if (isModified)
			{
				btnSelectProfile.HeaderText += '*';
			}
		}

		private void CurrentProfileUpdated()
		{
			ShowProfileName(false);
		}

		private void ProfileSaving()
		{
			SaveSettings();
		}

		private void ProfileModified()
		{
			ShowProfileName(true);
		}

		private void CurrentProfileReset()
		{
			profileName = string.Empty;
			ShowProfileName(false);
		}

		private void OnLoad(object sender, EventArgs e)
		{
			// The chrome is measured from the form's designed size before any saved size is
			// applied. Form 800x600 with a live view of 640x480 gives sizeWithoutPlayer 160x120
			// and a form minimum of 480x360.
			liveViewSurface.MinimumSize = new Size(320, 240);
			sizeWithoutPlayer = new Size(
				mainForm.Size.Width - liveViewSurface.Width,
				mainForm.Size.Height - liveViewSurface.Height);
			mainForm.MinimumSize = sizeWithoutPlayer + liveViewSurface.MinimumSize;

			// Must run after MinimumSize is set, since ApplySettings checks the saved size against
			// it.
			ApplySettings();

			// The current lock states are applied once here; their change streams are only
			// subscribed in OnShown.
			LockedModeChanged(AuthService.LockedMode);
			LockOnExitChanged(AuthService.LockOnExit);

			InfoBarUpdater.Value.Update();

			// The busy indicator is parented to the live view, so its messages appear over the
			// preview.
			BusyIndicator.SetParent(liveViewSurface);
		}

		private void OnShown(object sender, EventArgs e)
		{
			// The wait cursor and busy message cover controller setup; the finally block clears
			// both whether setup succeeds or fails.
			mainForm.UseWaitCursor = true;
			BusyIndicator.Show(Resources.Main_Loading);
			AuthService.LockedModeChanged
				.Subscribe(LockedModeChanged);
			AuthService.LockOnExitChanged
				.Subscribe(LockOnExitChanged);
			// If setup throws a MarsException, the error is logged and reported and OnShown
			// returns. The update check, camera connection and the remaining subscriptions below
			// are then skipped.
			try
			{
				VoiceService.Start();
				ApplicationController.PreviewStarted
					.ObserveOn(UIScheduler)
					.Subscribe(_ => BusyIndicator.Close());
				ApplicationController.NextPreviewFrame
					.ObserveOn(UIScheduler)
					.Subscribe(OnNextPreviewFrame);
				ApplicationController.CaptureCompleted
					.ObserveOn(UIScheduler)
					.Subscribe(OnCaptureCompleted);
				ApplicationController.CameraConnected
					.ObserveOn(UIScheduler)
					.Subscribe(CameraConnected);
				ApplicationController.ReconnectRequested
					.ObserveOn(UIScheduler)
					.Subscribe(_ => ConnectToCamera(true));
				ApplicationController.ImageCaptureRequested
					.ObserveOn(UIScheduler)
					.Subscribe(_ => CaptureInCurrentMode());
				ApplicationController.ConfigureWorker();
			}
			catch (MarsException ex)
			{
				Log.Error(ex.ToString());
				MessagingService.Error(Resources.Main_FatalError);
				return;
			}
			finally
			{
				BusyIndicator.Close();
				mainForm.ResetWaitCursor();
			}

			// The update check runs through the UI scheduler and is not awaited. The true argument
			// is what separates it from the menu's CheckUpdate(false).
			Observable.Start(() => UpdaterServiceFactory.Invoke().CheckUpdate(true), UIScheduler);

			StatusService.Update(Resources.Status_NoCamera);

			// false means no selection dialog: with several cameras the saved one is used, or else
			// the first.
			ConnectToCamera(false);

			// The menu check mark always follows the settings window. The preference is saved only
			// while a camera is connected, so the window closing on disconnect (CameraConnected)
			// does not overwrite it.
			cameraSettingsVisibleSubscription = CameraSettingsUI.FormVisible.Subscribe(
				(bool visible) =>
				{
					miCameraSettings.Checked = visible;
					if(!IsCameraConnected)
						return;
					Settings.Default.CameraSettingsVisible = visible;
					Settings.Default.Save();
				});

			// CameraFound carries whether the found camera is supported. Two subscriptions split
			// it into a status message and an informational dialog.
			var cameraFound = ApplicationController.CameraList.CameraFound.ObserveOn(UIScheduler);

			cameraFound.Where(supported => supported)
				.Subscribe(_ => StatusService.Update(Resources.Main_CameraFound));

			cameraFound.Where(supported => !supported)
				.Subscribe(_ => MessagingService.Info(Resources.Main_UnsupportedCameraConnected));

			var cameraReady = ApplicationController.CameraList.CameraReady.ObserveOn(UIScheduler);

			// A camera becoming ready triggers a connection attempt only when none is connected;
			// otherwise the status line is just cleared.
			cameraReady.Where(_ => !IsCameraConnected)
				.Subscribe(_ => ConnectToCamera(false));

			cameraReady.Where(_ => IsCameraConnected)
				.Subscribe(_ => StatusService.Update(""));

			// The window state subscription starts only here, so sizes changed before the form is
			// shown don't pause or resume the controller.
			windowState.DistinctUntilChanged().Subscribe(WindowStateChanged);

			Shown();
		}

		protected virtual void Shown()
		{
		}

		private void OnExitClick(object sender, EventArgs eventArgs)
		{
			ExitApplication();
		}

		private void ExitApplication()
		{
			// Terminating is set before closing so OnFormClosing lets the close through instead of
			// hiding to the tray.
			appMode = ApplicationMode.Terminating;
			CloseMainForm();
		}

		private void CloseMainForm()
		{
			mainForm.Close();
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// The form hides to the tray only when the user closes it, HideToTray is on and exit
			// hasn't begun. Any other reason, such as a closing system, really exits. Setting
			// Terminating also makes OnTwainEnd ignore later notifications.
			bool mustExit = e.CloseReason != CloseReason.UserClosing
			                || !Settings.Default.HideToTray
			                || appMode == ApplicationMode.Terminating;

			if (mustExit)
			{
				appMode = ApplicationMode.Terminating;
				return;
			}
			// The close is cancelled, and the tray icon is shown so the hidden window can be
			// restored.
			e.Cancel = true;
			mainForm.TrayIcon.Visible = true;
			mainForm.Hide();
		}

		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
			// Exceptions from disposing or stopping the controller are swallowed so that the auth
			// exit handling and the settings save below still run.
			try
			{
				cameraSettingsVisibleSubscription?.Dispose();
				ApplicationController.Stop();
			}
			catch
			{
			}
			AuthService.HandleApplicationExit();

			SaveSettings();
		}

		private void SaveSettings()
		{
			// Window properties are copied into Settings.Default before saving; see
			// StoreWindowProperties for how maximized and minimized states are stored.
			StoreWindowProperties();
			Settings.Default.Save();
		}

		private void OnRestoreClick(object sender, EventArgs e)
		{
			mainForm.Show();
		}


		private void OnFormVisibleChanged(object sender, EventArgs e)
		{
			// The tray icon is visible exactly while the form is hidden.
			mainForm.TrayIcon.Visible = !mainForm.Visible;
			if (!mainForm.Visible)
			{
				// In TWAIN mode, hiding the window tells the TWAIN side the source was closed; the
				// live view is paused while hidden.
				if (IsTwainMode)
				{
					TwainMessenger.Instance.NotifyTwainClose();
				}
				ApplicationController.Pause();
			}
			else
			{
				ApplicationController.Resume();

				// Reopens the camera settings window if it was open before, but only with a
				// connected camera.
				if (Settings.Default.CameraSettingsVisible && IsCameraConnected)
				{
					CameraSettingsUI.Show();
				}
			}
			// Runs on both branches, so the settings window follows the main window's visibility.
			CameraSettingsUI.SetVisible(mainForm.Visible);
		}

		private void WindowStateChanged(FormWindowState state)
		{
			// Minimizing pauses the controller; any other state resumes it.
			if (state == FormWindowState.Minimized)
			{
				ApplicationController.Pause();
				return;
			}

			ApplicationController.Resume();

			if (Settings.Default.CameraSettingsVisible && IsCameraConnected)
			{
				CameraSettingsUI.Show();
				CameraSettingsUI.SetVisible(mainForm.Visible);
			}
		}

		private void OnSizeChanged(object sender, EventArgs e)
		{
			// Pushes the state on every size change; WindowStateChanged only sees actual
			// transitions.
			windowState.OnNext(mainForm.WindowState);
			SizeChanged();
		}

		protected virtual void SizeChanged()
		{
		}

		private void OnResizeBegin(object sender, EventArgs e)
		{
			// The controller is paused for the whole drag resize and resumed in OnResizeEnd.
			ApplicationController.Pause();
			ResizeBegin();
		}

		protected virtual void ResizeBegin()
		{
		}

		private void OnResize(object sender, EventArgs e)
		{
			Resizing();
			InfoBarUpdater.Value.Update();
		}

		protected virtual void Resizing()
		{
		}

		private void OnResizeEnd(object sender, EventArgs e)
		{
			ApplicationController.Resume();

			ResizeEnd();
			// Window properties are only updated in memory here; they are written to disk by
			// SaveSettings.
			StoreWindowProperties();
		}

		private void StoreWindowProperties()
		{
			// While maximized, the last normal location and size are kept so a later restore
			// returns to them.
			if (mainForm.WindowState != FormWindowState.Maximized)
			{
				Settings.Default.MainFormLocation = mainForm.Location;
				Settings.Default.MainFormSize = mainForm.Size;
			}
			// A minimized window is stored as Normal, so the next start does not open minimized.
			Settings.Default.MainFormWindowState =
				mainForm.WindowState == FormWindowState.Minimized
					? FormWindowState.Normal
					: mainForm.WindowState;
		}

		protected virtual void ResizeEnd()
		{
		}

		private void SetPreviewSize(int scalePercents)
		{
			// Floating-point division keeps fractions: 33 gives 0.33, where integer division would
			// give 0.
			var scale = scalePercents / 100.0;
			var scaled = DrawingUtils.Scale(ApplicationController.PreviewFrameSize, scale);

			PreviewSizeChanged(scaled);
		}

		private void PreviewSizeChanged(Size newSize)
		{
			// A maximized window is switched to Normal first so the new size takes effect.
			if (mainForm.WindowState == FormWindowState.Maximized)
			{
				mainForm.WindowState = FormWindowState.Normal;
			}

			// With a chrome of 160x120 and a scaled preview of 640x360, the form becomes 800x480.
			mainForm.Size = sizeWithoutPlayer + newSize;
		}

		public virtual void ToggleCameraSettings()
		{
			// The menu check mark is the record of whether the camera settings window is open.
			if (!miCameraSettings.Checked)
			{
				CameraSettingsUI.Show();
				miCameraSettings.Checked = true;
				return;
			}
			CameraSettingsUI.Close();
			miCameraSettings.Checked = false;
		}

		private void OnOptionsClick(object sender, EventArgs e)
		{
			// Detector options are reapplied only when Show returns true.
			if (OptionsServiceFactory.Invoke().Show())
			{
				ApplicationController.SetDetectorOptions();
			}
		}

		private void ShowProcessingSettings()
		{
			ImageProcessor.Configure();
		}

		public void SetCompactMode(bool isCompactMode)
		{
			// No-op when the state is unchanged, so menus and saved settings are left as they are.
			if (this.isCompactMode == isCompactMode)
			{
				return;
			}

			this.isCompactMode = isCompactMode;
			miWindowMode.Checked = !isCompactMode;
			miCompactMode.Checked = isCompactMode;
			mainForm.SetCompactMode(isCompactMode);

			// In compact mode the rotate and processing buttons are hidden, and the whole main
			// menu is offered as the live view's context menu, built from the same menuItems.
			CommandLink[] commands = { btnRotateLeft, btnRotateRight, btnProcessingSettings };
			if (isCompactMode)
			{
				commandsPanel.HideButtons(commands);
				liveViewSurface.ContextMenu = new ContextMenu(menuItems.Select(x => x.GetMenuItem()).ToArray());
			}
			else
			{
				commandsPanel.ShowButtons(commands);
				liveViewSurface.ContextMenu = null;
			}

			// Saves only when the persisted value differs, which avoids a save when ApplySettings
			// restores the stored mode.
			if (Settings.Default.CompactMode != isCompactMode)
			{
				Settings.Default.CompactMode = isCompactMode;
				Settings.Default.Save();
			}
		}

		private void NewProfile()
		{
			ProfilesUI.NewProfile();
		}

		private void ShowSelectProfileMenu()
		{
			var location = btnSelectProfile.Location;
			// The profile menu opens just below the profile button, anchored at its left edge.
			var anchor = new Point(location.X, btnSelectProfile.Location.Y + btnSelectProfile.Height);
			ProfilesUI.ShowSelectProfileMenu(anchor);
		}

		private void UpdateProfile()
		{
			ProfilesUI.ShowUpdateProfile();
		}

		private void ShowProfileManager()
		{
			ProfilesUI.ShowManager();
		}

		private void ChangePassword()
		{
			AuthService.ChangePassword();
		}

		private void ToggleLockedMode()
		{
			AuthService.ToggleLockedMode();
		}

		protected virtual void LockedModeChanged(bool locked)
		{
			// The form, menu texts and admin items follow the lock. UpdateInterface then
			// recomputes the lock-dependent enables, and the image processor gets the same state.
			mainForm.SetLocked(locked);

			miAdminLockSettings.Text = locked ? Resources.Main_UnblockParameters : Resources.Main_BlockParameters;
			miAdminPassword.Enabled = !locked;
			miLockOnExit.Enabled = !locked;
			miNewProfile.Enabled = !locked;
			miUpdateProfile.Enabled = !locked;
			miProfileManager.Enabled = !locked;

			UpdateInterface();

			ImageProcessor.LockedMode = locked;
		}

		private void ToggleBlockOnExit()
		{
			AuthService.ToggleLockOnExit();
		}

		private void LockOnExitChanged(bool lockOnExit)
		{
			miLockOnExit.Checked = lockOnExit;
		}

		private void SelectCamera()
		{
			ICameraInfo cameraInfo;
			// The dialog is disposed before connecting. Cancel, or OK with no selection, leaves
			// the current camera untouched.
			using (var dlg = new CameraSelectForm())
			{

				dlg.SetCameras(ApplicationController.CameraList.Get(), ApplicationController.CurrentCameraID);
				if (dlg.ShowDialog() != DialogResult.OK)
				{
					return;
				}

				cameraInfo = dlg.SelectedCameraInfo;
			}

			if (cameraInfo == null)
			{
				return;
			}

			ConnectToCamera(cameraInfo);
		}

		protected void UpdateInterface()
		{
			// Normal state: everything allowed, subject to the connection, TWAIN and lock checks.
			UpdateInterface(true);
		}

		protected void UpdateInterface(bool enable)
		{
			// enable false disables every control, which is used during capture and AE/AF updates.
			// Camera commands also need a connection. Example: connected, standalone, locked gives
			// file, clipboard, AE/AF and camera settings enabled, and TWAIN, rotation, processing
			// and options disabled.
			bool isEnabled = enable && IsCameraConnected;

			btnCaptureToTwain.Enabled = miCaptureToTwain.Enabled = isEnabled && IsTwainMode;

			btnCaptureToFile.Enabled = miCaptureToFile.Enabled = isEnabled;

			btnCaptureToClipboard.Enabled = miCaptureToClipboard.Enabled = isEnabled;

			btnRotateRight.Enabled = miRotateRight.Enabled = isEnabled && !AuthService.LockedMode;
			btnRotateLeft.Enabled = miRotateLeft.Enabled = isEnabled && !AuthService.LockedMode;

			miRotationReset.Enabled = isEnabled && !AuthService.LockedMode;

			btnUpdateAeAf.Enabled = miUpdateAeAf.Enabled = isEnabled;

			btnCameraSettings.Enabled = miCameraSettings.Enabled = isEnabled;
			// Profile selection, camera selection and view mode depend only on enable, not on a
			// connected camera.
			btnSelectProfile.Enabled = enable;
			btnProcessingSettings.Enabled = miProcessingSettings.Enabled = enable && !AuthService.LockedMode;

			miSelectCamera.Enabled = enable;
			miOptions.Enabled = enable && !AuthService.LockedMode;

			miWindowMode.Enabled = miCompactMode.Enabled = enable;

			// Subclasses get both the global flag and the combined camera flag.
			UpdateInterfaceInternal(enable, isEnabled);

			InfoBarUpdater.Value.Update();
			// The camera settings window is locked whenever camera operations are not allowed.
			CameraSettingsUI.SetLocked(!isEnabled);
		}

		protected abstract void UpdateInterfaceInternal(bool enable, bool allowCameraOperations);

		private void ConnectToCamera(bool reconnect)
		{
			var cameras = ApplicationController.CameraList.Get();
			// With no cameras only the UI is refreshed, which disables the camera commands.
			if (cameras.Count == 0)
			{
				UpdateInterface();
				return;
			}

			ICameraInfo currentCamera = null;
			// With several cameras, the camera whose ID matches the saved CameraName is preferred.
			// If it is missing on a reconnect, the selection dialog opens instead. Example: three
			// cameras, saved ID absent, reconnect false: the first camera is connected.
			if (cameras.Count > 1)
			{
				string currentID = Settings.Default.CameraName;
				currentCamera = cameras.FirstOrDefault(ci => ci.ID == currentID);
				if (currentCamera == null && reconnect)
				{
					SelectCamera();
					return;
				}
			}

			ConnectToCamera(currentCamera ?? cameras.First());
		}

		private void ConnectToCamera(ICameraInfo camera)
		{
			ApplicationController.ConnectCamera(camera);
		}

		protected virtual void CameraConnected(bool connected)
		{
			UpdateInterface();

			// A new connection shows the initializing indicator, which the PreviewStarted
			// subscription closes.
			if (connected)
			{
				BusyIndicator.Show(Resources.Main_InitializingCamera);
				return;
			}

			// A disconnect ends any capture state, clears the busy indicator and the last frame,
			// and closes the camera settings window.
			isCapturing.OnNext(false);
			BusyIndicator.Close();
			liveViewSurface.Image = null;
			CameraSettingsUI.Close();
		}

		protected void DisconnectThenExecute(Action action)
		{
			// The subscription is made before Stop so the disconnect notification is not missed.
			// Take(1) runs the action once on the first false and then completes.
			ApplicationController.CameraConnected
				.ObserveOn(UIScheduler)
				.Where(connected => !connected)
				.Take(1)
				.Subscribe(_ => action());
			ApplicationController.Stop();
		}

		protected void ReconnectCamera()
		{
			DisconnectThenExecute(() => { ConnectToCamera(true); });
		}

		private void OnNextPreviewFrame(Bitmap frame)
		{
			// Frames arrive through UIScheduler (see OnShown), so setting the image here happens
			// on the UI side.
			liveViewSurface.Image = frame;
			// the request waits for a frame that can be captured (not while capturing or connecting)
			if (shouldCapture && (IsTwainMode ? IsCaptureToTwainEnabled : IsCaptureToFileEnabled))
			{
				// The flag is cleared before capturing so later frames don't start a second
				// capture for the same request.
				shouldCapture = false;
				CaptureInCurrentMode();
			}
		}

		public virtual void UpdateAeAf()
		{
			try
			{
				// Controls are disabled while the controller updates AE/AF; the finally block
				// re-enables them even if the update throws.
				UpdateInterface(false);
				ApplicationController.UpdateAeAf();
			}
			finally
			{
				UpdateInterface();
			}
		}

		public bool IsUpdateAeAfEnabled
		{
			// Follows the button, which UpdateInterface keeps in step with its menu item.
			get { return btnUpdateAeAf.Enabled; }
		}

		public void CaptureToFile()
		{
			// Silently ignored while file capture is disabled (no camera, capture in progress, or
			// UI disabled).
			if (!IsCaptureToFileEnabled)
			{
				return;
			}

			CaptureImage(FileCaptureDestination);
		}

		public bool IsCaptureToFileEnabled
		{
			get { return miCaptureToFile.Enabled; }
		}

		public void CaptureToTwain()
		{
			// Silently ignored unless in TWAIN mode with a connected camera and the UI enabled.
			if (!IsCaptureToTwainEnabled)
			{
				return;
			}

			CaptureImage(TwainCaptureDestination);
		}

		public bool IsCaptureToTwainEnabled
		{
			get { return miCaptureToTwain.Enabled; }
		}

		public void CaptureToClipboard()
		{
			if (!miCaptureToClipboard.Enabled)
			{
				return;
			}

			CaptureImage(ClipboardCaptureDestination);
		}

		private void CaptureInCurrentMode()
		{
			// The mode decides the destination: TWAIN in TWAIN mode, file otherwise; the clipboard
			// is never chosen here.
			if (IsTwainMode)
			{
				CaptureToTwain();
				return;
			}

			CaptureToFile();
		}

		private void CaptureImage(ICaptureDestination destination)
		{
			// success starts true, so if OnCaptureBefore, the busy indicator or the controller
			// throws, the finally block still restores the UI through OnCaptureAfter. When
			// CaptureImage returns false, restoring is left to OnCaptureCompleted, which also
			// calls OnCaptureAfter.
			bool success = true;
			try
			{
				OnCaptureBefore();
				BusyIndicator.Show(Resources.Main_Capturing);

				success = ApplicationController.CaptureImage(destination);
			}
			finally
			{
				if (success)
				{
					OnCaptureAfter();
				}
			}
		}

		private void OnCaptureCompleted(CaptureResult result)
		{
			// Runs for every result delivered by the controller's CaptureCompleted and always
			// closes the busy indicator and restores the UI.
			BusyIndicator.Close();
			OnCaptureAfter();

			// && binds tighter than ||, so this is (CloseOnCapture and successful) or CloseApp.
			// With CloseOnCapture off, a CloseApp result still closes the window.
			if (Settings.Default.CloseOnCapture && result.IsSuccessful() ||
			    result == CaptureResult.CloseApp)
			{
				CloseMainForm();
			}
		}

		private void OnCaptureBefore()
		{
			// isCapturing goes true before the UI is disabled and the timer and voice informant
			// start.
			isCapturing.OnNext(true);
			UpdateInterface(false);
			TimerService.Start();
			VoiceService.RunInformant();
		}

		private void OnCaptureAfter()
		{
			StatusService.Update(string.Empty);
			VoiceService.ResetInformant();
			UpdateInterface();
			// false is pushed last, after the controls are re-enabled, so CaptureCompleted
			// subscribers see an enabled UI.
			isCapturing.OnNext(false);
		}

		public void SetOverlay(DrawOverlay overlay)
		{
			liveViewSurface.SetOverlay(overlay);
		}

		protected void AddCameraSwitchCommands()
		{
			if (!AppInfo.IsCapture)
			{
				return;
			}
			// Ctrl+PageUp and Ctrl+PageDown step through the camera list; see SwitchCamera for
			// wrap-around.
			menuCamera.Items.Add(
				miPrevCamera = new MenuItemAdapter(
					Resources.PreviousCamera, null, (s, e) => PrevCamera())
				               	{ShortcutKeys = Keys.Control | Keys.PageUp});
			menuCamera.Items.Add(
				miNextCamera = new MenuItemAdapter(
					Resources.NextCamera, null, (s, e) => NextCamera())
				               	{ShortcutKeys = Keys.Control | Keys.PageDown});

			menuCamera.Items.Add(
				miNextCameraAuto = new MenuItemAdapter(Resources.NextCameraAuto, null, (s, e) => ToggleNextCameraAuto()));
			// Switch commands are enabled only when more than one camera is listed, and this is
			// rechecked whenever a camera becomes ready.
			UpdateSwitchControls();

			ApplicationController.CameraList
				.CameraReady
				.ObserveOn(UIScheduler)
				.Subscribe(_ => UpdateSwitchControls());

			// After each successful capture with auto-next checked, the next camera is connected.
			// There is no ObserveOn here, so NextCamera runs on the thread that raises
			// CaptureCompleted.
			ApplicationController.CaptureCompleted
				.Where(_ => miNextCameraAuto.Checked)
				.Where(result => result.IsSuccessful())
				.Subscribe(_ => NextCamera());

			// Restored from settings after the subscriptions are made; the subscription reads
			// Checked at each capture.
			miNextCameraAuto.Checked = Settings.Default.NextCameraAuto;
		}

		private void ToggleNextCameraAuto()
		{
			miNextCameraAuto.Checked = !miNextCameraAuto.Checked;
			// Only updated in memory; it is written to disk on the next Settings.Default.Save, for
			// example in SaveSettings.
			Settings.Default.NextCameraAuto = miNextCameraAuto.Checked;
		}

		private void UpdateSwitchControls()
		{
			var cameraList = ApplicationController.CameraList.Get();
			bool enabled = cameraList.Count > 1;
			miPrevCamera.Enabled = miNextCamera.Enabled = miNextCameraAuto.Enabled = enabled;
		}

		private void PrevCamera()
		{
			SwitchCamera(-1);
		}

		private void NextCamera()
		{
			SwitchCamera(1);
		}

		private void SwitchCamera(int step)
		{
			var cameraList = ApplicationController.CameraList.Get();
			// If the current ID is not in the list, IndexOf gives -1. Wrap-around example with 3
			// cameras: index 0 and step -1 gives (0 - 1 + 3) % 3 = 2. For index -1, step 1 gives 0
			// and step -1 gives 1.
			var current = cameraList.FirstOrDefault(ci => ci.ID == ApplicationController.CurrentCameraID);
			int idx = cameraList.IndexOf(current);
			int newIdx = (idx + step + cameraList.Count) % cameraList.Count;
			var newCamera = cameraList[newIdx];
			// The current camera is stopped first, and the new one is connected once the
			// disconnect is reported.
			DisconnectThenExecute(() => ApplicationController.ConnectCamera(newCamera));
		}

		protected void AddTimerCommands()
		{
			if (!AppInfo.IsCapture)
			{
				return;
			}

			// Off starts checked, matching a timer assumed disabled at startup. Each item's Tag
			// holds its seconds or one of the TimerOff / TimerCustom markers.
			var off = new MenuItemAdapter(Resources.Main_TimerOff, null, OnTimerChanged) {Tag = TimerOff, Checked = true};
			var sec2 = new MenuItemAdapter(Resources.Main_Timer2sec, null, OnTimerChanged) {Tag = 2};
			var sec3 = new MenuItemAdapter(Resources.Main_Timer3sec, null, OnTimerChanged) {Tag = 3};
			var sec5 = new MenuItemAdapter(Resources.Main_Timer5sec, null, OnTimerChanged) {Tag = 5};
			var sec10 = new MenuItemAdapter(Resources.Main_Timer10sec, null, OnTimerChanged) {Tag = 10};
			var custom = new MenuItemAdapter(Resources.Main_TimerCustom, null, OnTimerChanged) {Tag = TimerCustom};
			menuCamera.Items.Add(new MenuItemSeparator());
			miTimer = new MenuItemAdapter(Resources.Main_Timer)
			          	{
			          		Items =
			          			{
			          				off, sec2, sec3, sec5, sec10, custom
			          			}
			          	};
			menuCamera.Items.Add(miTimer);
		}

		private void OnTimerChanged(object sender, EventArgs e)
		{
			// The clicked item is found by comparing each adapter's ToolStripItem with the sender.
			var currentItem = miTimer.Items.Find(c => c.GetToolStripItem() == sender);
			var seconds = (int) currentItem.Tag;
			// Clicking the already checked fixed option does nothing; Custom always prompts, so
			// its value can be changed again.
			if (currentItem.Checked && seconds != TimerCustom)
			{
				return;
			}

			if (seconds == TimerCustom)
			{
				// The dialog starts at the current timer value, at least 1, and accepts 1 to 999.
				// Cancelling leaves the current selection and timer unchanged.
				seconds = Math.Max(1, TimerService.Seconds);
				if (
					!MessagingService.NumberInputDialog(Resources.Main_Timer, Resources.Main_EnterTimerSeconds, 1, 999,
					                                    ref seconds))
				{
					return;
				}
			}
			// Only one timer item is checked at a time. Example: choosing 5 sets Seconds 5 and
			// Enabled true; choosing Off sets Seconds 0 and Enabled false.
			miTimer.Items.ForEach(c => c.Checked = false);
			currentItem.Checked = true;
			TimerService.Seconds = seconds;
			TimerService.Enabled = seconds != TimerOff;
		}

		private void AddTlcCommands()
		{
			if (!AppInfo.IsCapture)
			{
				return;
			}

			miTimeLapseCapture = new MenuItemAdapter(Resources.Main_TimeLapseCapture, null, (s, e) => ShowTlcView());
			menuCamera.Items.Add(miTimeLapseCapture);
		}

		private void ShowTlcView()
		{
			TimeLapseCaptureUI.Show();
		}

		private void InitMainPanel()
		{
			AddLiveView();
			// The live view is created first because the countdown control is given both the main
			// panel and the live view surface.
			VoiceService.AddCountDownControl(mainForm.MainPanel, liveViewSurface);
		}

		private void AddLiveView()
		{
			liveViewSurface = new LiveViewSurface
			                  	{
			                  		IsAutoresizable = false,
			                  		BackColor = Color.Black,
			                  		ForeColor = Color.Black,
			                  		Dock = DockStyle.Fill
			                  	};

			mainForm.MainPanel.Controls.Add(liveViewSurface);
		}

		private void BuildMainMenu()
		{
			// The optional camera commands are appended to menuCamera before the items are copied
			// onto the menu strip; anything added after AddRange would not appear there.
			CreateMainMenuItems();
			AddCameraSwitchCommands();
			AddTimerCommands();
			AddTlcCommands();
			mainForm.MainMenu.Items.AddRange(menuItems.Select(x => x.GetToolStripItem()).ToArray());
			mainForm.MainMenu.PerformLayout();
		}

		/// <summary>
		/// Overrides must assign menuItems and every mi field that UpdateInterface,
		/// LockedModeChanged and SetCompactMode use, or those methods will dereference null.
		/// </summary>
		protected virtual void CreateMainMenuItems()
		{
			var file = new MenuItemAdapter(Resources.Main_MenuFile);
			file.Items.Add(miOptions = new MenuItemAdapter(Resources.Main_MenuOptions, null, OnOptionsClick) {ShortcutKeys = Keys.O | Keys.Alt});
			file.Items.Add(miProcessingSettings = new MenuItemAdapter(Resources.Main_MenuProcessingSettings, null, (s, e) => ShowProcessingSettings()));
			file.Items.Add(new MenuItemSeparator());
			file.Items.Add(new MenuItemAdapter(Resources.Main_MenuExit, null, OnExitClick) {ShortcutKeys = Keys.X | Keys.Alt});

			var view = new MenuItemAdapter(Resources.Main_MenuView);
			view.Items.Add(
				miCameraSettings
					= new MenuItemAdapter(
						Resources.Main_MenuCameraSettings, null,
						(s, e) => ToggleCameraSettings()) {ShortcutKeys = Keys.F3});

			view.Items.Add(new MenuItemSeparator());
			// The two view mode items act as a radio pair; SetCompactMode keeps their check marks
			// opposite.
			view.Items.Add(miWindowMode = new MenuItemAdapter(Resources.Main_WindowMode, null, (s, e) => SetCompactMode(false))
			                              	{Checked = !Settings.Default.CompactMode});
			view.Items.Add(miCompactMode = new MenuItemAdapter(Resources.Main_CompactMode, null, (s, e) => SetCompactMode(true)) {Checked = Settings.Default.CompactMode});

			view.Items.Add(new MenuItemSeparator());
			// Alt+1 to Alt+0 resize the window to the preview frame at fixed percentages, from 10%
			// to 400%.
			view.Items.Add(new MenuItemAdapter("10%", null,
			                                   (s, e) => SetPreviewSize(10))
			               	{ShortcutKeys = Keys.D1 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter("25%", null,
			                                   (s, e) => SetPreviewSize(25))
			               	{ShortcutKeys = Keys.D2 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter("33%", null,
			                                   (s, e) => SetPreviewSize(33))
			               	{ShortcutKeys = Keys.D3 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter("50%", null,
			                                   (s, e) => SetPreviewSize(50))
			               	{ShortcutKeys = Keys.D4 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter("75%", null,
			                                   (s, e) => SetPreviewSize(75))
			               	{ShortcutKeys = Keys.D5 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter(Resources.Main_MenuActualSize, null,
			                                   (s, e) => SetPreviewSize(100))
			               	{ShortcutKeys = Keys.Multiply | Keys.Alt, ShortcutKeyDisplayString = "Alt+*"});
			view.Items.Add(new MenuItemAdapter("150%", null,
			                                   (s, e) => SetPreviewSize(150))
			               	{ShortcutKeys = Keys.D6 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter("200%", null,
			                                   (s, e) => SetPreviewSize(200))
			               	{ShortcutKeys = Keys.D7 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter("250%", null,
			                                   (s, e) => SetPreviewSize(250))
			               	{ShortcutKeys = Keys.D8 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter("300%", null,
			                                   (s, e) => SetPreviewSize(300))
			               	{ShortcutKeys = Keys.D9 | Keys.Alt});
			view.Items.Add(new MenuItemAdapter("400%", null,
			                                   (s, e) => SetPreviewSize(400))
			               	{ShortcutKeys = Keys.D0 | Keys.Alt});

			menuCamera = new MenuItemAdapter(Resources.Main_MenuCamera);

			menuCamera.Items.Add(miUpdateAeAf = new MenuItemAdapter(Resources.Main_UpdateAeAf, null, (s, e) => UpdateAeAf())
			                                    	{ShortcutKeys = Keys.F2});

			menuCamera.Items.Add(miCaptureToTwain = new MenuItemAdapter(Resources.Main_CaptureToTwain, null, (s, e) => CaptureToTwain())
			                                        	{ShortcutKeys = Keys.F4});

			menuCamera.Items.Add(miCaptureToFile = new MenuItemAdapter(Resources.Main_CaptureToFile, null, (s, e) => CaptureToFile())
			                                       	{ShortcutKeys = Keys.F5});

			menuCamera.Items.Add(miCaptureToClipboard = new MenuItemAdapter(Resources.Main_CaptureToClipboard, null, (s, e) => CaptureToClipboard())
			                                            	{ShortcutKeys = Keys.F6});

			menuCamera.Items.Add(new MenuItemSeparator());

			menuCamera.Items.Add(miSelectCamera = new MenuItemAdapter(Resources.Main_MenuSelectCamera, null, (s, e) => SelectCamera())
			                                      	{ShortcutKeys = Keys.Control | Keys.E});

			menuCamera.Items.Add(miReconnect = new MenuItemAdapter(Resources.Main_MenuReconnectCamera, null, (s, e) => ReconnectCamera()));

			var liveView = new MenuItemAdapter(Resources.Main_MenuLiveView);
			liveView.Items.Add(miRotateRight = new MenuItemAdapter(Resources.Main_RotateRight, null, (s, e) => ApplicationController.RotateRight()));
			liveView.Items.Add(miRotateLeft = new MenuItemAdapter(Resources.Main_RotateLeft, null, (s, e) => ApplicationController.RotateLeft()));
			liveView.Items.Add(miRotationReset = new MenuItemAdapter(Resources.Main_ResetRotation, null, (s, e) => ApplicationController.RotationReset()));

			liveView.Items.Add(new MenuItemSeparator());
			liveView.Items.Add(miSetGrid = new MenuItemAdapter(Resources.Main_SetGrid, null, (s, e) => overlayController.SelectGrid()));
			liveView.Items.Add(miSetCrossHair = new MenuItemAdapter(Resources.Main_SetCrossHair, null, (s, e) => overlayController.SelectCrossHair()));

			liveView.Items.Add(miLiveViewExposureControl = new MenuItemAdapter(Resources.Main_ExposureControl,
			                                                                   null, (s, e) =>
			                                                                         	{
			                                                                         		// The check mark is flipped first and its new value
			                                                                         		// is passed to the controller, so the menu is the
			                                                                         		// record of whether exposure control is on.
			                                                                         		miLiveViewExposureControl.Checked = !miLiveViewExposureControl.Checked;
			                                                                         		ApplicationController.EnableExposureControl(miLiveViewExposureControl.Checked);
			                                                                         	}));

			var admin = new MenuItemAdapter(Resources.Main_MenuAdmin)
			            	{
			            		Alignment = ToolStripItemAlignment.Right
			            	};
			admin.Items.Add(miAdminLockSettings = new MenuItemAdapter(Resources.Main_BlockParameters, null, (s, e) => ToggleLockedMode()));
			admin.Items.Add(miLockOnExit = new MenuItemAdapter(Resources.Main_BlockOnExit, null, (s, e) => ToggleBlockOnExit()));
			admin.Items.Add(miAdminPassword = new MenuItemAdapter(Resources.Main_Password, Resources.AdminPasswordImage, (s, e) => ChangePassword()));

			admin.Items.Add(new MenuItemSeparator());
			admin.Items.Add(miUpdateProfile = new MenuItemAdapter(Resources.Main_MenuUpdateProfile, null, (s, e) => UpdateProfile()));
			admin.Items.Add(miNewProfile = new MenuItemAdapter(Resources.Main_MenuNewProfile, null, (s, e) => NewProfile()));
			admin.Items.Add(miProfileManager = new MenuItemAdapter(Resources.ProfileManager, null, (s, e) => ShowProfileManager()));


			// The help menu shows only its image on the menu bar, and ContextMenuText provides the
			// caption for the compact-mode context menu.
			var about = new MenuItemAdapter(Resources.HelpImage){
                                            ContextMenuText = Resources.Main_Help,
			                                Alignment = ToolStripItemAlignment.Right,
			                                ImageAlign = ContentAlignment.MiddleCenter,
			                                TextImageRelation = TextImageRelation.TextBeforeImage
			                               }; 
			about.Items.Add(new MenuItemAdapter(Resources.Main_Help, null, (s, e) => HelpServiceFactory.Invoke().ShowHelpContent())
			                {
			                	ShortcutKeys = Keys.F1
			                });
			about.Items.Add(new MenuItemAdapter(Resources.Main_SendErrorReport, null, (s, e) => HelpServiceFactory.Invoke().SendErrorReport()));
			about.Items.Add(new MenuItemSeparator());
			about.Items.Add(new MenuItemAdapter(Resources.Main_CheckForUpdates, null, (s, e) => UpdaterServiceFactory.Invoke().CheckUpdate(false)));
			about.Items.Add(new MenuItemAdapter(Resources.Main_About, null, (s, e) => AboutServiceFactory.Invoke().Show()));

			// This order is the order on the menu strip. The right-aligned separator and help menu
			// sit at the right, next to the admin menu.
			menuItems = new List<MenuItemAdapter>
			            	{
			            		file,
			            		view,
			            		menuCamera,
			            		liveView,
			            		admin,
			            		new MenuItemSeparator { Alignment = ToolStripItemAlignment.Right },
			            		about
			            	};
		}

		private void InitTextAndIcon()
		{
			mainForm.Icon = mainForm.TrayIcon.Icon = Icon;

			string title = AppInfo.ProductName;
			if (ProtectionStatus.DemoMode)
			{
				// In demo mode the window and tray titles get a demo suffix after the product
				// name.
				title = title + " - " + TxtRes.DemoMode;
			}
			mainForm.Text = mainForm.TrayIcon.Text = title;
		}

		private void BuildTrayMenu()
		{
			mainForm.TrayMenu.Items.Add(Resources.Tray_Restore, null, OnRestoreClick);
			mainForm.TrayMenu.Items.Add(new ToolStripSeparator());
			// Tray Close goes through ExitApplication, so it really exits instead of hiding to the
			// tray again.
			mainForm.TrayMenu.Items.Add(Resources.Tray_Close, null, OnExitClick);
			// Double-clicking the tray icon restores the window just like the Restore item.
			mainForm.TrayIcon.DoubleClick += OnRestoreClick;
		}

		private void BuildButtons()
		{
			commandsPanel = new CommandsPanel
			                	{
			                		Dock = DockStyle.Fill,
			                		Parent = mainForm.RightPanel
			                	};

			var buttons = GetButtons();
			buttons.ForEach(x => commandsPanel.AddPanelButton(x.Caption, x.Handler, x.Configure));
			// The bordered style is applied once here and then again on every TouchscreenInterface
			// change.
			ApplyTouchscreenInterface();
		}

		private void ApplyTouchscreenInterface()
		{
			commandsPanel.BorderedButtons = Settings.Default.TouchscreenInterface;
		}

		protected virtual List<ButtonInfo> GetButtons()
		{
			// Each entry's callback stores the created button in its field. Visibility for the
			// capture, profile and close buttons is bound to Settings.Default flags, and every
			// visibility change asks the panel to reposition its buttons.
			var buttons = new List<ButtonInfo>
			              	{
			              		new ButtonInfo(Resources.Main_CaptureToTwain,
			              		               (s, e) => CaptureToTwain(),
			              		               button =>
			              		               	{
			              		               		btnCaptureToTwain = button;
			              		               		btnCaptureToTwain.AddBinding(
			              		               			c => c.Visible,
			              		               			Settings.Default,
			              		               			ds => ds.ShowCaptureToTwainButton);
			              		               		btnCaptureToTwain.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
			              		               		// The capture buttons also relabel themselves
			              		               		// whenever either of them is shown or hidden.
			              		               		btnCaptureToTwain.VisibleChanged += (s, e) => FixCaptureButtonsText();
			              		               	}),
			              		new ButtonInfo(Resources.Main_CaptureToFile,
			              		               (s, e) => CaptureToFile(),
			              		               button =>
			              		               	{
			              		               		btnCaptureToFile = button;
			              		               		btnCaptureToFile.AddBinding(
			              		               			c => c.Visible,
			              		               			Settings.Default,
			              		               			ds => ds.ShowCaptureToFileButton);
			              		               		btnCaptureToFile.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
			              		               		btnCaptureToFile.VisibleChanged += (s, e) => FixCaptureButtonsText();
			              		               	}),
			              		new ButtonInfo(Resources.Main_CaptureToClipboard,
			              		               (s, e) => CaptureToClipboard(),
			              		               button =>
			              		               	{
			              		               		btnCaptureToClipboard = button;
			              		               		btnCaptureToClipboard.AddBinding(
			              		               			c => c.Visible,
			              		               			Settings.Default,
			              		               			ds => ds.ShowCaptureToClipboardButton);
			              		               		btnCaptureToClipboard.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
			              		               		btnCaptureToClipboard.VisibleChanged += (s, e) => FixCaptureButtonsText();
			              		               	}),
			              		new ButtonInfo(Resources.Main_RotateRight,
			              		               (s, e) => ApplicationController.RotateRight(),
			              		               button => { btnRotateRight = button; }),
			              		new ButtonInfo(Resources.Main_RotateLeft,
			              		               (s, e) => ApplicationController.RotateLeft(),
			              		               button => { btnRotateLeft = button; }),
			              		new ButtonInfo(Resources.Main_UpdateAeAf,
			              		               (s, e) => UpdateAeAf(),
			              		               button => { btnUpdateAeAf = button; }),
			              		new ButtonInfo(Resources.Main_CameraSettings,
			              		               (s, e) => ToggleCameraSettings(),
			              		               button => { btnCameraSettings = button; }),
			              		new ButtonInfo(Resources.Main_ProcessingSettings,
			              		               (s, e) => ShowProcessingSettings(),
			              		               button => { btnProcessingSettings = button; }),
			              		new ButtonInfo(Resources.Main_Profile,
			              		               (s, e) => ShowSelectProfileMenu(),
			              		               button =>
			              		               	{
			              		               		btnSelectProfile = button;
			              		               		btnSelectProfile.AddBinding(
			              		               			c => c.Visible,
			              		               			Settings.Default,
			              		               			ds => ds.ShowProfileButton);
			              		               		btnSelectProfile.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
			              		               	}),
			              		new ButtonInfo(Resources.Main_Close,
			              		               (s, e) => CloseMainForm(),
			              		               button =>
			              		               	{
			              		               		btnClose = button;
			              		               		btnClose.AddBinding(
			              		               			c => c.Visible,
			              		               			Settings.Default,
			              		               			ds => ds.ShowCloseButton);
			              		               		btnClose.VisibleChanged += (s, e) => commandsPanel.RepositionButtons();
			              		               	})
			              	};

			return buttons;
		}

		private void FixCaptureButtonsText()
		{
			// When only one of the TWAIN and file buttons is visible, it gets the generic capture
			// caption. With TWAIN shown and file hidden, the TWAIN button reads Main_Capture; with
			// both shown, each keeps its specific caption.
			if (btnCaptureToTwain.Visible)
			{
				btnCaptureToTwain.HeaderText = btnCaptureToFile.Visible
					? Resources.Main_CaptureToTwain
					: Resources.Main_Capture;
			}
			if (btnCaptureToFile.Visible)
			{
				btnCaptureToFile.HeaderText = btnCaptureToTwain.Visible
					? Resources.Main_CaptureToFile
					: Resources.Main_Capture;
			}
		}
	}
}
