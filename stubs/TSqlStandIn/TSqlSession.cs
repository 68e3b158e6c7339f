// Stand-in for a SQL Server session: runs T-SQL batches on one PostgreSQL session. Variables, IF,
// cursors, procedures and DDL are interpreted here; each query/DML statement goes to PostgreSQL as translated
// by Tr. Also loads the schema (db/*.sql, T-SQL) into an empty database on first use.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Npgsql;

namespace TSqlStandIn
{
    public sealed class TSqlException : DbException
    {
        public TSqlException(string message, Exception inner = null) : base(message, inner) { }
    }

    internal sealed class RS { public string[] Names; public Type[] Types; public List<object[]> Rows = new List<object[]>(); }

    internal sealed class Session
    {
        public readonly NpgsqlConnection Pg;
        public int Timeout = 30;
        readonly Dictionary<string, List<Col>> temp = new Dictionary<string, List<Col>>();
        static readonly Dictionary<string, List<Col>> rels = new Dictionary<string, List<Col>>();
        static readonly Dictionary<string, Mod> mods = new Dictionary<string, Mod>();
        public Session(NpgsqlConnection pg) { Pg = pg; }

        internal NpgsqlCommand Cmd(string sql, params object[] args)
        {
            var c = new NpgsqlCommand(sql, Pg) { CommandTimeout = Timeout };
            for (int i = 0; i < args.Length; i++) c.Parameters.AddWithValue("a" + i, args[i] ?? DBNull.Value);
            return c;
        }

        // columns of a table/view (original names from the column comments written at CREATE)
        public List<Col> Rel(string pg)
        {
            // Column lists of permanent tables are cached for the whole process, so a change made
            // to a table through another process is not seen here, unlike SQL Server.
            var cache = pg.StartsWith("#") ? temp : rels;
            lock (cache)
            {
                List<Col> cols;
                if (cache.TryGetValue(pg, out cols)) return cols;
                cols = new List<Col>();
                using (var c = Cmd("SELECT a.attname, col_description(a.attrelid, a.attnum), format_type(a.atttypid, a.atttypmod), " +
                    "array_position(CAST(i.indkey AS int2[]), a.attnum) FROM pg_attribute a LEFT JOIN pg_index i ON i.indrelid = a.attrelid AND i.indisprimary " +
                    "WHERE a.attrelid = to_regclass(@a0) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum", Tr.Q(pg)))
                using (var r = c.ExecuteReader())
                    while (r.Read())
                    {
                        var cm = r.IsDBNull(1) ? new[] { r.GetString(0) } : r.GetString(1).Split('|');
                        cols.Add(new Col(cm[0], T.Of(r.GetString(2), cm.Length > 1 && cm[1] != "" ? cm[1] : null)) { Key = r.IsDBNull(3) ? 0 : r.GetInt32(3) });
                    }
                if (cols.Count == 0) return null;
                return cache[pg] = cols;
            }
        }

        public void Invalidate(string pg)
        {
            var cache = pg.StartsWith("#") ? temp : rels;
            lock (cache) cache.Remove(pg);
        }
        static void ClearAll() { lock (rels) rels.Clear(); lock (mods) mods.Clear(); }

        public Mod Mod(string name)
        {
            lock (mods)
            {
                Mod m;
                // A looked-up name stays cached in this process, even when it was missing, so a
                // procedure or function saved through another process stays unseen until this
                // process saves that name or reloads the schema; SQL Server sees it at once.
                if (mods.TryGetValue(name, out m)) return m;
                using (var c = Cmd("SELECT def FROM tsql_modules WHERE name = @a0", name))
                {
                    var def = c.ExecuteScalar() as string;
                    m = def == null ? null : BuildMod(Parse(def).Batches[0].Statements[0], def);
                }
                return mods[name] = m;
            }
        }

        internal void SaveMod(Mod m, string def)
        {
            using (var c = Cmd("INSERT INTO tsql_modules VALUES (@a0, @a1, @a2)", m.Name, m.Kind, def))
                c.ExecuteNonQuery();
            lock (mods) mods[m.Name] = m;
        }

