using System;
using System.Data.Entity.Core.EntityClient;
using System.Data.SQLite;
using System.IO;
using System.Xml.Serialization;
using Snippets.Storage;

/// <summary>
/// Prepares the local database once, at construction: it creates the data and archive directories,
/// keeps a valid existing database or replaces an invalid one, and runs the setup script on a new
/// one.
/// </summary>
internal sealed class DatabaseBootstrapper
{
    private readonly SnippetStore m_Store;
    private readonly Boolean      m_DatabaseAlreadyExists;
    private readonly String       m_DatabaseConnectionString;
    private          String       m_ArchiveDirectory;

    #region Constructor

    public DatabaseBootstrapper(SnippetStore store)
    {
        m_Store                 = store;
        // Stays false unless an existing valid database is kept, and ImportHighlights skips the
        // import only in that case.
        m_DatabaseAlreadyExists = false;

        // user local settings directory
        LogMessage(StringResources.DbCheckUserAppLocalDataDirectory);
        var localAppDataDir = GetSpecialFolderPath(Environment.SpecialFolder.LocalApplicationData);

        var snippetsAppLocalDataDir = Path.Combine(localAppDataDir, StringResources.AppDataDir);
        if (!Directory.Exists(snippetsAppLocalDataDir))
        {
            LogMessage(StringResources.DbCreateDatabaseDir, snippetsAppLocalDataDir);
            CreateDirectory(snippetsAppLocalDataDir);
        }

        // user databases directory
        SetArchiveDirectory(Path.Combine(snippetsAppLocalDataDir, StringResources.AppDataArchiveDir));
        // The archive directory is only pruned when it already exists, since a new one has nothing
        // to clean.
        if (!Directory.Exists(GetArchiveDirectory()))
        {
            LogMessage(StringResources.DbCreateDatabaseArchiveDir, snippetsAppLocalDataDir);
            CreateDirectory(GetArchiveDirectory());
        }
        else
        {
            // Files whose names sort before the date ten days back are deleted, so archive file
            // names must start with that date format.
            CleanupOldBackups(GetArchiveDirectory(), 10);
        }

        // user database
        var dbFile = Path.Combine(snippetsAppLocalDataDir, StringResources.SnippetsDatabase);
        m_DatabaseConnectionString = string.Format(StringResources.DatabaseConnectionFormat, dbFile);

        // A file that exists but is invalid is deleted and created again, so a corrupted or
        // half-built database is thrown away with its data.
        if (File.Exists(dbFile))
        {
            if (DatabaseIsValid())
            {
                // This can end the process when the database is newer than the application, so it
                // must run before the database is used.
                UpdateDatabaseVersion();

                LogMessage(StringResources.DbUsingExistingDb, dbFile);
                m_DatabaseAlreadyExists = true;
                // Returning here skips the setup script, which may only run on a new, empty file.
                return;
            }

            LogMessage(StringResources.DbDeletingInvalidDb, dbFile);
            DeleteExistingDatabase(dbFile);
        }

        LogMessage(StringResources.DbCreatingNewDb, dbFile);
        CreateNewDatabase(dbFile);

        // execute setup script on new database
        LogMessage(StringResources.DbCallSetupScript);
        ExecuteSetupScript();

        // This is never true here, because every path that sets the flag has already returned, so
        // a new database logs the finish in ImportHighlights.
        if (m_DatabaseAlreadyExists)
        {
            LogMessage(StringResources.DbFinishedStartup);
        }
    }

    #endregion

    #region Getters

    public String GetConnectionString()
    {
        return m_DatabaseConnectionString;
    }

    /// <summary>
    /// Entity Framework needs provider and metadata wrapped around the plain SQLite connection
    /// string, and ADO.NET commands use the plain one.
    /// </summary>
    public String BuildEntityConnectionString()
    {
        var builder = new EntityConnectionStringBuilder
                                          {
                                              ProviderConnectionString = m_DatabaseConnectionString,
                                              Provider                 = StringResources.SQLiteProvider,
                                              Metadata                 = StringResources.SQLiteMetadata
                                          };

        return builder.ToString();
    }

