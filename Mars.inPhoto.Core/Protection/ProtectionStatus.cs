namespace Mars.inPhoto.Core.Protection
{
    using Mars.Common.Exceptions;
    using Mars.inPhoto.Core.Properties;

    using Stubs.Guardant;

    /// <summary>
    /// The licence dongle found at start; without one the program runs in demo mode.
    /// </summary>
    public static class ProtectionStatus
    {
        private static readonly GuardantDongle guardantKey = GuardantDongle.Find();

        public static GuardantDongle GuardantKey
        {
            get { return guardantKey; }
        }

        public static bool DemoMode
        {
            get { return guardantKey == null; }
        }
    }

    public static class GuardantCheck
    {
        /// <summary>
        /// Throws when the dongle is no longer attached.
        /// </summary>
        public static void HandleStrict()
        {
            if (GuardantDongle.Find() == null)
            {
                throw new MarsException(Resources.Protection_KeyNotFound);
            }
        }
    }
}