        internal static Mod BuildMod(TSqlStatement s, string def)
        {
            var m = new Mod { Def = def, Body = s };
            var fb = s as FunctionStatementBody;
            IList<ProcedureParameter> ps;
            if (fb != null)
            {
                m.Name = fb.Name.BaseIdentifier.Value.ToLowerInvariant(); ps = fb.Parameters;
                var sr = fb.ReturnType as ScalarFunctionReturnType;
                if (sr != null) { m.Kind = "FN"; m.Ret = T.Of(sr.DataType, 1); }
                else { m.Kind = "IF"; m.Select = ((SelectFunctionReturnType)fb.ReturnType).SelectStatement.QueryExpression; }
            }
            else
            {
                var pb = (ProcedureStatementBody)s;
                m.Name = pb.ProcedureReference.Name.BaseIdentifier.Value.ToLowerInvariant(); m.Kind = "P"; ps = pb.Parameters;
            }
            foreach (var p in ps) { m.PNames.Add(p.VariableName.Value); m.PTypes.Add(T.Of(p.DataType, 1)); }
            return m;
        }

        internal static TSqlScript Parse(string text)
        {
            IList<ParseError> errs;
            var script = (TSqlScript)new TSql150Parser(true).Parse(new StringReader(text), out errs);
            if (errs.Count > 0) throw new TSqlException(string.Join("; ", errs.Select(e => "Line " + e.Line + ": " + e.Message)));
            return script;
        }

        // (re)creates the PL/pgSQL function of a scalar T-SQL function
        internal void CreateFn(Mod m)
        {
            using (var c = Cmd(new Tr(this, null).PlFunction((FunctionStatementBody)m.Body, m))) c.ExecuteNonQuery();
        }

        // ---------------- schema loading ----------------
        static readonly object loadLock = new object();
        static readonly HashSet<string> prepared = new HashSet<string>();

        const string Bootstrap = @"
CREATE TABLE IF NOT EXISTS tsql_modules (name text PRIMARY KEY, kind text NOT NULL, def text NOT NULL);
CREATE TABLE IF NOT EXISTS tsql_loaded (hash text, errors text);
CREATE OR REPLACE FUNCTION tsql_isnumeric(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN btrim($1) ~ '^[-+]?([0-9]+[.]?[0-9]*|[.][0-9]+)([eE][-+]?[0-9]+)?$' THEN 1 ELSE 0 END $$;
CREATE OR REPLACE FUNCTION tsql_i(text) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN btrim($1) = '' THEN 0 WHEN tsql_isnumeric($1) = 1 THEN CAST(btrim($1) AS numeric) END $$;
CREATE OR REPLACE FUNCTION tsql_dtstr(timestamp, integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT CASE $2 WHEN 112 THEN to_char($1,'YYYYMMDD')
 ELSE to_char($1,'Mon ') || lpad(to_char($1,'FMDD'),2) || to_char($1,' YYYY ') || lpad(to_char($1,'FMHH12'),2) || to_char($1,':MIAM') END $$;
CREATE OR REPLACE VIEW tsql_is_tables AS SELECT coalesce(obj_description(c.oid, 'pg_class'), c.relname)::text AS table_name
 FROM pg_class c WHERE c.relnamespace = 'public'::regnamespace AND c.relkind IN ('r','v') AND c.relname NOT LIKE 'tsql\_%';
CREATE OR REPLACE VIEW tsql_is_columns AS SELECT coalesce(obj_description(c.oid, 'pg_class'), c.relname)::text AS table_name,
 coalesce(nullif(split_part(col_description(c.oid, a.attnum), '|', 1), ''), a.attname)::text AS column_name,
 coalesce(nullif(split_part(col_description(c.oid, a.attnum), '|', 2), ''), format_type(a.atttypid, a.atttypmod))::text AS data_type
 FROM pg_class c JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped
 WHERE c.relnamespace = 'public'::regnamespace AND c.relkind IN ('r','v') AND c.relname NOT LIKE 'tsql\_%';
DO $$ DECLARE r record; BEGIN FOR r IN SELECT c.relname, a.attname FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid
 WHERE c.relname IN ('tsql_is_tables', 'tsql_is_columns') AND c.relnamespace = 'public'::regnamespace AND a.attnum > 0
 LOOP EXECUTE format('COMMENT ON COLUMN %I.%I IS %L', r.relname, r.attname, upper(r.attname)); END LOOP; END $$;";

        // on the first open of a database in this process: create the helpers and load the schema folder's
        // *.sql files (in file-name order) when the database does not hold exactly that schema yet
        internal static void Prepare(NpgsqlConnection pg, string dir)
        {
            string key = pg.Host + ":" + pg.Port + "/" + pg.Database + "|" + dir;
            lock (loadLock)
            {
                if (prepared.Contains(key)) return;
                var s = new Session(pg) { Timeout = 600 };
                using (var c = s.Cmd("SELECT pg_advisory_lock(727401)")) c.ExecuteNonQuery();
                try
                {
                    Load(s, dir);
                    prepared.Add(key);
                }
                finally { using (var c = s.Cmd("SELECT pg_advisory_unlock(727401)")) c.ExecuteNonQuery(); }
            }
        }

        static void Load(Session s, string dir)
        {
            var files = Directory.GetFiles(dir, "*.sql").OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal).ToList();
            string hash;
            using (var sha = System.Security.Cryptography.SHA1.Create())
            {
                var all = Bootstrap + string.Concat(files.Select(f => Path.GetFileName(f) + "\n" + File.ReadAllText(f)));
                hash = BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(all))).Replace("-", "");
            }
            using (var c = s.Cmd("SELECT to_regclass('tsql_loaded') IS NOT NULL"))
                if ((bool)c.ExecuteScalar())
                    using (var h = s.Cmd("SELECT hash FROM tsql_loaded LIMIT 1"))
                        if (h.ExecuteScalar() as string == hash) return;
            ClearAll();
            // Unlike opening a SQL Server database, a schema hash that differs drops the public
            // schema with all its rows before the files are loaded again.
            using (var c = s.Cmd("DROP SCHEMA public CASCADE; CREATE SCHEMA public;" + Bootstrap)) c.ExecuteNonQuery();
            var errors = new List<string>();
            foreach (var f in files)
            {
                var chunks = Regex.Split(File.ReadAllText(f), @"^[ \t]*GO[ \t]*(?:--[^\n]*)?\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                int line = 1;
                foreach (var chunk in chunks)
                {
                    var run = new Run(s) { Errors = errors, Where = Path.GetFileName(f) + ":" + line };
                    try { run.Batch(chunk, null); }
                    catch (Exception ex) { errors.Add(run.Where + ": " + ex.Message); }
                    line += chunk.Count(ch => ch == '\n');
                }
            }
            // scalar functions again, now that every table they read exists (their conversions depend on column types)
            var fns = new List<string>();
            using (var c = s.Cmd("SELECT def FROM tsql_modules WHERE kind = 'FN'"))
            using (var r = c.ExecuteReader()) while (r.Read()) fns.Add(r.GetString(0));
            foreach (var def in fns)
            {
                try { s.CreateFn(BuildMod(Parse(def).Batches[0].Statements[0], def)); }
                catch (Exception ex) { errors.Add("function: " + ex.Message); }
            }
            ClearAll();
            foreach (var e in errors) Console.Error.WriteLine("TSqlStandIn schema: " + e);
            using (var c = s.Cmd("INSERT INTO tsql_loaded VALUES (@a0, @a1)", hash, string.Join("\n", errors))) c.ExecuteNonQuery();
        }
    }

