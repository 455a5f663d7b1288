// Stand-in for Vici.CoolStorage's object mapping, written from this program's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;

namespace Vici.CoolStorage
{
    internal enum RelationKind { ManyToOne, OneToOne, OneToMany, ManyToMany }

    internal class RelationMap
    {
        public string Name;
        public RelationKind Kind;
        public Type TargetType;
        public string LocalKey;
        public string ForeignKey;
        public ManyToManyAttribute Link;
        public bool SharesKey;

        public bool IsToOne => Kind == RelationKind.ManyToOne || Kind == RelationKind.OneToOne;

        public TypeMap Target => TypeMap.Get(TargetType);

        /// <summary>The where clause selecting this relation's list for the owner's key @key.</summary>
        public string ListWhere()
        {
            if (Kind == RelationKind.OneToMany) return Target.Where(ForeignKey, "@key");
            var db = CSConfig.DB;
            return db.QuoteField("t0." + Target.Key) + " in (select " + db.QuoteField(Link.ForeignLinkKey) + " from "
                + db.QuoteTable(Link.LinkTable) + " where " + db.QuoteField(Link.LocalLinkKey) + " = @key)";
        }
    }

    /// <summary>
    /// What an entity class maps to: its table, the columns of its scalar properties and relation
    /// keys, its relations, and the run-time subclass that stores its values.
    /// </summary>
    internal class TypeMap
    {
        private static readonly Dictionary<Type, TypeMap> Maps = new Dictionary<Type, TypeMap>();
        private static ModuleBuilder _module;
        private static readonly string[] Keywords = { "and", "or", "not", "is", "null", "like", "in", "between", "asc", "desc" };

        private readonly Type _type;
        private readonly Type _proxyType;
        private readonly Dictionary<string, List<RelationMap>> _relationsOver = new Dictionary<string, List<RelationMap>>(StringComparer.OrdinalIgnoreCase);

        public readonly string Table;
        public readonly string Key = "Id";
        public readonly Dictionary<string, PropertyInfo> Scalars = new Dictionary<string, PropertyInfo>();
        public readonly Dictionary<string, RelationMap> Relations = new Dictionary<string, RelationMap>();
        public readonly List<string> Columns = new List<string>();

        public static TypeMap Get(Type type)
        {
            lock (Maps)
            {
                if (!Maps.TryGetValue(type, out var map))
                {
                    map = new TypeMap(type);
                    Maps[type] = Maps[map._proxyType] = map;
                }
                return map;
            }
        }

        private TypeMap(Type type)
        {
            _type = type;
            Table = type.GetCustomAttribute<MapToAttribute>()?.Name ?? type.Name;
            var properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(p => p.GetMethod != null && p.GetMethod.IsAbstract).ToList();
            foreach (var property in properties)
            {
                var relation = ReadRelation(property);
                if (relation == null)
                    Scalars[property.Name] = property;
                else
                    Relations[property.Name] = relation;
            }
            Columns.AddRange(Scalars.Keys);
            foreach (var relation in Relations.Values.Where(r => r.IsToOne))
            {
                relation.SharesKey = string.Equals(relation.LocalKey, Key, StringComparison.OrdinalIgnoreCase);
                if (!Columns.Contains(relation.LocalKey, StringComparer.OrdinalIgnoreCase)) Columns.Add(relation.LocalKey);
                if (!_relationsOver.TryGetValue(relation.LocalKey, out var over)) _relationsOver[relation.LocalKey] = over = new List<RelationMap>();
                over.Add(relation);
            }
            _proxyType = EmitProxy(type, properties);
        }

