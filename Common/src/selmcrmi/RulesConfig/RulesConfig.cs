namespace selmcrmi.RulesConfig
{
    /// <summary>
    /// The store of the rule folders and rules. Only the processing service's reach is here (it makes a
    /// store when it rebuilds its schedule); the rules themselves come with the scanning profiles page.
    /// </summary>
    public class RulesConfig
    {
    }
}
