namespace selmcrmi.ProfilesSettings
{
    /// <summary>
    /// The action profiles of the rules. Only the processing service's reach is here (it makes a manager
    /// when it rebuilds its schedule); the profiles themselves come with the rule dialogs.
    /// </summary>
    public class ProfilesManager
    {
    }
}
