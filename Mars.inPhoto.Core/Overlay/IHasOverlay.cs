/*
 * Lets a view take a drawing callback painted over its content; OverlayController passes null to
 * clear it.
 */
namespace Mars.inPhoto.Core.Overlay
{
    using Mars.Common.Controls;

    public interface IHasOverlay
    {
        void SetOverlay(DrawOverlay overlay);
    }
}