        private static RelationMap ReadRelation(PropertyInfo property)
        {
            var link = property.GetCustomAttribute<ManyToManyAttribute>();
            var attribute = property.GetCustomAttribute<CSRelationAttribute>();
            if (link == null && attribute == null) return null;
            var relation = new RelationMap { Name = property.Name, Link = link, TargetType = property.PropertyType };
            if (property.PropertyType.IsGenericType)
                relation.TargetType = property.PropertyType.GetGenericArguments()[0];
            if (link != null)
                relation.Kind = RelationKind.ManyToMany;
            else if (attribute is OneToManyAttribute)
                relation.Kind = RelationKind.OneToMany;
            else
                relation.Kind = attribute is OneToOneAttribute ? RelationKind.OneToOne : RelationKind.ManyToOne;
            relation.LocalKey = attribute?.LocalKey ?? (relation.IsToOne ? property.Name + "Id" : "Id");
            relation.ForeignKey = attribute?.ForeignKey ?? (relation.IsToOne ? "Id" : property.DeclaringType.Name + "Id");
            return relation;
        }

        /// <summary>A public subclass whose abstract property accessors call GetPropertyValue/SetPropertyValue.</summary>
        private static Type EmitProxy(Type type, List<PropertyInfo> properties)
        {
            if (_module == null)
                _module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Vici.CoolStorage.Proxies"), AssemblyBuilderAccess.Run).DefineDynamicModule("Proxies");
            var builder = _module.DefineType(type.FullName + "_CSProxy", TypeAttributes.Public | TypeAttributes.Class, type);
            var baseConstructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var il = builder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, baseConstructor);
            il.Emit(OpCodes.Ret);
            var getValue = typeof(CSObject).GetMethod("GetPropertyValue", BindingFlags.Instance | BindingFlags.NonPublic);
            var setValue = typeof(CSObject).GetMethod("SetPropertyValue", BindingFlags.Instance | BindingFlags.NonPublic);
            const MethodAttributes accessor = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
            foreach (var property in properties)
            {
                var getter = builder.DefineMethod("get_" + property.Name, accessor, property.PropertyType, Type.EmptyTypes);
                il = getter.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Call, getValue);
                il.Emit(OpCodes.Unbox_Any, property.PropertyType);
                il.Emit(OpCodes.Ret);
                builder.DefineMethodOverride(getter, property.GetMethod);
                if (property.SetMethod == null) continue;
                var setter = builder.DefineMethod("set_" + property.Name, accessor, null, new[] { property.PropertyType });
                il = setter.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldstr, property.Name);
                il.Emit(OpCodes.Ldarg_1);
                if (property.PropertyType.IsValueType) il.Emit(OpCodes.Box, property.PropertyType);
                il.Emit(OpCodes.Call, setValue);
                il.Emit(OpCodes.Ret);
                builder.DefineMethodOverride(setter, property.SetMethod);
            }
            return builder.CreateType();
        }

        public IEnumerable<RelationMap> RelationsOver(string column) =>
            _relationsOver.TryGetValue(column, out var relations) ? relations : Enumerable.Empty<RelationMap>();

        public CSObject Create()
        {
            var entity = (CSObject)Activator.CreateInstance(_proxyType);
            entity.MarkClean();
            return entity;
        }

        /// <summary>A CSList of this entity filled by the loader on first use.</summary>
        public object CreateList(Func<IEnumerable<CSObject>> loader) =>
            Activator.CreateInstance(typeof(CSList<>).MakeGenericType(_type), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { loader }, null);

        public string Where(string column, string parameter) => CSConfig.DB.QuoteField("t0." + column) + " = " + parameter;

        /// <summary>
        /// Reads the entities matching a filter in the callers' syntax: property names (a relation
        /// means its key column, a dotted path joins the related table), @parameters, functions.
        /// </summary>
        public List<CSObject> Select(string filter, string orderBy, CSParameterCollection parameters, int maxRows)
        {
            var joins = new List<string>();
            var aliases = new Dictionary<string, string>();
            return SelectSql(Translate(filter, joins, aliases), joins, parameters, Translate(orderBy, joins, aliases), maxRows);
        }

        public List<CSObject> SelectSql(string where, List<string> joins, CSParameterCollection parameters, string orderBy, int maxRows)
        {
            var db = CSConfig.DB;
            var sql = db.BuildSelectSQL(Table, "t0", Columns.Select(c => "t0." + c).ToArray(), null, joins?.ToArray(), where, orderBy, 0, maxRows, true, orderBy == null);
            var rows = db.Query(sql, parameters, out var names);
            return rows.Select(row =>
            {
                var entity = Create();
                entity.LoadRow(names, row);
                return entity;
            }).ToList();
        }

        private string Translate(string expression, List<string> joins, Dictionary<string, string> aliases)
        {
            if (string.IsNullOrWhiteSpace(expression)) return null;
            var db = CSConfig.DB;
            return Regex.Replace(expression, @"'(?:[^']|'')*'|@\w+|\d[\w.]*|(?<name>[A-Za-z_][\w.]*)(?<call>\s*\()?", match =>
            {
                var name = match.Groups["name"];
                if (!name.Success || Keywords.Contains(name.Value, StringComparer.OrdinalIgnoreCase)) return match.Value;
                if (match.Groups["call"].Success)
                {
                    var noParameters = new string[0];
                    return db.NativeFunction(name.Value, ref noParameters) + match.Groups["call"].Value;
                }
                return Resolve(name.Value, joins, aliases);
            });
        }

        private string Resolve(string path, List<string> joins, Dictionary<string, string> aliases)
        {
            var db = CSConfig.DB;
            var map = this;
            var alias = "t0";
            var parts = path.Split('.');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                var relation = map.Relations[parts[i]];
                var joinKey = alias + "." + relation.Name;
                if (!aliases.TryGetValue(joinKey, out var joinAlias))
                {
                    aliases[joinKey] = joinAlias = "t" + (aliases.Count + 1);
                    joins.Add("left join " + db.QuoteTable(relation.Target.Table) + " " + joinAlias + " on "
                        + db.QuoteField(joinAlias + "." + relation.ForeignKey) + " = " + db.QuoteField(alias + "." + relation.LocalKey));
                }
                map = relation.Target;
                alias = joinAlias;
            }
            var last = parts[parts.Length - 1];
            var column = map.Relations.TryGetValue(last, out var keyRelation) && keyRelation.IsToOne ? keyRelation.LocalKey : last;
            return db.QuoteField(alias + "." + column);
        }

        /// <summary>Inserts the row (with its key when it shares one) and returns the key.</summary>
        public object Insert(CSObject entity)
        {
            var db = CSConfig.DB;
            var columns = Columns.Where(c => !string.Equals(c, Key, StringComparison.OrdinalIgnoreCase) || entity.KeyValue != null).ToArray();
            var parameters = Parameters(entity, columns);
            var sql = db.BuildInsertSQL(Table, columns, columns.Select((c, i) => "@p" + i).ToArray(), new[] { Key }, null, db.QuoteField(Key));
            return db.Query(sql, parameters, out _)[0][0];
        }

        public void Update(CSObject entity)
        {
            var db = CSConfig.DB;
            var columns = Columns.Where(c => !string.Equals(c, Key, StringComparison.OrdinalIgnoreCase)).ToArray();
            var parameters = Parameters(entity, columns);
            parameters.Add("@key", entity.KeyValue);
            db.ExecuteNonQuery("UPDATE " + db.QuoteTable(Table) + " SET " + string.Join(",", columns.Select((c, i) => db.QuoteField(c) + "=@p" + i))
                + " WHERE " + db.QuoteField(Key) + "=@key", parameters);
        }

        public void Delete(CSObject entity)
        {
            var db = CSConfig.DB;
            db.ExecuteNonQuery("DELETE FROM " + db.QuoteTable(Table) + " WHERE " + db.QuoteField(Key) + "=@key",
                new CSParameterCollection { { "@key", entity.KeyValue } });
        }

        private CSParameterCollection Parameters(CSObject entity, string[] columns)
        {
            var parameters = new CSParameterCollection();
            for (int i = 0; i < columns.Length; i++)
            {
                var value = entity.GetColumnValue(columns[i]);
                if (Scalars.TryGetValue(columns[i], out var property)) value = ValueConverter.To(value, property.PropertyType);
                parameters.Add("@p" + i, value);
            }
            return parameters;
        }
    }
}
