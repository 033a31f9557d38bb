namespace MSSqlConnector
{
    /// <summary>
    /// How to reach a SQL Server: its instance and the login.
    /// </summary>
    public class ConnectionInfo
    {
        public string ServerInstance { get; set; }

        public bool UseWindowsAuthentication { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
