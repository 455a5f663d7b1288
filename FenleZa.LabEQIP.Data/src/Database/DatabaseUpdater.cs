/*
 * Brings an existing database up to date by running migration SQL in date order. After each
 * success it records that migration's date as the database version in settings. ApplyMigrations
 * stops at the first failure, which leaves the version at the last migration that succeeded.
 * MarkDatabaseAsLatest sets the version to the newest migration date without running any SQL;
 * DatabaseInitializer uses it after creating a new database.
 */
using System;
using System.Data;
using System.Linq;
using FenleZa.LabEQIP.Common.Interfaces;
using FenleZa.LabEQIP.Data.Entities.Settings;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Database
{
    public class DatabaseUpdater : IDatabaseUpdater
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IMigrationsProvider _migrationsProvider;
        private readonly ISettingsManager _settingsManager;
        private readonly IConnectionStringProvider _connectionStringProvider;

        public DatabaseUpdater(IMigrationsProvider migrationsProvider,
            ISettingsManager settingsManager,
            IConnectionStringProvider connectionStringProvider)
        {
            _migrationsProvider = migrationsProvider;
            _settingsManager = settingsManager;
            _connectionStringProvider = connectionStringProvider;
        }

        public bool ApplyMigrations()
        {
            // The stored version is read once. Only migrations dated strictly after it are run.
            var dbVersion = _settingsManager.System_DatabaseVersion;
            foreach (
                Migration migration in
                    _migrationsProvider.GetMigrationsAfter(dbVersion).OrderBy(m => m.Created))
            {
                // At the first failed migration the loop stops, so later migrations are not
                // attempted and the version is not advanced.
                if (!ApplyMigration(migration))
                    return false;
                // The version is saved after every successful migration rather than once at the
                // end. A failure part way through therefore keeps the progress already made.
                _settingsManager.System_DatabaseVersion = migration.Created;
            }
            return true;
        }

        public void MarkDatabaseAsLatest()
        {
            // Ordering by date and taking the last item gives the newest migration. With no
            // migrations at all, the stored version is left unchanged.
            Migration lastMigration = _migrationsProvider.GetAllMigrations().OrderBy(m => m.Created).LastOrDefault();
            if (lastMigration != null)
            {
                _settingsManager.System_DatabaseVersion = lastMigration.Created;
            }
        }

        /// <summary>
        /// Opens a fresh connection with foreign keys off and runs the migration's SQL as one
        /// command in one transaction. Any exception, from opening through commit, is logged as
        /// fatal and turned into a false return.
        /// </summary>
        private bool ApplyMigration(Migration migration)
        {
            try
            {
                // ToShortDateString follows the current culture, which affects only the log text.
                Logger.Info("Applying migration {0}",migration.Created.ToShortDateString());
                using (System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection(_connectionStringProvider.NoForeignKeysConnectionString))
                {
                    connection.Open();
                    using (System.Data.SQLite.SQLiteTransaction transaction = connection.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        var command = connection.CreateCommand();
                        command.CommandText = migration.Sql;
                        command.ExecuteNonQuery();
                        // If ExecuteNonQuery throws, Commit is never reached and the using block
                        // disposes the transaction uncommitted. A failing Commit is rolled back
                        // explicitly and rethrown to the outer handler.
                        try
                        {
                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }
                        
                    }
                }
                Logger.Info("Migration {0} was applied successfully",migration.Created.ToShortDateString());
                return true;
            }
            catch (Exception ex)
            {
                Logger.Fatal(ex);
                return false;
            }
        }

    };
}
