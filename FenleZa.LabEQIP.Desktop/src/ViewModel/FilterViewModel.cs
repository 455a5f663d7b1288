/*
 * Wraps a stored Filter for editing. The Columns dictionary holds a working copy of the filter's
 * column-to-filter-string pairs, filled from the model when Model is set or when it is restored.
 * ApplyChangesToModel writes the dictionary back into the model's columns. Edits to Columns stay
 * in memory until that call and a later save of the model.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;
using GalaSoft.MvvmLight;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class FilterViewModel : ViewModelBase
    {
        private Filter _model;

        internal Filter Model
        {
            get { return _model; }
            set
            {
                _model = value;
                if (_model != null) RestoreOriginalColumnsFromModel();
            }
        }

        /// <summary>
        /// Id, TableName and Name read Model directly, so Model must be set first or they throw
        /// NullReferenceException.
        /// </summary>
        public long Id { get { return Model.Id; } }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                if (Model.Name == value) return;
                Model.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string TableName { get { return Model.TableName; } }

        public Dictionary<string, string> Columns { get; protected set; }

        public FilterViewModel()
        {
            Columns = new Dictionary<string, string>();
        }

        public virtual void RestoreOriginalColumnsFromModel()
        {
            Columns.Clear();
            // Dictionary.Add throws ArgumentException if the model has two columns with the same
            // name.
            Model.Columns.ForEach(f => Columns.Add(f.Column, f.ColumnFilter));
            RaisePropertyChanged(() => Columns);
        }

        public virtual void ApplyChangesToModel()
        {
            // Replaces every column of the model with new FilterColumn objects built from the
            // dictionary; nothing is saved here, so the caller saves the model afterwards.
            Model.Columns.Clear();
            foreach (var column in Columns)
            {
                var fc = Vici.CoolStorage.CSObject<FilterColumn>.New();
                fc.Column = column.Key;
                fc.ColumnFilter = column.Value;
                Model.Columns.Add(fc);
            }
        }
    }
}