    internal sealed class Var { public T T; public object V; public Var(T t, object v) { T = t; V = v; } }

    internal sealed class Cursor { public QueryExpression Sel; public List<object[]> Rows; }

    internal sealed class Frame
    {
        public readonly Dictionary<string, Var> Vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Cursor> Cursors = new Dictionary<string, Cursor>(StringComparer.OrdinalIgnoreCase);
        public string Text;
    }

    // one command's execution: its result sets, rows affected and the variables of its frames
    internal sealed class Run
    {
        readonly Session S;
        public readonly List<RS> Results = new List<RS>();
        public int Affected = -1;
        public List<string> Errors;   // set while loading the schema: a failing statement is reported and the batch goes on
        public string Where;
        Frame F = new Frame();
        string lastSql;
        public Run(Session s) { S = s; }

        public void Batch(string text, IEnumerable<DbParameter> ps)
        {
            if (ps != null)
                foreach (var p in ps) F.Vars[Name(p.ParameterName)] = new Var(T.Of(p.Value, p.DbType), p.Value);
            F.Text = text;
            // Variables stay in the one frame across GO-separated batches, whereas SQL Server ends
            // a variable's scope at each batch.
            foreach (var b in Session.Parse(text).Batches) List(b.Statements);
        }

        static string Name(string p) { return "@" + p.TrimStart('@'); }

        // a procedure called with CommandType.StoredProcedure: the command's parameters become arguments by name
        public void Proc(string name, IList<DbParameter> ps)
        {
            Batch("EXEC [" + name + "] " + string.Join(", ", ps.Select(p => Name(p.ParameterName) + " = " + Name(p.ParameterName))), ps);
        }