    public String GetArchiveDirectory()
    {
        return m_ArchiveDirectory;
    }

    #endregion

    public void SetArchiveDirectory(String directory)
    {
        m_ArchiveDirectory = directory;
    }

    /// <summary>Imports the default highlights into a newly created database.</summary>
    /// <exception cref="InvalidStateException">If the highlights resource is not available.</exception>
    public void ImportHighlights()
    {
        // Highlights are imported only into a database created by this run; an existing one keeps
        // its own.
        if (m_DatabaseAlreadyExists)
        {
            return;
        }

        LogMessage(StringResources.DbImportHighlights);
        LogMessage(StringResources.DbLoadHighlightsResource);

        using (var highlightsResource = ResourceLoader.GetStreamFromResourceKey(StringResources.HighlightsResourceName))
        {
            if (highlightsResource == null)
            {
                throw new InvalidStateException(StringResources.SetupErrorHighlightsResourceNotFound);
            }

            var serializer = new XmlSerializer(typeof(HighlightsListContainer));
            var container  = (HighlightsListContainer)serializer.Deserialize(highlightsResource);

            foreach (HighlightContainer highlight in container.Highlights)
            {
                ImportHighlight(highlight);
            }
        }

        LogMessage(StringResources.DbHighlightsImported);
        // The completion mark is set only after all highlights are imported, so an import that
        // fails leaves it unset.
        m_Store.Settings.Install_DatabaseSuccessfullyCreated = true;
        LogMessage(StringResources.DbFinishedStartup);
    }

    /// <summary>Adds the given highlight to the store, unless it is already there.</summary>
    /// <param name="source">The highlight to add.</param>
    private void ImportHighlight(HighlightContainer source)
    {
        // Matching by name keeps a repeated import from adding duplicates, and a highlight that
        // already exists keeps its current config.
        var highlight = m_Store.GetFirstHighlight(h => h.Name == source.Name);
        if (highlight == null)
        {
            highlight = new Highlight
                        {
                            Name      = source.Name,
                            Config    = source.Config,
                            IsDefault = source.IsDefault,
                            IsHidden  = source.IsHidden
                        };

            m_Store.Add(highlight);
        }
    }

    /// <summary>Gets the file path of the given system directory.</summary>
    /// <param name="specialFolder">The system directory which path to get.</param>
    /// <returns>Returns the file path of the given system directory.</returns>
    /// <exception cref="InvalidStateException">If the file path is not available.</exception>
    private static String GetSpecialFolderPath(Environment.SpecialFolder specialFolder)
    {
        // Turns a platform failure into InvalidStateException, so setup errors reach the caller as
        // one exception type.
        try
        {
            return Environment.GetFolderPath(specialFolder);
        }
        catch (PlatformNotSupportedException ex)
        {
            throw new InvalidStateException(StringResources.SetupErrorNoLocalAppdataDirectory, ex);
        }
    }

    /// <summary>Writes the given database setup message to log file.</summary>
    /// <param name="message">The message to write.</param>
    /// <param name="args">Optional message arguments.</param>
    private static void LogMessage(String message, params Object[] args)
    {
        Logger.Log(StringResources.SetupDatabaseLog, string.Format(message, args));
    }

    /// <summary>Creates the given directory with all its parent directories that do not yet exist.</summary>
    /// <param name="directory">The directory path to create.</param>
    /// <exception cref="InvalidStateException">If the directory could not be created.</exception>
    private static void CreateDirectory(String directory)
    {
        try
        {
            // create any missing intermediate directory as well
            Directory.CreateDirectory(directory);
        }
        catch (SystemException ex)
        {
            // Only the listed exception types are wrapped; any other SystemException is rethrown
            // unchanged.
            if ((ex is ArgumentException) || (ex is NotSupportedException) || (ex is IOException))
            {
                throw new InvalidStateException(string.Format(StringResources.SetupErrorCannotCreateDirectory, directory, ex.Message), ex);
            }

            if (ex is UnauthorizedAccessException)
            {
                throw new InvalidStateException(string.Format(StringResources.SetupErrorAccessDeniedForDirectory, directory), ex);
            }

            throw;
        }
    }

