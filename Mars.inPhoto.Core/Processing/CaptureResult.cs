/*
 * Gives the outcome of sending a capture; IsSuccessful is true only for Success, and false for
 * Cancelled, Failed and CloseApp.
 */
namespace Mars.inPhoto.Core.Processing
{
    public enum CaptureResult
    {
        Success,
        Cancelled,
        Failed,
        CloseApp
    }

    public static class CaptureResultExtensions
    {
        public static bool IsSuccessful(this CaptureResult result)
        {
            return result == CaptureResult.Success;
        }
    }
}
