// Stand-in for SQL Server's type system: T-SQL types mapped to PostgreSQL types, and the implicit and
// explicit conversions SQL Server applies between them (data type precedence), written as PostgreSQL SQL.
using System;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using NpgsqlTypes;

namespace TSqlStandIn
{
    // kinds in SQL Server's precedence order (lowest first); a comparison converts the lower to the higher
    internal enum K { Unk, Bin, Str, Bool, Int, Num, Flt, Date }

    internal sealed class T
    {
        public readonly K K; public readonly string Pg; public readonly string TSql;
        public T(K k, string pg, string tsql = null) { K = k; Pg = pg; TSql = tsql; }
        public bool Fixed { get { return K == K.Str && (Pg.StartsWith("character(") || Pg == "bpchar" || Pg == "character"); } }
        public string Base
        {
            get
            {
                if (K == K.Str) return Fixed ? "bpchar" : "text";
                if (K == K.Num) return "numeric";
                if (K == K.Date) return "timestamp";
                return Pg;
            }
        }
        public static readonly T Unk = new T(K.Unk, null), Text = new T(K.Str, "text"), Int = new T(K.Int, "integer"),
            BigInt = new T(K.Int, "bigint"), Num = new T(K.Num, "numeric"), Flt = new T(K.Flt, "double precision"),
            Date = new T(K.Date, "timestamp(3) without time zone"), Bool = new T(K.Bool, "boolean"), Bin = new T(K.Bin, "bytea");

        // from PostgreSQL's format_type()
        public static T Of(string pg, string tsql = null)
        {
            string b = pg.Split('(')[0].Trim();
            K k = b.StartsWith("char") || b == "text" || b == "bpchar" || b == "name" ? K.Str
                : b == "integer" || b == "smallint" || b == "bigint" ? K.Int : b == "numeric" ? K.Num
                : b == "double precision" ? K.Flt : b.StartsWith("timestamp") ? K.Date
                : b == "boolean" ? K.Bool : b == "bytea" ? K.Bin : K.Unk;
            return new T(k, pg, tsql);
        }

        // from a T-SQL type; defLen is the length of char/varchar without one (1 in declarations, 30 in CAST/CONVERT)
        public static T Of(DataTypeReference d, int defLen)
        {
            string n = d.Name.BaseIdentifier.Value.ToLowerInvariant();
            var ps = (d as ParameterizedDataTypeReference)?.Parameters;
            string p0 = ps != null && ps.Count > 0 ? ps[0].Value : null, p1 = ps != null && ps.Count > 1 ? ps[1].Value : null;
            bool max = ps != null && ps.Count > 0 && ps[0] is MaxLiteral;
            switch (n)
            {
                case "char": return new T(K.Str, "character(" + (p0 ?? defLen.ToString()) + ")", n);
                case "varchar": case "nvarchar": return max ? new T(K.Str, "text", n) : new T(K.Str, "character varying(" + (p0 ?? defLen.ToString()) + ")", n);
                case "int": return new T(K.Int, "integer", n);
                case "bit": return new T(K.Bool, "boolean", n);
                case "decimal": case "numeric": return new T(K.Num, "numeric(" + (p0 ?? "18") + "," + (p1 ?? "0") + ")", n);
                case "float": return new T(K.Flt, "double precision", n);
                // The stub keeps datetime to whole milliseconds, unlike SQL Server, whose datetime
                // values are rounded to increments of .000, .003 or .007 seconds.
                case "datetime": return new T(K.Date, "timestamp(3) without time zone", n);
                case "varbinary": return new T(K.Bin, "bytea", n);
            }
            // Any other type name throws in this stub. SQL Server also accepts types such as
            // smallint, bigint, tinyint, date, money and nchar.
            throw new NotSupportedException("T-SQL type " + n + " is not supported by the stand-in");
        }

