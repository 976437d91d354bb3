namespace Mars.inPhoto.Core.Controls
{
    using System;
    using System.Windows.Forms;

    public static class NumberInputDialog
    {
        /// <summary>
        /// value is shown first, clamped to min..max, and holds the entry after OK.
        /// </summary>
        public static bool ShowDialog(string title, string description, int min, int max, ref int value)
        {
            using (var box = new NumericUpDown { Minimum = min, Maximum = max, Value = Math.Min(max, Math.Max(min, value)) })
            {
                if (!InputDialog.Show(title, description, box))
                {
                    return false;
                }
                value = (int)box.Value;
                return true;
            }
        }
    }
}
