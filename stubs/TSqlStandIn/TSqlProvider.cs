// Stand-in for the System.Data.SqlClient provider: an ADO.NET provider (invariant name POPs.TSqlStandIn) whose
// commands take SQL Server's T-SQL and run it on PostgreSQL. Connection string: the Npgsql one, plus
// Schema=<folder of T-SQL *.sql files> to load into the database on first use (relative to the application folder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using Npgsql;

namespace TSqlStandIn
{
    public sealed class TSqlProviderFactory : DbProviderFactory
    {
        public static readonly TSqlProviderFactory Instance = new TSqlProviderFactory();
        public override DbConnection CreateConnection() { return new TSqlConnection(); }
        public override DbCommand CreateCommand() { return new TSqlCommand(); }
        public override DbParameter CreateParameter() { return new TSqlParameter(); }
    }

    public sealed class TSqlConnection : DbConnection
    {
        NpgsqlConnection pg;
        internal Session Session;
        public override string ConnectionString { get; set; }
        public override string Database { get { return pg != null ? pg.Database : ""; } }
        public override string DataSource { get { return pg != null ? pg.Host : ""; } }
        public override string ServerVersion { get { return pg != null ? pg.ServerVersion : ""; } }
        public override ConnectionState State { get { return pg != null ? pg.State : ConnectionState.Closed; } }

