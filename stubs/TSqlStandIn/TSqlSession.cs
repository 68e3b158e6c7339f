// Stand-in for a SQL Server session: runs T-SQL batches on one PostgreSQL session. Variables, IF/WHILE,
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
            var cache = pg.StartsWith("#") ? temp : rels;
            lock (cache)
            {
                List<Col> cols;
                if (cache.TryGetValue(pg, out cols)) return cols;
                cols = new List<Col>();
                using (var c = Cmd("SELECT a.attname, col_description(a.attrelid, a.attnum), format_type(a.atttypid, a.atttypmod) FROM pg_attribute a " +
                    "WHERE a.attrelid = to_regclass(@a0) AND a.attnum > 0 AND NOT a.attisdropped ORDER BY a.attnum", Tr.Q(pg)))
                using (var r = c.ExecuteReader())
                    while (r.Read())
                    {
                        var cm = r.IsDBNull(1) ? new[] { r.GetString(0) } : r.GetString(1).Split('|');
                        cols.Add(new Col(cm[0], T.Of(r.GetString(2), cm.Length > 1 && cm[1] != "" ? cm[1] : null)));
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
            using (var c = Cmd("INSERT INTO tsql_modules VALUES (@a0, @a1, @a2) ON CONFLICT (name) DO UPDATE SET kind = excluded.kind, def = excluded.def", m.Name, m.Kind, def))
                c.ExecuteNonQuery();
            lock (mods) mods[m.Name] = m;
        }

        internal void DropMod(string name)
        {
            using (var c = Cmd("DELETE FROM tsql_modules WHERE name = @a0", name)) c.ExecuteNonQuery();
            lock (mods) mods.Remove(name);
        }

        internal static Mod BuildMod(TSqlStatement s, string def)
        {
            var m = new Mod { Def = def };
            var fb = s as FunctionStatementBody;
            var pb = s as ProcedureStatementBody;
            IList<ProcedureParameter> ps;
            if (fb != null)
            {
                m.Name = fb.Name.BaseIdentifier.Value.ToLowerInvariant(); ps = fb.Parameters;
                var sr = fb.ReturnType as ScalarFunctionReturnType;
                var tr = fb.ReturnType as SelectFunctionReturnType;
                if (sr != null) { m.Kind = "FN"; m.Ret = T.Of(sr.DataType, 1); }
                else if (tr != null) { m.Kind = "IF"; m.Select = tr.SelectStatement.QueryExpression; }
                else throw new NotSupportedException("multi-statement table-valued function " + m.Name + " is not supported by the stand-in");
            }
            else if (pb != null) { m.Name = pb.ProcedureReference.Name.BaseIdentifier.Value.ToLowerInvariant(); m.Kind = "P"; ps = pb.Parameters; }
            else throw new NotSupportedException(s.GetType().Name);
            m.Body = s;
            foreach (var p in ps) { m.PNames.Add(p.VariableName.Value); m.PTypes.Add(T.Of(p.DataType, 1)); m.Params.Add(p); }
            return m;
        }

        internal static TSqlScript Parse(string text)
        {
            IList<ParseError> errs;
            var script = (TSqlScript)new TSql150Parser(true).Parse(new StringReader(text), out errs);
            if (errs.Count > 0) throw new TSqlException(string.Join("; ", errs.Select(e => "Line " + e.Line + ": " + e.Message)));
            return script;
        }

        // (re)creates the PL/pgSQL function of a scalar T-SQL function, dropping an older one whose signature differs
        internal void CreateFn(Mod m)
        {
            string sig = Tr.Q(m.Name) + "(" + string.Join(",", m.PTypes.Select(t => t.Base)) + ")";
            var drop = new List<string>();
            using (var c = Cmd("SELECT p.oid::regprocedure::text, p.oid = coalesce(to_regprocedure(@a0), 0) AND p.prorettype = CAST(@a1 AS regtype) " +
                "FROM pg_proc p WHERE p.proname = @a2 AND p.pronamespace = 'public'::regnamespace", sig, m.Ret.Base, m.Name))
            using (var r = c.ExecuteReader())
                while (r.Read()) if (!r.GetBoolean(1)) drop.Add(r.GetString(0));
            foreach (var d in drop) using (var c = Cmd("DROP FUNCTION " + d)) c.ExecuteNonQuery();
            string sql = new Tr(this, null).PlFunction((FunctionStatementBody)m.Body, m);
            using (var c = Cmd(sql)) c.ExecuteNonQuery();
        }

        // ---------------- schema loading ----------------
        static readonly object loadLock = new object();
        static readonly HashSet<string> prepared = new HashSet<string>();

        const string Bootstrap = @"
CREATE TABLE IF NOT EXISTS tsql_modules (name text PRIMARY KEY, kind text NOT NULL, def text NOT NULL);
CREATE TABLE IF NOT EXISTS tsql_loaded (hash text, errors text);
CREATE OR REPLACE FUNCTION tsql_isnumeric(text) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN btrim($1) ~ '^[-+]?([0-9]+[.]?[0-9]*|[.][0-9]+)([eE][-+]?[0-9]+)?$' THEN 1 ELSE 0 END $$;
CREATE OR REPLACE FUNCTION tsql_i(text) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN btrim($1) = '' THEN 0 WHEN tsql_isnumeric($1) = 1 THEN CAST(btrim($1) AS numeric) END $$;
CREATE OR REPLACE FUNCTION tsql_dtstr(timestamp, integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT CASE $2
 WHEN 1 THEN to_char($1,'MM/DD/YY') WHEN 101 THEN to_char($1,'MM/DD/YYYY') WHEN 2 THEN to_char($1,'YY.MM.DD') WHEN 102 THEN to_char($1,'YYYY.MM.DD')
 WHEN 3 THEN to_char($1,'DD/MM/YY') WHEN 103 THEN to_char($1,'DD/MM/YYYY') WHEN 4 THEN to_char($1,'DD.MM.YY') WHEN 104 THEN to_char($1,'DD.MM.YYYY')
 WHEN 5 THEN to_char($1,'DD-MM-YY') WHEN 105 THEN to_char($1,'DD-MM-YYYY') WHEN 8 THEN to_char($1,'HH24:MI:SS') WHEN 108 THEN to_char($1,'HH24:MI:SS')
 WHEN 10 THEN to_char($1,'MM-DD-YY') WHEN 110 THEN to_char($1,'MM-DD-YYYY') WHEN 11 THEN to_char($1,'YY/MM/DD') WHEN 111 THEN to_char($1,'YYYY/MM/DD')
 WHEN 12 THEN to_char($1,'YYMMDD') WHEN 112 THEN to_char($1,'YYYYMMDD') WHEN 14 THEN to_char($1,'HH24:MI:SS:MS') WHEN 114 THEN to_char($1,'HH24:MI:SS:MS')
 WHEN 20 THEN to_char($1,'YYYY-MM-DD HH24:MI:SS') WHEN 120 THEN to_char($1,'YYYY-MM-DD HH24:MI:SS') WHEN 21 THEN to_char($1,'YYYY-MM-DD HH24:MI:SS.MS')
 WHEN 121 THEN to_char($1,'YYYY-MM-DD HH24:MI:SS.MS') WHEN 23 THEN to_char($1,'YYYY-MM-DD') WHEN 126 THEN to_char($1,'YYYY-MM-DD""T""HH24:MI:SS.MS')
 ELSE to_char($1,'Mon ') || lpad(to_char($1,'FMDD'),2) || to_char($1,' YYYY ') || lpad(to_char($1,'FMHH12'),2) || to_char($1,':MIAM') END $$;
CREATE OR REPLACE FUNCTION tsql_datediff(text, timestamp, timestamp) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT CASE $1
 WHEN 'year' THEN CAST(extract(year from $3) - extract(year from $2) AS integer)
 WHEN 'quarter' THEN CAST(extract(year from $3)*4 + extract(quarter from $3) - extract(year from $2)*4 - extract(quarter from $2) AS integer)
 WHEN 'month' THEN CAST(extract(year from $3)*12 + extract(month from $3) - extract(year from $2)*12 - extract(month from $2) AS integer)
 WHEN 'week' THEN (($3::date - CAST(extract(dow from $3) AS integer)) - ($2::date - CAST(extract(dow from $2) AS integer))) / 7
 WHEN 'hour' THEN CAST(extract(epoch from date_trunc('hour',$3) - date_trunc('hour',$2)) / 3600 AS integer)
 WHEN 'minute' THEN CAST(extract(epoch from date_trunc('minute',$3) - date_trunc('minute',$2)) / 60 AS integer)
 WHEN 'second' THEN CAST(extract(epoch from date_trunc('second',$3) - date_trunc('second',$2)) AS integer)
 WHEN 'millisecond' THEN CAST(extract(epoch from $3 - $2) * 1000 AS integer)
 ELSE $3::date - $2::date END $$;
CREATE OR REPLACE VIEW tsql_is_tables AS SELECT current_database()::text AS table_catalog, 'dbo'::text AS table_schema,
 coalesce(obj_description(c.oid, 'pg_class'), c.relname)::text AS table_name, (CASE c.relkind WHEN 'v' THEN 'VIEW' ELSE 'BASE TABLE' END)::text AS table_type
 FROM pg_class c WHERE c.relnamespace = 'public'::regnamespace AND c.relkind IN ('r','v') AND c.relname NOT LIKE 'tsql\_%';
CREATE OR REPLACE VIEW tsql_is_columns AS SELECT current_database()::text AS table_catalog, 'dbo'::text AS table_schema,
 coalesce(obj_description(c.oid, 'pg_class'), c.relname)::text AS table_name,
 coalesce(nullif(split_part(col_description(c.oid, a.attnum), '|', 1), ''), a.attname)::text AS column_name,
 CAST(row_number() OVER (PARTITION BY c.oid ORDER BY a.attnum) AS integer) AS ordinal_position, pg_get_expr(d.adbin, d.adrelid)::text AS column_default,
 (CASE WHEN a.attnotnull THEN 'NO' ELSE 'YES' END)::text AS is_nullable,
 coalesce(nullif(split_part(col_description(c.oid, a.attnum), '|', 2), ''), format_type(a.atttypid, a.atttypmod))::text AS data_type,
 (CASE WHEN a.atttypid IN (1042, 1043) AND a.atttypmod > 4 THEN a.atttypmod - 4 WHEN a.atttypid = 25 THEN -1 END)::integer AS character_maximum_length,
 (CASE WHEN a.atttypid = 1700 AND a.atttypmod > 4 THEN (a.atttypmod - 4) >> 16 END)::integer AS numeric_precision,
 (CASE WHEN a.atttypid = 1700 AND a.atttypmod > 4 THEN (a.atttypmod - 4) & 65535 END)::integer AS numeric_scale
 FROM pg_class c JOIN pg_attribute a ON a.attrelid = c.oid AND a.attnum > 0 AND NOT a.attisdropped
 LEFT JOIN pg_attrdef d ON d.adrelid = c.oid AND d.adnum = a.attnum
 WHERE c.relnamespace = 'public'::regnamespace AND c.relkind IN ('r','v') AND c.relname NOT LIKE 'tsql\_%';
DO $$ DECLARE r record; BEGIN FOR r IN SELECT c.relname, a.attname FROM pg_attribute a JOIN pg_class c ON c.oid = a.attrelid
 WHERE c.relname IN ('tsql_is_tables', 'tsql_is_columns') AND c.relnamespace = 'public'::regnamespace AND a.attnum > 0
 LOOP EXECUTE format('COMMENT ON COLUMN %I.%I IS %L', r.relname, r.attname, upper(r.attname)); END LOOP; END $$;";

        // on the first open of a database in this process: create the helpers; with a schema folder, load its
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
                    if (dir == null)
                    {
                        using (var c = s.Cmd("SELECT to_regclass('tsql_modules') IS NULL"))
                            if ((bool)c.ExecuteScalar()) using (var b = s.Cmd(Bootstrap)) b.ExecuteNonQuery();
                    }
                    else Load(s, dir);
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

    internal sealed class Cursor { public QueryExpression Sel; public List<object[]> Rows; public int Pos = -1; }

    internal sealed class Frame
    {
        public readonly Dictionary<string, Var> Vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Cursor> Cursors = new Dictionary<string, Cursor>(StringComparer.OrdinalIgnoreCase);
        public readonly List<string> Temps = new List<string>();
        public string Text; public object Ret = 0; public bool Proc;
    }

    // one command's execution: its result sets, rows affected and the variables of its frames
    internal sealed class Run
    {
        enum Flow { Next, Break, Continue, Return }
        readonly Session S;
        public readonly List<RS> Results = new List<RS>();
        public int Affected = -1;
        public List<string> Errors;   // set while loading the schema: a failing statement is reported and the batch goes on
        public string Where;
        Frame F = new Frame();
        int rowcount, fetchStatus = -1;
        string lastSql;
        public Run(Session s) { S = s; }

        public void Batch(string text, IEnumerable<DbParameter> ps)
        {
            if (ps != null)
                foreach (var p in ps)
                    F.Vars[Name(p.ParameterName)] = new Var(T.Of(p.Value, p.DbType), p.Direction == ParameterDirection.Output ? DBNull.Value : p.Value);
            F.Text = text;
            foreach (var b in Session.Parse(text).Batches)
                if (List(b.Statements) == Flow.Return) break;
            if (ps != null)
                foreach (var p in ps)
                {
                    Var v;
                    if (p.Direction != ParameterDirection.Input && F.Vars.TryGetValue(Name(p.ParameterName), out v)) p.Value = v.V ?? DBNull.Value;
                }
        }

        static string Name(string p) { return "@" + p.TrimStart('@'); }

        // a procedure called with CommandType.StoredProcedure: the command's parameters become arguments by name
        public void Proc(string name, IList<DbParameter> ps)
        {
            var m = S.Mod(name.Split('.').Last().Trim('[', ']').ToLowerInvariant());
            if (m == null || m.Kind != "P") throw new TSqlException("Could not find stored procedure '" + name + "'.");
            var ret = ps.FirstOrDefault(p => p.Direction == ParameterDirection.ReturnValue);
            var args = m.PNames.Where(n => ps.Any(p => p.Direction != ParameterDirection.ReturnValue && Name(p.ParameterName).Equals(n, StringComparison.OrdinalIgnoreCase)))
                .Select(n => n + " = " + n + (m.Params[m.PNames.IndexOf(n)].Modifier == ParameterModifier.Output ? " OUTPUT" : ""));
            var inParams = ps.Where(p => p.Direction != ParameterDirection.ReturnValue).ToList();
            if (ret != null) F.Vars["@__ret"] = new Var(T.Int, 0);
            Batch("EXEC " + (ret != null ? "@__ret = " : "") + "[" + m.Name + "] " + string.Join(", ", args), inParams);
            if (ret != null) ret.Value = F.Vars["@__ret"].V;
        }

        Flow List(IEnumerable<TSqlStatement> list)
        {
            foreach (var s in list)
            {
                Flow f;
                try { f = Stmt(s); }
                catch (Exception ex) when (!(ex is TSqlException) || Errors != null)
                {
                    string text = F.Text != null && s.StartOffset >= 0 && s.StartOffset + s.FragmentLength <= F.Text.Length ? F.Text.Substring(s.StartOffset, s.FragmentLength) : s.GetType().Name;
                    string msg = ex.Message + (ex is TSqlException ? "" : "\n  T-SQL: " + text + (lastSql != null ? "\n  SQL: " + lastSql : ""));
                    if (Errors == null) throw new TSqlException(msg, ex);
                    Errors.Add(Where + " (line " + s.StartLine + "): " + msg);
                    f = Flow.Next;
                }
                finally { lastSql = null; }
                if (f != Flow.Next) return f;
            }
            return Flow.Next;
        }

        Var Lookup(string name)
        {
            Var v;
            if (F.Vars.TryGetValue(name, out v)) return v;
            switch (name.ToUpperInvariant())
            {
                case "@@ROWCOUNT": return new Var(T.Int, rowcount);
                case "@@FETCH_STATUS": return new Var(T.Int, fetchStatus);
                case "@@ERROR": case "@@TRANCOUNT": return new Var(T.Int, 0);
            }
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
                    rowcount = rs.Rows.Count;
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
                return rowcount = Math.Max(0, c.ExecuteNonQuery());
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

        void Set(string name, ScalarExpression e, AssignmentKind k)
        {
            var v = Lookup(name);
            v.V = Eval(tr =>
            {
                X x = tr.E(e, new Scope(null));
                if (k != AssignmentKind.Equals) x = tr.Arith(k.ToString().Replace("Equals", ""), tr.VarRes(name), x);
                return new[] { x.To(v.T, true) };
            })[0];
        }

        void NewTemp(string pg) { S.Invalidate(pg); if (pg.StartsWith("#") && F.Proc) F.Temps.Add(pg); }

        Flow Stmt(TSqlStatement s)
        {
            var ps = new List<NpgsqlParameter>();
            List<Col> oc;
            var st = s as StatementWithCtesAndXmlNamespaces;
            if (st != null && st.WithCtesAndXmlNamespaces != null) throw new NotSupportedException("WITH (common table expressions) is not supported by the stand-in");
            var sel = s as SelectStatement;
            if (sel != null)
            {
                var qs = sel.QueryExpression as QuerySpecification;
                if (qs != null && qs.SelectElements.Any(e => e is SelectSetVariable))
                {
                    var q = NewTr(ps).Query(qs, null);
                    var vars = q.Cols.Select(c => Lookup(c.Name)).ToList();
                    var rs = Query(q.Build(vars.Select(v => v.T).ToList(), true), ps, null);
                    if (rs.Rows.Count > 0) for (int i = 0; i < vars.Count; i++) vars[i].V = rs.Rows.Last()[i];
                    return Flow.Next;
                }
                var qn = NewTr(ps).Query(sel.QueryExpression, null);
                if (sel.Into == null) { Results.Add(Query(qn.Build(null, false), ps, qn.Cols)); return Flow.Next; }
                string pg = Tr.PgName(sel.Into);
                Exec("CREATE " + (pg.StartsWith("#") ? "TEMP " : "") + "TABLE " + Tr.Q(pg) + " AS " + qn.Build(null, false), ps);
                int n = rowcount;
                Exec("COMMENT ON TABLE " + Tr.Q(pg) + " IS '" + sel.Into.BaseIdentifier.Value.Replace("'", "''") + "';"
                    + string.Concat(qn.Cols.Where(c => !string.IsNullOrEmpty(c.Name)).Select(c => Tr.Comment(pg, c, Tr.TSqlName(c.T)))), null);
                rowcount = n;
                NewTemp(pg);
                return Flow.Next;
            }
            if (s is InsertStatement) { Dml(NewTr(ps).Insert(((InsertStatement)s).InsertSpecification, out oc), ps, oc); return Flow.Next; }
            if (s is UpdateStatement) { Dml(NewTr(ps).Update(((UpdateStatement)s).UpdateSpecification, out oc), ps, oc); return Flow.Next; }
            if (s is DeleteStatement) { Dml(NewTr(ps).Delete(((DeleteStatement)s).DeleteSpecification, out oc), ps, oc); return Flow.Next; }
            var dv = s as DeclareVariableStatement;
            if (dv != null)
            {
                foreach (var d in dv.Declarations)
                {
                    F.Vars[d.VariableName.Value] = new Var(T.Of(d.DataType, 1), DBNull.Value);
                    if (d.Value != null) Set(d.VariableName.Value, d.Value, AssignmentKind.Equals);
                }
                return Flow.Next;
            }
            var sv = s as SetVariableStatement;
            if (sv != null && sv.Expression != null) { Set(sv.Variable.Name, sv.Expression, sv.AssignmentKind); return Flow.Next; }
            var ifs = s as IfStatement;
            if (ifs != null)
                return Cond(ifs.Predicate) ? Stmt(ifs.ThenStatement) : ifs.ElseStatement != null ? Stmt(ifs.ElseStatement) : Flow.Next;
            var ws = s as WhileStatement;
            if (ws != null)
            {
                while (Cond(ws.Predicate))
                {
                    var f = Stmt(ws.Statement);
                    if (f == Flow.Break) break;
                    if (f == Flow.Return) return f;
                }
                return Flow.Next;
            }
            if (s is BeginEndBlockStatement) return List(((BeginEndBlockStatement)s).StatementList.Statements);
            var rt = s as ReturnStatement;
            if (rt != null) { if (rt.Expression != null) F.Ret = Eval(tr => new[] { tr.E(rt.Expression, new Scope(null)).To(T.Int, true) })[0]; return Flow.Return; }
            if (s is BreakStatement) return Flow.Break;
            if (s is ContinueStatement) return Flow.Continue;
            if (s is DeclareCursorStatement || s is OpenCursorStatement || s is FetchCursorStatement || s is CloseCursorStatement || s is DeallocateCursorStatement)
                return CursorStmt(s);
            if (s is ExecuteStatement) { ExecProc((ExecuteStatement)s); return Flow.Next; }
            var ct = s as CreateTableStatement;
            if (ct != null) { Exec(NewTr(ps).CreateTable(ct), null); NewTemp(Tr.PgName(ct.SchemaObjectName)); return Flow.Next; }
            var dt = s as DropTableStatement;
            if (dt != null)
            {
                foreach (var o in dt.Objects) { string pg = Tr.PgName(o); Exec("DROP TABLE " + (dt.IsIfExists ? "IF EXISTS " : "") + Tr.Q(pg), null); S.Invalidate(pg); }
                return Flow.Next;
            }
            var vb = s as ViewStatementBody;
            if (vb != null)
            {
                string pg = Tr.PgName(vb.SchemaObjectName);
                var q = NewTr(ps).Query(vb.SelectStatement.QueryExpression, null);
                if (vb.Columns.Count > 0) q.Cols = q.Cols.Select((c, i) => new Col(vb.Columns[i].Value, c.T)).ToList();
                Exec((s is CreateViewStatement ? "" : "DROP VIEW IF EXISTS " + Tr.Q(pg) + ";") + "CREATE VIEW " + Tr.Q(pg) + " AS " + q.Build(null, false) + ";COMMENT ON VIEW " + Tr.Q(pg)
                    + " IS '" + vb.SchemaObjectName.BaseIdentifier.Value.Replace("'", "''") + "';" + string.Concat(q.Cols.Where(c => !string.IsNullOrEmpty(c.Name)).Select(c => Tr.Comment(pg, c, Tr.TSqlName(c.T)))), null);
                S.Invalidate(pg);
                return Flow.Next;
            }
            var dvw = s as DropViewStatement;
            if (dvw != null) { foreach (var o in dvw.Objects) { Exec("DROP VIEW IF EXISTS " + Tr.Q(Tr.PgName(o)), null); S.Invalidate(Tr.PgName(o)); } return Flow.Next; }
            if (s is FunctionStatementBody || s is ProcedureStatementBody)
            {
                string def = F.Text.Substring(s.StartOffset, s.FragmentLength);
                var m = Session.BuildMod(Session.Parse(def).Batches[0].Statements[0], def);
                S.SaveMod(m, def);
                if (m.Kind == "FN") S.CreateFn(m);
                return Flow.Next;
            }
            var dob = s as DropObjectsStatement;
            if (dob != null && (s is DropFunctionStatement || s is DropProcedureStatement))
            {
                foreach (var o in dob.Objects)
                {
                    string n = o.BaseIdentifier.Value.ToLowerInvariant();
                    var m = S.Mod(n);
                    if (m == null) { if (dob.IsIfExists) continue; throw new TSqlException("Cannot drop '" + n + "': it does not exist."); }
                    if (m.Kind == "FN") Exec("DROP FUNCTION IF EXISTS " + Tr.Q(n), null);
                    S.DropMod(n);
                }
                return Flow.Next;
            }
            var ci = s as CreateIndexStatement;
            if (ci != null)
            {
                string pg = Tr.PgName(ci.OnName);
                Exec("CREATE " + (ci.Unique ? "UNIQUE " : "") + "INDEX IF NOT EXISTS " + Tr.Q(pg + "_" + ci.Name.Value) + " ON " + Tr.Q(pg) + " ("
                    + string.Join(", ", ci.Columns.Select(c => Tr.Q(c.Column.MultiPartIdentifier.Identifiers.Last().Value))) + ")", null);
                return Flow.Next;
            }
            var at = s as AlterTableAddTableElementStatement;
            if (at != null)
            {
                string pg = Tr.PgName(at.SchemaObjectName);
                var comments = new List<string>();
                var tr = NewTr(ps);
                var parts = at.Definition.ColumnDefinitions.Select(cd => "ADD COLUMN " + tr.ColumnDef(cd, pg, comments)).ToList();
                parts.AddRange(at.Definition.TableConstraints.OfType<UniqueConstraintDefinition>().Select(u => "ADD " + Tr.KeyDef(u)));
                foreach (var dc in at.Definition.TableConstraints.OfType<DefaultConstraintDefinition>())
                {
                    var col = S.Rel(pg).First(c => c.Name.Equals(dc.Column.Value, StringComparison.OrdinalIgnoreCase));
                    parts.Add("ALTER COLUMN " + Tr.Q(col.Name) + " SET DEFAULT " + tr.E(dc.Expression, new Scope(null)).To(col.T, false));
                }
                if (parts.Count > 0) Exec("ALTER TABLE " + Tr.Q(pg) + " " + string.Join(", ", parts) + ";" + string.Concat(comments), null);
                S.Invalidate(pg);
                return Flow.Next;
            }
            if (s is TruncateTableStatement) { Exec("TRUNCATE TABLE " + Tr.Q(Tr.PgName(((TruncateTableStatement)s).TableName)), null); return Flow.Next; }
            if (s is BeginTransactionStatement) { Exec("BEGIN", null); return Flow.Next; }
            if (s is CommitTransactionStatement) { Exec("COMMIT", null); return Flow.Next; }
            if (s is RollbackTransactionStatement) { Exec("ROLLBACK", null); return Flow.Next; }
            var re = s as RaiseErrorStatement;
            if (re != null) throw new TSqlException(Convert.ToString(Eval(tr => new[] { tr.E(re.FirstParameter, new Scope(null)).S })[0]));
            if (s is PredicateSetStatement || s is SetCommandStatement || s is PrintStatement || s is UseStatement || s is SetRowCountStatement
                || s is SetTransactionIsolationLevelStatement || s is SetIdentityInsertStatement) return Flow.Next;
            throw new NotSupportedException("T-SQL statement " + s.GetType().Name + " is not supported by the stand-in");
        }

        Flow CursorStmt(TSqlStatement s)
        {
            var dc = s as DeclareCursorStatement;
            if (dc != null) { F.Cursors[dc.Name.Value] = new Cursor { Sel = dc.CursorDefinition.Select.QueryExpression }; return Flow.Next; }
            string name = s is OpenCursorStatement ? ((OpenCursorStatement)s).Cursor.Name.Value : s is FetchCursorStatement ? ((FetchCursorStatement)s).Cursor.Name.Value
                : s is CloseCursorStatement ? ((CloseCursorStatement)s).Cursor.Name.Value : ((DeallocateCursorStatement)s).Cursor.Name.Value;
            Cursor c;
            if (!F.Cursors.TryGetValue(name, out c)) throw new TSqlException("A cursor with the name '" + name + "' does not exist.");
            if (s is OpenCursorStatement)
            {
                var ps = new List<NpgsqlParameter>();
                c.Rows = Query(NewTr(ps).Query(c.Sel, null).Build(null, false), ps, null).Rows;
                c.Pos = -1;
            }
            else if (s is CloseCursorStatement) c.Rows = null;
            else if (s is DeallocateCursorStatement) F.Cursors.Remove(name);
            else
            {
                var fs = (FetchCursorStatement)s;
                if (c.Rows == null) throw new TSqlException("The cursor is not open.");
                var o = fs.FetchType != null ? fs.FetchType.Orientation : FetchOrientation.Next;
                int n = fs.FetchType != null && fs.FetchType.RowOffset != null ? Convert.ToInt32(Eval(tr => new[] { tr.E(fs.FetchType.RowOffset, new Scope(null)).To(T.Int, true) })[0]) : 0;
                int cnt = c.Rows.Count;
                switch (o)
                {
                    case FetchOrientation.First: c.Pos = 0; break;
                    case FetchOrientation.Last: c.Pos = cnt - 1; break;
                    case FetchOrientation.Prior: c.Pos = Math.Min(c.Pos, cnt) - 1; break;
                    case FetchOrientation.Absolute: c.Pos = n > 0 ? n - 1 : n < 0 ? cnt + n : -1; break;
                    case FetchOrientation.Relative: c.Pos += n; break;
                    default: c.Pos++; break;
                }
                if (c.Pos < 0 || c.Pos >= cnt) { fetchStatus = -1; c.Pos = c.Pos < 0 ? -1 : cnt; return Flow.Next; }
                fetchStatus = 0;
                var row = c.Rows[c.Pos];
                var vars = fs.IntoVariables.Select(v => Lookup(v.Name)).ToList();
                if (vars.Count == 0) return Flow.Next;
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
            return Flow.Next;
        }

        void ExecProc(ExecuteStatement es)
        {
            var pr = es.ExecuteSpecification.ExecutableEntity as ExecutableProcedureReference;
            if (pr == null || pr.ProcedureReference == null || pr.ProcedureReference.ProcedureReference == null)
                throw new NotSupportedException("EXEC of a string is not supported by the stand-in");
            string name = pr.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value.ToLowerInvariant();
            var m = S.Mod(name);
            if (m == null || m.Kind != "P") throw new TSqlException("Could not find stored procedure '" + name + "'.");
            var args = new ExecuteParameter[m.PNames.Count];
            for (int i = 0; i < pr.Parameters.Count; i++)
            {
                var ep = pr.Parameters[i];
                int j = ep.Variable != null ? m.PNames.FindIndex(n => n.Equals(ep.Variable.Name, StringComparison.OrdinalIgnoreCase)) : i;
                if (j < 0 || j >= args.Length) throw new TSqlException("Procedure " + name + " has no parameter " + (ep.Variable != null ? ep.Variable.Name : "#" + (i + 1)) + ".");
                args[j] = ep;
            }
            var vals = m.PNames.Count == 0 ? new object[0] : Eval(tr => m.PNames.Select((n, j) =>
            {
                var v = args[j] != null && !(args[j].ParameterValue is DefaultLiteral) ? args[j].ParameterValue : m.Params[j].Value;
                return v == null ? "CAST(NULL AS " + m.PTypes[j].Pg + ")" : tr.E(v, new Scope(null)).To(m.PTypes[j], true);
            }).ToList());
            var caller = F;
            F = new Frame { Proc = true, Text = m.Def };
            for (int j = 0; j < vals.Length; j++) F.Vars[m.PNames[j]] = new Var(m.PTypes[j], vals[j]);
            var callee = F;
            try { List(((ProcedureStatementBody)m.Body).StatementList.Statements); }
            finally
            {
                foreach (var t in F.Temps) { try { Exec("DROP TABLE IF EXISTS " + Tr.Q(t), null); } catch (NpgsqlException) { } S.Invalidate(t); }
                F = caller;
            }
            for (int j = 0; j < args.Length; j++)
            {
                var vr = args[j] != null ? args[j].ParameterValue as VariableReference : null;
                if (vr != null && args[j].IsOutput) { var v = Lookup(vr.Name); v.V = v.T.Value(callee.Vars[m.PNames[j]].V); }
            }
            if (es.ExecuteSpecification.Variable != null) Lookup(es.ExecuteSpecification.Variable.Name).V = callee.Ret;
        }
    }
}
