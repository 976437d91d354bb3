/*
 * Declares the profile commands: create, choose from a menu shown at a point, update, and open the
 * manager.
 */
namespace Mars.inPhoto.Core.Profiles
{
    using System.Drawing;

    using Mars.Common;

    public interface IProfilesUI : IService
    {
        void NewProfile();

        void ShowSelectProfileMenu(Point anchor);

        void ShowUpdateProfile();

        void ShowManager();
    }
}
