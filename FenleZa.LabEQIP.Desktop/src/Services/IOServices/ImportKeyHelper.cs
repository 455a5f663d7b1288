/*
 * Reads the import key properties that an entity type declares through its ImportKeyAttribute. It
 * then compares two entities, or extracts values, using only those properties. The constructor
 * resolves the properties once by reflection. If the type has no such attribute the array stays
 * null, so callers check IsImportKeySet first.
 */
using System;
using System.Linq;
using System.Reflection;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using Vici.Core;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices {
    public class ImportKeyHelper<TEntity> where TEntity : EntityBase<TEntity> {

        private readonly PropertyInfo[] _properties;

        public ImportKeyHelper() {

            var type = typeof(TEntity);
            var attr = AttributeHelper.GetAttribute<ImportKeyAttribute>(type, false);
            if (attr != null) {
                // The properties keep the order that GetProperties returns, not the attribute's
                // field order. Field names with no matching public property are dropped.
                _properties = type.GetProperties().Where(p => attr.Fields.Contains(p.Name)).ToArray();
            }
        }
        
        public bool HaveSameImportKeys(TEntity entity1, TEntity entity2) {

            foreach (var property in _properties) {
                var value1 = property.GetValue(entity1,null);
                var value2 = property.GetValue(entity2,null);
                
                // Object.Equals handles nulls and boxed values, so two null keys count as equal.
                if (!Equals(value1, value2)) return false;
                    
            }
            // With an empty key list, any two entities match.
            return true;
        }

        public object[] GetImportKeyValues(TEntity entity) {
            return _properties.Select(p => p.GetValue(entity, null)).ToArray();
        }

        public bool IsImportKeySet() {
            return _properties != null;
        }
    }

}
