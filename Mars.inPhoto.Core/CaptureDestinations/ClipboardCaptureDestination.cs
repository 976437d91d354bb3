namespace Mars.inPhoto.Core.CaptureDestinations
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Reactive.Concurrency;
    using System.Windows.Forms;

    using Mars.Common;
    using Mars.inPhoto.Core.Concurrency;
    using Mars.inPhoto.Core.Processing;

    public class ClipboardCaptureDestination : ICaptureDestination, IService
    {
        private readonly IScheduler uiScheduler;

        public ClipboardCaptureDestination(IScheduler uiScheduler)
        {
            this.uiScheduler = uiScheduler;
        }

        /// <summary>
        /// The clipboard needs the STA UI thread; waits there until the picture is set. A copy,
        /// because Mono's clipboard keeps the image, which the caller disposes.
        /// </summary>
        public CaptureResult Send(Image image, IEnumerable<PropertyItem> propertyItems)
        {
            this.uiScheduler.ScheduleAndWait(() => Clipboard.SetImage(new Bitmap(image)));
            return CaptureResult.Success;
        }
    }
}