        public override void Open()
        {
            var b = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            string dir = Convert.ToString(b["Schema"]);
            b.Remove("Schema");
            if (!Path.IsPathRooted(dir)) dir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dir));
            string tz = TimeZoneInfo.Local.Id;
            if (!b.ContainsKey("Timezone") && (tz.Contains("/") || tz == "UTC")) b["Timezone"] = tz;
            pg = new NpgsqlConnection(b.ConnectionString);
            pg.Open();
            Session.Prepare(pg, dir);
            Session = new Session(pg);
        }

        public override void Close()
        {
            if (pg != null) pg.Close();
            pg = null; Session = null;
        }

        public override void ChangeDatabase(string databaseName) { pg.ChangeDatabase(databaseName); }
        /// <summary>
        /// SqlConnection.BeginTransaction starts a server transaction. Here every isolation level
        /// throws NotSupportedException, so code that wraps statements in a transaction cannot run
        /// on this stub.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel il) { throw new NotSupportedException("transactions are not supported by the stand-in"); }
        protected override DbCommand CreateDbCommand() { return new TSqlCommand { Connection = this }; }
        protected override void Dispose(bool disposing) { if (disposing) Close(); base.Dispose(disposing); }
    }

    public sealed class TSqlCommand : DbCommand
    {
        readonly TSqlParameterCollection ps = new TSqlParameterCollection();
        public TSqlCommand() { CommandTimeout = 30; CommandType = CommandType.Text; }
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return ps; } }
        protected override DbTransaction DbTransaction { get; set; }
        /// <summary>
        /// Cancel and Prepare do nothing here. SqlCommand.Cancel tries to stop a running command,
        /// and SqlCommand.Prepare prepares it on the server.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return new TSqlParameter(); }

        Run Execute()
        {
            var c = Connection as TSqlConnection;
            if (c == null || c.Session == null) throw new InvalidOperationException("ExecuteReader requires an open and available Connection.");
            c.Session.Timeout = CommandTimeout;
            var run = new Run(c.Session);
            var list = ps.Cast<DbParameter>().ToList();
            if (CommandType == CommandType.StoredProcedure) run.Proc(CommandText, list); else run.Batch(CommandText, list);
            return run;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // The behavior argument is ignored. SqlCommand honours flags such as CloseConnection
            // and SingleRow, but here closing the reader leaves the connection open and every row
            // is still returned.
            var run = Execute();
            return new TSqlDataReader(run.Results, run.Affected);
        }

        public override int ExecuteNonQuery() { return Execute().Affected; }

        public override object ExecuteScalar()
        {
            var r = Execute().Results;
            return r.Count > 0 && r[0].Rows.Count > 0 ? r[0].Rows[0][0] : null;
        }
    }

    // clsDBProcess sets DbType, Direction and Value of every parameter from its SqlParameter
    public sealed class TSqlParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }
    }

    public sealed class TSqlParameterCollection : DbParameterCollection
    {
        readonly List<DbParameter> list = new List<DbParameter>();
        int Find(string name)
        {
            string n = name.TrimStart('@');
            return list.FindIndex(p => string.Equals((p.ParameterName ?? "").TrimStart('@'), n, StringComparison.OrdinalIgnoreCase));
        }
        public override int Count { get { return list.Count; } }
        public override object SyncRoot { get { return list; } }
        public override bool IsFixedSize { get { return false; } }
        public override bool IsReadOnly { get { return false; } }
        public override bool IsSynchronized { get { return false; } }
        public override int Add(object value) { list.Add((DbParameter)value); return list.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() { list.Clear(); }
        public override bool Contains(object value) { return list.Contains((DbParameter)value); }
        public override bool Contains(string value) { return Find(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)list).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return list.GetEnumerator(); }
        public override int IndexOf(object value) { return list.IndexOf((DbParameter)value); }
        public override int IndexOf(string parameterName) { return Find(parameterName); }
        public override void Insert(int index, object value) { list.Insert(index, (DbParameter)value); }
        public override void Remove(object value) { list.Remove((DbParameter)value); }
        public override void RemoveAt(int index) { list.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { list.RemoveAt(Find(parameterName)); }
        protected override DbParameter GetParameter(int index) { return list[index]; }
        protected override DbParameter GetParameter(string parameterName) { return list[Find(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { list[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { list[Find(parameterName)] = value; }
    }

    // the result sets of one command as SqlClient hands them over: names as the query spells them (empty or
    // repeated names are left for DataAdapter/DataTable.Load to make unique), values as .NET types
    public sealed class TSqlDataReader : DbDataReader
    {
        readonly List<RS> sets; readonly int affected;
        int set, row = -1; bool closed;
        internal TSqlDataReader(List<RS> sets, int affected) { this.sets = sets; this.affected = affected; }
        RS Cur { get { return set < sets.Count ? sets[set] : null; } }
        public override int Depth { get { return 0; } }
        public override int FieldCount { get { return Cur != null ? Cur.Names.Length : 0; } }
        public override bool HasRows { get { return Cur != null && Cur.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return affected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
        /// <summary>
        /// Close only sets the flag, so Read and GetValue still work afterwards. SqlDataReader
        /// throws InvalidOperationException for reads after Close.
        /// </summary>
        public override void Close() { closed = true; }
        public override bool NextResult() { row = -1; return ++set < sets.Count; }
        public override bool Read() { return Cur != null && ++row < Cur.Rows.Count; }
        public override string GetName(int ordinal) { return Cur.Names[ordinal]; }
        public override Type GetFieldType(int ordinal) { return Cur.Types[ordinal]; }
        public override string GetDataTypeName(int ordinal) { return Cur.Types[ordinal].Name; }
        public override int GetOrdinal(string name)
        {
            int i = Array.IndexOf(Cur.Names, name);
            if (i < 0) i = Array.FindIndex(Cur.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }
        public override object GetValue(int ordinal) { return Cur.Rows[row][ordinal]; }
        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            Array.Copy(Cur.Rows[row], values, n);
            return n;
        }
        public override bool IsDBNull(int ordinal) { return GetValue(ordinal) is DBNull; }
        /// <summary>
        /// These getters convert with Convert, so GetInt32 on a decimal or string column succeeds
        /// here. SqlDataReader's typed getters do no conversion and throw InvalidCastException when
        /// the column type differs.
        /// </summary>
        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal)); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return (Guid)GetValue(ordinal); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.CurrentCulture); }
        /// <summary>
        /// GetBytes and GetChars always throw here. SqlDataReader copies a slice of a binary or
        /// character column into the buffer.
        /// </summary>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
    }
}
