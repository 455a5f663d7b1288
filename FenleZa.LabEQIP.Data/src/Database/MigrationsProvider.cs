/*
 * Finds migration scripts among the application resources whose names contain Migration followed
 * by eight digits and .sql. It reads each script's SQL and turns the digits into a year, month and
 * day. DatabaseUpdater uses that date both to order migrations and as the stored database version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FenleZa.LabEQIP.Common.Interfaces;

namespace FenleZa.LabEQIP.Data.Database
{
    public class Migration
    {
        public DateTime Created { get; set; }
        public string Sql { get; set; }
    }



    public class MigrationsProvider : IMigrationsProvider
    {
        /// <summary>
        /// The pattern is unanchored, so it also matches inside a longer resource name. Match later
        /// pulls out just the matching part.
        /// </summary>
        private const string MIGRATION_FILE_PATTERN=@"Migration\d{8}.sql";
        private readonly IResourcesLocator _resourcesLocator;
        private readonly Regex _regex;
        public MigrationsProvider(IResourcesLocator resourcesLocator)
        {
            _resourcesLocator= resourcesLocator;
            _regex=new Regex(MIGRATION_FILE_PATTERN);
        }

        /// <summary>
        /// Built lazily with yield: each enumeration reads the resources again, in the order the
        /// locator returns them. Digits that form no valid date, such as month 13, make the
        /// DateTime constructor throw during enumeration.
        /// </summary>
        public IEnumerable<Migration> GetAllMigrations()
        {
            foreach (var resource in _resourcesLocator.GetResources(name => _regex.IsMatch(name)))
            {
                // Taking the matched part rather than resource.Name keeps the fixed offsets valid.
                // "Migration" is 9 characters, so the year is at index 9 to 12, the month at 13 to
                // 14 and the day at 15 to 16.
                var fileName = _regex.Match(resource.Name).Value;
                string sql;
                using (var reader = new StreamReader(resource.Content))
                    sql = reader.ReadToEnd();
                //example: Migration20130823.sql     2013 08 23 --20130823   
                var migration= new Migration()
                {
                    Created =
                        new DateTime(Int32.Parse(fileName.Substring(9, 4)), Int32.Parse(fileName.Substring(13, 2)),
                            Int32.Parse(fileName.Substring(15, 2))),
                    Sql = sql
                };
                yield return migration;
            }
        }

        public IEnumerable<Migration> GetMigrationsAfter(DateTime lastMigration)
        {
            // The comparison is strict. A migration dated exactly at the stored version is treated
            // as applied, and so is any other migration sharing that date.
            return GetAllMigrations().Where(m => m.Created > lastMigration);
        }
    }
}
