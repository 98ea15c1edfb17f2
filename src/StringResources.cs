/*
 * Collects the program's fixed texts as constants: data folder and file names, the SQLite
 * connection format and Entity Framework metadata, SQL for a settings table, and format strings
 * for logs, setup errors and crash reports.
 */
using System.Globalization;

/// <summary>
/// The program's strings. GetString stands in for the product's hidden string table: it gives the
/// id's decimal text and nothing else. The named members are the program's own plain texts.
/// </summary>
internal static class StringResources
{
    public static string GetString(int id)
    {
        // The invariant culture keeps the result free of the current culture's number format; 1234
        // gives "1234" and -5 gives "-5".
        return id.ToString(CultureInfo.InvariantCulture);
    }

    // Data folder, database file and embedded resources.
    public const string AppDataDir = "Snippets";
    public const string AppDataArchiveDir = "Archive";
    public const string SnippetsDatabase = "Snippets.db";
    /// <summary>
    /// {0} takes the database file path; Foreign Keys=True makes SQLite enforce foreign key
    /// constraints on the connection.
    /// </summary>
    public const string DatabaseConnectionFormat = "Data Source={0};Foreign Keys=True";
    public const string SQLiteProvider = "System.Data.SQLite.EF6";
    /// <summary>
    /// Names the conceptual, storage and mapping parts of the Entity Framework model, which are
    /// looked up as resources in any loaded assembly; that is what the * means.
    /// </summary>
    public const string SQLiteMetadata = "res://*/Model.csdl|res://*/Model.ssdl|res://*/Model.msl";
    public const string SqlSetupScriptResourceName = "SetupDatabase.sql";
    public const string HighlightsResourceName = "DefaultHighlights.xml";

    // SQL that DatabaseBootstrapper formats with a SettingKey name (and the version).
    public const string GetCountOfTablesCommand = "SELECT COUNT(*) FROM sqlite_master WHERE type = 'table'";
    /// <summary>
    /// The placeholder sits inside single quotes, so the formatted key becomes a SQL string
    /// literal; the identifiers are double-quoted.
    /// </summary>
    public const string GetVersionConfigurationCommand = "SELECT \"Value\" FROM \"Metas\" WHERE \"Key\" = '{0}'";
    /// <summary>
    /// INSERT OR REPLACE stores the value whether or not the key was there before, provided Key is
    /// a primary or unique key column.
    /// </summary>
    public const string UpdateVersionConfigurationCommand = "INSERT OR REPLACE INTO \"Metas\" (\"Key\", \"Value\") VALUES ('{0}', '{1}')";

    // Log texts.
    public const string SetupDatabaseLog = "Database setup: {0}";
    /// <summary>
    /// Texts with {0} need one argument through string.Format.
    /// </summary>
    public const string ErrorCleaningBackup = "Cleaning old archive files failed: {0}";
    public const string DbDatabaseVersionFound = "Database version {0} found.";
    public const string ErrorCannotDeleteRequestedCommand = "Cannot delete the sync command {0}: it is no longer queued.";
    public const string DbCheckUserAppLocalDataDirectory = "Checking the local application data folder.";
    public const string DbCreateDatabaseDir = "Creating the data folder {0}.";
    public const string DbCreateDatabaseArchiveDir = "Creating the archive folder in {0}.";
    public const string DbUsingExistingDb = "Using the existing database {0}.";
    public const string DbDeletingInvalidDb = "Deleting the invalid database {0}.";
    public const string DbCreatingNewDb = "Creating the new database {0}.";
    public const string DbCallSetupScript = "Running the setup script.";
    public const string DbFinishedStartup = "Start-up finished.";
    public const string DbImportHighlights = "Importing the default highlights.";
    public const string DbLoadHighlightsResource = "Loading the highlights resource.";
    public const string DbHighlightsImported = "Highlights imported.";
    public const string DbDatabseVersionHigher = "The database is newer than the program; starting the update.";

    // Error texts.
    public const string ErrorExecutingSetupScript = "The database setup script failed: {0}";
    /// <summary>
    /// These take the path as {0} and one more argument as {1}; string.Format given only one
    /// argument throws FormatException.
    /// </summary>
    public const string SetupErrorCannotCreateDirectory = "Cannot create the folder {0}: {1}";
    public const string SetupErrorCannotDeleteFile = "Cannot delete the file {0}: {1}";
    public const string SetupErrorCannotCreateFile = "Cannot create the file {0}: {1}";
    public const string SetupErrorAccessDeniedForDirectory = "Access to the folder {0} is denied.";
    public const string SetupErrorAccessDeniedForFile = "Access to the file {0} is denied.";
    public const string SetupErrorAccessDeniedForNewFile = "Creating the file {0} is denied.";
    public const string SetupErrorHighlightsResourceNotFound = "The default highlights resource is missing.";
    public const string SetupErrorResourceNotFound = "The database setup script resource is missing.";
    public const string SetupErrorNoLocalAppdataDirectory = "The local application data folder is not available.";

    // Crash report texts.
    public const string Object_Sending = "Sending...";
    public const string Object_ErrorUploadingLog = "Uploading the crash report failed: {0}";
    public const string Report_UploadingError = "Crash report";
    public const string Report_TroubleAccessingTheSite2 = "The crash report could not be sent: {0}";
}
