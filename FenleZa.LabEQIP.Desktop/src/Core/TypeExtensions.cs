/*
 * Classifies a Type as numeric, date or bool after unwrapping Nullable<T>, so int? counts as
 * numeric just like int.
 */
using System;
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Desktop.Core
{
    /// <summary>
    /// Sorts property types into kinds; a nullable type counts as its underlying type.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Lookup is by exact type, so char and enum types are not numeric.
        /// </summary>
        private static readonly HashSet<Type> NumericTypes = new HashSet<Type>
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal)
        };

        public static bool IsNumeric(this Type type)
        {
            return NumericTypes.Contains(GetUnderlyingType(type));
        }

        public static bool IsDate(this Type type)
        {
            return GetUnderlyingType(type) == typeof(DateTime);
        }

        public static bool IsBool(this Type type)
        {
            return GetUnderlyingType(type) == typeof(bool);
        }

        private static Type GetUnderlyingType(Type type)
        {
            // For a type that is not Nullable<T> this gives null, so the type itself is used:
            // DateTime? becomes DateTime, while string stays string.
            return Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}
