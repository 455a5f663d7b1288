/*
 * Moves entities between the system clipboard and tab-separated text, as pasted from or into a
 * spreadsheet. GetEntities splits clipboard text into rows and cells, hands each row's cells to
 * the derived class's ConstructEntity, and collects the results; SetEntities does the reverse
 * through GetFields. Derived classes read cells in column order with the GetNext helpers, which
 * all advance one shared enumerator per row.
 */
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Vici.CoolStorage;
using FenleZa.LabEQIP.Desktop.Core;
using NLog;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard {
    public abstract class ExcelSerializerBase<TEntity> where TEntity : EntityBase<TEntity> {
        protected abstract IEnumerable<string> GetFields(TEntity entity);

        /// <summary>
        /// To reject a row, return null or throw; either way GetEntities logs the row index and
        /// counts the row as an error.
        /// </summary>
        protected abstract TEntity ConstructEntity(IEnumerable<string> fields);

        public List<TEntity> GetEntities() {
            var text = System.Windows.Clipboard.GetText();

            // Blank lines are dropped, so a trailing newline from a spreadsheet copy adds no row;
            // the error message reports failures against this count.
            var rows = text.Split(new [] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);

            var entities = new List<TEntity>();
            int errorCount = 0;
            for (int i = 0; i < rows.Length; i++) {
                var fields = rows[i].Split(new[] {"\t"}, StringSplitOptions.None);

                for (int j = 0; j < fields.Length; j++) {
                    // Strips one pair of surrounding quotes, so "Lab A" becomes Lab A; a cell
                    // holding a single quote character is left as it is.
                    if (fields[j].Length > 1 && fields[j].First() == '"' && fields[j].Last() == '"') {
                        fields[j] = fields[j].Substring(1, fields[j].Length - 2);
                    }
                }

                TEntity entity = null;

                try {
                    entity = ConstructEntity(fields);
                }
                catch (Exception ex) {
                    Logger.Error(ex, StringResources.ExcelSerializer_LineImportError, i);
                }

                if (entity == null) {
                    Logger.Error(StringResources.ExcelSerializer_LineImportError, i);
                    errorCount++;
                }
                else {
                    entities.Add(entity);
                }
            }

            // When some rows fail, the user chooses: Yes keeps the rows that parsed, No discards
            // all of them. For example, 10 rows with 2 failures return 8 entities on Yes and an
            // empty list on No.
            if (errorCount > 0) {
                var result = MessageBox.Show(UIHelper.GetActiveWindow(), string.Format(StringResources.ExcelSerializer_RowsImportError, errorCount, rows.Length), StringResources.ExcelSerializer_ImportError, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No) return new List<TEntity>();
            }
        
            return entities;
        }

        public void SetEntities(IEnumerable<TEntity> entities) {
            // Cells are written unquoted, in GetFields order, one line per entity, which is the
            // layout GetEntities reads back.
            var text = string.Join(Environment.NewLine, entities.Select(entity => string.Join("\t", GetFields(entity))));

            System.Windows.Clipboard.SetText(text);
        }

        /// <summary>
        /// Each helper advances the shared enumerator by exactly one cell, so calling one helper
        /// per column keeps later columns aligned even when a value fails to parse; running out of
        /// cells yields an empty string or null.
        /// </summary>
        protected string GetNextString(IEnumerator<string> enumerator) {
            if (!enumerator.MoveNext()) return string.Empty;

            return enumerator.Current.Trim();
        }

        protected int? GetNextInt(IEnumerator<string> enumerator) {
            if (!enumerator.MoveNext()) return null;

            int valueInt;
            if (!int.TryParse(enumerator.Current.Trim(), out valueInt)) return null;
            return valueInt;
        }

        protected long? GetNextLong(IEnumerator<string> enumerator) {
            if (!enumerator.MoveNext()) return null;

            long valueLong;
            if (!long.TryParse(enumerator.Current.Trim(), out valueLong)) return null;
            return valueLong;
        }

        protected double? GetNextDouble(IEnumerator<string> enumerator) {
            if (!enumerator.MoveNext()) return null;

            double valueDouble;
            if (!double.TryParse(enumerator.Current.Trim(), out valueDouble)) return null;
            return valueDouble;
        }

        protected DateTime? GetNextDateTime(IEnumerator<string> enumerator) {
            if (!enumerator.MoveNext()) return null;

            DateTime valueDateTime;
            if (!DateTime.TryParse(enumerator.Current.Trim(), out valueDateTime)) return null;
            return valueDateTime;
        }

        protected bool? GetNextYesNo(IEnumerator<string> enumerator) {
            if (!enumerator.MoveNext()) return null;

            if (enumerator.Current.Trim().ToLower() == "yes") return true;
            if (enumerator.Current.Trim().ToLower() == "no") return false;

            return null;
        }

        /// <summary>
        /// Resolves a cell to a stored entity by matching its trimmed text against Name, passed as
        /// a query parameter.
        /// </summary>
        protected T GetNext<T>(IEnumerator<string> enumerator) where T : EntityBase<T> {
            if (!enumerator.MoveNext()) return null;

            return CSObject<T>.ReadFirst("Name = @Name", "@Name", enumerator.Current.Trim());
        }

        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
    }
}
