// Stand-in for the product's sign-in: the signed-in user is the operating-system account that
// runs the program, looked up by name in the users file.
namespace selmcrmi.Authentication
{
    using System;
    using selmcrmi.UsersSettings;

    /// <summary>
    /// Who is signed in.
    /// </summary>
    public static class AuthenticationSettings
    {
        /// <summary>
        /// Id of the signed-in user; -1 when the account is not in the users file
        /// </summary>
        public static int UserId
        {
            get
            {
                User user = new UsersManager().GetUserByName(Environment.UserName);
                return user == null ? -1 : user.Id;
            }
        }
    }
}
