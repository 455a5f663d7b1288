/*
 * Works out where the program's files live: installed files come from the application base
 * directory, and data, logs, maps, backups and thumbnails sit below a LabEQIP folder. Each folder
 * property passes its path through Existing, which creates the directory on every read. DBPath and
 * HelpFileName name files and create nothing.
 */
using System;
using System.IO;
using FenleZa.LabEQIP.Common.Interfaces;

namespace FenleZa.LabEQIP.Common
{
    /// <summary>
    /// Keeps the program's data under the user's application data folder, in LabEQIP. Each folder
    /// is created when it is read, so callers can use it at once.
    /// </summary>
    public class AppDataFolderManager : IAppDataFolderManager
    {
        private const string AppFolderName = "LabEQIP";
        private const string DBFileName = "data.sqlite";
        private const string HelpFile = "Help.html";

        public string AppInstalledFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public string AppDataFolder
        {
            get { return Existing(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppFolderName)); }
        }

        public string LogsFolder
        {
            get { return Existing(Path.Combine(AppDataFolder, "Logs")); }
        }

        public string MapsFolder
        {
            get { return Existing(Path.Combine(AppDataFolder, "Maps")); }
        }

        public string DBPath
        {
            // Reading AppDataFolder here creates that folder, so the database file's folder exists
            // even when the file does not yet.
            get { return Path.Combine(AppDataFolder, DBFileName); }
        }

        public string BackupFolderAuto
        {
            get { return Existing(Path.Combine(AppDataFolder, "Backup", "Auto")); }
        }

        public string BackupFolderUser
        {
            get { return Existing(Path.Combine(AppDataFolder, "Backup", "User")); }
        }

        public string ThumbnailsFolder
        {
            get { return Existing(Path.Combine(AppDataFolder, "Thumbnails")); }
        }

        public string HelpFileName
        {
            get { return Path.Combine(AppInstalledFolder, HelpFile); }
        }

        private static string Existing(string folder)
        {
            // CreateDirectory does nothing for an existing folder and creates missing parents, so
            // Backup/Auto needs no separate Backup step.
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
