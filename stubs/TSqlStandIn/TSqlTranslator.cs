// Stand-in for SQL Server's query compiler: walks the ScriptDom AST of a T-SQL statement and writes one
// PostgreSQL statement with SQL Server's meaning (types from the catalog, implicit conversions, T-SQL functions).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace TSqlStandIn
{
    internal sealed class Col { public readonly string Name; public readonly T T; public int Key; public Col(string n, T t) { Name = n; T = t ?? T.Unk; } }   // Key: place in the primary key

    // a FROM source: its alias (lower case), the table it reads (named tables only) and its columns (null = unknown)
    internal sealed class Src
    {
        public readonly string Alias, Table; public readonly List<Col> Cols;
        public Src(string alias, string table, List<Col> cols) { Alias = alias; Table = table; Cols = cols; }
    }

    internal sealed class Scope { public readonly Scope Up; public readonly List<Src> Srcs = new List<Src>(); public Scope(Scope up) { Up = up; } }

    // a translated query whose output columns can still be converted (UNION, INSERT ... SELECT, assignments)
    internal abstract class QN
    {
        public List<Col> Cols;
        public abstract string Build(IList<T> want, bool exact);
    }

    internal sealed class QSpec : QN
    {
        public string Head, Tail; public List<string> Sqls;
        public override string Build(IList<T> want, bool exact)
        {
            var parts = new List<string>();
            for (int i = 0; i < Sqls.Count; i++)
            {
                var c = Cols[i];
                if (c.Name == null) { parts.Add(Sqls[i]); continue; }
                string s = want != null && i < want.Count ? new X(Sqls[i], c.T).To(want[i], exact) : Sqls[i];
                parts.Add(c.Name == "" ? s : s + " AS " + Tr.Q(c.Name));
            }
            return Head + string.Join(", ", parts) + Tail;
        }
    }

    internal sealed class QBin : QN
    {
        public QN A, B; public string Op, Tail;
        public override string Build(IList<T> want, bool exact)
        {
            var w = want ?? (A.Cols.Count == B.Cols.Count ? A.Cols.Select((c, i) => X.Higher(c.T, B.Cols[i].T)).ToList() : null);
            return "(" + A.Build(w, exact) + ") " + Op + " (" + B.Build(w, exact) + ")" + Tail;
        }
    }

    // a user module from tsql_modules: scalar function (FN), inline table function (IF) or procedure (P)
    internal sealed class Mod
    {
        public string Name, Kind; public List<string> PNames = new List<string>(); public List<T> PTypes = new List<T>();
        public T Ret; public QueryExpression Select; public TSqlFragment Body; public string Def;
    }

    internal sealed class Tr
    {
        readonly Session S;
        public Func<string, X> VarRes;
        bool output;   // inside an OUTPUT clause: inserted./deleted. name the target row
        bool agg;      // the query being translated calls an aggregate
        public Tr(Session s, Func<string, X> varRes) { S = s; VarRes = varRes; }

        public static string Q(string s) { return "\"" + s.ToLowerInvariant().Replace("\"", "\"\"") + "\""; }
        public static string PgName(SchemaObjectName n)
        {
            string b = n.BaseIdentifier.Value.ToLowerInvariant();
            return n.SchemaIdentifier != null && n.SchemaIdentifier.Value.Equals("information_schema", StringComparison.OrdinalIgnoreCase) ? "tsql_is_" + b : b;
        }
        static string Lit(string s) { return "'" + s.Replace("'", "''") + "'"; }
        static NotSupportedException NS(TSqlFragment f) { return new NotSupportedException("T-SQL construct " + f.GetType().Name + " is not supported by the stand-in"); }

        // ---------------- queries ----------------
        // scan: the rows are read in order (a result set, a cursor, an assignment); without ORDER BY, GROUP BY, aggregates or UNION they
        // come in the primary-key order of the first table, as SQL Server's scan of its clustered index gives them
        public QN Query(QueryExpression qe, Scope up, bool scan = false)
        {
            var qp = qe as QueryParenthesisExpression;
            if (qp != null) return Query(qp.QueryExpression, up, scan);
            var b = qe as BinaryQueryExpression;
            if (b != null)
            {
                var n = new QBin { A = Query(b.FirstQueryExpression, up), B = Query(b.SecondQueryExpression, up) };
                n.Op = b.BinaryQueryExpressionType.ToString().ToUpperInvariant() + (b.All ? " ALL" : "");
                n.Cols = n.A.Cols.Select((c, i) => new Col(c.Name, i < n.B.Cols.Count ? X.Higher(c.T, n.B.Cols[i].T) : c.T)).ToList();
                n.Tail = OrderBy(b.OrderByClause, n.Cols, null);
                return n;
            }
            var qs = qe as QuerySpecification;
            if (qs == null) throw NS(qe);
            var sc = new Scope(up);
            bool outerAgg = agg; agg = false;
            string from = qs.FromClause == null ? "" : " FROM " + string.Join(", ", qs.FromClause.TableReferences.Select(t => From(t, sc)));
            var q = new QSpec { Cols = new List<Col>(), Sqls = new List<string>() };
            foreach (var el in qs.SelectElements)
            {
                var star = el as SelectStarExpression;
                if (star != null)
                {
                    string ql = star.Qualifier == null ? null : star.Qualifier.Identifiers.Last().Value.ToLowerInvariant();
                    foreach (var s in sc.Srcs.Where(s => ql == null || s.Alias == ql))
                        if (s.Cols == null) { q.Sqls.Add(Q(s.Alias) + ".*"); q.Cols.Add(new Col(null, T.Unk)); }
                        else foreach (var c in s.Cols) { q.Sqls.Add(Q(s.Alias) + "." + Q(c.Name)); q.Cols.Add(c); }
                    continue;
                }
                var sv = el as SelectSetVariable;
                if (sv != null)
                {
                    X v = E(sv.Expression, sc);
                    q.Sqls.Add(v.S); q.Cols.Add(new Col(sv.Variable.Name, v.T));
                    continue;
                }
                var ss = (SelectScalarExpression)el;
                X x = E(ss.Expression, sc);
                var cr = ss.Expression as ColumnReferenceExpression;
                string name = ss.ColumnName != null ? ss.ColumnName.Value
                    : cr != null && cr.ColumnType == ColumnType.Regular ? cr.MultiPartIdentifier.Identifiers.Last().Value : "";
                q.Sqls.Add(x.S); q.Cols.Add(new Col(name, x.T));
            }
            q.Head = "SELECT ";
            string tail = from;
            if (qs.WhereClause != null) tail += " WHERE " + B(qs.WhereClause.SearchCondition, sc);
            if (qs.GroupByClause != null)
                tail += " GROUP BY " + string.Join(", ", qs.GroupByClause.GroupingSpecifications.Select(g => E(((ExpressionGroupingSpecification)g).Expression, sc).S));
            if (qs.HavingClause != null) tail += " HAVING " + B(qs.HavingClause.SearchCondition, sc);
            tail += OrderBy(qs.OrderByClause, q.Cols, sc, q);
            if (scan && qs.OrderByClause == null && qs.GroupByClause == null && qs.HavingClause == null && !agg && sc.Srcs.Count > 0 && sc.Srcs[0].Table != null)
                tail += string.Concat((sc.Srcs[0].Cols ?? new List<Col>()).Where(c => c.Key > 0).OrderBy(c => c.Key)
                    .Select((c, i) => (i == 0 ? " ORDER BY " : ", ") + Q(sc.Srcs[0].Alias) + "." + Q(c.Name) + (c.T.K == K.Str ? " COLLATE \"und-x-icu\"" : "")));
            agg = outerAgg;
            // TOP's PERCENT and WITH TIES options are not read. TOP (10) PERCENT returns 10 rows
            // here instead of 10 percent of the rows, and tied rows past the limit are dropped,
            // unlike SQL Server.
            if (qs.TopRowFilter != null) tail += " LIMIT " + E(qs.TopRowFilter.Expression, sc).S;
            q.Tail = tail;
            return q;
        }

        // ORDER BY: a select-list name becomes its position (or, outside a UNION, its expression so that
        // strings sort case-insensitively as in SQL Server's default collation); SQL Server sorts NULLs first
        string OrderBy(OrderByClause ob, List<Col> cols, Scope sc, QSpec q = null)
        {
            if (ob == null) return "";
            return " ORDER BY " + string.Join(", ", ob.OrderByElements.Select(o =>
            {
                int i = -1;
                var cr = o.Expression as ColumnReferenceExpression;
                if (cr != null && (cr.MultiPartIdentifier.Identifiers.Count == 1 || sc == null))
                    i = cols.FindIndex(c => c.Name != null && c.Name.Equals(cr.MultiPartIdentifier.Identifiers.Last().Value, StringComparison.OrdinalIgnoreCase));
                bool expr = i >= 0 && q != null && i < q.Sqls.Count && cols[i].Name != null;
                X x = i >= 0 ? new X(expr ? q.Sqls[i] : (i + 1).ToString(), expr ? cols[i].T : T.Unk)
                    : E(o.Expression, sc ?? new Scope(null));
                return x.S + (x.T.K == K.Str && q != null ? " COLLATE \"und-x-icu\"" : "") + (o.SortOrder == SortOrder.Descending ? " DESC NULLS LAST" : " NULLS FIRST");
            }));
        }

        public string From(TableReference tr, Scope sc)
        {
            var n = tr as NamedTableReference;
            if (n != null)
            {
                string pg = PgName(n.SchemaObject), alias = (n.Alias != null ? n.Alias.Value : n.SchemaObject.BaseIdentifier.Value).ToLowerInvariant();
                sc.Srcs.Add(new Src(alias, pg, S.Rel(pg)));
                return Q(pg) + (alias != pg ? " AS " + Q(alias) : "");
            }
            var d = tr as QueryDerivedTable;
            if (d != null)
            {
                var q = Query(d.QueryExpression, sc.Up);
                string alias = d.Alias.Value.ToLowerInvariant();
                var cols = d.Columns.Count > 0 ? d.Columns.Select((c, i) => new Col(c.Value, q.Cols[i].T)).ToList() : q.Cols;
                sc.Srcs.Add(new Src(alias, null, cols));
                return "(" + q.Build(null, false) + ") AS " + Q(alias) + (d.Columns.Count > 0 ? "(" + string.Join(", ", cols.Select(c => Q(c.Name))) + ")" : "");
            }
            var f = tr as SchemaObjectFunctionTableReference;
            if (f != null) return Tvf(f, sc);
            var j = tr as QualifiedJoin;
            if (j != null)
                return From(j.FirstTableReference, sc) + (j.QualifiedJoinType == QualifiedJoinType.Inner ? " JOIN " : " LEFT JOIN ") + From(j.SecondTableReference, sc)
                    + " ON " + B(j.SearchCondition, sc);
            // ScriptDom also parses CROSS APPLY and OUTER APPLY as UnqualifiedJoin, and both
            // become CROSS JOIN here. OUTER APPLY then loses left rows without a match, which SQL
            // Server keeps with NULLs.
            var u = (UnqualifiedJoin)tr;
            return From(u.FirstTableReference, sc) + " CROSS JOIN " + From(u.SecondTableReference, sc);
        }

        // an inline table-valued function is inlined as a derived table with its arguments substituted
        string Tvf(SchemaObjectFunctionTableReference f, Scope sc)
        {
            string name = f.SchemaObject.BaseIdentifier.Value.ToLowerInvariant();
            var m = S.Mod(name);
            // Only inline table functions (IF) are accepted. SQL Server's multi-statement
            // table-valued functions throw here.
            if (m == null || m.Kind != "IF") throw new NotSupportedException("table-valued function " + name + " is not defined");
            var map = new Dictionary<string, X>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < m.PNames.Count; i++)
                map[m.PNames[i]] = new X("(" + E(f.Parameters[i], sc.Up ?? new Scope(null)).To(m.PTypes[i], true) + ")", m.PTypes[i]);
            var save = VarRes;
            VarRes = v => { X x; if (map.TryGetValue(v, out x)) return x; throw new InvalidOperationException("Must declare the scalar variable \"" + v + "\"."); };
            QN q;
            try { q = Query(m.Select, null); } finally { VarRes = save; }
            string alias = (f.Alias != null ? f.Alias.Value : name).ToLowerInvariant();
            sc.Srcs.Add(new Src(alias, null, q.Cols));
            return "(" + q.Build(null, false) + ") AS " + Q(alias);
        }

        T Resolve(Scope sc, string q, string col)
        {
            for (var s = sc; s != null; s = s.Up)
                foreach (var src in s.Srcs)
                    if (q == null || src.Alias == q)
                    {
                        if (src.Cols == null) { if (q != null) return T.Unk; continue; }
                        var c = src.Cols.FirstOrDefault(x => x.Name != null && x.Name.Equals(col, StringComparison.OrdinalIgnoreCase));
                        if (c != null) return c.T;
                        if (q != null) return T.Unk;
                    }
            return T.Unk;
        }

        // ---------------- scalar expressions ----------------
        public X E(ScalarExpression e, Scope sc)
        {
            var cr = e as ColumnReferenceExpression;
            if (cr != null)
            {
                if (cr.ColumnType == ColumnType.Wildcard) return new X("*", T.Unk);
                var ids = cr.MultiPartIdentifier.Identifiers;
                string col = ids[ids.Count - 1].Value, q = ids.Count > 1 ? ids[ids.Count - 2].Value.ToLowerInvariant() : null;
                // In OUTPUT, both inserted.x and deleted.x name the row that RETURNING gives,
                // which for UPDATE is the new row. SQL Server's deleted.x gives the value from
                // before the update.
                if (output && (q == "inserted" || q == "deleted")) q = null;
                return new X((q != null ? Q(q) + "." : "") + Q(col), Resolve(sc, q, col));
            }
            if (e is VariableReference) return VarRes(((VariableReference)e).Name);
            var il = e as IntegerLiteral;
            if (il != null) { long n; return new X(il.Value, long.TryParse(il.Value, out n) && n <= int.MaxValue ? T.Int : T.Num); }
            if (e is NumericLiteral) return new X(((NumericLiteral)e).Value, X.OfLiteral(((NumericLiteral)e).Value));
            if (e is StringLiteral) return new X(Lit(((StringLiteral)e).Value), T.Text, true);
            if (e is NullLiteral) return new X("NULL", T.Unk);
            var pe = e as ParenthesisExpression;
            if (pe != null) { var x = E(pe.Expression, sc); return x.Lit ? x : new X("(" + x.S + ")", x.T); }
            var ue = e as UnaryExpression;
            // Every unary operator becomes negation. ScriptDom also parses +x and ~x as
            // UnaryExpression, which SQL Server evaluates as x and as bitwise NOT.
            if (ue != null) { var x = E(ue.Expression, sc); return new X("(-" + x.S + ")", x.T); }
            var be = e as BinaryExpression;
            if (be != null) return Arith(be.BinaryExpressionType.ToString(), E(be.FirstExpression, sc), E(be.SecondExpression, sc));
            if (e is FunctionCall) return Fn((FunctionCall)e, sc);
            var lf = e as LeftFunctionCall;
            if (lf != null) return new X("left(" + E(lf.Parameters[0], sc).To(T.Text, false) + ", " + E(lf.Parameters[1], sc).To(T.Int, false) + ")", T.Text);
            var rf = e as RightFunctionCall;
            if (rf != null) return new X("right(" + E(rf.Parameters[0], sc).To(T.Text, false) + ", " + E(rf.Parameters[1], sc).To(T.Int, false) + ")", T.Text);
            var cc = e as CastCall;
            if (cc != null) return E(cc.Parameter, sc).As(T.Of(cc.DataType, 30), true);
            var cv = e as ConvertCall;
            if (cv != null) return Convert(E(cv.Parameter, sc), T.Of(cv.DataType, 30), cv.Style == null ? null : E(cv.Style, sc));
            var sce = e as SearchedCaseExpression;
            if (sce != null) return Case(sce.WhenClauses.Select(w => Tuple.Create(B(w.WhenExpression, sc), E(w.ThenExpression, sc))).ToList(), sce.ElseExpression == null ? null : E(sce.ElseExpression, sc));
            var sic = e as SimpleCaseExpression;
            if (sic != null)
            {
                var input = E(sic.InputExpression, sc);
                return Case(sic.WhenClauses.Select(w => Tuple.Create(Cmp(input, "=", E(w.WhenExpression, sc)), E(w.ThenExpression, sc))).ToList(), sic.ElseExpression == null ? null : E(sic.ElseExpression, sc));
            }
            var co = e as CoalesceExpression;
            if (co != null) return Coalesce(co.Expressions.Select(x => E(x, sc)).ToList());
            var sq = e as ScalarSubquery;
            if (sq != null) { var q = Query(sq.QueryExpression, sc); return new X("(" + q.Build(null, false) + ")", q.Cols[0].T); }
            throw NS(e);
        }

        static bool IsNum(X x) { return x.T.K >= K.Int && x.T.K <= K.Flt; }

        // T-SQL + - * / with SQL Server's operand conversions (string + string concatenates, NULL-propagating)
        public X Arith(string op, X a, X b)
        {
            bool sa = a.T.K == K.Str, sb = b.T.K == K.Str;
            if (op == "Add" && (sa || a.T.K == K.Unk) && (sb || b.T.K == K.Unk) && (sa || sb)) return new X("(" + a.Txt + " || " + b.Txt + ")", T.Text);
            if (op == "Add" && a.T.K == K.Date && (IsNum(b) || b.T.K == K.Unk)) return new X("(" + a.S + " + (" + b.S + ") * interval '1 day')", a.T);
            if (a.T.K == K.Bool) a = a.As(T.Int, false);
            if (b.T.K == K.Bool) b = b.As(T.Int, false);
            // For -, * and /, two strings are cast to numeric, so '5' - '3' gives 2 here. SQL
            // Server rejects two varchar operands for these operators.
            if (sa && sb) { a = a.As(T.Num, false); b = b.As(T.Num, false); }
            else if (sa && IsNum(b)) a = a.As(b.T, false);
            else if (sb && IsNum(a)) b = b.As(a.T, false);
            // Any operator other than Add, Subtract and Multiply is written as /. Modulo (%) and
            // the bitwise operators therefore divide here, where SQL Server gives the remainder or
            // the bitwise result.
            string o = op == "Add" ? "+" : op == "Subtract" ? "-" : op == "Multiply" ? "*" : "/";
            T t = X.Higher(a.T, b.T);
            if (t.K == K.Num) t = T.Num;
            return new X("(" + a.S + " " + o + " " + b.S + ")", t);
        }

        X Convert(X x, T to, X style)
        {
            if (style != null && to.K == K.Str && x.T.K == K.Date)
            {
                string s = "tsql_dtstr(" + x.S + ", " + style.S + ")";
                return new X(to.Pg == "text" ? s : "CAST(" + s + " AS " + to.Pg + ")", to);
            }
            // The style is used only for date-to-string conversion and is dropped for every other
            // pair. SQL Server also applies styles when it parses a string into a date or formats
            // float and money values.
            return x.As(to, true);
        }

        X Case(List<Tuple<string, X>> whens, X els)
        {
            T t = whens.Select(w => w.Item2.T).Aggregate(els != null ? els.T : T.Unk, X.Higher);
            return new X("CASE" + string.Concat(whens.Select(w => " WHEN " + w.Item1 + " THEN " + w.Item2.To(t, false)))
                + (els != null ? " ELSE " + els.To(t, false) : "") + " END", t);
        }

        X Coalesce(List<X> xs)
        {
            T t = xs.Select(x => x.T).Aggregate(T.Unk, X.Higher);
            return new X("coalesce(" + string.Join(", ", xs.Select(x => x.To(t, false))) + ")", t);
        }

        static string Part(ScalarExpression e)
        {
            string v = e is IdentifierLiteral ? ((IdentifierLiteral)e).Value : ((ColumnReferenceExpression)e).MultiPartIdentifier.Identifiers[0].Value;
            // Only month, day, minute and ss are recognised. SQL Server's DATEADD also takes year,
            // hour, second and the other dateparts and abbreviations, such as yy, mm, dd and hh,
            // which throw NotSupportedException here.
            switch (v.ToLowerInvariant())
            {
                case "month": return "month";
                case "day": return "day";
                case "minute": return "minute";
                case "ss": return "second";
            }
            throw new NotSupportedException("date part " + v);
        }

        X Fn(FunctionCall f, Scope sc)
        {
            string name = f.FunctionName.Value.ToLowerInvariant();
            var ps = f.Parameters;
            Func<int, X> P = i => E(ps[i], sc);
            // Built-ins not in the switch below, such as AVG and COUNT_BIG, fall through to the
            // user-function lookup. Unless a user function has that name, they throw "function ...
            // is not defined", while SQL Server provides them.
            if (name == "count" || name == "sum" || name == "max" || name == "min") agg = true;
            if (f.CallTarget == null)
                switch (name)
                {
                    case "isnull": { X a = P(0), b = P(1); T t = a.T.K == K.Unk ? b.T : a.T; return new X("coalesce(" + a.S + ", " + b.To(t, true) + ")", t); }
                    // LOCALTIMESTAMP(3) keeps whole milliseconds. SQL Server's GETDATE returns
                    // datetime rounded to .000, .003 or .007 seconds, so the last digit can
                    // differ.
                    case "getdate": return new X("LOCALTIMESTAMP(3)", T.Date);
                    case "dateadd":
                        {
                            string part = Part(ps[0]); X n = P(1).As(T.Int, false), d = P(2);
                            if (d.T.K != K.Date) d = d.As(T.Date, false);
                            return new X("(" + d.S + " + (" + n.S + ") * interval '1 " + part + "')", d.T);
                        }
                    case "substring": return new X("substring(" + P(0).To(T.Text, false) + ", " + P(1).To(T.Int, false) + ", " + P(2).To(T.Int, false) + ")", T.Text);
                    case "rtrim": return new X("rtrim(" + P(0).To(T.Text, false) + ")", T.Text);
                    case "floor": { X a = P(0); return new X("floor(" + a.S + ")", a.T); }
                    case "round":
                        {
                            X a = P(0);
                            string r = "round(" + (a.T.K == K.Num ? a.S : "CAST(" + a.S + " AS numeric)") + ", " + P(1).To(T.Int, false) + ")";
                            return new X(a.T.K == K.Num && a.T.Pg == "numeric" ? r : "CAST(" + r + " AS " + a.T.Pg + ")", a.T);
                        }
                    case "count":
                        {
                            string arg = ps[0] is ColumnReferenceExpression && ((ColumnReferenceExpression)ps[0]).ColumnType == ColumnType.Wildcard ? "*" : P(0).S;
                            return new X("CAST(count(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + arg + ") AS integer)", T.Int);
                        }
                    case "sum":
                        {
                            X a = P(0);
                            if (a.T.K == K.Str) a = a.As(T.Num, false); else if (a.T.K == K.Bool) a = a.As(T.Int, false);
                            string r = "sum(" + a.S + ")";
                            if (a.T.K == K.Int) return new X("CAST(" + r + " AS " + (a.T.Pg == "bigint" ? "bigint" : "integer") + ")", a.T.Pg == "bigint" ? T.BigInt : T.Int);
                            return new X(r, a.T.K == K.Num ? T.Num : a.T);
                        }
                    case "max": case "min":
                        {
                            X a = P(0);
                            // MAX and MIN on a bit value become bool_or and bool_and here. SQL
                            // Server rejects bit as an operand of MAX and MIN.
                            if (a.T.K == K.Bool) return new X((name == "max" ? "bool_or(" : "bool_and(") + a.S + ")", T.Bool);
                            return new X(name + "(" + a.S + ")", a.T);
                        }
                    case "isnumeric": return new X("tsql_isnumeric(" + P(0).To(T.Text, false) + ")", T.Int);
                }
            var m = S.Mod(name);
            if (m == null || m.Kind != "FN") throw new NotSupportedException("function " + name + " is not defined");
            var args = ps.Select((p, i) => E(p, sc).To(m.PTypes[i], true));
            return new X(Q(name) + "(" + string.Join(", ", args) + ")", m.Ret);
        }

        // ---------------- search conditions ----------------
        // strings are equal as in SQL Server's default collation: case-insensitive, trailing spaces ignored
        string Cmp(X a, string op, X b)
        {
            // Only = and <> ignore case and trailing spaces. <, >, <=, >= and BETWEEN compare
            // strings with PostgreSQL's default rules here, while SQL Server's case-insensitive
            // default collation also orders strings without regard to case.
            if ((op == "=" || op == "<>") && a.T.K == K.Str && b.T.K == K.Str) return "(" + Ci(a) + " " + op + " " + Ci(b) + ")";
            X.Coerce(ref a, ref b);
            return "(" + a.S + " " + op + " " + b.S + ")";
        }
        static string Ci(X x) { return x.Lit ? Lit(x.S.Substring(1, x.S.Length - 2).Replace("''", "'").ToLowerInvariant().TrimEnd(' ')) : "rtrim(lower(" + x.S + "))"; }

        static string Op(BooleanComparisonType t)
        {
            switch (t)
            {
                case BooleanComparisonType.Equals: return "=";
                case BooleanComparisonType.GreaterThan: return ">";
                case BooleanComparisonType.LessThan: return "<";
                case BooleanComparisonType.GreaterThanOrEqualTo: return ">=";
                case BooleanComparisonType.LessThanOrEqualTo: return "<=";
                case BooleanComparisonType.NotEqualToBrackets: case BooleanComparisonType.NotEqualToExclamation: return "<>";
            }
            // The !< and !> comparisons throw here, while SQL Server accepts them as >= and <=.
            throw new NotSupportedException("comparison " + t);
        }

        public string B(BooleanExpression b, Scope sc)
        {
            var c = b as BooleanComparisonExpression;
            if (c != null) return Cmp(E(c.FirstExpression, sc), Op(c.ComparisonType), E(c.SecondExpression, sc));
            var bb = b as BooleanBinaryExpression;
            if (bb != null) return "(" + B(bb.FirstExpression, sc) + (bb.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + B(bb.SecondExpression, sc) + ")";
            if (b is BooleanNotExpression) return "(NOT " + B(((BooleanNotExpression)b).Expression, sc) + ")";
            if (b is BooleanParenthesisExpression) return "(" + B(((BooleanParenthesisExpression)b).Expression, sc) + ")";
            var isn = b as BooleanIsNullExpression;
            if (isn != null) return "(" + E(isn.Expression, sc).S + (isn.IsNot ? " IS NOT NULL)" : " IS NULL)");
            var bt = b as BooleanTernaryExpression;
            if (bt != null) { X a = E(bt.FirstExpression, sc); return "(" + Cmp(a, ">=", E(bt.SecondExpression, sc)) + " AND " + Cmp(a, "<=", E(bt.ThirdExpression, sc)) + ")"; }
            var ip = b as InPredicate;
            if (ip != null)
            {
                X a = E(ip.Expression, sc);
                string not = ip.NotDefined ? " NOT" : "";
                if (ip.Subquery != null)
                {
                    var q = Query(ip.Subquery.QueryExpression, sc);
                    T ct = q.Cols[0].T; List<T> want = null;
                    if (a.T.K != K.Unk && ct.K != K.Unk && a.T.K != ct.K && !(IsNum(a) && ct.K >= K.Int && ct.K <= K.Flt))
                    { if (a.T.K > ct.K) want = new List<T> { a.T }; else a = a.As(ct, false); }
                    return "(" + a.S + not + " IN (" + q.Build(want, false) + "))";
                }
                var pairs = ip.Values.Select(v =>
                {
                    X x = a, y = E(v, sc);
                    if (x.T.K == K.Str && y.T.K == K.Str) return Tuple.Create(new X(Ci(x), T.Text), new X(Ci(y), T.Text));
                    X.Coerce(ref x, ref y);
                    return Tuple.Create(x, y);
                }).ToList();
                if (pairs.All(p => p.Item1.S == pairs[0].Item1.S))
                    return "(" + pairs[0].Item1.S + not + " IN (" + string.Join(", ", pairs.Select(p => p.Item2.S)) + "))";
                return "(" + not + " (" + string.Join(" OR ", pairs.Select(p => p.Item1.S + " = " + p.Item2.S)) + "))";
            }
            var lp = b as LikePredicate;
            if (lp != null)
            {
                X a = E(lp.FirstExpression, sc), p = E(lp.SecondExpression, sc);
                // ILIKE with ESCAPE '' matches without regard to case, as the default collation
                // does. PostgreSQL has no [ ] character classes, though, so a SQL Server pattern
                // such as '[0-9]%' looks for a literal bracket here.
                return "(" + (a.T.K == K.Str ? a.S : a.To(T.Text, false)) + " ILIKE " + (p.T.K == K.Str ? p.S : p.To(T.Text, false)) + " ESCAPE '')";
            }
            var ex = b as ExistsPredicate;
            if (ex != null) return "(EXISTS (" + Query(ex.Subquery.QueryExpression, sc).Build(null, false) + "))";
            throw NS(b);
        }

        // ---------------- data modification ----------------
        List<Col> TargetCols(string pg) { return S.Rel(pg) ?? new List<Col>(); }
        static Col Find(List<Col> cols, string name) { return cols.FirstOrDefault(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? new Col(name, T.Unk); }

        string Returning(OutputClause oc, Scope sc, out List<Col> outCols)
        {
            outCols = null;
            if (oc == null) return "";
            output = true;
            try
            {
                var q = new QSpec { Head = "", Tail = "", Cols = new List<Col>(), Sqls = new List<string>() };
                foreach (var el in oc.SelectColumns)
                {
                    var ss = (SelectScalarExpression)el;
                    X x = E(ss.Expression, sc);
                    var cr = ss.Expression as ColumnReferenceExpression;
                    q.Sqls.Add(x.S); q.Cols.Add(new Col(ss.ColumnName != null ? ss.ColumnName.Value : cr != null ? cr.MultiPartIdentifier.Identifiers.Last().Value : "", x.T));
                }
                outCols = q.Cols;
                return " RETURNING " + q.Build(null, false);
            }
            finally { output = false; }
        }

        public string Insert(InsertSpecification ins, out List<Col> outCols)
        {
            string pg = PgName(((NamedTableReference)ins.Target).SchemaObject);
            var tcols = TargetCols(pg);
            var cols = ins.Columns.Count > 0 ? ins.Columns.Select(c => Find(tcols, c.MultiPartIdentifier.Identifiers.Last().Value)).ToList() : tcols;
            var vs = ins.InsertSource as ValuesInsertSource;
            string src = vs != null ? " VALUES " + string.Join(", ", vs.RowValues.Select(r =>
                    "(" + string.Join(", ", r.ColumnValues.Select((v, i) => E(v, new Scope(null)).To(i < cols.Count ? cols[i].T : T.Unk, false))) + ")"))
                : " " + Query(((SelectInsertSource)ins.InsertSource).Select, null).Build(cols.Select(c => c.T).ToList(), false);
            var sc = new Scope(null); sc.Srcs.Add(new Src(pg, pg, tcols));
            return "INSERT INTO " + Q(pg) + (cols.Count > 0 ? " (" + string.Join(", ", cols.Select(c => Q(c.Name))) + ")" : "") + src + Returning(ins.OutputClause, sc, out outCols);
        }

        // UPDATE/DELETE with FROM: the target row is matched to its FROM row by ctid
        string DmlFrom(TableReference target, FromClause fc, Scope sc, out string pg, out string ctid)
        {
            var tgt = (NamedTableReference)target;
            ctid = null; pg = PgName(tgt.SchemaObject);
            if (fc == null) { sc.Srcs.Add(new Src(tgt.Alias != null ? tgt.Alias.Value.ToLowerInvariant() : pg, pg, TargetCols(pg))); return ""; }
            string from = string.Join(", ", fc.TableReferences.Select(t => From(t, sc)));
            string tn = tgt.SchemaObject.BaseIdentifier.Value.ToLowerInvariant();
            var src = sc.Srcs.FirstOrDefault(s => s.Alias == tn && s.Table != null);
            if (src != null) { pg = src.Table; ctid = "\"__t\".ctid = " + Q(src.Alias) + ".ctid"; }
            else sc.Srcs.Add(new Src(pg, pg, TargetCols(pg)));
            return from;
        }

        public string Update(UpdateSpecification u, out List<Col> outCols)
        {
            var sc = new Scope(null);
            string pg, ctid, from = DmlFrom(u.Target, u.FromClause, sc, out pg, out ctid);
            var tcols = TargetCols(pg);
            var sets = u.SetClauses.Select(s =>
            {
                var a = (AssignmentSetClause)s;
                X v = E(a.NewValue, sc);
                var col = Find(tcols, a.Column.MultiPartIdentifier.Identifiers.Last().Value);
                return Q(col.Name) + " = " + v.To(col.T, false);
            }).ToList();
            string where = u.WhereClause != null ? B(u.WhereClause.SearchCondition, sc) : null;
            if (ctid != null) where = ctid + (where != null ? " AND " + where : "");
            return "UPDATE " + Q(pg) + (ctid != null ? " AS \"__t\"" : "") + " SET " + string.Join(", ", sets) + (from != "" ? " FROM " + from : "")
                + (where != null ? " WHERE " + where : "") + Returning(u.OutputClause, sc, out outCols);
        }

        public string Delete(DeleteSpecification d, out List<Col> outCols)
        {
            var sc = new Scope(null);
            string pg, ctid, from = DmlFrom(d.Target, d.FromClause, sc, out pg, out ctid);
            string where = d.WhereClause != null ? B(d.WhereClause.SearchCondition, sc) : null;
            if (ctid != null) where = ctid + (where != null ? " AND " + where : "");
            return "DELETE FROM " + Q(pg) + (ctid != null ? " AS \"__t\"" : "") + (from != "" ? " USING " + from : "")
                + (where != null ? " WHERE " + where : "") + Returning(d.OutputClause, sc, out outCols);
        }

        // ---------------- DDL ----------------
        public static string Comment(string rel, Col c, string tsql)
        {
            return "COMMENT ON COLUMN " + Q(rel) + "." + Q(c.Name) + " IS " + Lit(c.Name + "|" + tsql) + ";";
        }
        public static string TSqlName(T t)
        {
            if (t.TSql != null) return t.TSql;
            switch (t.K)
            {
                case K.Str: return t.Fixed ? "char" : "varchar";
                case K.Int: return t.Pg == "bigint" ? "bigint" : t.Pg == "smallint" ? "smallint" : "int";
                case K.Num: return "numeric";
                case K.Flt: return "float";
                case K.Date: return "datetime";
                case K.Bool: return "bit";
                case K.Bin: return "varbinary";
            }
            return "sql_variant";
        }

        public string ColumnDef(ColumnDefinition cd, string rel, List<string> comments)
        {
            T t = T.Of(cd.DataType, 1);
            string s = Q(cd.ColumnIdentifier.Value) + " " + t.Pg;
            // IDENTITY, CHECK and FOREIGN KEY on a column are not read. Such columns get no
            // generated values and no checks here, while SQL Server enforces them.
            foreach (var c in cd.Constraints)
            {
                var nc = c as NullableConstraintDefinition;
                if (nc != null) s += nc.Nullable ? " NULL" : " NOT NULL";
                var uc = c as UniqueConstraintDefinition;
                if (uc != null) s += uc.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE";
            }
            if (cd.DefaultConstraint != null) s += " DEFAULT " + E(cd.DefaultConstraint.Expression, new Scope(null)).To(t, false);
            comments.Add(Comment(rel, new Col(cd.ColumnIdentifier.Value, t), t.TSql));
            return s;
        }

        public static string KeyDef(UniqueConstraintDefinition u)
        {
            return (u.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", u.Columns.Select(c => Q(c.Column.MultiPartIdentifier.Identifiers.Last().Value))) + ")";
        }

        public string CreateTable(CreateTableStatement ct)
        {
            string pg = PgName(ct.SchemaObjectName);
            var comments = new List<string>();
            var defs = ct.Definition.ColumnDefinitions.Select(cd => ColumnDef(cd, pg, comments)).ToList();
            // Only PRIMARY KEY and UNIQUE table constraints are kept. The table-level CHECK and
            // FOREIGN KEY constraints that SQL Server would enforce are left out.
            defs.AddRange(ct.Definition.TableConstraints.OfType<UniqueConstraintDefinition>().Select(KeyDef));
            return "CREATE " + (pg.StartsWith("#") ? "TEMP " : "") + "TABLE " + Q(pg) + " (" + string.Join(", ", defs) + ");"
                + "COMMENT ON TABLE " + Q(pg) + " IS " + Lit(ct.SchemaObjectName.BaseIdentifier.Value) + ";" + string.Concat(comments);
        }

        // ---------------- scalar functions as PL/pgSQL ----------------
        public static string PlVar(string v) { return "\"" + v.ToLowerInvariant() + "\""; }

        public string PlFunction(FunctionStatementBody f, Mod m)
        {
            var decl = new System.Text.StringBuilder(" _r record;");
            var locals = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
            VarRes = v =>
            {
                int i = m.PNames.FindIndex(p => p.Equals(v, StringComparison.OrdinalIgnoreCase));
                if (i >= 0) return new X("$" + (i + 1), m.PTypes[i]);
                T t;
                if (locals.TryGetValue(v, out t)) return new X(PlVar(v), t);
                throw new InvalidOperationException("Must declare the scalar variable \"" + v + "\".");
            };
            string body = PlList(f.StatementList.Statements, decl, locals, m.Ret);
            // A body that falls through to the final RETURN NULL returns NULL. SQL Server refuses
            // to create a function whose last statement is not RETURN.
            return "CREATE OR REPLACE FUNCTION " + Q(m.Name) + "(" + string.Join(", ", m.PTypes.Select(t => t.Base)) + ") RETURNS " + m.Ret.Base
                + " LANGUAGE plpgsql AS $tsql$ DECLARE" + decl + " BEGIN " + body + " RETURN NULL; END $tsql$";
        }

        string PlList(IEnumerable<TSqlStatement> list, System.Text.StringBuilder decl, Dictionary<string, T> locals, T ret)
        {
            var sb = new System.Text.StringBuilder();
            var sc = new Scope(null);
            foreach (var s in list)
            {
                var dv = s as DeclareVariableStatement;
                if (dv != null)
                {
                    foreach (var el in dv.Declarations)
                    {
                        T t = T.Of(el.DataType, 1);
                        locals[el.VariableName.Value] = t;
                        decl.Append(" " + PlVar(el.VariableName.Value) + " " + t.Pg + ";");
                    }
                    continue;
                }
                var sv = s as SetVariableStatement;
                if (sv != null)
                {
                    sb.Append(PlVar(sv.Variable.Name) + " := " + E(sv.Expression, sc).To(VarRes(sv.Variable.Name).T, true) + "; ");
                    continue;
                }
                var ss = s as SelectStatement;
                if (ss != null)   // SELECT @v = ...
                {
                    var q = (QSpec)Query(ss.QueryExpression, null);
                    var vars = q.Cols.Select(c => c.Name).ToList();
                    var want = vars.Select(v => VarRes(v).T).ToList();
                    q.Cols = q.Cols.Select((c, i) => new Col("c" + i, c.T)).ToList();
                    sb.Append("FOR _r IN " + q.Build(want, true) + " LOOP " + string.Concat(vars.Select((v, i) => PlVar(v) + " := _r.c" + i + "; ")) + "END LOOP; ");
                    continue;
                }
                var be = s as BeginEndBlockStatement;
                if (be != null) { sb.Append(PlList(be.StatementList.Statements, decl, locals, ret)); continue; }
                var rs = s as ReturnStatement;
                if (rs != null) { sb.Append("RETURN " + E(rs.Expression, sc).To(ret, true) + "; "); continue; }
                // Only DECLARE, SET, SELECT @v = ..., BEGIN...END and RETURN are translated. IF,
                // WHILE and every other statement that SQL Server allows in a scalar function
                // throw NotSupportedException here.
                throw NS(s);
            }
            return sb.ToString();
        }
    }
}
