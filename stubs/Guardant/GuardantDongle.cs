// Stand-in for the Guardant licence dongle, a USB device that cannot be had here. It looks for an
// attached dongle the way the program asks for one; no dongle is ever attached, so the answer is
// always "no key" and the program runs in demo mode. No key can be made or faked through it.
namespace Stubs.Guardant
{
    public sealed class GuardantDongle
    {
        private GuardantDongle()
        {
        }

        /// <summary>
        /// The attached dongle, or null when none is attached (always, here).
        /// </summary>
        public static GuardantDongle Find()
        {
            return null;
        }
    }
}
