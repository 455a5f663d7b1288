/*
 * Wraps a CoolStorage entity so WPF can bind to it and edit it. Subclass properties write straight
 * through to Model and raise change notifications. BeginEdit snapshots the view model's public
 * settable properties by reflection, CancelEdit writes the snapshot back, and EndEdit clears
 * HasChanges and fires Updated. Validation text comes from the entity itself. Every notification
 * other than HasErrors or HasChanges is followed by one for HasErrors, so bound error marks
 * refresh after any edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight;
using FenleZa.LabEQIP.Data.Entities;
using System.Linq.Expressions;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels {
    public abstract class EntityViewModelBase<TEntity> : ViewModelBase, IEditableObject, IDataErrorInfo where TEntity : EntityBase<TEntity> {
        private readonly TEntity _model;
        private bool _hasChanges;
        /// <summary>
        /// Filled by the first BeginEdit of an edit and keyed by property. CancelEdit reads it only
        /// while HasChanges is set, and that flag is set only after the snapshot exists.
        /// </summary>
        private Dictionary<PropertyInfo, object> _valuesBeforeEdit;

        public event EventHandler Updated;

        protected virtual void RaiseUpdated() {
            var handler = Updated;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        #region Implementation of IEditableObject

        public void BeginEdit() {
            // Marks changes as soon as an edit starts, even if no value changes. The first BeginEdit
            // of an edit keeps the values of the public settable properties for CancelEdit.
            if (!HasChanges)
                _valuesBeforeEdit = GetType().GetProperties().Where(p => p.GetSetMethod() != null && p.CanRead && p.GetIndexParameters().Length == 0)
                    .ToDictionary(p => p, p => p.GetValue(this, null));
            HasChanges = true;
        }

        /// <summary>
        /// Does nothing when no edit is open, so a repeated EndEdit raises Updated only once.
        /// </summary>
        public void EndEdit() {
            if (HasChanges) {
                HasChanges = false;
                RaiseUpdated();
            }
        }

        public void CancelEdit() {
            // The values kept by BeginEdit are set back through the properties, model and all.
            if (HasChanges)
                foreach (var value in _valuesBeforeEdit) value.Key.SetValue(this, value.Value, null);
            HasChanges = false;
        }

        #endregion

        public TEntity Model { get { return _model; } }

        protected EntityViewModelBase() : this(null) { }

        /// <summary>
        /// A null model is replaced by CSObject&lt;TEntity&gt;.New(), so Model is never null once
        /// construction finishes.
        /// </summary>
        protected EntityViewModelBase(TEntity model) {
            _model = model;
            if (model == null) {
                _model = CSObject<TEntity>.New();
            }
        }

        #region Implementation of IDataErrorInfo

        public string this[string propertyName] {
            // A new entity that is not yet dirty reports no errors, so a blank form opens without
            // error marks. Error applies the same test.
            get { return _model.IsNew && !_model.IsDirty ? null : _model[propertyName]; }
        }
        public string Error { get { return _model.IsNew && !_model.IsDirty ? null : _model.Error; } }

        #endregion

        public bool HasErrors { get { return !String.IsNullOrEmpty(Error); } }
        public bool HasChanges { get { return _hasChanges; } 
            private set {
                _hasChanges = value;
                RaisePropertyChanged(() => HasChanges);
            }
        }

        public override void RaisePropertyChanged(string propertyName) {
            // Call default
            base.RaisePropertyChanged(propertyName);

            // Extrapolate that HasErrors has changed as well
            if (propertyName != "HasErrors" && propertyName != "HasChanges") RaisePropertyChanged(() => this.HasErrors);
        }

        /// <summary>
        /// Turns the expression into its name and goes through the string overload, so
        /// expression-based calls also trigger the HasErrors notice.
        /// </summary>
        public override void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression) {
            var propertyName = GetPropertyName(propertyExpression);
            RaisePropertyChanged(propertyName);
        }

    }
}