    /// <summary>Deletes old backups older than the specified number of days, in the given directory.</summary>
    /// <param name="directory">The directory from which to delete all files that are older than the given number of days.</param>
    /// <param name="days">The minimal age of files to be deleted.</param>
    private static void CleanupOldBackups(String directory, Int32 days)
    {
        try
        {
            // Names are compared as ordinal strings against a date made by FormatIsoDate; with an
            // ISO date this sort order matches time order, for example the name "2020-01-05..."
            // sorts before the cutoff "2020-01-10".
            var cutoff = AppDataLocation.FormatIsoDate(DateTime.Today - TimeSpan.FromDays(days));
            var files  = Directory.GetFiles(directory);

            foreach (var file in files)
            {
                if (string.Compare(Path.GetFileName(file), cutoff) < 0)
                {
                    File.Delete(file);
                }
            }
        }
        catch (Exception ex)
        {
            // A failed cleanup is only logged, so it never stops startup.
            Logger.Log(StringResources.ErrorCleaningBackup, ex);
        }
    }

    /// <summary>Checks the stored database version against the application version and stores the application version.</summary>
    /// <remarks>If the database is newer than the application, the application is updated and terminated.</remarks>
    private void UpdateDatabaseVersion()
    {
        // An empty Version stays in use when no version row exists, so a database without one
        // never counts as newer.
        var dbVersion  = new Version();
        var connection = new SQLiteConnection(m_DatabaseConnectionString);
        try
        {
            connection.Open();

            var getVersionCommandText = string.Format(StringResources.GetVersionConfigurationCommand, SettingKey.App_Version);
            var getVersionCommand     = new SQLiteCommand(getVersionCommandText, connection);

            var dbVersionObj = getVersionCommand.ExecuteScalar();
            getVersionCommand.Dispose();
            // A value that is not a string is ignored; a string that is not a valid version makes
            // the Version constructor throw.
            if (dbVersionObj is String)
            {
                dbVersion = new Version((String)dbVersionObj);
                Logger.Log(StringResources.DbDatabaseVersionFound, dbVersionObj);
            }
        }
        finally
        {
            connection.Dispose();
        }

        var appVersion = new Version(VersionInfo.GetVersion());
        // A database written by a newer application is not changed: an update is started and the
        // process exits before the version is overwritten.
        if (dbVersion > appVersion)
        {
            LogMessage(StringResources.DbDatabseVersionHigher);
            AppServices.GetUpdater().UpdateNow();
            Environment.Exit(0);
        }

        var updateConnection = new SQLiteConnection(m_DatabaseConnectionString);
        try
        {
            updateConnection.Open();

            // The stored version is set to the application version, so a later older application
            // will see it as higher.
            var updateVersionCommandText = string.Format(StringResources.UpdateVersionConfigurationCommand, SettingKey.App_Version, appVersion);
            var updateVersionCommand     = new SQLiteCommand(updateVersionCommandText, updateConnection);

            updateVersionCommand.ExecuteNonQuery();
            updateVersionCommand.Dispose();
        }
        finally
        {
            updateConnection.Dispose();
        }
    }

