/*
 * Small helpers: testing whether a size fits, checking an argument for null, and deleting a file
 * with failure reported as false instead of thrown.
 */
namespace Mars.Common.Tools
{
    using System;
    using System.Drawing;
    using System.IO;

    public static class SizeExtensions
    {
        /// <summary>
        /// True when the size fits inside the bounds.
        /// </summary>
        public static bool FitsIn(this Size size, Size bounds)
        {
            // Each side is compared separately, so equal sizes fit, but 100x50 does not fit in
            // 200x40.
            return size.Width <= bounds.Width && size.Height <= bounds.Height;
        }
    }

    public static class ObjectExtensions
    {
        public static void NotNull(this object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    public static class IOUtils
    {
        /// <summary>
        /// Deleting a missing file does not throw, so this returns true then too; exceptions other
        /// than the two caught still propagate.
        /// </summary>
        public static bool TryDeleteFile(string fileName)
        {
            try
            {
                File.Delete(fileName);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
