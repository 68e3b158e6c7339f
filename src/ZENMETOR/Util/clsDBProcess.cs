/*
 * Every query goes through Run, which copies the caller's SqlCommand into a command from the
 * configured provider factory, opens a new connection for each call and hands the command to a
 * delegate that reads or executes. The overloads build on one another: string versions wrap the
 * SQL in a SqlCommand, and the ArrayList and multi-statement versions go through the DataTable
 * version. Exceptions are caught in Run, logged with the SQL text and turned into -1.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;

namespace ZENMETOR.Util
{
    // DB 처리: 호스트 프로그램 설정의 connectionStrings "POPs" (providerName + connectionString) 로 접속한다.
    // 반환값: 컨테이너를 채우는 함수는 0 = 정상, -1 = 오류 / 스칼라는 첫 결과셋 첫 행 첫 열의 ToString(), 없거나 오류면 "".
    // 오류는 던지지 않고 오류 로그에 남긴다. bool 인자(msg)는 원래 화면에 오류를 띄울지 여부로, 백엔드에서는 띄우지 않는다.
    public static class clsDBProcess
    {
        // DataReader 의 결과셋을 DataAdapter 규칙대로 (결과셋마다 Table, Table1 ...) 채운다.
        private class ReaderAdapter : DataAdapter
        {
            /// <summary>
            /// Start record 0 and max records 0 load every row; DataSet tables are named from Table
            /// onwards.
            /// </summary>
            public void FillFrom(DataSet ds, IDataReader dr) { Fill(ds, "Table", dr, 0, 0); }
            public void FillFrom(DataTable dt, IDataReader dr) { Fill(new[] { dt }, dr, 0, 0); }
        }

        internal static SqlCommand Command(string sql, params object[] values)
        {
            SqlCommand cmd = new SqlCommand(sql);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return cmd;
        }

        private static int Run(SqlCommand src, Action<DbCommand> work)
        {
            try
            {
                ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings["POPs"];
                // A missing POPs entry leaves cs null and throws here, which the catch turns into
                // -1.
                DbProviderFactory factory = DbProviderFactories.GetFactory(cs.ProviderName);
                using (DbConnection con = factory.CreateConnection())
                using (DbCommand cmd = factory.CreateCommand())
                {
                    con.ConnectionString = cs.ConnectionString;
                    cmd.Connection = con;
                    cmd.CommandText = src.CommandText;
                    cmd.CommandType = src.CommandType;
                    cmd.CommandTimeout = src.CommandTimeout;
                    // Only name, DbType, direction and value are copied, with DbType as
                    // AddWithValue inferred it from the .NET value.
                    foreach (SqlParameter p in src.Parameters)
                    {
                        DbParameter q = cmd.CreateParameter();
                        q.ParameterName = p.ParameterName;
                        q.DbType = p.DbType;
                        q.Direction = p.Direction;
                        q.Value = p.Value;
                        cmd.Parameters.Add(q);
                    }
                    con.Open();
                    // work runs while the connection is open; the using blocks close it
                    // afterwards, so a reader must be consumed inside work.
                    work(cmd);
                }
                return 0;
            }
            catch (Exception ex)
            {
                clsUtil.writeerrlog("clsDBProcess : " + ex.Message + Environment.NewLine + src.CommandText);
                return -1;
            }
        }

        public static string DBSelect(SqlCommand cmd)
        {
            string result = "";
            // result stays empty when Run fails, and Convert.ToString gives empty for null or
            // DBNull, so callers cannot tell no row from an error.
            Run(cmd, c => result = Convert.ToString(c.ExecuteScalar()));
            return result;
        }

        public static string DBSelect(string sql, bool msg = true)
        {
            return DBSelect(new SqlCommand(sql));
        }

        public static int DBSelect(SqlCommand cmd, DataTable dt, bool msg = true)
        {
            // The reader is disposed inside the delegate, before Run closes the connection.
            return Run(cmd, c => { using (DbDataReader dr = c.ExecuteReader()) new ReaderAdapter().FillFrom(dt, dr); });
        }

        // isOrder: 주문 DB 조회 표시. 여기서는 주문/매출이 한 DB 에 있다.
        public static int DBSelect(string sql, DataTable dt, bool msg, bool isOrder)
        {
            return DBSelect(new SqlCommand(sql), dt, msg);
        }

        public static int DBSelect(SqlCommand cmd, DataSet ds, bool msg = true)
        {
            return Run(cmd, c => { using (DbDataReader dr = c.ExecuteReader()) new ReaderAdapter().FillFrom(ds, dr); });
        }

        public static int DBSelect(string sql, DataSet ds, bool msg = true)
        {
            return DBSelect(new SqlCommand(sql), ds, msg);
        }

        // SQL 문마다 결과 테이블 하나
        public static int DBSelect(ArrayList sqls, DataSet ds)
        {
            // Stops at the first failing statement and returns -1; tables already added stay in
            // ds.
            foreach (string sql in sqls)
            {
                DataTable dt = new DataTable();
                if (DBSelect(new SqlCommand(sql), dt) != 0) return -1;
                ds.Tables.Add(dt);
            }
            return 0;
        }

        // 행마다 string[] (열 순서대로 ToString())
        public static int DBSelect(SqlCommand cmd, ArrayList al)
        {
            DataTable dt = new DataTable();
            if (DBSelect(cmd, dt) != 0) return -1;
            foreach (DataRow row in dt.Rows)
                al.Add(Array.ConvertAll(row.ItemArray, Convert.ToString));
            return 0;
        }

        public static int DBSelect(string sql, ArrayList al, bool msg = true)
        {
            return DBSelect(new SqlCommand(sql), al);
        }

        public static int DBExec(SqlCommand cmd)
        {
            // The affected-row count is dropped; only 0 or -1 is returned.
            return Run(cmd, c => c.ExecuteNonQuery());
        }

        public static int DBExec(string sql, bool msg = true)
        {
            return DBExec(new SqlCommand(sql));
        }
    }
}