    /// <summary>Gets if the existing database contains tables and was created successfully.</summary>
    /// <returns>Returns a value indicating whether the database is valid.</returns>
    private Boolean DatabaseIsValid()
    {
        try
        {
            var connection = new SQLiteConnection(m_DatabaseConnectionString);
            try
            {
                connection.Open();

                // connecting to the database succeeded, we assume the database is ok for now
                var tableCountCommand = new SQLiteCommand(StringResources.GetCountOfTablesCommand, connection);
                var tableCountResult  = tableCountCommand.ExecuteScalar();
                tableCountCommand.Dispose();
                // A database must have at least one table and a stored creation flag that parses
                // to true; any other result counts as invalid.
                if ((tableCountResult is Int64) && ((Int64)tableCountResult >= 1))
                {
                    var successfulCreationCommandText = string.Format(StringResources.GetVersionConfigurationCommand, SettingKey.Install_DatabaseSuccessfullyCreated);
                    var successfulCreationCommand     = new SQLiteCommand(successfulCreationCommandText, connection);

                    var successfulCreationResult = successfulCreationCommand.ExecuteScalar();
                    successfulCreationCommand.Dispose();
                    if (successfulCreationResult != null)
                    {
                        Boolean isDatabaseCreated;
                        if (Boolean.TryParse(successfulCreationResult.ToString(), out isDatabaseCreated))
                        {
                            return isDatabaseCreated;
                        }
                    }
                }
            }
            finally
            {
                connection.Dispose();
            }
        }
        catch (SQLiteException)
        {
            // it appears that trying to open a corrupted database file throws lots of exceptions,
            // some of these might be caught here. These are the only ones we should be able to ignore.
        }

        return false;
    }

    private void ExecuteSetupScript()
    {
        String setupScript;

        // The whole script is read into memory and run as one command on a fresh connection.
        using (var setupScriptResource = ResourceLoader.GetStreamFromResourceKey(StringResources.SqlSetupScriptResourceName))
        {
            if (setupScriptResource == null)
            {
                throw new InvalidStateException(StringResources.SetupErrorResourceNotFound);
            }

            var resourceReader = new StreamReader(setupScriptResource);
            setupScript = resourceReader.ReadToEnd();
        }

        try
        {
            // EntityConnectionString won't work with ADO.NET connections, so we build our own
            var connection = new SQLiteConnection(m_DatabaseConnectionString);
            try
            {
                connection.Open();
                var setupScriptQuery = new SQLiteCommand(setupScript, connection);
                setupScriptQuery.ExecuteNonQuery();
                setupScriptQuery.Dispose();
            }
            finally
            {
                connection.Dispose();
            }
        }
        catch (SQLiteException ex)
        {
            // A failed script leaves a database without the creation flag, which the next start
            // treats as invalid and rebuilds.
            throw new InvalidStateException(string.Format(StringResources.ErrorExecutingSetupScript, ex.Message), ex);
        }
    }

    #region Database file manipulation methods

    /// <summary>Attempts to delete the given existing file.</summary>
    /// <param name="fileName">The name of the file to be deleted.</param>
    /// <exception cref="InvalidStateException">If the file is write protected or could not be deleted.</exception>
    private static void DeleteExistingDatabase(String fileName)
    {
        try
        {
            File.Delete(fileName);
        }
        catch (SystemException ex)
        {
            if ((ex is IOException) || (ex is NotSupportedException) || (ex is ArgumentException))
            {
                throw new InvalidStateException(string.Format(StringResources.SetupErrorCannotDeleteFile, fileName, ex.Message), ex);
            }
            
            if (ex is UnauthorizedAccessException)
            {
                throw new InvalidStateException(string.Format(StringResources.SetupErrorAccessDeniedForFile, fileName), ex);
            }
            
            throw;
        }
    }

    /// <summary>Attempts to create the given new file.</summary>
    /// <param name="fileName">The name of the file to be created.</param>
    /// <exception cref="InvalidStateException">If the file could not be created.</exception>
    private static void CreateNewDatabase(String fileName)
    {
        try
        {
            // Creates an empty file of zero bytes, which SQLite then fills when the setup script
            // runs.
            using (File.Create(fileName))
            {
                // an immediate call to Dispose() will close the file
            }
        }
        catch (SystemException ex)
        {
            if ((ex is IOException) || (ex is NotSupportedException) || (ex is ArgumentException))
            {
                throw new InvalidStateException(string.Format(StringResources.SetupErrorCannotCreateFile, fileName, ex.Message), ex);
            }

            if (ex is UnauthorizedAccessException)
            {
                throw new InvalidStateException(string.Format(StringResources.SetupErrorAccessDeniedForNewFile, fileName), ex);
            }

            throw;
        }
    }

    #endregion
}
