/*
 * Sets one column to a single value on a list of entity view models and saves them in one database
 * transaction. The constructor looks up the view-model property the column is bound to. It seeds
 * NewValue with a default for that property's type and builds a prompt saying how many of the
 * total records will change. UpdateCommand assigns NewValue to that property on each view model
 * and saves each model that reports no errors. Any exception rolls back the batch, shows a message
 * and logs the error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen;
using FenleZa.LabEQIP.Common;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
    public class UpdateColumnScreenViewModel<TEntityViewModel, TEntity> : ScreenViewModelBase
        where TEntityViewModel : EntityViewModelBase<TEntity>, new()
        where TEntity          : EntityBase<TEntity>
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly List<TEntityViewModel> _viewModelsToUpdate;
        private readonly PropertyInfo           _property;

        public ICommand UpdateCommand { get; private set; }
        public EditScreenColumn ColumnConfig { get; private set; }
        public string UpdateAlert { get; private set; }

        public object NewValue { get; set; }

        public UpdateColumnScreenViewModel(List<TEntityViewModel> viewModelsToUpdate, EditScreenColumn columnConfig, int totalCount)
        {
            Title    = StringResources.UpdateColumn_Title;
            MinHeight = 100;
            MinWidth = 200;
            CanResize = false;
            ShowDialog = true;
            SizeToContent = true;

            _viewModelsToUpdate = viewModelsToUpdate;
            ColumnConfig        = columnConfig;

            // Looked up by name on TEntityViewModel, so the value set later goes through the view
            // model's own property, whatever type BindingProperty was declared on.
            _property = typeof(TEntityViewModel).GetProperty(ColumnConfig.BindingProperty.Name);

            NewValue = GetDefaultValue(_property.PropertyType);

			UpdateCommand = new RelayCommand(UpdateCommandHandler);

            // For example, 3 selected of 10 total uses the partial-update message with 3 and 10.
            // When the count is not below the total, the all-records message shows only the total.
            UpdateAlert = viewModelsToUpdate.Count < totalCount ? string.Format(StringResources.Edit_UpdatingRecordsQst, viewModelsToUpdate.Count, totalCount)
                : string.Format(StringResources.Edit_UpdatingAllRecordsQst, totalCount);
        }

        /// <summary>
        /// DateTime starts at today instead of its zero default. Other value types get their
        /// default, such as 0 or false, and reference types get null.
        /// </summary>
        private object GetDefaultValue(Type t)
        {
            if (t == typeof(DateTime))
                return DateTime.Today;
            if (t.IsValueType)
                return Activator.CreateInstance(t);
            else
                return null;
        }

        private void UpdateCommandHandler()
        {
            // With nothing to update, no transaction is opened.
            if (!_viewModelsToUpdate.Any())
                return;

            using (var transaction = new CSTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                try
                {
                    foreach (var viewModel in _viewModelsToUpdate)
                    {
                        if (viewModel != null)
                        {
                            object newValue = NewValue;
                            // A numeric property can receive its new value as text, so a string is
                            // converted with that type's converter first. Text that cannot be
                            // parsed throws, which rolls back the whole batch.
                            if(_property.PropertyType.IsNumeric() && newValue is string)
                                newValue = TypeDescriptor.GetConverter(_property.PropertyType).ConvertFrom(newValue);
                            _property.SetValue(viewModel, newValue, null);
                            // A view model that reports validation errors is not saved, and the
                            // loop goes on with the rest; the commit still covers the others.
                            if (!viewModel.HasErrors)
                                viewModel.Model.Save();
                        }
                    }
                    // Committed only after every save has run, so a failure partway through rolls
                    // back the writes already made.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // The rollback undoes database writes only; values already set on the view
                    // models stay as assigned.
                    transaction.Rollback();
                    MessageBox.Show(UIHelper.GetActiveWindow(), string.Format(StringResources.DB_UpdatingErrorMessage, ex.Message),
                        StringResources.DB_UpdatingError);

                    Logger.Error(ex, StringResources.DB_UpdatingError);
                }
            }
        }
    }
}
