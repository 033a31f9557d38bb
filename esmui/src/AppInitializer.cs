namespace esmui
{
    using CalvaTro;
    using CommonUtils;
    using selmcrmi.Authentication;
    using selmcrmi.UsersSettings;

    /// <summary>
    /// Runs once the main window is shown: hands the signed-in user's rights to the pages.
    /// </summary>
    public class AppInitializer : IAppInitializer
    {
        /// <summary>
        /// The pages read the rights from the shared object "loginUserRightsPolicy". A user who is
        /// not in the users file gets a policy that grants nothing.
        /// </summary>
        public void RunInitialization(IFramework framework)
        {
            User user = new UsersManager().GetUserById(AuthenticationSettings.UserId);
            framework.SetSharedObject("loginUserRightsPolicy", user != null ? user.Rights : new UserRightsPolicy());
        }
    }
}
