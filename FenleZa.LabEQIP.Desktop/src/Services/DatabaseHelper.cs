/*
 * Manages the database file and its master data. It makes manual backups to a user folder and
 * background automatic backups that keep a bounded number of dated copies. It exports master-data
 * tables to Excel sheets and imports them back. An import works on a temporary copy of the
 * workbook: inside one transaction it clears the reference tables, imports each sheet in turn and
 * marks bad cells in the copy. It commits only if every sheet succeeds; on failure the copy's path
 * goes back to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common.Interfaces;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services.IOServices;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen;
using NLog;
using OfficeOpenXml;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services
{
    internal class DatabaseHelper : IDatabaseHelper
    {
        /// <summary>
        /// Auto-backup names carry the date in this format inside parentheses, and GetDate parses
        /// the same format back when sorting.
        /// </summary>
        private const string DateTimeFormat = "MM.dd.yyyy";
        private readonly string _dbBackupFolderAuto;
        private readonly string _dbBackupFolderUser;
        private readonly string _dbFilePath;
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set by each Import to the temporary workbook copy. Import&lt;T&gt; writes error
        /// highlights into that copy, and ExcelImport returns its path on failure.
        /// </summary>
        private string _copyFilePath;
        private readonly ExcelExport _excelExport;
        private readonly BackgroundWorker _backgroundWorker;
        /// <summary>
        /// Максимальное количество файлов бэкапов.
        /// </summary>
        private int _maxBackupCount;

        public DatabaseHelper()
        {
            // The constructor needs an IAppDataFolderManager registered in SimpleIoc before it
            // runs.
            var appDataPathManager = SimpleIoc.Default.GetInstance<IAppDataFolderManager>();
            _dbBackupFolderAuto = appDataPathManager.BackupFolderAuto;
            _dbBackupFolderUser = appDataPathManager.BackupFolderUser;
            _dbFilePath = appDataPathManager.DBPath;
            _excelExport = new ExcelExport();
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += DoBackup;
        }

        /// <summary>
        /// Сохраняет БД в указанном месте с именем файла по умолчанию.
        /// </summary>
        public void Backup()
        {
            // The stamp includes the time of day, so several manual backups in one day get
            // distinct names. A name that repeats is overwritten.
            string targetFileName = GetNewDatabaseFileName(_dbBackupFolderUser, DateTime.Now.ToString("MM.dd.yyyy hh-mm-ss"));
            File.Copy(_dbFilePath, targetFileName, true);
        }

        /// <summary>
        /// Сохраняет БД в каталоге автобекапов.
        /// </summary>
        /// <param name="maxBackupCount">Максимальное количество файлов бэкапов</param>
        public void AutoBackup(int maxBackupCount = 5)
        {
            _maxBackupCount = maxBackupCount;
            // The backup runs on a thread-pool thread and the call returns at once; calling again
            // while a backup is still running makes RunWorkerAsync throw.
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Создаёт пустой шаблон конфигурации оборудования.
        /// </summary>
        public void ExcelTemplate(string fileName)
        {
            // The success flag from Export is dropped here, so a failed template write goes
            // unreported.
            Export(fileName, true);
        }

        /// <summary>
        /// Выполняет экспортирование мастер-данных в файл с указанным именем.
        /// </summary>
        public bool ExcelExport(string fileName)
        {
            return Export(fileName);
        }

        /// <summary>
        /// Выполняет импорт мастер-данных из файла с указанным именем.
        /// </summary>
        /// <param name="errorFilePath">Полный путь к копии файла с отмеченными ошибками; пустая строка при успехе</param>
        public bool ExcelImport(string fileName, out string errorFilePath)
        {
            bool result = Import(fileName);
            // On failure the caller gets the copy with the errors marked, not the user's original
            // file.
            errorFilePath = result ? string.Empty : _copyFilePath;
            return result;
        }
        
        /// <summary>
        /// Показывает мастер-данные из файла с указанным именем.
        /// </summary>
        /// <param name="fileName">Полный путь к файлу</param>
        public void ExcelOpen(string fileName)
        {
            // Opens the file with the application the shell associates with its type.
            Process.Start(fileName);
        }

        /// <summary>
        /// Errors are logged and swallowed, so neither AutoBackup nor its caller learns that a
        /// backup failed.
        /// </summary>
        private void DoBackup(object sender, DoWorkEventArgs e)
        {
            try
            {
                RemoveOldFiles();
                // The stamp holds only the date, so a second auto backup on the same day
                // overwrites that day's file.
                string targetFile = GetNewDatabaseFileName(_dbBackupFolderAuto, DateTime.Today.ToString(DateTimeFormat));
                File.Copy(_dbFilePath, targetFile, true);
                Logger.Info("BackupDB: AutoBackup for database was created - filename = '{0}'; creation time = {1}.", targetFile, DateTime.Now);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "BackupDB: {0}", ex.Message);
            }
        }

        private void RemoveOldFiles()
        {
            List<string> files = SortDesc(Directory.GetFiles(_dbBackupFolderAuto));
            // Example with a limit of 5 and 7 files: indices 4 to 6 are deleted and the 4 newest
            // are kept, so the new copy makes 5. If today's file is among those kept, the copy
            // overwrites it and 4 remain.
            for (var i = _maxBackupCount - 1; i < files.Count; i++)
            {
                File.Delete(files[i]);
                Logger.Info(string.Format("BackupDB: File '{0}' was deleted.", files[i]));
            }
        }

        /// <summary>
        /// Сортировка файлов по дате по убыванию: самый свежий - первый.
        /// </summary>
        private List<string> SortDesc(IEnumerable<string> fileNames)
        {
            var list = new List<KeyValuePair<DateTime, string>>();
            foreach (var filename in fileNames)
            {
                list.Add(new KeyValuePair<DateTime, string>(GetDate(filename), filename));
            }
            // Files whose names hold no parsable date are ranked by creation time, so they sit
            // among the dated ones.
            return list.OrderByDescending(kv => kv.Key).Select(kv => kv.Value).ToList();
        }

        /// <summary>
        /// Получает дату вида "(DateTimeFormat)".
        /// Если не найдена, то возвращает CreationTime.
        /// </summary>
        private DateTime GetDate(string fileName)
        {
            DateTime result = new FileInfo(fileName).CreationTime;
            // Only the last pair of parentheses is considered, and the text between them must
            // match DateTimeFormat exactly; otherwise the creation time stands.
            var indexLeft = fileName.LastIndexOf("(", StringComparison.Ordinal);
            var indexRight = fileName.LastIndexOf(")", StringComparison.Ordinal);
            if (indexLeft > -1
                && indexRight > -1
                && indexRight > indexLeft)
            {
                var maybeDate = fileName.Substring(indexLeft + 1, indexRight - indexLeft - 1);
                DateTime date;
                if (DateTime.TryParseExact(maybeDate, DateTimeFormat, null, DateTimeStyles.None, out date))
                    return date;
            }
            return result;
        }

        /// <summary>
        /// Возвращает новое имя файла БД для бэкапа в каталоге указанном в параметре.
        /// </summary>
        private string GetNewDatabaseFileName(string backupFolder, string stamp)
        {
            string sourceFile = Path.GetFileName(_dbFilePath);
            string extension = Path.GetExtension(sourceFile);
            // The stamp goes in parentheses just before the extension, for example data.db becomes
            // data(stamp).db, which is the shape GetDate reads back.
            string newFile = sourceFile.Insert(sourceFile.IndexOf(extension), string.Format("({0})", stamp));
            return Path.Combine(backupFolder, newFile);
        }

        /// <summary>
        /// Each config becomes one sheet, in this order. Site is exported twice, under the sites
        /// config and the patient-numbers config, so two sheets come from the same table. With
        /// isEmpty every sheet has headers and no rows. Any exception gives false, and since SaveAs
        /// is the last step, an early failure writes no file.
        /// </summary>
        private bool Export(string fileName, bool isEmpty = false)
        {
            try
            {
                using (var pck = new ExcelPackage(new MemoryStream()))
                {
                    Export<FacilityType>(pck, Configs.FacilityTypesScreenConfig, isEmpty);
                    Export<FacilityLevel>(pck, Configs.FacilityLevelScreenConfig, isEmpty);
                    Export<TestType>(pck, Configs.TestTypesScreenConfig, isEmpty);
                    Export<Equipment>(pck, Configs.EquipmentsScreenConfig, isEmpty);
                    Export<Site>(pck, Configs.SitesScreenConfig, isEmpty);
                    Export<TestSitesInfo>(pck, Configs.TestSitesInfoScreenConfig, isEmpty);
                    Export<ReferralLinkage>(pck, Configs.ReferralLinkageScreenConfig, isEmpty);
                    Export<TransitTimeOverride>(pck, Configs.TransitTimeOverrideScreenConfig, isEmpty);
                    Export<CountryHrRequirement>(pck, Configs.CountryHrRequirementScreenConfig, isEmpty);
                    Export<Site>(pck, Configs.PatientNumbersConfig, isEmpty);
                    pck.SaveAs(new FileInfo(fileName));
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void Export<T>(ExcelPackage pck, EditScreenConfig config, bool isEmpty) where T: EntityBase<T>
        {
            // Rows are read in Id order, so repeated exports list them in the same order.
            List<T> records = isEmpty ? new List<T>() : CSObject<T, int>.OrderedList("Id").ToList();
            _excelExport.Export(pck, records, config.Columns, config.TableName, config.TitleColor.ConvertToDrawingColor());
        }

        private bool Import(string fileName)
        {
            // Work happens on a copy under a random temp name, so the user's file is never changed
            // and error marks go into the copy instead.
            _copyFilePath = GetTempFileName();
            File.Copy(fileName, _copyFilePath);
            var result = true;
            //Открываем транзакцию чтения
            using (var t = new CSTransaction(IsolationLevel.ReadCommitted))
            {
                try
                {
                    //Удаляем в БД данные из таблиц справочников
                    RemoveAll<CountryHrRequirement>();
                    RemoveAll<TransitTimeOverride>();
                    RemoveAll<ReferralLinkage>();
                    RemoveAll<TestSitesInfo>();
                    RemoveAll<EqaResult>();
                    RemoveAll<Site>();
                    RemoveAll<Equipment>();
                    RemoveAll<FacilityLevel>();
                    var excelFile = new FileInfo(_copyFilePath);
                    using (var pck = new ExcelPackage(excelFile, true))
                    {
                        // The non-short-circuit &= runs every sheet's import even after a failure,
                        // so errors from all sheets are marked in the copy in one pass.
                        result &= Import(fileName, pck, Configs.FacilityTypesScreenConfig, new FacilityTypeMergeService());
                        result &= Import(fileName, pck, Configs.TestTypesScreenConfig, new TestTypeMergeService());
                        result &= Import<FacilityLevel>(fileName, pck, Configs.FacilityLevelScreenConfig);
                        result &= Import<Equipment>(fileName, pck, Configs.EquipmentsScreenConfig);
                        result &= Import<Site>(fileName, pck, Configs.SitesScreenConfig);
                        result &= Import<TestSitesInfo>(fileName, pck, Configs.TestSitesInfoScreenConfig);
                        result &= Import<ReferralLinkage>(fileName, pck, Configs.ReferralLinkageScreenConfig);
                        result &= Import<TransitTimeOverride>(fileName, pck, Configs.TransitTimeOverrideScreenConfig);
                        result &= Import<CountryHrRequirement>(fileName, pck, Configs.CountryHrRequirementScreenConfig);
                        // The patient-numbers sheet is merged into the sites imported just above,
                        // rather than added as new rows.
                        result &= Import<Site>(fileName, pck, Configs.PatientNumbersConfig, new MergeService<Site>());
                    }
                    // Nothing is committed unless every sheet succeeded. The copy is deleted only
                    // on success; on failure it is kept for ExcelImport to return.
                    if (result)
                    {
                        t.Commit();
                        File.Delete(_copyFilePath);
                    }
                    else
                        t.Rollback();
                }
                catch (Exception ex)
                {
                    // After an exception the copy stays on disk, and the rollback undoes the
                    // deletions and any saves made so far.
                    Logger.Error(ex, "Import: {0}", ex.Message);
                    result = false;
                    t.Rollback();
                }
            }
            return result;
        }

        /// <summary>
        /// Parses one sheet into entities. Rows with errors are marked in the temp copy and set the
        /// result to false, but the parsed items are still merged or saved. This relies on the
        /// caller's transaction rolling them back. The merge service receives only the names of the
        /// columns that are not read-only.
        /// </summary>
        public bool Import<T>(string fileName, ExcelPackage pck, EditScreenConfig config, IMergeService<T> mergeService = null) where T: EntityBase<T>
        {
            var result = true;
            var importService = new ExcelImport<T>();
            var items = importService.Import(fileName, pck, config.Columns, config.TableName);
            if (importService.HasErrors)
            {
                importService.HighlightErrors(_copyFilePath, config.TableName);
                result = false;
            }
            // The sheet's errors count beside the merge's result.
            if (mergeService != null)
                return mergeService.DoMerge(items, config.Columns.Where(c => !c.IsReadOnly).Select(c => c.BindingProperty.Name)) && result;

            // One failed save does not stop the loop, so every item is tried and the result just
            // turns false.
            foreach (T item in items)
            {
                try
                {
                    item.Save();
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }

        public void RemoveAll<T>() where T : EntityBase<T>
        {
            // The rows are copied into a list first, so deleting does not change the collection
            // being iterated.
            var all = CSObject<T>.All().ToList();
            foreach (T t in all)
                t.Delete();
        }

        private string GetTempFileName()
        {
            var fileName = string.Format("master_data_{0}", Path.ChangeExtension(Path.GetRandomFileName(), ".tmp"));
            // Gives the random name an .xlsx extension; no file is created.
            return Path.Combine(Path.GetTempPath(), fileName).Replace(".tmp", ".xlsx");
        }
    }
}
