/*
 * Tests Core services with hand-written doubles. MessagingDouble answers input dialogs from a
 * queue and records every message it is told, and several test classes implement service
 * interfaces themselves to record calls. The tests cover the admin password and locked mode, the
 * timer countdown, the busy indicator, the error report and the inter-process signals.
 */
namespace Mars.Tests.Core
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Reactive.Concurrency;
    using System.Threading;
    using System.Windows.Forms;

    using Mars.Common;
    using Mars.inPhoto.Core.Messaging;
    using Mars.inPhoto.Core.Properties;
    using Mars.inPhoto.Core.Services;
    using Mars.inPhoto.Core.Twain;

    using Xunit;

    // Answers inputs from a queue, records what is told.
    internal class MessagingDouble : IMessagingService
    {
        /// <summary>
        /// Inputs needs one answer per InputDialog call, because Dequeue throws on an empty queue.
        /// A queued null is returned as a declined dialog.
        /// </summary>
        public readonly Queue<string> Inputs = new Queue<string>();
        public readonly List<string> Told = new List<string>();

        public void Info(string message) => this.Told.Add(message);
        public void Error(string message) => this.Told.Add(message);
        public void Warn(string message) => this.Told.Add(message);
        public bool ErrorDialog(string message) => true;
        public bool WarnDialog(string message) => true;
        /// <summary>
        /// Always returns false and leaves value unchanged.
        /// </summary>
        public bool NumberInputDialog(string title, string description, int min, int max, ref int value) => false;

        public bool InputDialog(string title, string description, out string input)
        {
            input = this.Inputs.Dequeue();
            return input != null;
        }
    }

    public class CoreServicesAuthorizationTests : IDisposable
    {
        private readonly MessagingDouble messaging = new MessagingDouble();
        private readonly AuthorizationService auth;

        public CoreServicesAuthorizationTests()
        {
            this.auth = new AuthorizationService(this.messaging);
            // Dispose also runs at the start, clearing password and lock settings that earlier
            // runs may have left.
            this.Dispose();
        }

        public void Dispose()
        {
            Settings.Default.AdminPasswordHash = string.Empty;
            Settings.Default.LockedMode = Settings.Default.LockOnExit = false;
            Settings.Default.Save();
        }

        private void Answer(params string[] inputs) => Array.ForEach(inputs, this.messaging.Inputs.Enqueue);

        [Fact]
        public void UnlockAndPasswordChangeNeedTheRightPassword()
        {
            var changes = new List<bool>();
            this.auth.LockedModeChanged.Subscribe(changes.Add);
            this.auth.HandleApplicationExit();
            // Trace of the queue: 'one','one' sets the first password, and 'bad' fails the
            // old-password check. Then 'one','two','three' passes that check, but the two new
            // entries differ, so the password stays 'one'.
            this.Answer("one", "one", "bad", "one", "two", "three");
            this.auth.ChangePassword();
            this.auth.ChangePassword();
            this.auth.ChangePassword();
            // The queue is empty here, so locking asks for nothing. Unlocking then takes one
            // answer per try: 'two' is wrong and keeps the lock, and 'one' lifts it.
            this.auth.ToggleLockedMode();
            this.Answer("two", "one");
            this.auth.ToggleLockedMode();
            Assert.True(this.auth.LockedMode);
            this.auth.ToggleLockedMode();
            Assert.False(this.auth.LockedMode);
            this.auth.ToggleLockOnExit();
            // With LockOnExit on, exit locks again, which is the third change. The earlier exit
            // call, made before LockOnExit was set, changed nothing.
            this.auth.HandleApplicationExit();
            Assert.Equal(new[] { true, false, true }, changes);
            Assert.Equal(new[] { Resources.Auth_WrongPassword, Resources.Auth_PasswordsDiffer, Resources.Auth_WrongPassword }, this.messaging.Told);
        }
    }

    public class CoreServicesTimerTests : IBusyIndicatorService, IStatusService
    {
        private readonly List<string> calls = new List<string>();

        public void SetParent(Control parent) { }
        public void Show(string message) => this.calls.Add("show");
        public void Close() => this.calls.Add("close");
        public void Update(string text) => this.calls.Add(text);

        [Fact]
        public void CountsDownTheCustomSecondsAndKeepsThem()
        {
            // Start does nothing while the timer is disabled. Once enabled, Start blocks for about
            // Seconds seconds: it shows the busy indicator, posts one status per remaining second,
            // then closes it.
            var timer = new TimerService(this, this) { Seconds = 2 };
            timer.Start();
            Assert.Empty(this.calls);
            timer.Enabled = true;
            var watch = Stopwatch.StartNew();
            timer.Start();
            Assert.InRange(watch.ElapsedMilliseconds, 1900, 5000);
            Assert.Equal(new[] { "show", "Timer 2 seconds from 2", "Timer 1 seconds from 2", "close" }, this.calls);
            Assert.Equal(2, timer.Seconds);
        }
    }

    public class CoreServicesBusyIndicatorTests
    {
        [Fact]
        public void ASecondShowBeforeCloseLeavesNoIndicatorAndNoResizeHandlerBehind()
        {
            using (var parent = new Panel { Size = new Size(400, 300) })
            {
                // ImmediateScheduler runs scheduled work at once, so the checks below see the
                // state right after each call.
                var indicator = new BusyIndicatorService(ImmediateScheduler.Instance);
                indicator.SetParent(parent);
                indicator.Show("Initializing camera...");
                indicator.Show("Capturing...");
                indicator.Close();
                Assert.Empty(parent.Controls);
                // Resizing after Close must go through with no handler left from either Show.
                parent.Width = 500;
            }
        }
    }

    public class CoreServicesHelpTests
    {
        [Fact]
        public void ErrorReportIsWrittenAndItsPlaceTold()
        {
            var messaging = new MessagingDouble();
            new HelpService(messaging).SendErrorReport();
            string told = Assert.Single(messaging.Told);
            // The told message contains the report's path, cut from where the data folder path
            // starts to the end of the message.
            string file = told.Substring(told.IndexOf(AppInfo.DataFolder, StringComparison.Ordinal));
            string text = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("Mars.inPhoto.Core ", text);
        }
    }

    public class CoreServicesSignalTests : IMessageHandler
    {
        private readonly List<string> calls = new List<string>();

        public void Activate() => this.calls.Add("activate");
        public void Capture() => this.calls.Add("capture");
        public void Shutdown() => this.calls.Add("shutdown");

        [Fact]
        public void SignalsReachTheirHandlersOnlyWhileListening()
        {
            var listener = new MessageListener(this);
            // No listener is running yet, so SendActivate returns false.
            Assert.False(MessageListener.SendActivate());
            EventHandler onStart = (s, e) => this.Capture();
            TwainMessenger.Instance.OnTwainStart += onStart;
            listener.Start();
            TwainMessenger.Instance.Start();
            try
            {
                Assert.True(MessageListener.SendActivate());
                // Delivery may lag the send, so each step waits up to five seconds for the next
                // recorded call.
                SpinWait.SpinUntil(() => this.calls.Count == 1, 5000);
                Assert.True(listener.SendSignal(MessageListener.ShutdownSignal));
                SpinWait.SpinUntil(() => this.calls.Count == 2, 5000);
                // The product name plus ".TwainStart" reaches TwainMessenger, whose OnTwainStart
                // handler here records a capture.
                Assert.True(listener.SendSignal(AppInfo.ProductName + ".TwainStart"));
                SpinWait.SpinUntil(() => this.calls.Count == 3, 5000);
                Assert.Equal(new[] { "activate", "shutdown", "capture" }, this.calls);
            }
            finally
            {
                // TwainMessenger.Instance is process-wide, so it is stopped and the handler
                // removed even when an assertion fails.
                listener.Stop();
                TwainMessenger.Instance.Stop();
                TwainMessenger.Instance.OnTwainStart -= onStart;
            }
        }
    }
}
