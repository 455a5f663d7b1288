using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Core;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices {
    /// <summary>
    /// Makes the stored records in scope match the imported ones: a record with the same import
    /// key takes the imported values of the merged fields, an imported record with a new key is
    /// added, and a stored record missing from the import is deleted. Without an ImportKey
    /// attribute nothing matches, so the imported records replace the stored ones.
    /// </summary>
    public class MergeService<TEntity> : IMergeService<TEntity> where TEntity : EntityBase<TEntity> {

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly Func<TEntity, bool> _wherePredicate;
        private readonly Action<TEntity> _setDefaults;

        protected readonly ImportKeyHelper<TEntity> ImportKeyHelper = new ImportKeyHelper<TEntity>();

        public MergeService() : this(null /*wherePredicate*/, null /*setDefaults*/) { }

        /// <summary>
        /// A null predicate puts every stored record in scope; setDefaults, when given, runs on
        /// each record before it is saved, as in the edit screen's collection.
        /// </summary>
        public MergeService(Func<TEntity, bool> wherePredicate, Action<TEntity> setDefaults) {
            _wherePredicate = wherePredicate;
            _setDefaults = setDefaults;
        }

        /// <summary>
        /// Runs in one transaction. A failure rolls it back, is shown and logged, and gives false.
        /// </summary>
        public bool DoMerge(IEnumerable<TEntity> importedData, IEnumerable<string> fieldsToMerge) {
            try {
                using (var transaction = new CSTransaction(IsolationLevel.ReadCommitted)) {
                    var stored = CSObject<TEntity>.List().Where(m => _wherePredicate == null || _wherePredicate(m)).ToList();
                    var properties = typeof(TEntity).GetProperties().Where(p => fieldsToMerge.Contains(p.Name)).ToList();
                    var toSave = new List<TEntity>();
                    var matched = new HashSet<TEntity>();
                    // Records are grouped by the text of their key values, so each imported record
                    // is compared only with the few that may match.
                    var isImportKeySet = ImportKeyHelper.IsImportKeySet();
                    var storedByKey = isImportKeySet ? stored.ToLookup(GetImportKeyText) : null;

                    foreach (var imported in importedData) {
                        var target = isImportKeySet ? storedByKey[GetImportKeyText(imported)].FirstOrDefault(m => ImportKeyHelper.HaveSameImportKeys(m, imported)) : null;
                        if (target == null) {
                            toSave.Add(imported);
                            continue;
                        }
                        foreach (var property in properties)
                            property.SetValue(target, property.GetValue(imported, null), null);
                        matched.Add(target);
                        toSave.Add(target);
                    }

                    // Deleting first keeps a removed record from clashing with a saved one.
                    Delete(stored.Where(m => !matched.Contains(m)).ToList());
                    foreach (var entity in toSave) {
                        if (_setDefaults != null) _setDefaults(entity);
                        entity.Save();
                    }
                    transaction.Commit();
                }
                return true;
            } catch (Exception ex) {
                Logger.Error(ex, StringResources.Import_Error);
                ShowError(ex.Message);
                return false;
            }
        }

        private static void ShowError(string message) {
            MessageBox.Show(UIHelper.GetActiveWindow(), message, StringResources.Import_Error);
        }

        private string GetImportKeyText(TEntity entity) {
            return string.Join("/", ImportKeyHelper.GetImportKeyValues(entity));
        }

        /// <summary>
        /// Deletes the records one by one; no dependent rows are removed.
        /// </summary>
        protected virtual void Delete(IEnumerable<TEntity> entitiesToDelete) {
            foreach (TEntity entity in entitiesToDelete)
                entity.Delete();
        }
    }
}