        void List(IEnumerable<TSqlStatement> list)
        {
            foreach (var s in list)
            {
                try { Stmt(s); }
                catch (Exception ex) when (!(ex is TSqlException) || Errors != null)
                {
                    string text = F.Text != null && s.StartOffset >= 0 && s.StartOffset + s.FragmentLength <= F.Text.Length ? F.Text.Substring(s.StartOffset, s.FragmentLength) : s.GetType().Name;
                    string msg = ex.Message + (ex is TSqlException ? "" : "\n  T-SQL: " + text + (lastSql != null ? "\n  SQL: " + lastSql : ""));
                    if (Errors == null) throw new TSqlException(msg, ex);
                    Errors.Add(Where + " (line " + s.StartLine + "): " + msg);
                }
                finally { lastSql = null; }
            }
        }

        Var Lookup(string name)
        {
            Var v;
            if (F.Vars.TryGetValue(name, out v)) return v;
            throw new InvalidOperationException("Must declare the scalar variable \"" + name + "\".");
        }

        Tr NewTr(List<NpgsqlParameter> ps)
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            return new Tr(S, name =>
            {
                Var v = Lookup(name);
                string p;
                if (!map.TryGetValue(name, out p))
                {
                    map[name] = p = "@p" + ps.Count;
                    ps.Add(new NpgsqlParameter(p.Substring(1), v.T.Npg) { Value = v.T.Value(v.V) });
                }
                return new X(v.T.Fixed ? "CAST(" + p + " AS bpchar)" : p, v.T);
            });
        }

        RS Query(string sql, List<NpgsqlParameter> ps, List<Col> cols)
        {
            lastSql = sql;
            using (var c = S.Cmd(sql))
            {
                if (ps != null) c.Parameters.AddRange(ps.ToArray());
                using (var r = c.ExecuteReader())
                {
                    int n = r.FieldCount;
                    bool named = cols != null && cols.Count == n && cols.All(x => x.Name != null);
                    var rs = new RS { Names = new string[n], Types = new Type[n] };
                    for (int i = 0; i < n; i++) { rs.Names[i] = named ? cols[i].Name : r.GetName(i); rs.Types[i] = r.GetFieldType(i); }
                    while (r.Read()) { var row = new object[n]; r.GetValues(row); rs.Rows.Add(row); }
                    return rs;
                }
            }
        }

        int Exec(string sql, List<NpgsqlParameter> ps)
        {
            lastSql = sql;
            using (var c = S.Cmd(sql))
            {
                if (ps != null) c.Parameters.AddRange(ps.ToArray());
                return Math.Max(0, c.ExecuteNonQuery());
            }
        }

        void Dml(string sql, List<NpgsqlParameter> ps, List<Col> output)
        {
            int n;
            if (output != null) { var rs = Query(sql, ps, output); Results.Add(rs); n = rs.Rows.Count; }
            else n = Exec(sql, ps);
            Affected = Math.Max(Affected, 0) + n;
        }

        // evaluates expressions converted to the given types in one round trip
        object[] Eval(Func<Tr, IEnumerable<string>> sel)
        {
            var ps = new List<NpgsqlParameter>();
            return Query("SELECT " + string.Join(", ", sel(NewTr(ps))), ps, null).Rows[0];
        }

        bool Cond(BooleanExpression b) { return Convert.ToInt32(Eval(tr => new[] { "CASE WHEN " + tr.B(b, new Scope(null)) + " THEN 1 ELSE 0 END" })[0]) == 1; }

        void Set(string name, ScalarExpression e)
        {
            var v = Lookup(name);
            v.V = Eval(tr => new[] { tr.E(e, new Scope(null)).To(v.T, true) })[0];
        }

