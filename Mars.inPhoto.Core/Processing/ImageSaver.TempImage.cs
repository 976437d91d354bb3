namespace Mars.inPhoto.Core.Processing
{
    using Mars.Common.Tools;

    internal partial class ImageSaver
    {
        private partial class TempImage
        {
            public TempImage(string tempFileName)
            {
                this.tempFileName = tempFileName;
            }

            /// <summary>
            /// Save may fail and Move is then never done, so the finalizer also removes the file.
            /// </summary>
            ~TempImage()
            {
                this.Dispose(false);
            }

            /// <summary>
            /// Deletes the temp file unless Move has taken it away.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                IOUtils.TryDeleteFile(this.tempFileName);
                base.Dispose(disposing);
            }
        }
    }
}
