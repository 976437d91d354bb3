namespace Mars.inPhoto.Core.Processing
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.IO;

    using Mars.inPhoto.Core.Properties;

    /// <summary>
    /// Names of captured files: optional date folders, then the prefix and the counter (or the
    /// time when the counter is off), e.g. 2024\05\IMG_0012.jpg.
    /// </summary>
    public static class FileNameGenerator
    {
        public class Params
        {
            /// <summary>
            /// fromSettings: filled from Settings; else the caller sets them.
            /// </summary>
            public Params(bool fromSettings)
            {
                if (!fromSettings)
                {
                    return;
                }

                var s = Settings.Default;
                this.ImagePrefix = s.ImagePrefix;
                this.UseImageCounter = s.UseImageCounter;
                this.FlattenDate = s.FlattenDate;
                this.SeparateYear = s.SeparateYear;
                this.SeparateMonth = s.SeparateMonth;
                this.SeparateDay = s.SeparateDay;
            }

            public string ImagePrefix { get; set; }

            public bool UseImageCounter { get; set; }

            /// <summary>
            /// One folder for the chosen date parts, e.g. 2024-05.
            /// </summary>
            public bool FlattenDate { get; set; }

            public bool SeparateYear { get; set; }

            public bool SeparateMonth { get; set; }

            public bool SeparateDay { get; set; }
        }

        /// <summary>
        /// The next name; advances and saves the counter when it is used.
        /// </summary>
        public static string Generate(ImageFormat format)
        {
            var parameters = new Params(true);
            var name = GetCurrentName(format, parameters);

            if (parameters.UseImageCounter)
            {
                Settings.Default.ImageCounter++;
                Settings.Default.Save();
            }

            return name;
        }

        public static string GetCurrentName(ImageFormat format, Params parameters)
        {
            var now = DateTime.Now;
            var parts = new List<string>();
            if (parameters.SeparateYear)
            {
                parts.Add(now.ToString("yyyy"));
            }

            if (parameters.SeparateMonth)
            {
                parts.Add(now.ToString("MM"));
            }

            if (parameters.SeparateDay)
            {
                parts.Add(now.ToString("dd"));
            }

            if (parameters.FlattenDate && parts.Count > 1)
            {
                parts = new List<string> { string.Join("-", parts) };
            }

            var name = parameters.ImagePrefix
                       + (parameters.UseImageCounter ? Settings.Default.ImageCounter.ToString("D4") : now.ToString("yyyyMMdd_HHmmss"));
            var extension = format.Equals(ImageFormat.Jpeg) ? ".jpg" : "." + format.ToString().ToLowerInvariant();
            parts.Add(name + extension);

            return Path.Combine(parts.ToArray());
        }

        /// <summary>
        /// The path itself when it is free or may be overwritten, else the first free "name (n)".
        /// </summary>
        public static string GetNewFileName(string path, bool overwrite)
        {
            if (overwrite || !File.Exists(path))
            {
                return path;
            }

            var dir = Path.GetDirectoryName(path);
            var name = Path.GetFileNameWithoutExtension(path);
            var extension = Path.GetExtension(path);
            string newPath;
            var n = 1;
            do
            {
                newPath = Path.Combine(dir, string.Format("{0} ({1}){2}", name, n++, extension));
            }
            while (File.Exists(newPath));

            return newPath;
        }
    }
}
