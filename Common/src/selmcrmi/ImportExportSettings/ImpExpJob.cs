namespace selmcrmi.ImportExportSettings
{
    using System;

    public enum JobType
    {
        Import,
        Export
    }

    public enum LocationType
    {
        Folder,
        Database
    }

    /// <summary>
    /// Where a job reads or writes: a folder path, or a database.
    /// </summary>
    public class Location
    {
        public string LocationName { get; set; }
    }

    /// <summary>
    /// One data-maintenance job (import into or export from the event store), as the settings
    /// keep it and the processing service runs it.
    /// </summary>
    public class ImpExpJob
    {
        private Location sourceLocation = new Location();
        private Location destinationLocation = new Location();

        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Enabled { get; set; }

        public JobType JobType { get; set; }

        public LocationType SourceLocType { get; set; }

        public Location SourceLocation
        {
            get { return sourceLocation; }
            set { sourceLocation = value; }
        }

        public LocationType DestinationLocType { get; set; }

        public Location DestinationLocation
        {
            get { return destinationLocation; }
            set { destinationLocation = value; }
        }

        /// <summary>
        /// Password of the files the job reads or writes
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// True when anonymized fields are decrypted with Password1 and Password2
        /// </summary>
        public bool DecryptAnonymizedData { get; set; }

        public string Password1 { get; set; }

        public string Password2 { get; set; }
    }
}