        // type of a .NET value bound as a parameter (SqlClient infers the SqlDbType from the value the same way)
        public static T Of(object v, System.Data.DbType dbType)
        {
            if (v == null || v is DBNull)
                switch (dbType)
                {
                    case System.Data.DbType.Int16: case System.Data.DbType.Int32: case System.Data.DbType.Byte: return Int;
                    case System.Data.DbType.Int64: return BigInt;
                    case System.Data.DbType.Decimal: case System.Data.DbType.Currency: return Num;
                    case System.Data.DbType.Double: case System.Data.DbType.Single: return Flt;
                    case System.Data.DbType.DateTime: case System.Data.DbType.Date: case System.Data.DbType.DateTime2: return Date;
                    case System.Data.DbType.Boolean: return Bool;
                    case System.Data.DbType.Binary: return Bin;
                    default: return Text;
                }
            // A byte value, and a null bound as DbType.Byte, are typed int here. SqlClient infers
            // tinyint for a byte.
            if (v is int || v is byte || v is sbyte || v is ushort || v is Enum) return Int;
            if (v is short) return new T(K.Int, "smallint");
            if (v is long || v is uint) return BigInt;
            if (v is decimal) return Num;
            if (v is double || v is float) return Flt;
            if (v is DateTime) return Date;
            if (v is bool) return Bool;
            if (v is byte[]) return Bin;
            return Text;
        }

        public NpgsqlDbType Npg
        {
            get
            {
                switch (K)
                {
                    case K.Int: return Pg == "smallint" ? NpgsqlDbType.Smallint : Pg == "bigint" ? NpgsqlDbType.Bigint : NpgsqlDbType.Integer;
                    case K.Num: return NpgsqlDbType.Numeric;
                    case K.Flt: return NpgsqlDbType.Double;
                    case K.Date: return NpgsqlDbType.Timestamp;
                    case K.Bool: return NpgsqlDbType.Boolean;
                    case K.Bin: return NpgsqlDbType.Bytea;
                    default: return NpgsqlDbType.Text;
                }
            }
        }

        // the value converted the way an assignment to this type converts it (used for values bound as parameters)
        public object Value(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            switch (K)
            {
                case K.Int: return Pg == "smallint" ? (object)Convert.ToInt16(v) : Pg == "bigint" ? (object)Convert.ToInt64(v) : Convert.ToInt32(v);
                case K.Num: return Convert.ToDecimal(v);
                case K.Flt: return Convert.ToDouble(v);
                case K.Date: return Convert.ToDateTime(v);
                case K.Bool: return Convert.ToBoolean(v);
                case K.Str: return Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
            }
            return v;
        }
    }

    // a translated expression: PostgreSQL text and its type; Lit is set for a plain string literal
    internal sealed class X
    {
        public readonly string S; public readonly T T; public readonly bool Lit;
        public X(string s, T t, bool lit = false) { S = s; T = t ?? T.Unk; Lit = lit; }

        // text of a string with SQL Server's char(n) padding kept (PostgreSQL drops it when bpchar becomes text)
        public string Txt
        {
            get
            {
                var m = T.Fixed ? System.Text.RegularExpressions.Regex.Match(T.Pg, @"^character\((\d+)\)$") : null;
                return m != null && m.Success ? "rpad(" + S + ", " + m.Groups[1].Value + ")" : S;
            }
        }

