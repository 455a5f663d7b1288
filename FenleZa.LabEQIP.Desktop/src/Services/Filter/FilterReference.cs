using System;
using System.Reflection;
using FenleZa.LabEQIP.Desktop.Services.Filter.Comparator;

namespace FenleZa.LabEQIP.Desktop.Services.Filter
{
    /// <summary>
    /// A cached link from a column name to the property it reads and the comparator for that
    /// property's type.
    /// </summary>
    public class FilterReference
    {
        /// <summary>
        /// Значение ключа коллекции
        /// </summary>
        public String ColumnName { get; set; }

        /// <summary>
        /// Информация о свойтстве, которое используется для формирования фильтра
        /// </summary>
        public PropertyInfo PropertyInfo { get; set; }

        /// <summary>
        /// Класс для сравнения
        /// </summary>
        public BaseComparator Comparator { get; set; }
    }
}
