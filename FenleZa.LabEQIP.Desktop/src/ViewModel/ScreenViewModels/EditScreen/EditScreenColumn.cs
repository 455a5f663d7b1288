/*
 * Describes one edit-screen column: the header text, the property it binds to (found by
 * reflection), the path used for sorting and whether its cells are read-only.
 */
using System;
using System.Reflection;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen
{
    public class EditScreenColumn : IColumnInfo
    {
        public string Header { get; set; }

        public PropertyInfo BindingProperty { get; set; }

        public String SortMemberPath { get; set; }

        public bool IsReadOnly { get; set; }
    }
}
