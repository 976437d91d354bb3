namespace Mars.inPhoto.Core.Services
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;

    using Mars.Common;
    using Mars.Common.Logging;
    using Mars.inPhoto.Core.Properties;

    public class HelpService : IHelpService
    {
        private readonly IMessagingService messaging;

        public HelpService(IMessagingService messaging)
        {
            this.messaging = messaging;
        }

        /// <summary>
        /// Opens Help/index.html beside the program; where nothing can open it, tells its path.
        /// </summary>
        public void ShowHelpContent()
        {
            string page = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help", "index.html");
            try
            {
                Process.Start(page);
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                this.messaging.Info(string.Format(Resources.Help_NotOpened, page));
            }
        }

        /// <summary>
        /// Writes the OS, the versions of the program's assemblies and the log into a file in the
        /// data folder and tells where it is.
        /// </summary>
        public void SendErrorReport()
        {
            var report = new StringBuilder();
            report.AppendLine(AppInfo.ProductName);
            report.AppendLine("OS: " + Environment.OSVersion + ", CLR " + Environment.Version);
            foreach (var name in AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName())
                .Where(n => n.Name.StartsWith("Mars") || n.Name == "ImageProcessorModule"))
            {
                report.AppendLine(name.Name + " " + name.Version);
            }
            report.AppendLine();
            if (File.Exists(Log.FileName))
            {
                report.Append(File.ReadAllText(Log.FileName));
            }

            string file = Path.Combine(AppInfo.DataFolder, string.Format("ErrorReport_{0:yyyyMMdd_HHmmss}.txt", DateTime.Now));
            File.WriteAllText(file, report.ToString());
            this.messaging.Info(string.Format(Resources.Help_ReportWritten, file));
        }
    }
}
