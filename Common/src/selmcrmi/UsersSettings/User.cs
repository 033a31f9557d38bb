namespace selmcrmi.UsersSettings
{
    using CommonUtils;

    /// <summary>
    /// A user of the product, as kept in Data\users.xml.
    /// </summary>
    public class User
    {
        /// <summary>
        /// Unique id of the user
        /// </summary>
        public int Id;

        /// <summary>
        /// Account name of the user
        /// </summary>
        public string Name;

        /// <summary>
        /// Where alerts for this user are mailed
        /// </summary>
        public string EmailAddress;

        /// <summary>
        /// What the user may do in the console
        /// </summary>
        public UserRightsPolicy Rights = new UserRightsPolicy();
    }
}
