/*
 * Keeps the admin lock flag and the lock-on-exit flag in Settings.Default, saves after each change
 * and pushes the new value to the matching observable. Toggling and the exit handler both set the
 * lock through SetLockedMode, so the stored value and the notification stay together. Only a hash
 * of the password is stored, and typed input is compared by hashing it the same way.
 */
namespace Mars.inPhoto.Core.Services
{
    using System;
    using System.Reactive.Subjects;
    using System.Security.Cryptography;
    using System.Text;

    using Mars.Common;
    using Mars.inPhoto.Core.Properties;

    /// <summary>
    /// The admin lock. Locking needs no password; unlocking asks for it when one is set.
    /// </summary>
    [ServiceMeta(Shared = true)]
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IMessagingService messaging;

        /// <summary>
        /// These subjects emit only on changes made here and do not replay the current value to new
        /// subscribers, so subscribers should read LockedMode for the starting state.
        /// </summary>
        private readonly Subject<bool> lockedModeChanged = new Subject<bool>();

        private readonly Subject<bool> lockOnExitChanged = new Subject<bool>();

        public AuthorizationService(IMessagingService messaging)
        {
            this.messaging = messaging;
        }

        public bool LockedMode
        {
            get { return Settings.Default.LockedMode; }
        }

        public bool LockOnExit
        {
            get { return Settings.Default.LockOnExit; }
        }

        public IObservable<bool> LockedModeChanged
        {
            get { return this.lockedModeChanged; }
        }

        public IObservable<bool> LockOnExitChanged
        {
            get { return this.lockOnExitChanged; }
        }

        public void ToggleLockedMode()
        {
            // The check comes before the flip. If the prompt is cancelled or the password is
            // wrong, the state is not changed and nothing is emitted.
            if (this.LockedMode && !this.CheckPassword())
            {
                return;
            }
            this.SetLockedMode(!this.LockedMode);
        }

        public void ToggleLockOnExit()
        {
            Settings.Default.LockOnExit = !this.LockOnExit;
            Settings.Default.Save();
            // Emits the value read back from settings after the save, which is the new state.
            this.lockOnExitChanged.OnNext(this.LockOnExit);
        }

        public void ChangePassword()
        {
            string first, second;
            // The old password is checked first, and cancelling any of the three prompts stops the
            // change with no message.
            if (!this.CheckPassword()
                || !this.messaging.InputDialog(Resources.Main_Password, Resources.Auth_NewPassword, out first)
                || !this.messaging.InputDialog(Resources.Main_Password, Resources.Auth_RepeatPassword, out second))
            {
                return;
            }
            if (first != second)
            {
                this.messaging.Error(Resources.Auth_PasswordsDiffer);
                return;
            }
            // Entering an empty password twice clears the hash, and CheckPassword then passes
            // without prompting.
            Settings.Default.AdminPasswordHash = string.IsNullOrEmpty(first) ? string.Empty : Hash(first);
            Settings.Default.Save();
        }

        public void HandleApplicationExit()
        {
            // Only a change from unlocked to locked is written, so an already locked state causes
            // no save and no event.
            if (this.LockOnExit && !this.LockedMode)
            {
                this.SetLockedMode(true);
            }
        }

        private void SetLockedMode(bool locked)
        {
            Settings.Default.LockedMode = locked;
            Settings.Default.Save();
            this.lockedModeChanged.OnNext(locked);
        }

        /// <summary>
        /// True when no password is set or the right one is entered; a wrong one is told.
        /// </summary>
        private bool CheckPassword()
        {
            string hash = Settings.Default.AdminPasswordHash;
            string input;
            if (string.IsNullOrEmpty(hash))
            {
                return true;
            }
            if (!this.messaging.InputDialog(Resources.Main_Password, Resources.Auth_EnterPassword, out input))
            {
                return false;
            }
            if (Hash(input) == hash)
            {
                return true;
            }
            this.messaging.Error(Resources.Auth_WrongPassword);
            return false;
        }

        private static string Hash(string password)
        {
            using (var sha = SHA256.Create())
            {
                // A null input is hashed like an empty string instead of throwing.
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }
    }
}
