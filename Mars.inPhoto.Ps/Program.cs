/*
 * Starts the application: applies the saved language, hands over to an instance already running
 * and registers the Core, IMP and Ps profile modules. It then builds the container, configures the
 * presenter from the command line, starts the message listeners and runs the main form. After the
 * form closes, it stops the listeners and disposes the container. BuildContainer registers every
 * IService type of four assemblies, one instance per resolve unless marked Shared, plus the option
 * pages and the form itself.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using System.Windows.Forms;
using Autofac;
using ImageProcessorModule;
using Mars.Common;
using Mars.Common.Options;
using Mars.Common.Profiles;
using Mars.inPhoto.Core;
using Mars.inPhoto.Core.Messaging;
using Mars.inPhoto.Core.Options;
using Mars.inPhoto.Core.Processing;
using Mars.inPhoto.Core.Profiles;
using Mars.inPhoto.Core.Twain;
using Mars.inPhoto.Core.UI;
using CoreSettings = Mars.inPhoto.Core.Properties.Settings;

namespace Mars.inPhoto.Ps
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Culture is set before any window exists so all later UI uses it; an empty setting
            // keeps the system culture.
            var language = CoreSettings.Default.Language;
            if (!string.IsNullOrEmpty(language))
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);

            // a running instance comes to the front instead
            if (MessageListener.SendActivate())
                return;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Kept in a variable because both forwarding handlers below call its callback.
            var core = new CoreModuleAppSettings();
            ProfileStore.Register(core);
            ProfileStore.Register(new IMPModuleAppSettings());
            ProfileStore.Register(new PSModuleAppSettings());
            // the main window marks the profile changed on Core's event: processing and camera settings are in it too
            IMPModuleAppSettings.LatestProfileModified += (s, e) => core.LatestProfileModifiedCallback();
            PSModuleAppSettings.LatestProfileModified += (s, e) => core.LatestProfileModifiedCallback();

            var form = new MainForm();
            using (var container = BuildContainer(form))
            {
                var presenter = container.Resolve<IMainFormPresenter>();
                // Flags match only as whole, exact arguments, since Contains compares each string
                // as given.
                if (args.Contains("-twain"))
                    presenter.SetTwainMode();
                if (args.Contains("-capture"))
                    presenter.SetShouldCapture();

                var listener = container.Resolve<MessageListener>();
                listener.Start();
                TwainMessenger.Instance.Start();

                presenter.Icon = SystemIcons.Application;
                presenter.SetMainForm(form);
                Application.Run(form);

                listener.Stop();
                TwainMessenger.Instance.Stop();
            }
        }

        internal static IContainer BuildContainer(MainForm form)
        {
            var builder = new ContainerBuilder();
            var assemblies = new[] { typeof(IService).Assembly, typeof(IApplicationController).Assembly, typeof(ImageProcessor).Assembly, typeof(Program).Assembly };
            // Inherited ServiceMeta attributes count too; Shared on any of them makes the type
            // shared.
            Func<Type, bool> shared = t => t.GetCustomAttributes(typeof(ServiceMetaAttribute), true).Cast<ServiceMetaAttribute>().Any(m => m.Shared);

            // The two registrations split the IService types: unshared ones give a new instance
            // per resolve, shared ones a single instance per container, and both get their
            // settable properties injected.
            builder.RegisterAssemblyTypes(assemblies)
                .Where(t => typeof(IService).IsAssignableFrom(t) && !shared(t))
                .AsSelf().AsImplementedInterfaces().PropertiesAutowired();
            builder.RegisterAssemblyTypes(assemblies)
                .Where(t => typeof(IService).IsAssignableFrom(t) && shared(t))
                .AsSelf().AsImplementedInterfaces().PropertiesAutowired().SingleInstance();

            builder.RegisterType<GeneralOptionsPage>().As<IOptionPage>();
            builder.RegisterType<FileOptionsPage>().As<IOptionPage>();
            builder.RegisterType<ProcessingOptionsPage>().As<IOptionPage>();
            builder.RegisterType<LanguageOptionsPage>().As<IOptionPage>();

            // Work scheduled through IScheduler runs on the form's UI thread.
            builder.RegisterInstance(new ControlScheduler(form)).As<IScheduler>();
            builder.RegisterType<Worker>().SingleInstance();
            builder.RegisterType<ApplicationController>().As<IApplicationController>().AsSelf().SingleInstance().PropertiesAutowired();
            // ExternallyOwned keeps the container's disposal from disposing the form, which Main
            // created.
            builder.RegisterInstance(form).As<IMainForm>().ExternallyOwned();
            return builder.Build();
        }
    }
}
