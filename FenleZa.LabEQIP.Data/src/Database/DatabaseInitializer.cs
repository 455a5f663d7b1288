/*
 * Prepares the SQLite database at startup. ConnectionStringProvider builds two connection strings
 * for the same database file: one turns foreign key checks on and the other turns them off.
 * DatabaseInitializer points CoolStorage at the checking string and clears the SQL log. If the
 * file already has content, it hands over to IDatabaseUpdater to run migrations. Otherwise it
 * builds the schema from an embedded creation script and stamps the database with the newest
 * migration date. Failures are logged and reported as a false return.
 */
using System.Data;
using System.IO;
using FenleZa.LabEQIP.Common.Interfaces;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Database
{
    public class ConnectionStringProvider: IConnectionStringProvider
    {
        /// <summary>
        /// Foreign Keys=true makes SQLite enforce foreign key constraints on every connection
        /// opened with this string.
        /// </summary>
        private const string ConnectionStringFormat = "Data Source={0};Version=3;Foreign Keys=true;";
        /// <summary>
        /// DatabaseUpdater opens its migration connections with this variant, so constraint checks
        /// are off while migration SQL runs.
        /// </summary>
        private const string ConnectionStringFormatNoForeignKeys= "Data Source={0};Version=3;Foreign Keys=false;";

        public ConnectionStringProvider(IAppDataFolderManager folderManager)
        {
            // Both strings are built once, from the DBPath the folder manager reports at
            // construction time.
            ConnectionString = string.Format(ConnectionStringFormat, folderManager.DBPath);
            NoForeignKeysConnectionString = string.Format(ConnectionStringFormatNoForeignKeys, folderManager.DBPath);
        }

        public string ConnectionString
        {
            get;
            private set;
        }

        public string NoForeignKeysConnectionString
        {
            get;
            private set;
        }
    }

    public class DatabaseInitializer: IDatabaseInitializer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string DatabaseCreationScriptResource = "DatabaseCreationScript.sql";
        private readonly IAppDataFolderManager _folderManager;
        private readonly IResourcesLocator _resourcesLocator;
        private readonly IConnectionStringProvider _connectionStringProvider;
        private readonly IDatabaseUpdater _databaseUpdater;


        public DatabaseInitializer(IAppDataFolderManager folderManager, IResourcesLocator resourcesLocator, IConnectionStringProvider connectionStringProvider, IDatabaseUpdater databaseUpdater)
        {
            _folderManager = folderManager;
            _resourcesLocator = resourcesLocator;
            _connectionStringProvider = connectionStringProvider;
            _databaseUpdater = databaseUpdater;
        }

        /// <summary>
        /// Returns true when a new database was created or every pending migration applied. Returns
        /// false when the creation script is absent or any step fails. CoolStorage is configured
        /// first, so it is set up even when this method returns false.
        /// </summary>
        public bool Initialize()
        {
            CSConfig.SetDB(new CSDataProviderSQLite(_connectionStringProvider.ConnectionString));
            CSConfig.Logging = true;
            var sqlLogFilePath = Path.Combine(_folderManager.LogsFolder, "sql.log");
            // Removes the previous run's sql.log before CoolStorage logging is pointed at that
            // path.
            if(File.Exists(sqlLogFilePath))
                File.Delete(sqlLogFilePath);
            CSConfig.LogFileName = sqlLogFilePath;
            var dbPath = _folderManager.DBPath;
            Logger.Info("Using database path: {0}", dbPath);

            // A zero-length file counts as no database, so it is filled by the creation script
            // rather than migrated.
            bool databaseExists = File.Exists(dbPath) && new FileInfo(dbPath).Length > 0;

            if (databaseExists)
                return _databaseUpdater.ApplyMigrations();

            //if database doesn't exist, apply creation script
            Resource creationScriptResource = _resourcesLocator.GetResource(DatabaseCreationScriptResource);
            // A missing resource or a resource without content stops initialization before any SQL
            // is run against the file.
            if (creationScriptResource == null || creationScriptResource.Content == null)
            {
                Logger.Fatal("DatabaseCreationScript.sql is missed in project.");
                return false;
            }
            string script;
            using (var reader = new StreamReader(creationScriptResource.Content))
                script = reader.ReadToEnd();

            try
            {
                using (System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection(_connectionStringProvider.ConnectionString))
                {
                    connection.Open();
                    // The whole script is sent as one command inside one transaction. If a
                    // statement throws, Commit is skipped and the transaction is disposed
                    // uncommitted. The exception is then caught below.
                    using (System.Data.SQLite.SQLiteTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        var command = connection.CreateCommand();
                        command.CommandText = script;
                        command.ExecuteNonQuery();
                        transaction.Commit();
                    }
                }
                // Runs only after the commit succeeds. It stores the newest migration date as the
                // database version, so the next ApplyMigrations call finds no migrations dated
                // after it.
                _databaseUpdater.MarkDatabaseAsLatest();
                Logger.Info("Database initialized");
            }
            catch (System.Exception e)
            {
                Logger.Fatal(e, "Database initialization error");
                return false;
            }
            return true;
        }
    }
}
