/*
 * Exposes read-only folder and file locations for an application, including separate automatic and
 * user backup folders and a database path.
 */
namespace FenleZa.LabEQIP.Common.Interfaces {
    public interface IAppDataFolderManager {
        string AppInstalledFolder { get; }
        string AppDataFolder { get; }
        string LogsFolder { get; }
        string MapsFolder { get; }
        string DBPath { get; }
        string BackupFolderAuto { get; }
        string BackupFolderUser { get; }
        string ThumbnailsFolder { get; }
        string HelpFileName { get; }
    }
}
