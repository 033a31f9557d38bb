namespace selmcrmi.DbStructure
{
    /// <summary>
    /// the kinds of Windows logs: the operational ones (Application, Security, System, custom logs)
    /// and the extended ones of server roles
    /// </summary>
    public enum LogType
    {
        ltOperationalLogs,
        ltExtendedLogs
    }
}
