/*
 * Holds the set of option pages the options dialog should show and lets callers add or filter
 * them. It then shows the dialog over a snapshot of that set.
 */
namespace Mars.inPhoto.Core.Options
{
    using System;
    using System.Collections.Generic;
    using Mars.Common;
    using Mars.Common.Options;

    internal class OptionsService : IOptionsService, IService
    {
        private readonly List<IOptionPage> pages;

        public OptionsService(IEnumerable<IOptionPage> pages)
        {
            this.pages = new List<IOptionPage>(pages);
        }

        #region IOptionsService Members

        public IOptionPage[] Pages
        {
            get { return this.pages.ToArray(); }
        }

        public void IncludePage(IOptionPage page)
        {
            this.pages.Add(page);
        }

        public void ExcludePages(Predicate<IOptionPage> predicate)
        {
            this.pages.RemoveAll(predicate);
        }

        public void OnlyPages(Predicate<IOptionPage> predicate)
        {
            // Keeps only the pages the predicate accepts, the inverse of ExcludePages.
            this.pages.RemoveAll(page => !predicate(page));
        }

        public bool Show()
        {
            using (var form = new OptionsForm(this.Pages))
            {
                // Returns true only when OK closed the dialog after saving; the form is disposed
                // either way.
                return form.ShowDialog() == System.Windows.Forms.DialogResult.OK;
            }
        }

        #endregion
    }
}
