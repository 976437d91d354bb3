/*
 * Holds a quarter-turn rotation and applies it to each frame's source and preview images.
 * RotateLeft, RotateRight and ResetRotation step or clear the stored value, and RotateFlip sets it
 * directly, each under SyncRoot. Process takes the same lock, maps the stored value to a
 * RotateFlipType and rotates both bitmaps, returning early while it is None.
 */
namespace Mars.inPhoto.Core.Processors
{
    using System.Drawing;

    using Mars.inPhoto.Core.Processing;

    public class RotateProcessor : ProcessorBase
    {
        /// <summary>
        /// The rotation arithmetic relies on Rotation values running 0..3.
        /// </summary>
        private const int RotationsCount = 4;

        private Rotation rotation;

        public Rotation RotateFlip
        {
            get
            {
                lock (this.SyncRoot)
                {
                    return this.rotation;
                }
            }

            set
            {
                lock (this.SyncRoot)
                {
                    this.rotation = value;
                }
            }
        }

        /// <summary>
        /// Unlike RotateFlip, this reads the field without taking SyncRoot.
        /// </summary>
        internal Rotation Rotation
        {
            get
            {
                return this.rotation;
            }
        }

        /// <summary>
        /// Rotates Source and Preview alike, so the saved shot matches what was shown.
        /// </summary>
        public override void Process(ProcessorContext context)
        {
            lock (this.SyncRoot)
            {
                if (this.rotation == Rotation.None)
                {
                    return;
                }

                // Stays no-rotation for any value not matched in the switch below.
                var flipType = RotateFlipType.RotateNoneFlipNone;
                
                switch (this.rotation)
                {
                    case Rotation.Rotate90:
                        flipType = RotateFlipType.Rotate90FlipNone;
                        break;
                    case Rotation.Rotate180:
                        flipType = RotateFlipType.Rotate180FlipNone;
                        break;
                    case Rotation.Rotate270:
                        flipType = RotateFlipType.Rotate270FlipNone;
                        break;
                }
                
                // RotateFlip turns each bitmap in place. A 90 or 270 turn swaps width and height,
                // e.g. 640x480 becomes 480x640, so both images keep matching sizes.
                context.Source.RotateFlip(flipType);
                context.Preview.RotateFlip(flipType);
            }
        }

        public void ResetRotation()
        {
            this.RotateImage(RotationDirection.None);
        }

        public void RotateLeft()
        {
            this.RotateImage(RotationDirection.Left);
        }

        public void RotateRight()
        {
            this.RotateImage(RotationDirection.Right);
        }

        /// <summary>
        /// Steps one quarter turn with wraparound. E.g. left from 0 gives (0 - 1 + 4) % 4 = 3, and
        /// right from 3 gives (3 + 1) % 4 = 0. Any other direction resets to None.
        /// </summary>
        private void RotateImage(RotationDirection direction)
        {
            // ResetRotation passes None, which matches no case below and keeps this default.
            var newRotation = Rotation.None;
            switch (direction)
            {
                case RotationDirection.Left:
                    newRotation = (Rotation)(((int)this.rotation - 1 + RotationsCount) % RotationsCount);
                    break;
                case RotationDirection.Right:
                    newRotation = (Rotation)(((int)this.rotation + 1) % RotationsCount);
                    break;
            }

            lock (this.SyncRoot)
            {
                this.rotation = newRotation;
            }
        }
    }
}
