/*
 * Adapts CoolStorage to SQLite. It wraps System.Data.SQLite connections, commands, readers and
 * transactions in CoolStorage's ICS interfaces. It also supplies the SQLite dialect: quoting,
 * function mapping, select with limit and offset, insert returning the new key, and reading a
 * table's column schema. CoolStorage obtains open connections through CreateConnection. It builds
 * statements through CreateCommand, which enlists the current transaction. The flags at the end
 * tell CoolStorage what this engine supports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Contexts;
using System.Data.SQLite;
using System.Dynamic;

namespace Vici.CoolStorage
{
    public class CSDataProviderSQLite : CSDataProvider
    {
        /// <summary>
        /// Uses the connection string exactly as given, including any foreign key setting.
        /// </summary>
        public CSDataProviderSQLite(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Builds a connection string from a bare file name. Ticks makes SQLite store dates as tick
        /// counts, and ISO8601 stores them as text.
        /// </summary>
        public CSDataProviderSQLite(string fileName, bool useDateTimeTicks)
            : base("Data Source="+fileName+
                ";DateTimeFormat="+(useDateTimeTicks ? "Ticks" : "ISO8601")) 
        {}

        #region CSDataProvider implementation
        private class CSSqliteConnection : ICSDbConnection
        {
            /// <summary>
            /// The wrapped connection is kept in a public field so the provider's own code can
            /// reach it.
            /// </summary>
            public System.Data.SQLite.SQLiteConnection Connection;
            public CSSqliteConnection(System.Data.SQLite.SQLiteConnection connection)
            {
                Connection = connection;
            }

            public void Close()
            {
                Connection.Close();
            }

            /// <summary>
            /// Only the Open state counts as ready. Connecting, Executing, Fetching and Broken make
            /// both this and IsClosed return false.
            /// </summary>
            public bool IsOpenAndReady()
            {
                return Connection.State == ConnectionState.Open;
            }

            public bool IsClosed()
            {
                return Connection.State == ConnectionState.Closed;
            }

            public ICSDbTransaction BeginTransaction(IsolationLevel isolationLevel)
            {
                // Each call starts a new SQLite transaction and wraps it.
                return new CSSqliteTransaction(Connection.BeginTransaction(isolationLevel));
            }

            public ICSDbTransaction BeginTransaction()
            {
                return new CSSqliteTransaction(Connection.BeginTransaction());
            }

            public ICSDbCommand CreateCommand()
            {
                return new CSSqliteCommand(Connection.CreateCommand());
            }

            public void Dispose()
            {
                Connection.Dispose();
            }
        }

        /// <summary>
        /// The connection is opened before it is returned, so callers always receive an open one.
        /// </summary>
        protected override ICSDbConnection CreateConnection()
        {
            SQLiteConnection conn = new SQLiteConnection(ConnectionString);
            conn.Open();
            return new CSSqliteConnection(conn);
        }

        protected override void ClearConnectionPool()
        {
            // ClearAllPools empties every System.Data.SQLite pool in the process, not only the
            // pool for this connection string.
            SQLiteConnection.ClearAllPools();
        }

        protected override CSDataProvider Clone()
        {
            // The copy carries only the connection string.
            return new CSDataProviderSQLite(ConnectionString);
        }
        #endregion

        #region CSDbCommand implementation
        private class CSSqliteCommand : ICSDbCommand
        {
            /// <summary>
            /// The command is kept public so CreateCommand and GetSchemaColumns can reach the
            /// underlying SQLite objects.
            /// </summary>
            public System.Data.SQLite.SQLiteCommand Command;
            public CSSqliteCommand(System.Data.SQLite.SQLiteCommand command)
            {
                Command = command;
            }

            public string CommandText
            {
                get
                {
                    return Command.CommandText;
                }
                set
                {
                    Command.CommandText = value;
                }
            }

            public int CommandTimeout
            {
                get
                {
                    return Command.CommandTimeout;
                }
                set
                {
                    Command.CommandTimeout = value;
                }
            }

            public ICSDbReader ExecuteReader(CommandBehavior commandBehavior)
            {
                // Every call wraps the SQLite reader in a new CSSqliteReader. GetSchemaColumns
                // relies on this when it casts the result.
                return new CSSqliteReader(Command.ExecuteReader(commandBehavior));
            }

            public ICSDbReader ExecuteReader()
            {
                return new CSSqliteReader(Command.ExecuteReader());
            }

            public int ExecuteNonQuery()
            {
                return Command.ExecuteNonQuery();
            }

            public void Dispose()
            {
                Command.Dispose();
            }
        }

        /// <summary>
        /// Creates the command on the provider's current connection and unwraps it to set
        /// SQLite-specific fields. It enlists the open transaction, sets the text and binds every
        /// parameter. It then returns a fresh wrapper around the same command.
        /// </summary>
        protected override ICSDbCommand CreateCommand(string sqlQuery, CSParameterCollection parameters)
        {
            System.Data.SQLite.SQLiteCommand command = ((CSSqliteCommand)Connection.CreateCommand()).Command;

            // The cast expects the transaction to come from CSSqliteConnection.BeginTransaction.
            if (CurrentTransaction != null)
                command.Transaction = ((CSSqliteTransaction)CurrentTransaction).Transaction;

            // SQLite has no stored procedures, so every statement runs as text.
            command.CommandType = CommandType.Text;

            // parameter format is @name, so they left as is
            command.CommandText = Regex.Replace(
                sqlQuery,
                @"@(?<name>[a-z0-9A-Z_]+)",
                "@${name}");

            if (parameters != null && !parameters.IsEmpty)
            {
                foreach (CSParameter param in parameters)
                {
                    IDbDataParameter sqliteParam = command.CreateParameter();
                    // The first character of the CoolStorage name is replaced with @. For example,
                    // "@P1" is bound as "@P1".
                    sqliteParam.ParameterName = "@" + param.Name.Substring(1);
                    sqliteParam.Direction = ParameterDirection.Input;
                    // Values go through the base class's ConvertParameter before binding, and
                    // every parameter is input-only.
                    sqliteParam.Value = ConvertParameter(param.Value);
                    command.Parameters.Add(sqliteParam);
                }
            }

            return new CSSqliteCommand(command);
        }

        protected override string QuoteField(string fieldName)
        {
            // Each dot-separated part is quoted on its own. For example, t.Name becomes
            // "t"."Name".
            return "\"" + fieldName.Replace(".", "\".\"") + "\"";
        }

        protected override string QuoteTable(string tableName)
        {
            // The table name is quoted as a single identifier, without splitting at dots.
            return "\"" + tableName + "\"";
        }

        /// <summary>
        /// Maps CoolStorage function names to SQLite ones; the parameters array is read but never
        /// changed. LEN returns only the name LENGTH. LEFT returns the whole call, so LEFT with
        /// Name and 3 becomes SUBSTR(Name,1,3). Any other name is returned in upper case.
        /// </summary>
        protected override string NativeFunction(string functionName, ref string[] parameters)
        {
            switch (functionName.ToUpper())
            {
                case "LEN":
                    {
                        return "LENGTH";
                    }
                case "LEFT":
                    {
                        return "SUBSTR(" + parameters[0] + ",1," + parameters[1] + ")";
                    }
                default:
                    {
                        return functionName.ToUpper();
                    }
            }
        }

        protected override string BuildSelectSQL(
            string tableName,
            string tableAlias,
            string[] columnList,
            string[] columnAliasList,
            string[] joinList,
            string whereClause,
            string orderBy,
            int startRow,
            int maxRows,
            bool quoteColumns,
            bool unOrdered)
        {
            string sql = "select";

            // QuoteFieldList, from the base class, produces the quoted column list.
            if(quoteColumns)
                columnList = QuoteFieldList(columnList);

            string[] columns = new string[columnList.Length];
            for (int i = 0; i < columnList.Length; i++)
            {
                columns[i] = columnList[i];
                // An alias follows its column after a space, so columnAliasList must be at least
                // as long as columnList when given. For example, Name with alias A1 becomes Name
                // A1.
                if (columnAliasList != null)
                    columns[i] += " " + columnAliasList[i];
            }

            sql += " " + string.Join(",", columns);
            // The table alias is appended after the quoted table name.
            sql += " from " + QuoteTable(tableName) + " " + tableAlias;

            if (joinList != null && joinList.Length != 0)
            {
                // Join clauses are appended in the given order, each preceded by a space.
                foreach (string join in joinList)
                    sql += " " + join;
            }

            // The where and order by texts are inserted verbatim.
            if(!string.IsNullOrEmpty(whereClause))
                sql += " where " + whereClause;

            if(!string.IsNullOrEmpty(orderBy))
                sql += " order by " + orderBy;

            // startRow is 1-based. For example, startRow 11 with maxRows 10 gives "limit 10 offset
            // 10", which is rows 11 to 20.
            // SQLite takes an offset only after a limit; -1 means no limit.
            if(maxRows>0 || startRow>1)
                sql += " limit " +(maxRows>0 ? maxRows : -1);
            // With maxRows 0 and startRow 5, the query ends in "limit -1 offset 4", which returns
            // every row from the fifth on.
            if(startRow>1)
                sql += " offset " +(startRow-1);

            return sql;
        }

        /// <summary>
        /// Builds an insert whose values text is inserted verbatim. When key columns and an
        /// identity field are given, a second statement is appended that reads back the new row's
        /// keys.
        /// </summary>
        protected override string BuildInsertSQL(
                string tableName,
                string[] columnList,
                string[] valueList,
                string[] primaryKeys,
                string[] sequences,
                string identityField)
        {
            string insertSql;

            if (columnList.Length != 0)
            {
                insertSql = string.Format(
                        "insert into {0} ({1}) values ({2})",
                        QuoteTable(tableName), 
                        string.Join(",", QuoteFieldList(columnList)),
                        string.Join(",", valueList));
            }
            else
            {
                // With no columns at all, SQLite's default values form inserts a row of column
                // defaults.
                insertSql = string.Format("insert into {0} default values", QuoteTable(tableName));
            }

            // The appended SELECT runs in the same command text as the insert. For example, table
            // Site with key Id and identity field Id gives: insert ...;SELECT "Id" from "Site"
            // where Id = last_insert_rowid(). The identity field is used as given, without
            // quoting.
            if (primaryKeys != null && primaryKeys.Length != 0 && identityField != null)
                insertSql += string.Format(";SELECT {0} from {1} where {2} = last_insert_rowid()",
                    string.Join(",", QuoteFieldList(primaryKeys)),
                    QuoteTable(tableName),
                    identityField);

            return insertSql;
        }

        protected override CSSchemaColumn[] GetSchemaColumns(string tableName)
        {
            // Uses its own short-lived connection, so schema reads do not touch the provider's
            // current connection or transaction.
            using (ICSDbConnection tempConn = CreateConnection())
            {
                using (ICSDbCommand schemaCmd = tempConn.CreateCommand())
                {
                    schemaCmd.CommandText = "select * from " + QuoteTable(tableName);
                    // SchemaOnly reads column metadata without fetching rows, and KeyInfo adds key
                    // information. The cast holds because CSSqliteCommand.ExecuteReader always
                    // returns a CSSqliteReader.
                    using (CSSqliteReader reader = (CSSqliteReader)schemaCmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
                    {
                        List<CSSchemaColumn> result= new List<CSSchemaColumn>();

                        DataTable schemaDataTable = reader.Reader.GetSchemaTable();

                        // IsHidden, IsIdentity and IsAutoIncrement are used only if the schema
                        // table has them and the value is not null.
                        bool hasIsHidden = schemaDataTable.Columns.Contains("IsHidden");
                        bool hasIsIdentity = schemaDataTable.Columns.Contains("IsIdentity");
                        bool hasIsAutoIncrement= schemaDataTable.Columns.Contains("IsAutoIncrement");
    					foreach (DataRow columnRow in schemaDataTable.Rows)
                        {
                            CSSchemaColumn newField = new CSSchemaColumn();

                            if (hasIsHidden && !columnRow.IsNull("IsHidden") && (bool)columnRow["IsHidden"])
                                newField.Hidden = true;

                            // These six columns are cast directly, so a null or differently typed
                            // value in any of them throws.
                            newField.IsKey = (bool)columnRow["IsKey"];
                            newField.AllowNull = (bool)columnRow["AllowDBNull"];
                            newField.Name = (string)columnRow["ColumnName"];
                            newField.ReadOnly = (bool)columnRow["IsReadOnly"];
                            newField.DataType = (Type)columnRow["DataType"];
                            newField.Size = (int)columnRow["ColumnSize"];

                            // Either IsAutoIncrement or IsIdentity marks the column as an
                            // identity; neither flag ever resets it to false.
                            if (hasIsAutoIncrement && !columnRow.IsNull("IsAutoIncrement") && (bool)columnRow["IsAutoIncrement"])
                                newField.Identity = true;

                            if (hasIsIdentity && !columnRow.IsNull("IsIdentity") && (bool)columnRow["IsIdentity"])
                                newField.Identity = true;

                            result.Add(newField);
                        }
					
                        return result.ToArray();
                    }
                }
            }
        }
        #endregion

        #region CSDbReader implementation
        /// <summary>
        /// Forwards every call to the wrapped SQLite reader. The indexer returns raw column values
        /// by position.
        /// </summary>
        public class CSSqliteReader : ICSDbReader
        {
            public System.Data.SQLite.SQLiteDataReader Reader;
            public CSSqliteReader(System.Data.SQLite.SQLiteDataReader reader)
            {
                Reader = reader;
            }

            public void Dispose()
            {
                Reader.Dispose();
            }

            public DataTable GetSchemaTable()
            {
                return Reader.GetSchemaTable();
            }

            public int FieldCount
            {
                get { return Reader.FieldCount; }
            }

            public string GetName(int i)
            {
                return Reader.GetName(i);
            }

            public bool Read()
            {
                return Reader.Read();
            }

            public bool IsClosed
            {
                get
                {
                    return Reader.IsClosed;
                }
            }

            public object this[int i]
            {
                get { return Reader[i]; }
            }
        }
        #endregion

        #region CSTransaction implementation
        /// <summary>
        /// Forwards commit, rollback and dispose to the wrapped SQLite transaction. CreateCommand
        /// reads its public field to enlist commands.
        /// </summary>
        private class CSSqliteTransaction : ICSDbTransaction
        {
            public System.Data.SQLite.SQLiteTransaction Transaction;
            public CSSqliteTransaction(System.Data.SQLite.SQLiteTransaction transaction)
            {
                Transaction = transaction;
            }

            public void Dispose()
            {
                Transaction.Dispose();
            }

            public void Commit()
            {
                Transaction.Commit();
            }

            public void Rollback()
            {
                Transaction.Rollback();
            }
        }
        #endregion

        /// <summary>
        /// Capability flags the base class reads. There are no nested transactions and no
        /// sequences. Multiple statements are allowed, which lets BuildInsertSQL carry its key
        /// SELECT in the insert text, so no separate identity query is needed.
        /// </summary>
        protected override bool SupportsNestedTransactions { get { return false; } }
        protected override bool SupportsSequences { get { return false; } }
        protected override bool SupportsMultipleStatements { get { return true; } }
        protected override bool RequiresSeperateIdentityGet { get { return false; } }
    }
}