        // the expression converted to type `to`: exact = an assignment/CAST (length, padding, truncation),
        // otherwise only the kind is converted (comparison, arithmetic, insert into a column)
        public string To(T to, bool exact)
        {
            if (to == null || to.K == K.Unk || (T.K == K.Unk && !exact)) return S;
            K f = T.K, t = to.K;
            if (f == K.Str && t == K.Str && T.Fixed && !to.Fixed) return exact && to.Pg != "text" ? "CAST(" + Txt + " AS " + to.Pg + ")" : Txt;
            bool scale = t == K.Num && to.Pg != "numeric";
            if (f == t || f == K.Unk) return (!exact && !(scale && f == t)) || T.Pg == to.Pg ? S : "CAST(" + S + " AS " + to.Pg + ")";
            string tp = exact || scale ? to.Pg : to.Base;
            switch (t)
            {
                case K.Str:
                    string s = f == K.Date ? "tsql_dtstr(" + S + ",0)" : f == K.Bool ? "CAST(CAST(" + S + " AS integer) AS text)" : "CAST(" + S + " AS text)";
                    return exact && to.Pg != "text" ? "CAST(" + s + " AS " + to.Pg + ")" : s;
                case K.Int:
                    if (f == K.Str) return Lit ? (S.Trim('\'', ' ') == "" ? "0" : "CAST(" + S + " AS " + tp + ")") : "CAST(tsql_i(" + S + ") AS " + tp + ")";
                    if (f == K.Num || f == K.Flt) return "CAST(trunc(" + S + ") AS " + tp + ")";
                    return "CAST(" + (f == K.Bool ? "CAST(" + S + " AS integer)" : S) + " AS " + tp + ")";
                case K.Num:
                case K.Flt:
                    if (f == K.Str && (t == K.Flt || !Lit)) return "CAST(tsql_i(" + S + ") AS " + tp + ")";
                    return "CAST(" + (f == K.Bool ? "CAST(" + S + " AS integer)" : S) + " AS " + tp + ")";
                case K.Date:
                    if (f == K.Int || f == K.Num || f == K.Flt) return "(timestamp '1900-01-01' + (" + S + ") * interval '1 day')";
                    return "CAST(" + S + " AS " + tp + ")";
                case K.Bool:
                    if (f == K.Num || f == K.Flt) return "((" + S + ") <> 0)";
                    return "CAST(" + S + " AS boolean)";
                case K.Bin:
                    // Strings become their UTF-8 bytes in this stub. SQL Server converts nvarchar
                    // to its UTF-16 bytes and varchar to its bytes in the collation's code page.
                    return f == K.Str ? "convert_to(" + S + ",'UTF8')" : "CAST(" + S + " AS bytea)";
            }
            return S;
        }

        public X As(T to, bool exact) { return new X(To(to, exact), exact || T.K != to.K ? to : T); }

        // SQL Server's implicit conversion of the lower-precedence operand of a comparison
        public static void Coerce(ref X a, ref X b)
        {
            K ka = a.T.K, kb = b.T.K;
            if (ka == K.Unk || kb == K.Unk) return;
            if (ka == K.Str && kb == K.Str)
            {
                if (a.T.Fixed && !b.T.Fixed) b = new X("CAST(" + b.S + " AS bpchar)", a.T);
                else if (b.T.Fixed && !a.T.Fixed) a = new X("CAST(" + a.S + " AS bpchar)", b.T);
                return;
            }
            if (ka == kb || (ka >= K.Int && ka <= K.Flt && kb >= K.Int && kb <= K.Flt)) return;
            if (ka > kb) b = b.As(a.T, false); else a = a.As(b.T, false);
        }

        public static T Higher(T a, T b)
        {
            if (a.K == K.Unk) return b;
            if (b.K == K.Unk) return a;
            if ((a.K == K.Num && (b.K == K.Int || b.K == K.Num)) || (b.K == K.Num && a.K == K.Int))
            {
                int[] x = Prec(a), y = Prec(b);
                if (x == null || y == null) return T.Num;
                int sc = Math.Max(x[1], y[1]);
                return new T(K.Num, "numeric(" + Math.Min(38, Math.Max(x[0] - x[1], y[0] - y[1]) + sc) + "," + sc + ")");
            }
            if (a.K != b.K) return a.K > b.K ? a : b;
            return a.K == K.Str && a.Pg != b.Pg ? T.Text : a;
        }

        // precision and scale of an int or numeric(p,s) type (null for numeric without them)
        static int[] Prec(T t)
        {
            if (t.K == K.Int) return new[] { t.Pg == "bigint" ? 19 : t.Pg == "smallint" ? 5 : 10, 0 };
            var m = System.Text.RegularExpressions.Regex.Match(t.Pg, @"numeric\((\d+),(\d+)\)");
            return m.Success ? new[] { int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value) } : null;
        }

        public static T OfLiteral(string num)
        {
            string d = num.TrimStart('-', '+');
            int dot = d.IndexOf('.'), sc = dot < 0 ? 0 : d.Length - dot - 1, p = d.Replace(".", "").TrimStart('0').Length;
            return new T(K.Num, "numeric(" + Math.Max(Math.Max(p, sc), 1) + "," + sc + ")");
        }
    }
}
