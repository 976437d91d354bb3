namespace Mars.inPhoto.Core.Options
{
    using System;

    using Mars.Common;
    using Mars.Common.Options;

    public interface IOptionsService : IService
    {
        IOptionPage[] Pages { get; }

        void IncludePage(IOptionPage page);

        void ExcludePages(Predicate<IOptionPage> predicate);

        void OnlyPages(Predicate<IOptionPage> predicate);

        /// <summary>
        /// Shows the options dialog over the pages; true when closed with OK.
        /// </summary>
        bool Show();
    }
}