        void Stmt(TSqlStatement s)
        {
            var ps = new List<NpgsqlParameter>();
            List<Col> oc;
            var sel = s as SelectStatement;
            if (sel != null)
            {
                var qs = sel.QueryExpression as QuerySpecification;
                if (qs != null && qs.SelectElements.Any(e => e is SelectSetVariable))
                {
                    var q = NewTr(ps).Query(qs, null, true);
                    var vars = q.Cols.Select(c => Lookup(c.Name)).ToList();
                    var rs = Query(q.Build(vars.Select(v => v.T).ToList(), true), ps, null);
                    if (rs.Rows.Count > 0) for (int i = 0; i < vars.Count; i++) vars[i].V = rs.Rows.Last()[i];
                    return;
                }
                var qn = NewTr(ps).Query(sel.QueryExpression, null, sel.Into == null);
                if (sel.Into == null) { Results.Add(Query(qn.Build(null, false), ps, qn.Cols)); return; }
                string pg = Tr.PgName(sel.Into);
                Exec("CREATE " + (pg.StartsWith("#") ? "TEMP " : "") + "TABLE " + Tr.Q(pg) + " AS " + qn.Build(null, false), ps);
                Exec("COMMENT ON TABLE " + Tr.Q(pg) + " IS '" + sel.Into.BaseIdentifier.Value.Replace("'", "''") + "';"
                    + string.Concat(qn.Cols.Where(c => !string.IsNullOrEmpty(c.Name)).Select(c => Tr.Comment(pg, c, Tr.TSqlName(c.T)))), null);
                S.Invalidate(pg);
                return;
            }
            if (s is InsertStatement) { Dml(NewTr(ps).Insert(((InsertStatement)s).InsertSpecification, out oc), ps, oc); return; }
            if (s is UpdateStatement) { Dml(NewTr(ps).Update(((UpdateStatement)s).UpdateSpecification, out oc), ps, oc); return; }
            if (s is DeleteStatement) { Dml(NewTr(ps).Delete(((DeleteStatement)s).DeleteSpecification, out oc), ps, oc); return; }
            var dv = s as DeclareVariableStatement;
            if (dv != null) { foreach (var d in dv.Declarations) F.Vars[d.VariableName.Value] = new Var(T.Of(d.DataType, 1), DBNull.Value); return; }
            var sv = s as SetVariableStatement;
            if (sv != null) { Set(sv.Variable.Name, sv.Expression); return; }
            var ifs = s as IfStatement;
            if (ifs != null) { if (Cond(ifs.Predicate)) Stmt(ifs.ThenStatement); else if (ifs.ElseStatement != null) Stmt(ifs.ElseStatement); return; }
            if (s is BeginEndBlockStatement) { List(((BeginEndBlockStatement)s).StatementList.Statements); return; }
            if (s is DeclareCursorStatement || s is OpenCursorStatement || s is FetchCursorStatement || s is CloseCursorStatement || s is DeallocateCursorStatement)
            { CursorStmt(s); return; }
            if (s is ExecuteStatement) { ExecProc((ExecuteStatement)s); return; }
            var ct = s as CreateTableStatement;
            if (ct != null) { Exec(NewTr(ps).CreateTable(ct), null); S.Invalidate(Tr.PgName(ct.SchemaObjectName)); return; }
            var dt = s as DropTableStatement;
            if (dt != null)
            {
                foreach (var o in dt.Objects) { string pg = Tr.PgName(o); Exec("DROP TABLE " + Tr.Q(pg), null); S.Invalidate(pg); }
                return;
            }
            var vb = s as CreateViewStatement;
            if (vb != null)
            {
                string pg = Tr.PgName(vb.SchemaObjectName);
                var q = NewTr(ps).Query(vb.SelectStatement.QueryExpression, null);
                Exec("CREATE VIEW " + Tr.Q(pg) + " AS " + q.Build(null, false) + ";COMMENT ON VIEW " + Tr.Q(pg)
                    + " IS '" + vb.SchemaObjectName.BaseIdentifier.Value.Replace("'", "''") + "';" + string.Concat(q.Cols.Where(c => !string.IsNullOrEmpty(c.Name)).Select(c => Tr.Comment(pg, c, Tr.TSqlName(c.T)))), null);
                S.Invalidate(pg);
                return;
            }
            if (s is FunctionStatementBody || s is ProcedureStatementBody)
            {
                string def = F.Text.Substring(s.StartOffset, s.FragmentLength);
                var m = Session.BuildMod(Session.Parse(def).Batches[0].Statements[0], def);
                S.SaveMod(m, def);
                if (m.Kind == "FN") S.CreateFn(m);
                return;
            }
            // a transaction is PostgreSQL's own; a failed statement aborts it, as SET XACT_ABORT ON asks (the only SET option the code uses)
            if (s is BeginTransactionStatement || s is CommitTransactionStatement || s is RollbackTransactionStatement)
            { Exec(s is BeginTransactionStatement ? "BEGIN" : s is CommitTransactionStatement ? "COMMIT" : "ROLLBACK", null); return; }
            // XACT_ABORT OFF is accepted as well and changes nothing, so a failed statement still
            // aborts the PostgreSQL transaction; in SQL Server, with the option off, most errors
            // roll back only the failing statement.
            if (s is PredicateSetStatement && ((PredicateSetStatement)s).Options == SetOptions.XactAbort) return;
            // Any other statement, such as RETURN, WHILE or TRY...CATCH, throws here, though SQL
            // Server runs it.
            throw new NotSupportedException("T-SQL statement " + s.GetType().Name + " is not supported by the stand-in");
        }

