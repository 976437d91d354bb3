/*
 * Opens the time-lapse capture window; TimeLapseCaptureUI keeps it single.
 */
namespace Mars.inPhoto.Core.Tlc
{
    using Mars.Common;

    public interface ITimeLapseCaptureUI : IService
    {
        void Show();
    }
}
