using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using Xunit;

namespace POPsAPI.Tests
{
    // The schema in db/ (functions, procedures, settings rows) through the provider the config names.
    // Rows of these tests use the sale date 20991231 and table ZS01..ZS03 and are removed first.
    public class SchemaTests
    {
        const string Day = "20991231";

        static DataTable Query(DbConnection c, string sql, CommandType type = CommandType.Text, params object[] nameValues)
        {
            var cmd = c.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandType = type;
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                var p = cmd.CreateParameter();
                p.ParameterName = (string)nameValues[i];
                p.Value = nameValues[i + 1];
                cmd.Parameters.Add(p);
            }
            var dt = new DataTable();
            using (var r = cmd.ExecuteReader()) dt.Load(r);
            return dt;
        }

        // an open check on table tab: burger (seat 2) with a cheese modifier and a memo on K01 (PT101),
        // a combo whose fries sub-item goes to K02 (PT102), and one cash payment of 30.24
        static void OpenCheck(DbConnection c, string tab, string checkNo)
        {
            Query(c, string.Format(@"
                DELETE FROM ORDER_H WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
                DELETE FROM ORDER_D WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
                DELETE FROM ORDER_M WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
                DELETE FROM ORDER_K WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
                DELETE FROM ORDER_AC WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
                IF NOT EXISTS (SELECT ITEM_CODE FROM ITEM WHERE ITEM_CODE = 'ZS0001')
                BEGIN
                    INSERT INTO ITEM (ITEM_CODE, NAME1, NAME2, PRICE) VALUES ('ZS0001', N'Burger', N'Burger 2', 10), ('ZS0002', N'Fries', NULL, 3), ('ZS0003', N'Combo', NULL, 12)
                    INSERT INTO ITEM_PRINT (ITEM_CODE, BAS_PT) VALUES ('ZS0001', 'PT101'), ('ZS0002', 'PT102'), ('ZS0003', 'PT101')
                    INSERT INTO MODIFIER_ENTITY (MODIFIER_ECODE, NAME, ITEM_CODE) VALUES ('ZS0001', N'Cheese', 'ZS0001')
                END
                INSERT INTO ORDER_H (TAB_CODE, SALEDATE, CHECK_NO, PERSON, AMT, TAX, DC_ALL, SERVER_EMPCODE, BUSI_TYPE, CUSTOMER_CODE)
                VALUES ('{2}', '{0}', '{1}', 2, 28, 2.24, 0, '100000', 'D', '')
                INSERT INTO ORDER_D (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, POS_ID, ITEM_CODE, ITEM_SUBMENU, QTY, PRICE, SPRICE, MPRICE, SEAT_NO, REG_DATE)
                VALUES ('{2}', '{0}', '{1}', 1, 0, '01', 'ZS0001', 'ZS0001', 1, 10, 0, 1, '2', GETDATE()),
                       ('{2}', '{0}', '{1}', 2, 0, '01', 'ZS0003', 'ZS0003', 1, 12, 3, 0, '', GETDATE()),
                       ('{2}', '{0}', '{1}', 2, 1, '01', 'ZS0003', 'ZS0002', 1, 3, 0, 0, '', GETDATE())
                INSERT INTO ORDER_M (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, ITEM_CODE, MODIFIER_HCODE, MODIFIER_ECODE, ADDITIONAL_CODE, MPRICE)
                VALUES ('{2}', '{0}', '{1}', 1, 0, 1, 'ZS0001', '1000', 'ZS0001', 'MA101', 1)
                INSERT INTO ORDER_K (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, BAS_KM) VALUES ('{2}', '{0}', '{1}', 1, 0, 1, 'KM101')
                INSERT INTO ORDER_AC (TAB_CODE, SALEDATE, CHECK_NO, SNO, POS_ID, CASHBOX, PAY_TYPE, APPAMT, AMT, APPTYPE)
                VALUES ('{2}', '{0}', '{1}', 1, '01', 'CB101', 'PY100', 30.24, 30.24, '1')
                SELECT 1", Day, checkNo, tab));
        }

        [Fact]
        public void F_CHECKNO_gives_the_next_check_number_of_the_business_day()
        {
            using (var c = TSqlStandInTests.Open())
            {
                var t = Query(c, @"declare @ckey char(13)
                    select @ckey = dbo.F_CHECKNO('00:00')
                    insert into check_num select left(@ckey, 8), right(@ckey, 5)
                    select @ckey AS CKEY, dbo.F_CHECKNO('00:00') AS NEXTKEY, CONVERT(char(8), GETDATE(), 112) AS TODAY");
                string first = t.Rows[0]["CKEY"].ToString(), next = t.Rows[0]["NEXTKEY"].ToString();
                Assert.Equal(t.Rows[0]["TODAY"].ToString(), first.Substring(0, 8));
                Assert.Equal(int.Parse(first.Substring(8)) + 1, int.Parse(next.Substring(8)));
                Assert.Equal(13, next.Length);
            }
        }

        [Fact]
        public void F_KITCHEN_lists_items_modifiers_and_memos_per_printer_without_ORDER_D_columns()
        {
            using (var c = TSqlStandInTests.Open())
            {
                OpenCheck(c, "ZS01", "90001");
                var t = Query(c, @"SELECT PORT, A.QTY, NAME, A.SNO, A.LNO, MEMO, TNO + 1 AS TNO, OD.PRICE, IsEntertainer
                    FROM dbo.F_KITCHEN(@saledate, @check_no, @update, @posid) A
                    INNER JOIN ORDER_D OD ON OD.SALEDATE = @saledate AND OD.CHECK_NO = @check_no AND OD.SNO = A.SNO AND OD.LNO = CASE WHEN A.LNO > 0 THEN A.LNO - 1 ELSE A.LNO END
                    ORDER BY PORT, A.SNO, A.LNO, MEMO, TNO", CommandType.Text,
                    "@saledate", Day, "@check_no", "90001", "@update", "0", "@posid", "01");
                var rows = t.Rows.Cast<DataRow>().Select(r => r["PORT"] + "|" + r["NAME"] + "|" + r["SNO"] + "|" + r["LNO"] + "|" + r["MEMO"] + "|" + r["TNO"]).ToArray();
                Assert.Equal(new[] { "PT101|Burger [[ 2|1|0||1", "PT101|ADD - Cheese|1|0||2", "PT101||1|0|No onion|2", "PT101|Combo|2|0||1", "PT102|Fries|2|2||1" }, rows);
                Assert.Equal("3.000", t.Rows[4]["PRICE"].ToString());
            }
        }

        [Fact]
        public void PROC_SALE_PROCESS_posts_the_open_check_as_a_sale_and_frees_the_table()
        {
            using (var c = TSqlStandInTests.Open())
            {
                OpenCheck(c, "ZS02", "90002");
                Query(c, "DELETE FROM TAB WHERE TAB_CODE = 'ZS02' INSERT INTO TAB (TAB_CODE, NAME, STATE) VALUES ('ZS02', 'Z2', '1') SELECT 1");
                var r = Query(c, "PROC_SALE_PROCESS", CommandType.StoredProcedure,
                    "@TABLECODE", "ZS02", "@SALEDATE", Day, "@CHECKNO", "90002", "@CLOSETIME", "00:00", "@CASHBOX", "CB101", "@POSID", "01",
                    "@REGEMP", "100000", "@CUSTOMER", "10000000", "@ADDPOINT", 0.0, "@CLEAR_GBN", "3", "@PAGERNO", "", "@TAXAPP", "0").Rows[0];
                Assert.Equal("1", r["RESULT"].ToString());
                var h = Query(c, "SELECT CHECK_LINK, AMT, TAX1, TAMT, (SELECT COUNT(*) FROM SALE_D D WHERE D.HDATE = H.HDATE AND D.HNO = H.HNO) AS LINES, (SELECT SUM(TAPPAMT) FROM VIEW_SALE_AC A WHERE A.HDATE = H.HDATE AND A.HNO = H.HNO) AS PAID FROM SALE_H H WHERE HDATE = @h AND HNO = @n",
                    CommandType.Text, "@h", r["HDATE"], "@n", r["HNO"]).Rows[0];
                Assert.Equal(Day + "90002", h["CHECK_LINK"].ToString());
                Assert.Equal("30.240", h["TAMT"].ToString());
                Assert.Equal("2.240", h["TAX1"].ToString());
                Assert.Equal("3", h["LINES"].ToString());
                Assert.Equal("30.240", h["PAID"].ToString());
                var left = Query(c, "SELECT (SELECT COUNT(*) FROM ORDER_H WHERE SALEDATE = @d AND CHECK_NO = '90002') AS OPEN_CHECKS, (SELECT STATE FROM TAB WHERE TAB_CODE = 'ZS02') AS STATE",
                    CommandType.Text, "@d", Day).Rows[0];
                Assert.Equal("0", left["OPEN_CHECKS"].ToString());
                Assert.Equal("0", left["STATE"].ToString());
            }
        }

        [Fact]
        public void Settings_give_messages_by_language_and_security_by_class()
        {
            using (var c = TSqlStandInTests.Open())
            {
                var t = Query(c, @"SELECT (SELECT COALESCE(ARA, ENG) FROM MESSAGE WHERE MSG_ID = '1586') AS CHECK_ARA,
                    (SELECT ENG FROM MESSAGE WHERE MSG_ID = '1137') AS DELIVERY,
                    dbo.F_SECURITY('1234', 'SU100') AS MANAGER, dbo.F_SECURITY('no such', 'SU100') AS NOBODY,
                    (SELECT PORT FROM POSUNIT WHERE POS_ID = '01' AND UNITTYPE = 'K02') AS K02");
                Assert.Equal("Check", t.Rows[0]["CHECK_ARA"]);
                Assert.Equal("Delivery", t.Rows[0]["DELIVERY"]);
                Assert.Equal("100000", t.Rows[0]["MANAGER"]);
                Assert.Equal(DBNull.Value, t.Rows[0]["NOBODY"]);
                Assert.Equal("LPT1", t.Rows[0]["K02"]);
            }
        }
    }
}
