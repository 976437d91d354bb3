/*
 * Shows message boxes and input dialogs on the UI scheduler and blocks the caller until the user
 * answers. Start either runs the dialog directly or schedules it, and each public method waits for
 * the result with First. The scheduler is lazy, so it is resolved only when the first message is
 * shown.
 */
namespace Mars.inPhoto.Core.Services
{
    using System;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Windows.Forms;

    using Mars.inPhoto.Core.Controls;
    using Mars.inPhoto.Core.Properties;

    public class MessagingService : IMessagingService
    {
        private readonly Lazy<IScheduler> uiScheduler;

        public MessagingService(Lazy<IScheduler> uiScheduler)
        {
            this.uiScheduler = uiScheduler;
        }

        /// <summary>
        /// Inline when the caller is on the UI thread, which would otherwise wait for itself.
        /// </summary>
        private IObservable<T> Start<T>(Func<T> f)
        {
            var control = this.uiScheduler.Value as ControlScheduler;
            // Any scheduler other than a ControlScheduler always goes through Observable.Start.
            return control != null && !control.Control.InvokeRequired ? Observable.Return(f()) : Observable.Start(f, this.uiScheduler.Value);
        }

        public void Info(string message)
        {
            Func<DialogResult> f = () => MessageBox.Show(message, Resources.Common_Info, MessageBoxButtons.OK, MessageBoxIcon.Information);
            this.Start(f).First();
        }

        public void Error(string message)
        {
            Func<DialogResult> f = () => MessageBox.Show(message, Resources.Common_Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            this.Start(f).First();
        }

        public void Warn(string message)
        {
            Func<DialogResult> f = () => MessageBox.Show(message, Resources.Common_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            this.Start(f).First();
        }

        public bool ErrorDialog(string message)
        {
            Func<DialogResult> f = () => MessageBox.Show(message, Resources.Common_Error, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
            // Only OK maps to true; Cancel or closing the box gives false.
            return this.Start(f).Select(result => result == DialogResult.OK).First();
        }

        public bool WarnDialog(string message)
        {
            Func<DialogResult> f = () => MessageBox.Show(message, Resources.Common_Warning, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
            return this.Start(f).Select(result => result == DialogResult.OK).First();
        }

        public bool InputDialog(string title, string description, out string input)
        {
            // A lambda cannot use an out parameter, so the text goes through a local that is
            // copied out after the dialog closes.
            string enteredText = null;
            Func<bool> f = () => Controls.InputDialog.ShowDialog(title, description, out enteredText);
            bool result = this.Start(f).First();

            input = enteredText;
            return result;
        }

        public bool NumberInputDialog(string title, string description, int minValue, int maxValue, ref int value)
        {
            // The local starts from the caller's value, and value gets whatever the dialog left in
            // it, whether or not the dialog returned true.
            int enteredValue = value;
            Func<bool> f = () => Controls.NumberInputDialog.ShowDialog(title, description, minValue, maxValue, ref enteredValue);
            bool result = this.Start(f).First();

            value = enteredValue;
            return result;
        }
    }
}
