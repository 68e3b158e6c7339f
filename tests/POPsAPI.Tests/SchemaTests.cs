using System.Data;
using System.Linq;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    // F_KITCHEN (db/), the rows of the K1 kitchen tickets: the only test of its seat, modifier, memo and sub-item rules
    // until they are asserted in the K1 test (KitchenTests). Rows: sale date 20991231, table ZS01, items ZS0001..ZS0003.
    public class SchemaTests
    {
        const string Day = "20991231";

        // an open check: burger (seat 2) with an ADD cheese modifier and a memo on K01 (PT101), a combo whose fries sub-item goes to K02 (PT102)
        [Fact]
        public void F_KITCHEN_lists_items_modifiers_and_memos_per_printer_without_ORDER_D_columns()
        {
            Assert.Equal(0, clsDBProcess.DBExec(string.Format(@"
                DELETE FROM ORDER_H WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
                DELETE FROM ORDER_D WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
                DELETE FROM ORDER_M WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
                DELETE FROM ORDER_K WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'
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
                INSERT INTO ORDER_K (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, BAS_KM) VALUES ('{2}', '{0}', '{1}', 1, 0, 1, 'KM101')", Day, "90001", "ZS01"), true));
            var t = new DataTable();
            Assert.Equal(0, clsDBProcess.DBSelect(string.Format(@"SELECT PORT, A.QTY, NAME, A.SNO, A.LNO, MEMO, TNO + 1 AS TNO, OD.PRICE, IsEntertainer
                FROM dbo.F_KITCHEN('{0}', '90001', '0', '01') A
                INNER JOIN ORDER_D OD ON OD.SALEDATE = '{0}' AND OD.CHECK_NO = '90001' AND OD.SNO = A.SNO AND OD.LNO = CASE WHEN A.LNO > 0 THEN A.LNO - 1 ELSE A.LNO END
                ORDER BY PORT, A.SNO, A.LNO, MEMO, TNO", Day), t, true, true));
            var rows = t.Rows.Cast<DataRow>().Select(r => r["PORT"] + "|" + r["NAME"] + "|" + r["SNO"] + "|" + r["LNO"] + "|" + r["MEMO"] + "|" + r["TNO"]).ToArray();
            Assert.Equal(new[] { "PT101|Burger [[ 2|1|0||1", "PT101|ADD - Cheese|1|0||2", "PT101||1|0|No onion|2", "PT101|Combo|2|0||1", "PT102|Fries|2|2||1" }, rows);
            Assert.Equal("3.000", t.Rows[4]["PRICE"].ToString());
        }
    }
}
