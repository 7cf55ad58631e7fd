/*
 * String ids for storage bindings; APP keys the app-wide storage instance.
 */
namespace TalreLin.School.App.Installers
{
    public class DataStorageScopes
    {
        public const string APP = "App";
        public const string PROFILE = "Profile";
    }
}
