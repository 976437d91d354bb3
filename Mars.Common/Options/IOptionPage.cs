namespace Mars.Common.Options
{
    using System.Windows.Forms;

    /// <summary>
    /// A page of the options window.
    /// </summary>
    public interface IOptionPage
    {
        string Caption { get; }

        Control Control { get; }

        void LoadFromSettings();

        void SaveToSettings();

        void Reset();

        /// <summary>
        /// Not empty while the page holds a value that cannot be saved.
        /// </summary>
        string ErrorText { get; }

        /// <summary>
        /// Not empty when a change takes effect only after a restart.
        /// </summary>
        string ApplyAfterRestartText { get; }
    }
}
