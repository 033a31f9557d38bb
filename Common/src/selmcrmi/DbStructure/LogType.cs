namespace selmcrmi.DbStructure
{
    /// <summary>
    /// The kinds of Windows logs: the operational ones (Application, Security, System, custom logs)
    /// and the extended ones of server roles
    /// </summary>
    public enum LogType
    {
        ltOperationalLogs,
        ltExtendedLogs
    }
}
