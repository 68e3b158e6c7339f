/*
 * Exercises the ZENMETOR.Util settings readers in clsConfig and the clsDBProcess wrappers against
 * a live database. Each test first deletes and inserts its own rows through Exec or BasD, so it
 * can rerun on the same database, then reads them back. The DB helpers are checked in their text,
 * SqlCommand, DataTable, DataSet and ArrayList forms. The tests pin down the return codes: 0 on
 * success, -1 when the SQL fails, and an empty string when a scalar query finds nothing or fails.
 * The last test builds AES cipher text with the IV in front and checks that DecryptString reads it
 * back.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    // ZENMETOR.Util: settings and DB helper against rows the tests put in (keys Z1.., ZT.., Z0n)
    public class UtilTests
    {
        private static void Exec(string sql)
        {
            // Asserting 0 makes a failed setup statement stop the test at the setup, not at a
            // later confusing read.
            Assert.Equal(0, clsDBProcess.DBExec(sql, true));
        }

        private static void BasD(string bash, string basd, string name, string filed1, string filed3)
        {
            // Values are pasted into the SQL inside quotes, so none may contain a single quote.
            // The delete first lets the insert repeat on rerun.
            Exec("DELETE FROM BAS_D WHERE BASH_CODE = '" + bash + "' AND BASD_CODE = '" + basd + "'; " +
                 "INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED3, HIDE) VALUES ('" + bash + "', '" + basd + "', N'" + name + "', N'" + filed1 + "', N'" + filed3 + "', '0')");
        }

        [Fact]
        public void Codevals_ReadBasDColumns()
        {
            BasD("Z1", "120", "Receipt", "A", "2");
            // The key is BASH_CODE and BASD_CODE run together. Index 3 gives the FILED3 value "2"
            // written by BasD.
            Assert.Equal("2", clsConfig.codevals("Z1120", 3));
            Assert.Equal("Receipt", clsConfig.codeval("Z1120"));
            Assert.Equal("Receipt", clsConfig.codevals("Z1", "120", "NAME"));
            // A code with no row gives "", not null.
            Assert.Equal("", clsConfig.codevals("Z1999", 3));
        }

        [Fact]
        public void Getprintmsg_UsesPrintLanguageWithEnglishFallback()
        {
            Exec("DELETE FROM MESSAGE WHERE MSG_ID IN ('ZT0001', 'ZT0002'); " +
                 "INSERT INTO MESSAGE (MSG_ID, ENG, ARA) VALUES ('ZT0001', N'Total', N'المجموع'); " +
                 "INSERT INTO MESSAGE (MSG_ID, ENG, ARA) VALUES ('ZT0002', N'Change', NULL)");
            // The expected text depends on the print language: the Arabic column only when it is
            // ARA, English otherwise.
            Assert.Equal(clsConfig.GetPRTLang() == "ARA" ? "المجموع" : "Total", clsConfig.getprintmsg("ZT0001"));
            // ZT0002 has a NULL Arabic column, so English comes back in either language.
            Assert.Equal("Change", clsConfig.getprintmsg("ZT0002"));
        }

        [Fact]
        public void GetPORT_ReadsPosUnitOfThisPos()
        {
            Exec("DELETE FROM POSUNIT WHERE POS_ID = '" + clsUtil.getposid() + "' AND UNITTYPE = 'Z01'; " +
                 "INSERT INTO POSUNIT (POS_ID, UNITTYPE, BAS_PT, PORT, NAME, POSMODEL, PORTPROP) " +
                 "VALUES ('" + clsUtil.getposid() + "', 'Z01', 'PT901', 'COM7', N'Test unit', 'MD300', '9600,None,8,1,None')");
            // Reads the row for this POS and unit type Z01.
            Assert.Equal("COM7", clsConfig.GetPORT("Z01"));
            Assert.Equal("9600,None,8,1,None", clsConfig.GetPORTPROP("Z01"));
            // No Z02 row for this POS gives "".
            Assert.Equal("", clsConfig.GetPORT("Z02"));
        }

        [Fact]
        public void GetBtnLayoutInfo_PutsThisPosRowsFirst()
        {
            // One row has a blank POS_ID and the other belongs to this POS, both on layout type 0
            // of ZTFORM.
            Exec("DELETE FROM BTN_LAYOUT WHERE FORMTYPE = 'ZTFORM'; " +
                 "INSERT INTO BTN_LAYOUT (POS_ID, FORMTYPE, BUSI_TYPE, LAYOUTTYPE, CODE, FONTKIND, FONTSIZE, FONTCOLOR) VALUES ('', 'ZTFORM', '', '0', '', N'Arial', 9, '000000'); " +
                 "INSERT INTO BTN_LAYOUT (POS_ID, FORMTYPE, BUSI_TYPE, LAYOUTTYPE, CODE, X, Y, PAGE, FONTKIND, FONTSIZE, FONTCOLOR) VALUES ('" + clsUtil.getposid() + "', 'ZTFORM', 'D', '0', 'BTN_PAY', 2, 1, 0, N'Tahoma', 12, 'FF0000')");
            DataRow[] rows = clsConfig.GetBtnLayoutInfo("ZTFORM", "0");
            // Both rows come back, with this POS's row first.
            Assert.Equal(2, rows.Length);
            Assert.Equal(clsUtil.getposid(), rows[0]["POS_ID"].ToString());
            // The overload that takes POS, business type, X 2, Y 1 and page 0 finds exactly the
            // BTN_PAY row.
            Assert.Equal("BTN_PAY", clsConfig.GetBtnLayoutInfo(clsUtil.getposid(), "ZTFORM", "D", 2, 1, 0, "0")[0]["CODE"].ToString());
        }

        [Fact]
        public void DBSelect_Scalar_FirstColumnOfFirstRowOrEmpty()
        {
            BasD("Z2", "100", "Alpha", "x", "1");
            // A two-column query returns only the first column of the first row.
            Assert.Equal("Alpha", clsDBProcess.DBSelect("SELECT NAME, BASD_CODE FROM BAS_D WHERE BASH_CODE = 'Z2'"));
            Assert.Equal("Alpha", clsDBProcess.DBSelect("SELECT NAME FROM BAS_D WHERE BASH_CODE = 'Z2'", true));
            SqlCommand cmd = new SqlCommand("SELECT NAME FROM BAS_D WHERE BASH_CODE = @bash AND BASD_CODE = @basd");
            cmd.Parameters.AddWithValue("@bash", "Z2");
            cmd.Parameters.AddWithValue("@basd", SqlDbType.Char).Value = "100";
            Assert.Equal("Alpha", clsDBProcess.DBSelect(cmd));
            // No matching row and a failing query (next line) both give "".
            Assert.Equal("", clsDBProcess.DBSelect("SELECT NAME FROM BAS_D WHERE BASH_CODE = 'Z2' AND BASD_CODE = '999'", true));
            Assert.Equal("", clsDBProcess.DBSelect("SELECT NAME FROM NO_SUCH_TABLE_ZT", true));
        }

        [Fact]
        public void DBSelect_DataTable_KeepsQueryColumnNames()
        {
            BasD("Z3", "100", "Alpha", "x", "1");
            BasD("Z3", "101", "Beta", "y", "2");
            DataTable dt = new DataTable();
            // The alias CODE_NO is kept as the column name. ORDER BY makes Rows[1] the Beta row.
            Assert.Equal(0, clsDBProcess.DBSelect("SELECT BASD_CODE AS CODE_NO, NAME FROM BAS_D WHERE BASH_CODE = 'Z3' ORDER BY BASD_CODE", dt, true, true));
            Assert.Equal("CODE_NO", dt.Columns[0].ColumnName);
            Assert.Equal("Beta", dt.Rows[1]["NAME"].ToString());

            SqlCommand cmd = new SqlCommand("SELECT FILED3 FROM BAS_D WHERE BASH_CODE = @bash ORDER BY BASD_CODE");
            cmd.Parameters.AddWithValue("@bash", "Z3");
            DataTable dt2 = new DataTable();
            Assert.Equal(0, clsDBProcess.DBSelect(cmd, dt2, false));
            Assert.Equal(2, dt2.Rows.Count);
            // A missing table gives -1.
            Assert.Equal(-1, clsDBProcess.DBSelect("SELECT * FROM NO_SUCH_TABLE_ZT", new DataTable(), true, true));
        }

        [Fact]
        public void DBSelect_DataSet_OneTablePerResultSet()
        {
            BasD("Z4", "100", "Alpha", "x", "1");
            DataSet ds = new DataSet();
            // Two statements in one batch fill two tables in order, so Tables[1] holds FILED1 and
            // FILED3.
            Assert.Equal(0, clsDBProcess.DBSelect("SELECT NAME FROM BAS_D WHERE BASH_CODE = 'Z4'; SELECT FILED1, FILED3 FROM BAS_D WHERE BASH_CODE = 'Z4'", ds, true));
            Assert.Equal(2, ds.Tables.Count);
            Assert.Equal("x", ds.Tables[1].Rows[0]["FILED1"].ToString());

            SqlCommand cmd = new SqlCommand("SELECT NAME FROM BAS_D WHERE BASH_CODE = @bash; SELECT COUNT(*) AS CNT FROM BAS_D WHERE BASH_CODE = @bash");
            cmd.Parameters.AddWithValue("@bash", "Z4");
            DataSet ds2 = new DataSet();
            Assert.Equal(0, clsDBProcess.DBSelect(cmd, ds2, true));
            // Only one Z4 row exists, so COUNT(*) is 1.
            Assert.Equal("1", ds2.Tables[1].Rows[0]["CNT"].ToString());

            ArrayList sqls = new ArrayList { "SELECT NAME FROM BAS_D WHERE BASH_CODE = 'Z4'", "SELECT FILED3 FROM BAS_D WHERE BASH_CODE = 'Z4'" };
            DataSet ds3 = new DataSet();
            // Each query in the list fills its own table, in list order.
            Assert.Equal(0, clsDBProcess.DBSelect(sqls, ds3));
            // Tables[1] comes from the FILED3 query, which is "1".
            Assert.Equal("1", ds3.Tables[1].Rows[0][0].ToString());
        }

        [Fact]
        public void DBSelect_ArrayList_RowsAsStringArrays()
        {
            BasD("Z5", "100", "Alpha", "x", "1");
            // Clearing FILED1 checks how NULL comes back in the string arrays.
            Exec("UPDATE BAS_D SET FILED1 = NULL WHERE BASH_CODE = 'Z5'");
            ArrayList al = new ArrayList();
            Assert.Equal(0, clsDBProcess.DBSelect("SELECT NAME, FILED1, FILED3 FROM BAS_D WHERE BASH_CODE = 'Z5'", al, true));
            // Each row becomes a string array in column order, with NULL turned into "".
            Assert.Equal(new[] { "Alpha", "", "1" }, (string[])al[0]);

            SqlCommand cmd = new SqlCommand("SELECT BASD_CODE, NAME FROM BAS_D WHERE BASH_CODE = @bash");
            cmd.Parameters.AddWithValue("@bash", "Z5");
            ArrayList al2 = new ArrayList();
            Assert.Equal(0, clsDBProcess.DBSelect(cmd, al2));
            Assert.Equal("Alpha", ((string[])al2[0])[1]);
        }

        [Fact]
        public void DBExec_RunsTextAndCommand()
        {
            BasD("Z6", "100", "Alpha", "x", "1");
            // The return code is not checked here; the read on the next line confirms the update
            // instead.
            clsDBProcess.DBExec("UPDATE BAS_D SET NAME = N'Beta' WHERE BASH_CODE = 'Z6'");
            Assert.Equal("Beta", clsConfig.codeval("Z6100"));
            SqlCommand cmd = new SqlCommand("UPDATE BAS_D SET NAME = @name WHERE BASH_CODE = @bash");
            cmd.Parameters.AddWithValue("@name", "Gamma");
            cmd.Parameters.AddWithValue("@bash", "Z6");
            Assert.Equal(0, clsDBProcess.DBExec(cmd));
            Assert.Equal("Gamma", clsConfig.codeval("Z6100"));
            Assert.Equal(-1, clsDBProcess.DBExec("UPDATE NO_SUCH_TABLE_ZT SET A = 1", true));
        }

        [Fact]
        public void DecryptString_ReadsAesCipherText()
        {
            byte[] cipher;
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            {
                // The key is the SHA-256 hash of the key text, 32 bytes, which gives AES-256.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("test-key"));
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    // The 16-byte IV is written ahead of the cipher body, the layout DecryptString
                    // is expected to split.
                    ms.Write(aes.IV, 0, 16);
                    byte[] plain = Encoding.UTF8.GetBytes("4111111111111111");
                    using (ICryptoTransform enc = aes.CreateEncryptor())
                    {
                        byte[] body = enc.TransformFinalBlock(plain, 0, plain.Length);
                        ms.Write(body, 0, body.Length);
                    }
                    cipher = ms.ToArray();
                }
            }
            Assert.Equal("4111111111111111", EncryptDecrypt.DecryptString(Convert.ToBase64String(cipher), "test-key"));
            // Text that is not Base64 gives "" instead of throwing.
            Assert.Equal("", EncryptDecrypt.DecryptString("not base64!", "test-key"));
        }
    }
}
