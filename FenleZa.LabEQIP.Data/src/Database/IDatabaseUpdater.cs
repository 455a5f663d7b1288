using System;
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Data.Database
{
    public interface IMigrationsProvider
    {
        /// <summary>
        /// returns all migrations in order they are found in resources
        /// </summary>
        IEnumerable<Migration> GetAllMigrations();

        /// <summary>
        /// Returns migrations dated strictly after lastMigration, in no guaranteed order.
        /// </summary>
        IEnumerable<Migration> GetMigrationsAfter(DateTime lastMigration);
    }

    /// <summary>
    /// ApplyMigrations returns false at the first failed migration and does not attempt later ones.
    /// </summary>
    public interface IDatabaseUpdater
    {
        /// <summary>
        /// Applies unapplied database migrations
        /// </summary>
        bool ApplyMigrations();

        /// <summary>
        /// marks database as latest using current settings
        /// required in the case when database doesn't exist and created from creation script
        /// </summary>
        void MarkDatabaseAsLatest();
    }
}
