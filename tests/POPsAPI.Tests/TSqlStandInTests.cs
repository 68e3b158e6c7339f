using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Linq;
using Xunit;

namespace POPsAPI.Tests
{
    // The SQL Server stand-in (stubs/TSqlStandIn): the product's T-SQL run on PostgreSQL through the provider
    // registered in the config, as clsDBProcess reaches it.
    public class TSqlStandInTests
    {
        static DbProviderFactory Factory { get { return DbProviderFactories.GetFactory(ConfigurationManager.ConnectionStrings["POPs"].ProviderName); } }

        internal static DbConnection Open()
        {
            var c = Factory.CreateConnection();
            c.ConnectionString = ConfigurationManager.ConnectionStrings["POPs"].ConnectionString;
            c.Open();
            return c;
        }

        static DbCommand Cmd(DbConnection c, string sql, params object[] nameValues)
        {
            var cmd = c.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = (string)nameValues[i];
                p.Value = nameValues[i + 1];
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        static DataSet Fill(DbConnection c, string sql, params object[] nameValues)
        {
            var ds = new DataSet();
            var ad = Factory.CreateDataAdapter();
            ad.SelectCommand = Cmd(c, sql, nameValues);
            ad.Fill(ds);
            return ds;
        }

        static void Exec(DbConnection c, string sql) { Cmd(c, sql).ExecuteNonQuery(); }

        [Fact]
        public void Receipt_batch_gives_one_table_per_select_named_and_typed_like_SqlClient()
        {
            using (var c = Open())
            {
                Exec(c, @"IF OBJECT_ID('ZT_SALE_D') IS NOT NULL DROP TABLE ZT_SALE_D
                    IF OBJECT_ID('ZT_BAS_D') IS NOT NULL DROP TABLE ZT_BAS_D
                    CREATE TABLE ZT_SALE_D (HDATE char(8), HNO char(4), SNO int, LNO int, QTY numeric(11,3), SPRICE numeric(11,3), DC_AMT numeric(11,3), BAS_DC char(5), IsEntertainer bit)
                    CREATE TABLE ZT_BAS_D (BASH_CODE char(2), BASD_CODE int, NAME nvarchar(100), FILED1 nvarchar(200))
                    INSERT INTO ZT_SALE_D VALUES ('20240105', '0001', '1', '0', 0.5, '12.5', 1, 'DC101', 'True')
                    INSERT INTO ZT_BAS_D VALUES ('DC', '101', N'Staff', '10')");
                var ds = Fill(c, @"SELECT CASE WHEN OD.QTY = 0.5 THEN 1 ELSE OD.QTY END AS QTY, OD.SPRICE * 0.5 PRICE, OD.DC_AMT, SDC.DC_AMT, BD.NAME + ' (Half)', OD.IsEntertainer
                    FROM ZT_SALE_D OD
                    LEFT OUTER JOIN ZT_SALE_D SDC ON OD.HDATE = SDC.HDATE AND OD.HNO = SDC.HNO AND SDC.SNO = OD.SNO
                    LEFT OUTER JOIN ZT_BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC, 2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC, 3)
                    WHERE OD.HDATE + OD.HNO = @recno AND OD.LNO = '0'
                    SELECT @v = 1
                    SELECT HNO, BD.NAME FROM ZT_SALE_D OD JOIN ZT_BAS_D BD ON OD.BAS_DC = BD.BASH_CODE + CONVERT(VARCHAR(4), BD.BASD_CODE) WHERE HNO = @HNO",
                    "@recno", "202401050001", "@hno", "0001", "@v", 0, "@unused", "x");
                Assert.Equal(2, ds.Tables.Count);
                var t = ds.Tables[0];
                Assert.Equal(new[] { "QTY", "PRICE", "DC_AMT", "DC_AMT1", "Column1", "IsEntertainer" }, new[] { t.Columns[0].ColumnName, t.Columns[1].ColumnName, t.Columns[2].ColumnName, t.Columns[3].ColumnName, t.Columns[4].ColumnName, t.Columns[5].ColumnName });
                Assert.Equal("1.000", t.Rows[0]["QTY"].ToString());
                Assert.Equal("6.2500", t.Rows[0]["PRICE"].ToString());
                Assert.Equal("Staff (Half)", t.Rows[0][4]);
                Assert.Equal(true, t.Rows[0]["IsEntertainer"]);
                Assert.Equal("0001", ds.Tables[1].Rows[0]["HNO"]);
                Assert.Equal("Staff", ds.Tables[1].Rows[0]["NAME"]);
            }
        }

        [Fact]
        public void Order_save_batch_with_scroll_cursor_and_update_from_join()
        {
            using (var c = Open())
            {
                Exec(c, @"IF OBJECT_ID('ZT_ORDER_D') IS NOT NULL DROP TABLE ZT_ORDER_D
                    IF OBJECT_ID('ZT_ORDER_H') IS NOT NULL DROP TABLE ZT_ORDER_H
                    CREATE TABLE ZT_ORDER_H (SALEDATE char(8), CHECK_NO char(5), CUSTOMER_CODE char(8), LAST_DATE datetime)
                    CREATE TABLE ZT_ORDER_D (TAB_CODE varchar(10), SALEDATE char(8), CHECK_NO char(5), SNO int, LNO int, CANCEL_SNO int, REG_DATE datetime)
                    INSERT INTO ZT_ORDER_H VALUES ('20240105', '00012', '10000041', '2024-01-05 12:30:00')
                    INSERT INTO ZT_ORDER_D VALUES (1000, 20240105, '00012', '1', '0', NULL, NULL), (1000, 20240105, '00012', '2', '0', NULL, NULL)");
                Exec(c, @"DECLARE @tmCode varchar(max)
                    DECLARE @CUSTOMERCODE CHAR(8)
                    IF '' = ''
                    	BEGIN
                    		SELECT @CUSTOMERCODE = ISNULL(MAX(CUSTOMER_CODE) , '10000000') + 1 FROM ZT_ORDER_H
                    	END
                    ELSE
                    		SET @CUSTOMERCODE = '1'
                    UPDATE ZT_ORDER_H SET CUSTOMER_CODE = @CUSTOMERCODE WHERE SALEDATE = '20240105' AND CHECK_NO = '00012'
                    DECLARE @tabCode varchar(max)
                    DECLARE @saledate varchar(max)
                    DECLARE @checkNo varchar(max)
                    DECLARE @sno int
                    DECLARE contact_cursor SCROLL CURSOR FOR
                    SELECT TAB_CODE, SALEDATE, CHECK_NO, SNO FROM ZT_ORDER_D WHERE SALEDATE = '20240105' AND CHECK_NO = '00012' AND cancel_sno is null and lno = 0
                    OPEN contact_cursor;
                    FETCH ABSOLUTE 2 FROM contact_cursor INTO @tabCode, @saledate, @checkNo, @sno
                    UPDATE ZT_ORDER_D SET REG_DATE = '2024-01-05 12:00:00' WHERE TAB_CODE = @tabCode AND SALEDATE = @saledate AND CHECK_NO = @checkNo AND SNO = @sno
                    CLOSE contact_cursor;
                    DEALLOCATE contact_cursor;
                    UPDATE D SET D.REG_DATE = H.LAST_DATE FROM ZT_ORDER_D D
                    INNER JOIN ZT_ORDER_H H ON H.SALEDATE = D.SALEDATE AND H.CHECK_NO = D.CHECK_NO
                    WHERE D.CANCEL_SNO IS NULL AND D.REG_DATE IS NULL
                    AND (SELECT COUNT(*) FROM ZT_ORDER_D WHERE SALEDATE = H.SALEDATE AND CHECK_NO = H.CHECK_NO AND CANCEL_SNO = D.SNO) = 0");
                var t = Fill(c, "SELECT SNO, REG_DATE, (SELECT CUSTOMER_CODE FROM ZT_ORDER_H) FROM ZT_ORDER_D ORDER BY SNO").Tables[0];
                Assert.Equal(new DateTime(2024, 1, 5, 12, 30, 0), t.Rows[0]["REG_DATE"]);
                Assert.Equal(new DateTime(2024, 1, 5, 12, 0, 0), t.Rows[1]["REG_DATE"]);
                Assert.Equal("10000042", t.Rows[0][2]);
            }
        }

        [Fact]
        public void Insert_output_inserted_column_is_the_scalar_result()
        {
            using (var c = Open())
            {
                Exec(c, @"IF OBJECT_ID('ZT_CUSTOMER') IS NOT NULL DROP TABLE ZT_CUSTOMER
                    CREATE TABLE ZT_CUSTOMER (CUSTOMER_CODE char(8) NOT NULL PRIMARY KEY, CUSTOMERTYPE char(1), LASTNAME nvarchar(50), REG_DATE datetime)");
                string sql = @" declare @code char(8)
                     select @code =  ISNULL(MAX(CUSTOMER_CODE),10000000) + 1 from ZT_customer
                     INSERT INTO ZT_CUSTOMER (CUSTOMER_CODE, CUSTOMERTYPE, LASTNAME, REG_DATE)
                    OUTPUT Inserted.CUSTOMER_CODE
                      Values (@code, 0, N'O''Neil', GETDATE())
                    INSERT INTO ZT_CUSTOMER VALUES ('00000099', '0', NULL, NULL)";
                Assert.Equal("10000001", Cmd(c, sql).ExecuteScalar());
                Assert.Equal("10000002", Cmd(c, sql.Replace("'00000099'", "'00000098'")).ExecuteScalar());
                Assert.Equal("O'Neil", Cmd(c, "SELECT LASTNAME FROM ZT_CUSTOMER WHERE CUSTOMER_CODE = 10000002").ExecuteScalar());
            }
        }

        [Fact]
        public void Report_batch_binds_parameters_case_insensitively_and_orders_by_bracket_alias()
        {
            using (var c = Open())
            {
                Exec(c, @"IF OBJECT_ID('ZT_SALE_H') IS NOT NULL DROP TABLE ZT_SALE_H
                    CREATE TABLE ZT_SALE_H (HDATE char(8), HNO char(4), SOURCE_TYPE int, AMT money, TIP_AMT numeric(11,3))
                    INSERT INTO ZT_SALE_H VALUES ('20240105','0001',NULL,10,0), ('20240105','0002',2,'20.5',1), ('20240106','0001',2,30,'0'), ('20240107','0001',1,1,0)");
                var ds = Fill(c, @" declare @datefrom varchar(max)
                     declare @allcount decimal
                     set @datefrom = @paramDateFrom
                     select @allcount = COUNT (*) FROM ZT_SALE_H WHERE HDATE BETWEEN @datefrom AND @PARAMDATETO
                    SELECT ISNULL(H.SOURCE_TYPE, 0) AS SOURCE, COUNT(*) AS CNT, ( COUNT(*) / @allcount) * 100 AS [%], SUM(AMT) AMT
                     FROM ZT_SALE_H H
                     WHERE H.HDATE BETWEEN @datefrom AND @paramdateto AND ISNULL(H.SOURCE_TYPE, 0) <> 1 AND TIP_AMT <> '5'
                     GROUP BY ISNULL(H.SOURCE_TYPE, 0)
                     ORDER BY [%] DESC, CNT DESC", "@paramDateFrom", "20240101", "@paramDateTo", "20240131", "@employee_code", "100000");
                var t = ds.Tables[0];
                Assert.Equal(2, t.Rows.Count);
                Assert.Equal(2, t.Rows[0]["SOURCE"]);
                Assert.Equal(2, t.Rows[0]["CNT"]);
                Assert.Equal(50.5m, t.Rows[0]["AMT"]);
                Assert.Equal("%", t.Columns[2].ColumnName);
                Assert.Equal(25m, Math.Round((decimal)t.Rows[1]["%"], 2));
            }
        }

        [Fact]
        public void Temp_tables_from_select_into_and_dbo_hash_create_live_per_connection()
        {
            using (var other = Open())
            {
                using (var c = Open())
                {
                    var t = Fill(c, @"CREATE TABLE dbo.#TMP_RINFO (QTY numeric(11,3), NAME1 nvarchar(256), SNO int, SEAT_NO char(2), MPRICE numeric(11,3), IsEntertainer bit)
                        INSERT INTO #tmp_rinfo(QTY, NAME1, SNO, SEAT_NO, MPRICE, IsEntertainer) VALUES (@1qty0, @1name0, @1sno0, @1seat0, @1mprice0, @ent0)
                        insert into #tmp_rinfo(QTY, SEAT_NO, NAME1, SNO) values (null, N'', @Sizename0, @Sizesno0)
                        SELECT SUM(QTY) AS QTY INTO #T1 FROM #TMP_RINFO
                        SELECT COUNT(*) AS CNT, MAX(NAME1) AS NAME1 INTO #T2 FROM #TMP_RINFO WHERE IsEntertainer = 1 AND MPRICE IS NULL
                        SELECT * FROM #T1 CROSS JOIN #T2
                        DROP TABLE dbo.#tmp_rinfo",
                        "@1qty0", 2.5m, "@1name0", "Tea", "@1sno0", 1, "@1seat0", "", "@1mprice0", DBNull.Value, "@ent0", "True",
                        "@Sizename0", "Large", "@Sizesno0", 1).Tables[0];
                    Assert.Equal(2.5m, t.Rows[0]["QTY"]);
                    Assert.Equal(1, t.Rows[0]["CNT"]);
                    Assert.Equal("Tea", t.Rows[0]["NAME1"]);
                    Assert.ThrowsAny<DbException>(() => Cmd(other, "SELECT * FROM #T1").ExecuteScalar());
                }
                using (var again = Open())
                    Assert.ThrowsAny<DbException>(() => Cmd(again, "SELECT * FROM #T1").ExecuteScalar());
            }
        }

        [Fact]
        public void Select_star_over_joins_keeps_table_spelling_and_loads_with_DataTable_Load()
        {
            using (var c = Open())
            {
                Exec(c, @"IF OBJECT_ID('ZT_D') IS NOT NULL DROP TABLE ZT_D
                    CREATE TABLE ZT_D (SaleDate char(8), SNO int, ItemSize varchar(5))
                    INSERT INTO ZT_D VALUES ('20240105', 1, 'MS101')");
                using (var r = Cmd(c, @"SELECT * from ZT_D D LEFT JOIN ZT_D K ON D.SNO = K.SNO
                    Select COLUMN_NAME, DATA_TYPE from INFORMATION_SCHEMA.COLUMNS IC where TABLE_NAME = 'ZT_D'").ExecuteReader())
                {
                    var rows = new DataTable(); rows.Load(r);
                    var cols = new DataTable(); cols.Load(r);
                    Assert.Equal("SaleDate|SNO|ItemSize|SaleDate1|SNO1|ItemSize1", string.Join("|", Array.ConvertAll(rows.Columns.Cast<DataColumn>().ToArray(), x => x.ColumnName)));
                    Assert.Equal("MS101", rows.Rows[0]["ItemSize"]);
                    Assert.Equal("SaleDate char|SNO int|ItemSize varchar", string.Join("|", Array.ConvertAll(cols.Select(), x => x[0] + " " + x[1])));
                }
            }
        }

        [Fact]
        public void Implicit_conversions_and_date_functions_follow_SQL_Server()
        {
            using (var c = Open())
            {
                var r = Fill(c, @"DECLARE @d datetime, @i int = 0
                    SET @d = CONVERT(DATETIME, '20240131') -- business date
                    WHILE @i < 5 BEGIN SET @i = @i + 1 IF @i = 2 BREAK END
                    SELECT CASE WHEN '1' = 1 THEN 'Y' ELSE 'N' END, ISNULL(NULL, '0') + 1, 'a' + NULL, CONVERT(VARCHAR, @d, 112), @d + 1,
                      DATEADD(""ss"", -3, @d), DATEPART(Month, @d), CAST('12.5' AS DECIMAL(18,5)), CONVERT(VARCHAR(4), 101), CAST(12.7 AS INT),
                      SUBSTRING('20240131', 5, 2) + '-' + RTRIM('x  '), ROUND(2.345, 2), CONVERT(DATETIME, '2024-01-31 10:00') - 1, N'가나',
                      CASE WHEN 'Abc ' = ('aBC') AND 'x' IN ('y', 'X') THEN 1 ELSE 0 END, @i").Tables[0].Rows[0];
                Assert.Equal("Y", r[0]);
                Assert.Equal(1, r[1]);
                Assert.Equal(DBNull.Value, r[2]);
                Assert.Equal("20240131", r[3]);
                Assert.Equal(new DateTime(2024, 2, 1), r[4]);
                Assert.Equal(new DateTime(2024, 1, 30, 23, 59, 57), r[5]);
                Assert.Equal(1, r[6]);
                Assert.Equal("12.50000", r[7].ToString());
                Assert.Equal("101", r[8]);
                Assert.Equal(12, r[9]);
                Assert.Equal("01-x", r[10]);
                Assert.Equal("2.350", r[11].ToString());
                Assert.Equal(new DateTime(2024, 1, 30, 10, 0, 0), r[12]);
                Assert.Equal("가나", r[13]);
                Assert.Equal(1, r[14]);
                Assert.Equal(2, r[15]);
            }
        }

        [Fact]
        public void Schema_functions_and_procedures_run_with_exec_and_stored_procedure_commands()
        {
            using (var c = Open())
            {
                Exec(c, @"IF OBJECT_ID('ZT_EMP') IS NOT NULL DROP TABLE ZT_EMP
                    CREATE TABLE ZT_EMP (EMPLOYEE_CODE char(6) PRIMARY KEY, LASTNAME nvarchar(50), HIDE char(1) DEFAULT '0')
                    INSERT INTO ZT_EMP (EMPLOYEE_CODE, LASTNAME) VALUES ('100001', N'Kim'), ('100002', N'Lee')");
                Exec(c, @"CREATE FUNCTION dbo.ZT_GETNAME(@code char(6)) RETURNS nvarchar(50) AS
                    BEGIN
                      DECLARE @n nvarchar(50)
                      SELECT @n = LASTNAME FROM ZT_EMP WHERE EMPLOYEE_CODE = @code AND HIDE = 0
                      IF @n IS NULL SET @n = ''
                      RETURN @n
                    END");
                Exec(c, "CREATE FUNCTION dbo.ZT_FROM(@code char(6)) RETURNS TABLE AS RETURN (SELECT EMPLOYEE_CODE CODE, LASTNAME NAME FROM ZT_EMP WHERE EMPLOYEE_CODE >= @code)");
                Exec(c, @"CREATE PROCEDURE dbo.ZT_COUNT @from char(6), @cnt int OUTPUT AS
                    BEGIN
                      SELECT @cnt = COUNT(*) FROM dbo.ZT_FROM(@from) F
                      SELECT 1 AS RESULT, dbo.ZT_GETNAME(@from) AS NAME
                    END");
                var ds = Fill(c, @"DECLARE @SERVER CHAR(6), @n int
                    SELECT @SERVER = (SELECT MAX(EMPLOYEE_CODE) FROM ZT_EMP)
                    SELECT dbo.ZT_GETNAME(@SERVER), DBO.[ZT_GETNAME]('x')
                    EXEC dbo.ZT_COUNT '100001', @n OUTPUT
                    SELECT @n AS N");
                Assert.Equal(3, ds.Tables.Count);
                Assert.Equal("Lee", ds.Tables[0].Rows[0][0]);
                Assert.Equal("", ds.Tables[0].Rows[0][1]);
                Assert.Equal("Kim", ds.Tables[1].Rows[0]["NAME"]);
                Assert.Equal(2, ds.Tables[2].Rows[0]["N"]);

                var sp = Cmd(c, "ZT_COUNT", "@FROM", "100002");
                sp.CommandType = CommandType.StoredProcedure;
                var cnt = sp.CreateParameter(); cnt.ParameterName = "@cnt"; cnt.DbType = DbType.Int32; cnt.Direction = ParameterDirection.Output;
                sp.Parameters.Add(cnt);
                using (var rd = sp.ExecuteReader()) { Assert.True(rd.Read()); Assert.Equal(1, rd["RESULT"]); }
                Assert.Equal(1, cnt.Value);
            }
        }

        [Fact]
        public void Union_with_table_qualified_order_by_and_information_schema_type_names()
        {
            using (var c = Open())
            {
                Exec(c, @"IF EXISTS (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='ZT_CANCEL') BEGIN DROP TABLE ZT_CANCEL END
                    CREATE TABLE dbo.ZT_CANCEL (ITEM_CODE varchar(6), CANCEL_DATE datetime, Qty numeric(11,3))
                    INSERT INTO ZT_CANCEL VALUES ('100001', '2024-01-02', 1), ('100002', '2024-01-01', 2)");
                var ds = Fill(c, @"SELECT OC.ITEM_CODE, OC.CANCEL_DATE FROM ZT_CANCEL OC WHERE OC.Qty = '1'
                    UNION ALL /* second */ SELECT OC.ITEM_CODE, OC.CANCEL_DATE FROM ZT_CANCEL OC WHERE OC.QTY > 1
                    ORDER BY OC.CANCEL_DATE
                    SELECT COLUMN_NAME, DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = 'ZT_CANCEL' union SELECT 'x', 'y' WHERE 1 = 0");
                Assert.Equal("100002", ds.Tables[0].Rows[0]["ITEM_CODE"]);
                var cols = ds.Tables[1].Select("", "COLUMN_NAME");
                Assert.Equal("CANCEL_DATE datetime|ITEM_CODE varchar|Qty numeric", string.Join("|", Array.ConvertAll(cols, r => r[0] + " " + r[1])));
            }
        }
    }
}
