using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using POPsAPI.Helper;
using ZENMETOR.Util;
using Xunit;

namespace POPsAPI.Tests
{
    // Kitchen tickets (K1-K6) and the print queue (P1-P3): K01 is a CUPS queue (PDF), K02 is LPT1 (raw bytes in lpt1.bin).
    // Orders of these tests: SALEDATE 20991111, table K11.
    public class KitchenTests
    {
        private const string Day = "20991111";
        private static readonly Encoding Bytes = Encoding.GetEncoding(28591);
        private static string Lpt => Path.Combine(PrintingTests.PrnDir, "lpt1.bin");

        public KitchenTests()
        {
            Initializer.Initialize();
            Sql("IF NOT EXISTS (SELECT 1 FROM TAB WHERE TAB_CODE = 'K11') INSERT INTO TAB (TAB_CODE, NAME, LOCK, STATE) VALUES ('K11', 'KT TABLE 11', 'N', '0')");
            Sql("DELETE FROM ITEM_PRINT WHERE ITEM_CODE LIKE 'KT11%'; DELETE FROM ITEM WHERE ITEM_CODE LIKE 'KT11%'");
            Sql("INSERT INTO ITEM (ITEM_CODE, NAME1, NAME2, PRICE) VALUES ('KT1101', 'KT BURGER', 'BURGER 2', 9), ('KT1102', 'KT SALAD', NULL, 5)");
            Sql("INSERT INTO ITEM_PRINT (ITEM_CODE, BAS_PT) VALUES ('KT1101', 'PT101'), ('KT1101', 'PT102'), ('KT1102', 'PT101'), ('KT1102', 'PT102')");
        }

        private static void Sql(string sql) => Assert.Equal(0, clsDBProcess.DBExec(sql));

        // an open order on table K11: line 1 = 2 x KT BURGER with modifier "NO CHEESE" and memo "WELL DONE", line 2 = KT SALAD (held until holdTime)
        private static void Order(string check, string busiType = "D", string holdTime = null)
        {
            foreach (string t in new[] { "ORDER_H", "ORDER_D", "ORDER_M", "ORDER_K" })
                Sql($"DELETE FROM {t} WHERE SALEDATE = '{Day}' AND CHECK_NO = '{check}'");
            Sql($"INSERT INTO ORDER_H (TAB_CODE, SALEDATE, CHECK_NO, PERSON, BUSI_TYPE, SERVER_EMPCODE, STATE) VALUES ('K11', '{Day}', '{check}', 2, '{busiType}', '100000', '0')");
            Sql($"INSERT INTO ORDER_D (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, POS_ID, ITEM_CODE, ITEM_SUBMENU, QTY, PRICE, BUSI_TYPE, HOLDTIME) VALUES "
                + $"('K11', '{Day}', '{check}', 1, 0, '01', 'KT1101', 'KT1101', 2, 9, '{busiType}', NULL), "
                + $"('K11', '{Day}', '{check}', 2, 0, '01', 'KT1102', 'KT1102', 1, 5, '{busiType}', {(holdTime == null ? "NULL" : "'" + holdTime + "'")})");
            Sql($"INSERT INTO ORDER_M (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, MODIFIER_HCODE, MODIFIER_ECODE, MODIFIER_ENTITY_UNAME) VALUES ('K11', '{Day}', '{check}', 1, 0, 1, '9999', '999999', 'NO CHEESE')");
            Sql($"INSERT INTO ORDER_K (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, USEMEMO) VALUES ('K11', '{Day}', '{check}', 1, 0, 2, 'WELL DONE')");
        }

        private static string PdfText(string pdf)
        {
            using (Process p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string s = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return s;
            }
        }

        // texts of the PDFs of queue K01 written since `since` that contain all of `tokens` (waits for at least one)
        private static string[] K01(DateTime since, params string[] tokens)
        {
            string dir = Path.Combine(PrintingTests.PrnDir, "pdf", "K01");
            Func<string[]> found = () => Directory.GetFiles(dir, "*.pdf").Where(f => File.GetLastWriteTime(f) > since).Select(PdfText)
                .Where(t => tokens.All(t.Contains)).ToArray();
            PrintingTests.WaitFor(() => found().Length > 0 ? "" : null);
            System.Threading.Thread.Sleep(1500);
            return found();
        }

        // what reached LPT1 after `offset`, once it holds all of `tokens`
        private static string K02(long offset, params string[] tokens)
        {
            Func<string> tail = () =>
            {
                byte[] b = File.ReadAllBytes(Lpt);
                return b.Length > offset ? Bytes.GetString(b, (int)offset, b.Length - (int)offset) : "";
            };
            return PrintingTests.WaitFor(() => tokens.All(tail().Contains) ? tail() : null) ?? tail();
        }

        [Fact]
        public void K1_PrintOrderAndKitchen_PrintsTheOrderOnBothKitchenPrinters()
        {
            Order("K1001");
            DateTime since = DateTime.Now.AddSeconds(-1);
            long offset = new FileInfo(Lpt).Length;
            OrderHelper.PrintOrderAndKitchen(Day, "K1001", false, false, true);
            string[] pdf = K01(since, "KT TABLE 11", "KT BURGER");
            Assert.NotEmpty(pdf);
            string raw = K02(offset, "KT BURGER", "KT SALAD");
            Assert.Contains("NO CHEESE", raw);
            Assert.Contains("WELL DONE", raw);
        }
    }
}
