namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using FenleZa.LabEQIP.Common.Interfaces;
    using FenleZa.LabEQIP.Desktop.Core;
    using GalaSoft.MvvmLight.Ioc;
    using Xunit;

    /// <summary>
    /// The database copies made by the main screen's backup command and by the automatic backup at
    /// start, with the helper the program registers and finds in the container. In the database
    /// collection because the other tests that put their folders in the container are there.
    /// </summary>
    [Collection("Database")]
    public class BackupTests : IDisposable
    {
        /// <summary>Backup folders of their own, apart from the database's folder.</summary>
        private class BackupFolders : TemporaryFolders, IAppDataFolderManager
        {
            public new string BackupFolderAuto => Path.Combine(AppDataFolder, "Auto");
            public new string BackupFolderUser => Path.Combine(AppDataFolder, "User");
        }

        private static readonly byte[] Database = { 1, 2, 3, 4 };
        private readonly BackupFolders _folders = new BackupFolders();
        private readonly IDatabaseHelper _databaseHelper;

        public BackupTests()
        {
            Directory.CreateDirectory(_folders.BackupFolderAuto);
            Directory.CreateDirectory(_folders.BackupFolderUser);
            File.WriteAllBytes(_folders.DBPath, Database);
            SimpleIoc.Default.Unregister<IAppDataFolderManager>();
            SimpleIoc.Default.Register<IAppDataFolderManager>(() => _folders);
            // Internal, as registered in Bootstrapper.
            _databaseHelper = (IDatabaseHelper)Activator.CreateInstance(typeof(IDatabaseHelper).Assembly.GetType("FenleZa.LabEQIP.Desktop.Services.DatabaseHelper"));
        }

        public void Dispose()
        {
            SimpleIoc.Default.Unregister<IAppDataFolderManager>();
            Directory.Delete(_folders.AppDataFolder, true);
        }

        [Fact]
        public void BackupCopiesTheDatabaseIntoTheUserFolderStampedWithTheTime()
        {
            _databaseHelper.Backup();

            var copy = Directory.GetFiles(_folders.BackupFolderUser).Single();
            Assert.Matches(@"^data\(\d\d\.\d\d\.\d{4} \d\d-\d\d-\d\d\)\.sqlite$", Path.GetFileName(copy));
            Assert.Equal(Database, File.ReadAllBytes(copy));
        }

        [Fact]
        public void AutoBackupKeepsTheNewestCopiesByTheDateInTheirNameAndAddsTodaysOne()
        {
            // A name without a date counts by its creation time, which is now.
            foreach (var name in new[] { "data(01.03.2020).sqlite", "data(01.01.2020).sqlite", "data(01.04.2020).sqlite", "data(copy).sqlite", "data(01.02.2020).sqlite" })
                File.WriteAllBytes(Path.Combine(_folders.BackupFolderAuto, name), new byte[0]);
            var today = string.Format("data({0:MM.dd.yyyy}).sqlite", DateTime.Today);

            _databaseHelper.AutoBackup(3);

            var todaysCopy = Path.Combine(_folders.BackupFolderAuto, today);
            Assert.True(SpinWait.SpinUntil(() => File.Exists(todaysCopy) && new FileInfo(todaysCopy).Length == Database.Length, 10000));
            Assert.Equal(new[] { "data(01.04.2020).sqlite", "data(copy).sqlite", today }.OrderBy(n => n),
                         Directory.GetFiles(_folders.BackupFolderAuto).Select(Path.GetFileName).OrderBy(n => n));
        }
    }
}
