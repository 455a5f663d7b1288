// Stand-in for Vici.CoolStorage's data provider base, written from this program's callers (CSDataProviderSQLite).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Vici.CoolStorage
{
    public interface ICSDbConnection : IDisposable
    {
        void Close();
        bool IsOpenAndReady();
        bool IsClosed();
        ICSDbTransaction BeginTransaction(IsolationLevel isolationLevel);
        ICSDbTransaction BeginTransaction();
        ICSDbCommand CreateCommand();
    }

    public interface ICSDbCommand : IDisposable
    {
        string CommandText { get; set; }
        int CommandTimeout { get; set; }
        ICSDbReader ExecuteReader(CommandBehavior commandBehavior);
        ICSDbReader ExecuteReader();
        int ExecuteNonQuery();
    }

    public interface ICSDbReader : IDisposable
    {
        DataTable GetSchemaTable();
        int FieldCount { get; }
        string GetName(int i);
        bool Read();
        bool IsClosed { get; }
        object this[int i] { get; }
    }

    public interface ICSDbTransaction : IDisposable
    {
        void Commit();
        void Rollback();
    }

    public class CSSchemaColumn
    {
        public string Name { get; set; }
        public Type DataType { get; set; }
        public int Size { get; set; }
        public bool IsKey { get; set; }
        public bool AllowNull { get; set; }
        public bool ReadOnly { get; set; }
        public bool Hidden { get; set; }
        public bool Identity { get; set; }
    }

    public class CSParameter
    {
        public CSParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    public class CSParameterCollection : IEnumerable<CSParameter>
    {
        private readonly List<CSParameter> _parameters = new List<CSParameter>();

        public CSParameterCollection(IEnumerable<CSParameter> parameters = null)
        {
            if (parameters != null) _parameters.AddRange(parameters);
        }

        /// <summary>Pairs of name and value, e.g. ("@Name", "x", "@Id", 3).</summary>
        public static CSParameterCollection FromPairs(object[] nameValuePairs)
        {
            var result = new CSParameterCollection();
            for (int i = 0; nameValuePairs != null && i + 1 < nameValuePairs.Length; i += 2)
                result.Add((string)nameValuePairs[i], nameValuePairs[i + 1]);
            return result;
        }

        public bool IsEmpty => _parameters.Count == 0;

        public CSParameter Add(string name, object value)
        {
            var parameter = new CSParameter(name, value);
            _parameters.Add(parameter);
            return parameter;
        }

        public IEnumerator<CSParameter> GetEnumerator() => _parameters.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// One provider per thread (a clone of the one given to CSConfig.SetDB): it owns that thread's
    /// connection and transaction. Statements are logged when CSConfig.Logging is on.
    /// </summary>
    public abstract class CSDataProvider : IDisposable
    {
        private ICSDbConnection _connection;
        private int _transactionDepth;
        private bool _transactionRolledBack;

        protected CSDataProvider(string connectionString)
        {
            ConnectionString = connectionString;
        }

        protected internal string ConnectionString { get; }

        protected internal ICSDbConnection Connection => _connection ?? (_connection = CreateConnection());

        protected internal ICSDbTransaction CurrentTransaction { get; private set; }

        protected internal abstract ICSDbConnection CreateConnection();
        protected internal abstract void ClearConnectionPool();
        protected internal abstract CSDataProvider Clone();
        protected internal abstract ICSDbCommand CreateCommand(string sqlQuery, CSParameterCollection parameters);
        protected internal abstract string QuoteField(string fieldName);
        protected internal abstract string QuoteTable(string tableName);
        protected internal abstract string NativeFunction(string functionName, ref string[] parameters);
        protected internal abstract string BuildSelectSQL(string tableName, string tableAlias, string[] columnList, string[] columnAliasList, string[] joinList, string whereClause, string orderBy, int startRow, int maxRows, bool quoteColumns, bool unOrdered);
        protected internal abstract string BuildInsertSQL(string tableName, string[] columnList, string[] valueList, string[] primaryKeys, string[] sequences, string identityField);
        protected internal abstract CSSchemaColumn[] GetSchemaColumns(string tableName);
        protected internal abstract bool SupportsNestedTransactions { get; }
        protected internal abstract bool SupportsSequences { get; }
        protected internal abstract bool SupportsMultipleStatements { get; }
        protected internal abstract bool RequiresSeperateIdentityGet { get; }

        /// <summary>Entities become their Id, enums their number, null DBNull.</summary>
        protected internal object ConvertParameter(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is CSObject entity) return entity.KeyValue ?? DBNull.Value;
            if (value is Enum) return Convert.ToInt64(value);
            return value;
        }

        protected internal string[] QuoteFieldList(string[] fieldList) => fieldList.Select(QuoteField).ToArray();

        /// <summary>Runs a statement and reads every row it returns.</summary>
        internal List<object[]> Query(string sql, CSParameterCollection parameters, out string[] columnNames)
        {
            CSConfig.Log(sql);
            using (var command = CreateCommand(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                columnNames = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray();
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                        row[i] = reader[i] is DBNull ? null : reader[i];
                    rows.Add(row);
                }
                return rows;
            }
        }

        internal int ExecuteNonQuery(string sql, CSParameterCollection parameters)
        {
            CSConfig.Log(sql);
            using (var command = CreateCommand(sql, parameters))
                return command.ExecuteNonQuery();
        }

        /// <summary>A transaction begun inside another joins it (SQLite has no nested ones).</summary>
        internal void BeginTransaction(IsolationLevel isolationLevel)
        {
            if (_transactionDepth == 0)
            {
                CurrentTransaction = Connection.BeginTransaction(isolationLevel);
                _transactionRolledBack = false;
            }
            _transactionDepth++;
        }

        /// <summary>
        /// The outermost end commits, unless this or any joined transaction ended without commit:
        /// then the whole one rolls back.
        /// </summary>
        internal void EndTransaction(bool commit)
        {
            _transactionRolledBack |= !commit;
            if (--_transactionDepth > 0) return;
            var transaction = CurrentTransaction;
            CurrentTransaction = null;
            using (transaction)
            {
                if (_transactionRolledBack) transaction.Rollback();
                else transaction.Commit();
            }
        }

        public void Dispose()
        {
            CurrentTransaction?.Dispose();
            CurrentTransaction = null;
            _connection?.Dispose();
            _connection = null;
        }
    }
}