        void CursorStmt(TSqlStatement s)
        {
            var dc = s as DeclareCursorStatement;
            if (dc != null) { F.Cursors[dc.Name.Value] = new Cursor { Sel = dc.CursorDefinition.Select.QueryExpression }; return; }
            string name = s is OpenCursorStatement ? ((OpenCursorStatement)s).Cursor.Name.Value : s is FetchCursorStatement ? ((FetchCursorStatement)s).Cursor.Name.Value
                : s is CloseCursorStatement ? ((CloseCursorStatement)s).Cursor.Name.Value : ((DeallocateCursorStatement)s).Cursor.Name.Value;
            Cursor c;
            if (!F.Cursors.TryGetValue(name, out c)) throw new TSqlException("A cursor with the name '" + name + "' does not exist.");
            // Opening a cursor that is already open reads its rows again, and closing a closed one
            // passes; SQL Server raises an error for both. All rows are read at OPEN, so later
            // table changes are not seen, as with a STATIC cursor.
            if (s is OpenCursorStatement)
            {
                var ps = new List<NpgsqlParameter>();
                c.Rows = Query(NewTr(ps).Query(c.Sel, null, true).Build(null, false), ps, null).Rows;
            }
            else if (s is CloseCursorStatement) c.Rows = null;
            else if (s is DeallocateCursorStatement) F.Cursors.Remove(name);
            else
            {
                // FETCH ABSOLUTE n ... INTO @v, ...
                var fs = (FetchCursorStatement)s;
                if (c.Rows == null) throw new TSqlException("The cursor is not open.");
                int n = Convert.ToInt32(Eval(tr => new[] { tr.E(fs.FetchType.RowOffset, new Scope(null)).To(T.Int, true) })[0]);
                if (n < 1 || n > c.Rows.Count) return;
                var row = c.Rows[n - 1];
                var vars = fs.IntoVariables.Select(v => Lookup(v.Name)).ToList();
                var ps = new List<NpgsqlParameter>();
                var sel = vars.Select((v, i) =>
                {
                    var t = T.Of(row[i], DbType.String);
                    ps.Add(new NpgsqlParameter("p" + i, t.Npg) { Value = t.Value(row[i]) });
                    return new X("@p" + i, t).To(v.T, true);
                }).ToList();
                var vals = Query("SELECT " + string.Join(", ", sel), ps, null).Rows[0];
                for (int i = 0; i < vars.Count; i++) vars[i].V = vals[i];
            }
        }

        // EXEC proc with arguments by position, or by name (the parameters of a CommandType.StoredProcedure command)
        void ExecProc(ExecuteStatement es)
        {
            var pr = (ExecutableProcedureReference)es.ExecuteSpecification.ExecutableEntity;
            string name = pr.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value.ToLowerInvariant();
            var m = S.Mod(name);
            if (m == null || m.Kind != "P") throw new TSqlException("Could not find stored procedure '" + name + "'.");
            var args = new ScalarExpression[m.PNames.Count];
            for (int i = 0; i < pr.Parameters.Count; i++)
            {
                var ep = pr.Parameters[i];
                args[ep.Variable != null ? m.PNames.FindIndex(n => n.Equals(ep.Variable.Name, StringComparison.OrdinalIgnoreCase)) : i] = ep.ParameterValue;
            }
            var vals = Eval(tr => m.PNames.Select((n, j) => tr.E(args[j], new Scope(null)).To(m.PTypes[j], true)).ToList());
            // The procedure gets a frame of its own and nothing is copied back from it, so an
            // OUTPUT argument keeps the caller's value, unlike SQL Server.
            var caller = F;
            F = new Frame { Text = m.Def };
            for (int j = 0; j < vals.Length; j++) F.Vars[m.PNames[j]] = new Var(m.PTypes[j], vals[j]);
            try { List(((ProcedureStatementBody)m.Body).StatementList.Statements); }
            finally { F = caller; }
        }
    }
}
