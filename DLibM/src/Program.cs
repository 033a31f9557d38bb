/*
 * Runs one data-maintenance job from the command line. Main reads -job and parses any -filter into
 * FilterLine conditions, then dispatches on the job name, ignoring case. Each job first checks its
 * required parameters and returns 2 when one is missing, then hands the work to a Processor,
 * importer or exporter. Any exception is printed, logged and turned into exit code 1. The file
 * import jobs judge success by whether the number of files waiting in -folder went down.
 */
namespace DLibM
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Filtering;
    using Logger;
    using MiscUtils.Cmd;
    using selmcrmi.ImportExportSettings;

    /// <summary>
    /// The data-maintenance tool: "DLibM.exe -job=&lt;job&gt; -name=value ... -flag". Exit code 0
    /// when the job ran, 1 when it failed, 2 when the command line is incomplete.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The log kinds of the older product, imported when -logs is not given
        /// </summary>
        private static readonly string[] AllLogs = { "system", "application", "custom", "directory", "dns", "security", "filereplication", "oracle", "snmp", "sql", "syslog", "text" };

        /// <summary>
        /// The field is the shortest text before an operator. Symbol operators may have spaces
        /// around them or not, but word operators need whitespace on both sides. For example,
        /// "event id in 4624,4625" gives the field "event id", the op "in" and the value
        /// "4624,4625", and "log name=security" gives "log name", "=" and "security".
        /// </summary>
        private static readonly Regex Condition = new Regex(@"^\s*(?<field>.+?)(\s*(?<op>[=<>])\s*|\s+(?<op>contains|like|in)\s+)(?<value>.*?)\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The keys are lower case, and get_filter lowercases the matched op, so "IN" or "Contains"
        /// also find their entry. The regex only yields these six ops, so the lookup always finds
        /// one.
        /// </summary>
        private static readonly Dictionary<string, FieldOperator> Operators = new Dictionary<string, FieldOperator>()
        {
            { "=", FieldOperator.Equal }, { ">", FieldOperator.GreaterThan }, { "<", FieldOperator.LessThan },
            { "contains", FieldOperator.Contains }, { "like", FieldOperator.Like }, { "in", FieldOperator.InSet }
        };

        /// <summary>
        /// Printed when the job name matches none of the cases.
        /// </summary>
        private const string Usage =
@"Usage: DLibM.exe -job=<job> [-name=value ...] [-flag ...]
  merge      -sourcePath -sourceName -destinationPath -destinationName [-sourceEncPass] [-destinationEncPass]
             [-anonpass1 -anonpass2] [-markEventsAsDeleted] [-filter]
  sync       -sourcePath -sourceName -destinationPath -destinationName [-sourceEncPass] [-destinationEncPass]
  sqlexport  -server -database -dbauth -table [-username -password] [-sourceEncPass] [-anonpass1 -anonpass2]
             [-tableColumns] [-descriptions] [-markEventsAsDeleted] [-filter]
  sqlimport  -server -database -dbauth [-username -password] [-logs=system,...] [-anonpass1 -anonpass2] [-filter]
  v1import   [-sourcePath -sourceName] [-anonpass1 -anonpass2] [-filter]
  expimport  -folder [-password] [-logs=system,...] [-anonpass1 -anonpass2] [-filter]
  export     -file [-sourceEncPass] [-destinationEncPass] [-anonpass1] [-markEventsAsDeleted] [-filter]
  import     -folder [-password] [-filter]
  -filter=""<column> <op> <value>; ..."" keeps the events that match every condition (op: = < > contains like in)";

        public static int Main(string[] args)
        {
            Params cmdParams = new Params(args);
            // Read before the try so the catch can name the job; a missing -job gives null, which
            // the switch turns into the usage text and exit code 2.
            string job = cmdParams.FetchParamValue("job");
            LANDETROLog.LogInfo("DLibM started: job {0}", job);
            try
            {
                List<FilterLine> filter = new List<FilterLine>();
                // Parsed inside the try, so a malformed condition ends the run with exit code 1
                // and its message.
                get_filter(filter, cmdParams);
                switch ((job ?? string.Empty).ToLowerInvariant())
                {
                    case "merge":
                    case "sync":
                        // Merge imports the events through the filter, while sync calls SyncDbs,
                        // which is not given the filter.
                        return RunDLibToDLib(cmdParams, job.ToLowerInvariant() == "merge", filter);
                    case "sqlexport":
                        return Require(cmdParams, "server", "database", "dbauth", "table") ? RunSqlExport(cmdParams) : 2;
                    case "sqlimport":
                        if (!Require(cmdParams, "server", "database", "dbauth"))
                            return 2;
                        // Opening and closing the connection here checks the server, database and
                        // credentials before the import; a failure throws and gives exit code 1.
                        SqlConnection connection = CreateSqlConnection(cmdParams);
                        connection.Open();
                        connection.Close();
                        // Anonymized data is decrypted only when -anonpass1 is present.
                        new Processor(connection, filter).ImportFromSql(cmdParams.HasParameter("anonpass1"), cmdParams.FetchParamValue("anonpass1"), cmdParams.FetchParamValue("anonpass2"), Logs(cmdParams), filter);
                        return 0;
                    case "v1import":
                        new Processor(filter).ImportFromDlib(cmdParams.HasParameter("anonpass1"), cmdParams.FetchParamValue("anonpass1"), cmdParams.FetchParamValue("anonpass2"), cmdParams.FetchParamValue("sourcePath") ?? "(main)", cmdParams.FetchParamValue("sourceName"), filter);
                        return 0;
                    case "expimport":
                        if (!Require(cmdParams, "folder"))
                            return 2;
                        // Counted before the import so the count afterwards can be compared with
                        // it.
                        int legacyFiles = CountFiles(cmdParams, "*.exp");
                        new Processor(filter).ImportFromLegacyFiles(CreateImportJob(cmdParams), Logs(cmdParams), filter);
                        // For example, 5 files before and 3 after give 0, and 5 and 5 give 1. An
                        // empty folder gives 0. A missing folder gives -1 both times, so neither
                        // test holds and the result is 1.
                        return legacyFiles == 0 || CountFiles(cmdParams, "*.exp") < legacyFiles ? 0 : 1;
                    case "export":
                        if (!Require(cmdParams, "file"))
                            return 2;
                        int result = new Processor(filter).ExportToFile(cmdParams.FetchParamValue("file"), cmdParams.FetchParamValue("sourceEncPass"), cmdParams.FetchParamValue("destinationEncPass"),
                            cmdParams.HasParameter("sourceEncPass"), cmdParams.HasParameter("anonpass1"), filter, cmdParams.HasSimpleParam("markEventsAsDeleted"));
                        Console.WriteLine();
                        Console.WriteLine("Export ended with code {0}.", result);
                        // Any non-zero result of the export becomes exit code 1.
                        return result == 0 ? 0 : 1;
                    case "import":
                        if (!Require(cmdParams, "folder"))
                            return 2;
                        int files = CountFiles(cmdParams, "*.dat");
                        new Processor(filter).ImportFromFile(cmdParams.FetchParamValue("folder"), cmdParams.FetchParamValue("password"), filter);
                        // Judged the same way as expimport, but with ".dat" files.
                        return files == 0 || CountFiles(cmdParams, "*.dat") < files ? 0 : 1;
                    default:
                        Console.WriteLine(Usage);
                        return 2;
                }
            }
            catch (Exception ex)
            {
                // The message goes to the console for the operator, and the full exception goes to
                // the log.
                Console.WriteLine("Job {0} failed: {1}", job, ex.Message);
                LANDETROLog.LogExceptionEx("Job " + job + " failed", ex);
                return 1;
            }
        }

        public static void DisplayProgressInfo(int totalTasks, int finishedTasks, int progressValue, string operation, string secondaryOperation)
        {
            DLibMUtils.DisplayProgressInfo(totalTasks, finishedTasks, progressValue, operation, secondaryOperation);
        }

        /// <summary>
        /// Adds to target the conditions of -filter: "column op value" parts separated by ';', all
        /// of which an event must meet, e.g. "log name = security; event id in 4624,4625". A value
        /// may be quoted.
        /// </summary>
        public static void get_filter(List<FilterLine> target, Params cmdParams)
        {
            string filter = cmdParams.FetchParamValue("filter");
            // Without -filter, target is left as it was, so every event passes.
            if (string.IsNullOrEmpty(filter))
                return;
            // Empty parts, such as those from ";;" or a trailing ';', are skipped.
            foreach (string condition in filter.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Match match = Condition.Match(condition);
                // The ArgumentException reaches the catch in Main, which gives exit code 1.
                if (!match.Success)
                    throw new ArgumentException("The filter condition \"" + condition.Trim() + "\" is not <column> <op> <value>.");
                string value = match.Groups["value"].Value;
                // One pair of surrounding double quotes is removed only when both ends have one; a
                // value that is a single '"' is kept as it is.
                if (value.Length > 1 && value.StartsWith("\"") && value.EndsWith("\""))
                    value = value.Substring(1, value.Length - 2);
                target.Add(new FilterLine()
                {
                    FieldName = match.Groups["field"].Value,
                    FieldOperator = Operators[match.Groups["op"].Value.ToLowerInvariant()],
                    FieldType = FieldType.None,
                    StringValue = value
                });
            }
        }

        private static int RunDLibToDLib(Params cmdParams, bool merge, List<FilterLine> filter)
        {
            DLibv2ToDLibv2Importer importer = new DLibv2ToDLibv2Importer(cmdParams);
            // The failed syntax check is reported by naming the first of the four parameters that
            // is missing.
            if (!importer.SyntaxOK)
            {
                Require(cmdParams, "sourcePath", "sourceName", "destinationPath", "destinationName");
                return 2;
            }
            // The parameters are all present but not usable, so this is a failed run (1), not an
            // incomplete command line (2).
            if (!importer.SemanticOK)
                return 1;
            if (merge)
                importer.Import(filter);
            else
                importer.SyncDbs();
            return 0;
        }

        private static int RunSqlExport(Params cmdParams)
        {
            DLibv2ToSQLServerExporter exporter = new DLibv2ToSQLServerExporter(cmdParams);
            try
            {
                // Initialize has to succeed before ExecuteQuery is run, and a false from either
                // gives 1. The finally block calls Shutdown on every path, including exceptions.
                if (!exporter.Initialize() || !exporter.ExecuteQuery())
                    return 1;
                Console.WriteLine("{0} records to export.", exporter.RecordCount);
                return exporter.CopyData(1, 0, 0, 100) ? 0 : 1;
            }
            finally
            {
                exporter.Shutdown();
            }
        }

        private static SqlConnection CreateSqlConnection(Params cmdParams)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = cmdParams.FetchParamValue("server");
            builder.InitialCatalog = cmdParams.FetchParamValue("database");
            // Windows authentication is used when -dbauth contains "win" in any case, such as
            // "Windows". Any other value uses a SQL login, with an empty user name or password
            // when those parameters are missing.
            builder.IntegratedSecurity = cmdParams.FetchParamValue("dbauth").ToLowerInvariant().Contains("win");
            if (!builder.IntegratedSecurity)
            {
                builder.UserID = cmdParams.FetchParamValue("username") ?? string.Empty;
                builder.Password = cmdParams.FetchParamValue("password") ?? string.Empty;
            }
            return new SqlConnection(builder.ConnectionString);
        }

        /// <summary>
        /// The job that imports the ".exp" files of -folder
        /// </summary>
        private static ImpExpJob CreateImportJob(Params cmdParams)
        {
            // The job reads from a folder and writes to the database.
            ImpExpJob job = new ImpExpJob() { JobType = JobType.Import, SourceLocType = LocationType.Folder, DestinationLocType = LocationType.Database };
            job.SourceLocation.LocationName = cmdParams.FetchParamValue("folder");
            job.Password = cmdParams.FetchParamValue("password");
            job.DecryptAnonymizedData = cmdParams.HasParameter("anonpass1");
            job.Password1 = cmdParams.FetchParamValue("anonpass1");
            job.Password2 = cmdParams.FetchParamValue("anonpass2");
            return job;
        }

        /// <summary>
        /// The number of files of the pattern in -folder, that a job has still to import; -1 when
        /// there is no such folder
        /// </summary>
        private static int CountFiles(Params cmdParams, string pattern)
        {
            string folder = cmdParams.FetchParamValue("folder");
            // -1 marks a missing folder, so that Main does not treat it as an empty one.
            return Directory.Exists(folder) ? Directory.GetFiles(folder, pattern).Length : -1;
        }

        private static List<string> Logs(Params cmdParams)
        {
            string logs = cmdParams.FetchParamValue("logs");
            // For example, "-logs=System, Security" gives "system" and "security"; without -logs,
            // all twelve kinds in AllLogs are imported.
            return logs == null ? AllLogs.ToList() : logs.ToLowerInvariant().Split(',').Select(l => l.Trim()).ToList();
        }

        /// <summary>
        /// True when every named parameter has a value; else names the first missing one
        /// </summary>
        private static bool Require(Params cmdParams, params string[] names)
        {
            // Checks the names in order and stops at the first one missing, so only that one is
            // printed and logged.
            foreach (string name in names)
            {
                if (!cmdParams.HasParameter(name))
                {
                    Console.WriteLine("Missing parameter -{0}=<value>.", name);
                    LANDETROLog.LogError("Missing parameter {0}.", name);
                    return false;
                }
            }
            return true;
        }
    }
}
