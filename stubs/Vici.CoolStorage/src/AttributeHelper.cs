// Stand-in for Vici.Core's AttributeHelper, written from this program's callers.
using System;

namespace Vici.Core
{
    public static class AttributeHelper
    {
        public static T GetAttribute<T>(Type type, bool inherit) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(type, typeof(T), inherit);
        }
    }
}
