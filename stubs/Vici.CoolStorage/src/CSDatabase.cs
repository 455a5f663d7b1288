// Stand-in for Vici.CoolStorage's CSDatabase, written from this program's callers.
using System;
using System.Linq;
using System.Reflection;

namespace Vici.CoolStorage
{
    public static class CSDatabase
    {
        /// <summary>One T per row, its public properties filled from the columns of the same name.</summary>
        public static T[] RunQuery<T>(string sql) where T : new()
        {
            var rows = CSConfig.DB.Query(sql, null, out var names);
            var properties = names.Select(n => typeof(T).GetProperty(n, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)).ToArray();
            return rows.Select(row =>
            {
                var item = new T();
                for (int i = 0; i < row.Length; i++)
                    if (properties[i] != null && properties[i].CanWrite)
                        properties[i].SetValue(item, ValueConverter.To(row[i], properties[i].PropertyType));
                return item;
            }).ToArray();
        }

        /// <summary>The first column of every row.</summary>
        public static T[] GetScalarList<T>(string sql, params object[] nameValuePairs)
        {
            var rows = CSConfig.DB.Query(sql, CSParameterCollection.FromPairs(nameValuePairs), out _);
            return rows.Select(row => (T)ValueConverter.To(row[0], typeof(T))).ToArray();
        }
    }

    internal static class ValueConverter
    {
        /// <summary>Converts a database value to a property type; null gives the type's default.</summary>
        public static object To(object value, Type type)
        {
            if (value == null || value is DBNull)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value)) return value;
            if (underlying.IsEnum)
                return value is string text ? Enum.Parse(underlying, text, true) : Enum.ToObject(underlying, Convert.ToInt64(value));
            return Convert.ChangeType(value, underlying, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
