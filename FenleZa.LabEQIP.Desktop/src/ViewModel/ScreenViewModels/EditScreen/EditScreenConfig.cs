/*
 * Holds the setup for one edit screen: window title and colour, table name, default sort column,
 * the list of columns and flags for read-only mode, adding, deleting, importing, pasting and
 * updating a whole column. The constructor starts with an empty column list and turns on every
 * permission flag, with IsReadOnly off, so callers only switch off what a screen must not allow.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen
{
    public class EditScreenConfig
    {
        public string WindowTitle { get; set; }

        public string TableName { get; set; }

        public Color TitleColor { get; set; } = Colors.Black;

        public string DefaultSortColumn { get; set; }

        /// <summary>
        /// Only the setter is private, so callers add columns to this list in place rather than
        /// replacing it.
        /// </summary>
        public List<EditScreenColumn> Columns { get; private set; }

        public bool IsReadOnly { get; set; }

        public bool CanAddRows { get; set; }

        public bool CanDeleteRows { get; set; }

        public bool IsImportEnabled { get; set; }

        public bool IsPasteEnabled { get; set; }

        public bool IsUpdateColumnEnabled { get; set; }

        public EditScreenConfig()
        {
            Columns = new List<EditScreenColumn>();

            IsReadOnly = false;
            CanAddRows = true;
            CanDeleteRows = true;
            IsImportEnabled = true;
            IsPasteEnabled = true;
            IsUpdateColumnEnabled = true;
        }
    }
}
