/*
 * Integration tests that drive the POS kitchen and print code end to end against a live database,
 * a CUPS PDF queue and a file standing in for LPT1. Each test seeds its own ORDER_*, SALE_* or
 * POSUNIT rows, changes CF122 flags or unit settings only inside try/finally, runs one print entry
 * point, and reads back what reached the printers. Tickets snapshots the PDF list and the LPT1
 * file length before a job. Only output produced after that snapshot and holding the check number
 * or a unique token is matched. Regex asserts then fix the order of lines within a ticket.
 */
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
    // Rows of these tests: orders of SALEDATE 20991111 on table K11 (checks 9xxxx), items 911101/911102, sale 20991112-9501.
    public class KitchenTests
    {
        /// <summary>
        /// Every order row these tests seed uses this sale date, so the deletes in Order clear only
        /// test data.
        /// </summary>
        private const string Day = "20991111";
        /// <summary>
        /// Decodes the raw LPT1 bytes into text that the asserts can search for.
        /// </summary>
        private static readonly Encoding Bytes = Encoding.GetEncoding(28591);
        /// <summary>
        /// K02 writes raw bytes into this file, and Lpt1 reads only what was appended after a
        /// recorded length.
        /// </summary>
        private static string Lpt => Path.Combine(PrintingTests.PrnDir, "lpt1.bin");

        /// <summary>
        /// xUnit builds a new instance for each test, so this reseeding runs before every test and
        /// undoes item rows a test may have changed.
        /// </summary>
        public KitchenTests()
        {
            Initializer.Initialize();
            // The table row is inserted only when missing, so reruns do not hit a duplicate key.
            Sql("IF NOT EXISTS (SELECT 1 FROM TAB WHERE TAB_CODE = 'K11') INSERT INTO TAB (TAB_CODE, NAME, LOCK, STATE) VALUES ('K11', 'KT TABLE 11', 'N', '0')");
            // ITEM_PRINT rows are removed before their ITEM rows, and the fresh inserts below
            // always start from a known routing.
            Sql("DELETE FROM ITEM_PRINT WHERE ITEM_CODE IN ('911101', '911102', '911103'); DELETE FROM ITEM WHERE ITEM_CODE IN ('911101', '911102', '911103')");
            Sql("INSERT INTO ITEM (ITEM_CODE, NAME1, NAME2, PRICE) VALUES ('911101', 'KT BURGER', 'BURGER 2', 9), ('911102', 'KT SALAD', NULL, 5), ('911103', 'KT FRIES', NULL, 3)");
            // Routing: burger and salad go to PT101 and PT102, fries only to PT102. K1 relies on
            // this when it expects fries on K02 and on neither K01 ticket.
            Sql("INSERT INTO ITEM_PRINT (ITEM_CODE, BAS_PT) VALUES ('911101', 'PT101'), ('911101', 'PT102'), ('911102', 'PT101'), ('911102', 'PT102'), ('911103', 'PT102')");
        }

        /// <summary>
        /// Every seed statement must report 0, so a failed SQL statement fails the test at once
        /// rather than later in a print assert.
        /// </summary>
        private static void Sql(string sql) => Assert.Equal(0, clsDBProcess.DBExec(sql));

        // an open order on table K11: line 1 = 2 x KT BURGER with modifier "NO CHEESE" and memo "WELL DONE", line 2 = KT SALAD (held until holdTime)
        private static void Order(string check, string busiType = "D", string holdTime = null)
        {
            // Clears all four order tables for the check first, so a rerun with the same check
            // number starts from an empty order.
            foreach (string t in new[] { "ORDER_H", "ORDER_D", "ORDER_M", "ORDER_K" })
                Sql($"DELETE FROM {t} WHERE SALEDATE = '{Day}' AND CHECK_NO = '{check}'");
            Sql($"INSERT INTO ORDER_H (TAB_CODE, SALEDATE, CHECK_NO, PERSON, BUSI_TYPE, SERVER_EMPCODE, STATE) VALUES ('K11', '{Day}', '{check}', 2, '{busiType}', '100000', '0')");
            Sql($"INSERT INTO ORDER_D (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, POS_ID, ITEM_CODE, ITEM_SUBMENU, QTY, PRICE, BUSI_TYPE, HOLDTIME) VALUES "
                + $"('K11', '{Day}', '{check}', 1, 0, '01', '911101', '911101', 2, 9, '{busiType}', NULL), "
                + $"('K11', '{Day}', '{check}', 2, 0, '01', '911102', '911102', 1, 5, '{busiType}', {(holdTime == null ? "NULL" : "'" + holdTime + "'")})");
            // TNO 1 here and TNO 2 in ORDER_K both hang on SNO 1, LNO 0, so the modifier and the
            // memo print under the burger.
            Sql($"INSERT INTO ORDER_M (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, MODIFIER_HCODE, MODIFIER_ECODE, MODIFIER_ENTITY_UNAME) VALUES ('K11', '{Day}', '{check}', 1, 0, 1, '9999', '999999', 'NO CHEESE')");
            Sql($"INSERT INTO ORDER_K (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, USEMEMO) VALUES ('K11', '{Day}', '{check}', 1, 0, 2, 'WELL DONE')");
        }


        // texts of the PDFs of a driver queue that are not in `before` (its files then) and contain `token`
        private static string[] Pdfs(string[] before, string token, int seconds = 90, string queue = "K01")
        {
            return PrintingTests.NewPdfs(queue, before, seconds, token);
        }

        // what reached LPT1 (K02) after `offset`, once it holds `token`
        private static string Lpt1(long offset, string token, int seconds = 90)
        {
            // Re-reads the whole file on each call and decodes only the bytes past offset. It
            // returns an empty string while nothing has been appended.
            Func<string> tail = () =>
            {
                byte[] b = File.ReadAllBytes(Lpt);
                return b.Length > offset ? Bytes.GetString(b, (int)offset, b.Length - (int)offset) : "";
            };
            // If the token never appears within the wait and WaitFor yields null, the current tail
            // is still returned, so the failing assert shows what did arrive.
            return PrintingTests.WaitFor(() => tail().Contains(token) ? tail() : null, seconds) ?? tail();
        }

        private static POPsAPI.Common.OrdCommon Common => Initializer.clsOrdCommon;

        // runs the job; returns the K01 tickets (PDF texts holding pdfToken) and what reached K02 (LPT1) once it holds rawToken
        private static (string[] k01, string k02) Tickets(Action job, string pdfToken, string rawToken = null, int seconds = 90)
        {
            // The snapshot is taken before the job runs, so older PDFs on K01 are never counted as
            // output of this job.
            string[] before = PrintingTests.Pdfs("K01");
            long offset = new FileInfo(Lpt).Length;
            job();
            // When rawToken is null, the LPT1 wait looks for the same token as the PDFs, normally
            // the check number.
            return (Pdfs(before, pdfToken, seconds), Lpt1(offset, rawToken ?? pdfToken, seconds));
        }

        /// <summary>
        /// ISNULL maps a cleared HOLDTIME to the text NULL, so a fired or released held line reads
        /// back as "NULL".
        /// </summary>
        private static string Hold(string check, int sno) => clsDBProcess.DBSelect($"SELECT ISNULL(CONVERT(VARCHAR(30), HOLDTIME), 'NULL') FROM ORDER_D WHERE SALEDATE = '{Day}' AND CHECK_NO = '{check}' AND SNO = {sno}", true);

        /// <summary>
        /// Writes one FILED column of the CF/122 row. Tests set it to "1" and restore "0" in
        /// finally, so later tests see the default settings.
        /// </summary>
        private static void Cf122(int field, string value) => Sql($"UPDATE BAS_D SET FILED{field} = '{value}' WHERE BASH_CODE = 'CF' AND BASD_CODE = '122'");

        // runs the action with the label printer PT103 (POSUNIT K03, printed on the CUPS queue K04) for the items
        private static void WithLabelPrinter(Action action, params string[] items)
        {
            // The K03 unit is deleted before the insert, so a row left from a failed run cannot
            // duplicate it.
            Sql("DELETE FROM POSUNIT WHERE POS_ID = '01' AND UNITTYPE = 'K03'; INSERT INTO POSUNIT (POS_ID, UNITTYPE, BAS_PT, PORT, NAME) VALUES ('01', 'K03', 'PT103', 'K04', 'KT LABEL')");
            // All items are routed to PT103 in one multi-row insert.
            Sql("INSERT INTO ITEM_PRINT (ITEM_CODE, BAS_PT) VALUES " + string.Join(", ", items.Select(i => $"('{i}', 'PT103')")));
            // The finally removes the K03 unit and every PT103 route, even when the action's
            // asserts fail.
            try { action(); }
            finally { Sql("DELETE FROM POSUNIT WHERE POS_ID = '01' AND UNITTYPE = 'K03'; DELETE FROM ITEM_PRINT WHERE BAS_PT = 'PT103'"); }
        }

        [Fact]
        public void K1_PrintOrderAndKitchen_PrintsEachItemOnBothKitchenPrinters()
        {
            Order("91001", "C");   // carry-out
            // and: the burger for seat 2, with an "ADD" modifier and a kitchen memo from the back office's lists; the salad with fries (a sub-item printed on K02 only)
            Sql($"UPDATE ORDER_D SET SEAT_NO = '2' WHERE SALEDATE = '{Day}' AND CHECK_NO = '91001' AND SNO = 1; DELETE FROM MODIFIER_ENTITY WHERE MODIFIER_ECODE = '911MOD'; " +
                "INSERT INTO MODIFIER_ENTITY (MODIFIER_ECODE, NAME, ITEM_CODE) VALUES ('911MOD', 'KT CHEESE', '911101')");
            // Adds a third modifier row (TNO 3) and a back-office kitchen memo (TNO 4) to the
            // burger. It also adds the fries as LNO 1 under salad SNO 2, which makes them a
            // sub-item of that line.
            Sql($"INSERT INTO ORDER_M (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, MODIFIER_HCODE, MODIFIER_ECODE, ADDITIONAL_CODE) VALUES ('K11', '{Day}', '91001', 1, 0, 3, '1000', '911MOD', 'MA101'); " +
                $"INSERT INTO ORDER_K (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, BAS_KM) VALUES ('K11', '{Day}', '91001', 1, 0, 4, 'KM101'); " +
                $"INSERT INTO ORDER_D (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, POS_ID, ITEM_CODE, ITEM_SUBMENU, QTY, PRICE, BUSI_TYPE) VALUES ('K11', '{Day}', '91001', 2, 1, '01', '911102', '911103', 1, 3, 'C')");
            // The bill queue B00 is snapshotted separately, because Tickets only watches K01 and
            // LPT1.
            string[] bills = PrintingTests.Pdfs("B00");
            var t = Tickets(() => OrderHelper.PrintOrderAndKitchen(Day, "91001", false), "91001");
            string bill = Assert.Single(Pdfs(bills, "Check# 91-001", queue: "B00"));   // the order bill (lines of one time in any order)
            Assert.Matches(@"2\s+KT BURGER", bill);
            Assert.Matches(@"1\s+KT SALAD", bill);
            // Fries are routed only to PT102, so K01 receives exactly the burger and salad
            // tickets.
            Assert.Equal(2, t.k01.Length);   // one ticket per item (CF122/6 = 0)
            string burger = t.k01.Single(x => x.Contains("KT BURGER"));
            // The regex pins the order within the burger ticket: table and check, seat, quantity
            // and name, then modifiers, memos, and the Manager line last.
            Assert.Matches(@"KT TABLE 11\s*91001\s+Seat#: 2\s+2\s+KT BURGER\s+NO CHEESE\s+ADD - KT CHEESE\s+No onion\s+WELL DONE[\s\S]*Manager", burger);
            Assert.DoesNotContain("KT SALAD", burger);
            Assert.DoesNotContain("KT FRIES", string.Concat(t.k01));
            // On K02 both items arrive in one stream: the burger block first, then the salad block
            // with the fries under it, each closed by Manager.
            Assert.Matches(@"KT TABLE 11\s+91001[\s\S]*Seat#: 2[\s\S]*2 KT BURGER[\s\S]*NO CHEESE[\s\S]*ADD - KT CHEESE[\s\S]*No onion[\s\S]*WELL DONE[\s\S]*Manager[\s\S]*KT TABLE 11\s+91001[\s\S]*1 KT SALAD[\s\S]*1 KT FRIES[\s\S]*Manager", t.k02);
        }

        [Fact]
        public void K1_Update_PrintsOnlyLinesAddedSinceTheLastSave()
        {
            // placed, then updated with one more line, through InsertOrder as a front end does
            var order = new Models.Order { OrderType = Models.Order.OrderTypeEnum.DINEIN, TableCode = "K11" };
            foreach (double qty in new[] { 2, 4, 1 })
                order.OrderItems.Add(new Models.OrderItem { ItemCode = "911101", Qty = qty, OverridePrice = 9 });
            // The first save has both print flags off, so the three burger lines are stored
            // without any kitchen output that a later Tickets call could pick up.
            Models.OrderID id = POPsAPI.Repositories.OrderRepository.InsertOrder(order, new POPsAPI.Repositories.Bundle.InsertOrderBundle { PrintKitchen = false, PrintOrder = false }, Models.Enum.SourceTypeEnum.MYPOPS_MOBILE, null);
            // Each pass appends one salad line and saves the same order again under the returned
            // SaleDate and CheckNo. The second pass (qty 6) must not reprint the qty 3 salad from
            // the first pass.
            foreach (int qty in new[] { 3, 6 })
            {
                order.OrderItems.Add(new Models.OrderItem { ItemCode = "911102", Qty = qty, OverridePrice = 5 });
                // Only PrintOrder is set to false here, so this save prints kitchen tickets.
                var t = Tickets(() => POPsAPI.Repositories.OrderRepository.InsertOrder(order, new POPsAPI.Repositories.Bundle.InsertOrderBundle { PrintOrder = false }, Models.Enum.SourceTypeEnum.MYPOPS_MOBILE, null, id.SaleDate, id.CheckNo), id.CheckNo);
                Assert.Contains("UPDATE", Assert.Single(t.k01));
                Assert.Matches(qty + @"\s+KT SALAD", t.k01[0]);
                Assert.Contains(qty + " KT SALAD", t.k02);
                // The LPT1 text is cut at the first check number, so text before this check's
                // ticket does not count when the burger is asserted absent.
                Assert.DoesNotContain("KT BURGER", t.k01[0] + t.k02.Substring(t.k02.IndexOf(id.CheckNo)));
            }
        }

        [Fact]
        public void K1_OneTicketPerCheck_MarksTheItemsEditedInTheKitchenMemoList()
        {
            Order("91003");
            var memo = new Models.KitchenMemo.OrderList();
            // The memo list marks only the burger line as edited. The single per-check ticket must
            // flag that line while still listing the salad.
            memo.Orders.Add(new Models.KitchenMemo.OrderList.Order(new Models.KitchenMemo.MenuItem("1", "9", "0", "911101", "KT BURGER", Models.KitchenMemo.SubProcessType.NORMAL) { IsEdit = true }));
            // Field 6 set to "1" selects one ticket per check. It is reset to "0" in finally.
            Cf122(6, "1");
            try
            {
                var t = Tickets(() => Common.kitchenPrintout(Common.MakeKitchenBill(Day, "91003", false, 1, "DINEIN", "D", false, memo, "01")), "91003");
                foreach (string ticket in new[] { Assert.Single(t.k01), t.k02 })
                    Assert.Matches(@"CHANGE[\s\S]{0,30}2\s+KT BURGER[\s\S]*1\s+KT SALAD", ticket);
            }
            finally
            {
                Cf122(6, "0");
            }
        }

        [Fact]
        public void K1_LabelPrinterPT103_PrintsOneLabelPerItem()
        {
            Order("91004");
            WithLabelPrinter(() =>
            {
                string[] before = PrintingTests.Pdfs("K04");
                OrderHelper.PrintOrderAndKitchen(Day, "91004", false, false, true);
                // Salad labels come first in the array, so labels[1] is the burger label. The
                // count of 2 and the DoesNotContain check show that no label carries both items.
                string[] labels = Pdfs(before, "KT SALAD", queue: "K04").Concat(Pdfs(before, "KT BURGER", queue: "K04")).ToArray();
                Assert.Equal(2, labels.Length);
                Assert.Matches(@"2\s+KT BURGER[\s\S]*NO CHEESE[\s\S]*WELL DONE[\s\S]*Manager", labels[1]);
                Assert.DoesNotContain("KT SALAD", labels[1]);
            }, "911101", "911102");
        }

        [Fact]
        public void K2_PrintKitchenNow_FiresTheHeldItem()
        {
            // A hold one hour ahead keeps the salad out of normal kitchen printing until
            // PrintKitchenNow fires it.
            Order("92001", holdTime: DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss"));
            Cf122(14, "1");   // table and check at the foot of the ticket, also on the label of the held cola
            try
            {
                WithLabelPrinter(() =>
                {
                    string[] labels = PrintingTests.Pdfs("K04");
                    // "2" is the salad's SNO. Only that line is expected on K01, K02 and the label
                    // queue.
                    var t = Tickets(() => Common.Printout(Common.PrintKitchenNow(Day, "92001", "2", true)), "92001");
                    Assert.Contains("KT SALAD", Assert.Single(t.k01));
                    Assert.Contains("KT TABLE 11", t.k01[0]);
                    Assert.Contains("1 KT SALAD", t.k02);
                    Assert.DoesNotContain("KT BURGER", t.k01[0] + t.k02);
                    // With field 14 on, the table name and check number follow the item at the
                    // foot of the label.
                    Assert.Matches(@"1\s+KT SALAD[\s\S]*KT TABLE 11\s+92001", Assert.Single(Pdfs(labels, "KT SALAD", queue: "K04")));
                }, "911102");
            }
            finally { Cf122(14, "0"); }
            // Firing clears HOLDTIME on the line.
            Assert.Equal("NULL", Hold("92001", 2));

            // K02 as an MD210 label printer: the fired line gets a label with the check's bar code
            Sql("UPDATE POSUNIT SET POSMODEL = 'MD210' WHERE POS_ID = '01' AND UNITTYPE = 'K02'");
            try
            {
                long offset = new FileInfo(Lpt).Length;
                // K02 was switched to MD210 just above. The salad line is fired again and its raw
                // output is read from LPT1.
                Common.Printout(Common.PrintKitchenNow(Day, "92001", "2", false));
                string label = Lpt1(offset, "KT SALAD");
                // The bar code data is the sale date followed by the check number.
                Assert.Contains("B100,10,0,3,1,5,50,B,\"" + Day + "92001\"", label);
                Assert.Contains("A100,100,0,4,1,1,N,\"  1 KT SALAD\"", label);
            }
            finally { Sql("UPDATE POSUNIT SET POSMODEL = NULL WHERE POS_ID = '01' AND UNITTYPE = 'K02'"); }
        }

        [Fact]
        public void K3_PrintKitchenNow_Reprint_ReprintsTheChosenItemsMarkedReprintAndRush()
        {
            Order("93001");
            // The ArrayList holds the SNOs to reprint, here the burger line only. Both printers
            // must mark it REPRINT and RUSH and leave the salad out.
            var t = Tickets(() => Common.kitchenPrintout(Common.PrintKitchenNow_Reprint(Day, "93001", new ArrayList { "1" }, false, true)), "93001");
            foreach (string ticket in new[] { Assert.Single(t.k01), t.k02 })
            {
                Assert.Contains("KT BURGER", ticket);
                Assert.Contains("REPRINT", ticket);
                Assert.Contains("RUSH", ticket);
                Assert.DoesNotContain("KT SALAD", ticket);
            }
        }

        [Fact]
        public void K4_PrintTimer_ReleasesDueHeldItems()
        {
            // The hold time is set two seconds in the past, so the salad is already due when the
            // timer checks it.
            Order("94001", holdTime: DateTime.Now.AddSeconds(-2).ToString("yyyy-MM-dd HH:mm:ss"));
            // The wait is raised to 120 s because the release only runs on a periodic timer cycle.
            var t = Tickets(() => Common.setPrintTimer(true), "94001", seconds: 120);   // every 30th tick (48 s) of the print timer
            Assert.Contains("KT SALAD", Assert.Single(t.k01));
            Assert.Contains("Manager", t.k01[0]);
            Assert.Contains("1 KT SALAD", t.k02);
            Assert.DoesNotContain("KT BURGER", t.k01[0] + t.k02);
            // Releasing the held line also clears its HOLDTIME.
            Assert.Equal("NULL", Hold("94001", 2));
        }

        [Fact]
        public void K4_OneTicketPerCheck_EachHeldCheckGetsItsOwnTicketWithTableAndCheckBelow()
        {
            // Both checks hold a salad that is already due, so one timer cycle releases both.
            Order("94101", holdTime: DateTime.Now.AddSeconds(-2).ToString("yyyy-MM-dd HH:mm:ss"));
            Order("94102", holdTime: DateTime.Now.AddSeconds(-2).ToString("yyyy-MM-dd HH:mm:ss"));
            Cf122(6, "1");    // one ticket per check
            Cf122(14, "1");   // table and check at the foot of the ticket
            try
            {
                WithLabelPrinter(() =>   // the held salads go to the label printer too: each label with its own table and check
                {
                    // `before` is taken here because Tickets snapshots again inside and then
                    // matches only 94102. The 94101 ticket is therefore looked up against this
                    // earlier snapshot.
                    string[] before = PrintingTests.Pdfs("K01"), labels = PrintingTests.Pdfs("K04");
                    var t = Tickets(() => Common.setPrintTimer(true), "94102", seconds: 120);
                    Assert.Matches(@"KT SALAD[\s\S]*Manager[\s\S]*KT TABLE 11\s+94102", Assert.Single(t.k01));
                    Assert.DoesNotContain("94101", t.k01[0]);
                    Assert.Matches(@"KT SALAD[\s\S]*Manager[\s\S]*KT TABLE 11\s+94101", Assert.Single(Pdfs(before, "94101")));
                    // On K02 both checks land in one stream, 94101 before 94102, each with its own
                    // table and check after Manager.
                    Assert.Matches(@"Manager[\s\S]*KT TABLE 11\s+94101[\s\S]*Manager[\s\S]*KT TABLE 11\s+94102", t.k02);
                    foreach (string check in new[] { "94101", "94102" })
                        Assert.Matches(@"KT SALAD[\s\S]*KT TABLE 11\s+" + check, Assert.Single(Pdfs(labels, check, queue: "K04")));
                }, "911102");
            }
            finally
            {
                Cf122(6, "0");
                Cf122(14, "0");
            }
        }

        [Fact]
        public void K5_MakeAllVOID_PrintsVoidTicketsOfAnOpenOrderAndOfASale()
        {
            Order("95001");
            // Cancelling the open order must print ALL CANCELED on every K01 ticket, with the
            // burger on at least one.
            var t = Tickets(() => POPsAPI.Repositories.OrderRepository.CancelOrder("K11", Day, "95001", "KT VOID"), "95001");   // K5 through its caller
            Assert.All(t.k01, x => Assert.Contains("ALL CANCELED", x));
            Assert.Contains(t.k01, x => x.Contains("KT BURGER"));
            Assert.Contains("ALL CANCELED", t.k02);
            Assert.Contains("KT SALAD", t.k02);

            Sql("DELETE FROM SALE_H WHERE HDATE = '20991112' AND HNO = '9501'; DELETE FROM SALE_D WHERE HDATE = '20991112' AND HNO = '9501'");
            // CHECK_LINK joins the sale date and the check number. The void is then searched by
            // check 95002, which shows the link is printed rather than the sale number.
            Sql($"INSERT INTO SALE_H (HDATE, HNO, CHECK_LINK, TAB_CODE, POS_ID, SERVER_EMPCODE) VALUES ('20991112', '9501', '{Day}95002', 'K11', '01', '100000')");
            Sql("INSERT INTO SALE_D (HDATE, HNO, SNO, LNO, ITEM_CODE, ITEM_SUBMENU, QTY, PRICE) VALUES ('20991112', '9501', 1, 0, '911101', '911101', 3, 9)");
            // MakeAllVOID_SALE only builds the output, and Printout sends it to the printers.
            t = Tickets(() => Common.Printout(Common.MakeAllVOID_SALE("20991112", "9501")), "95002");
            Assert.Contains("ALL CANCELED", Assert.Single(t.k01));
            Assert.Contains("KT BURGER", t.k01[0]);
            Assert.Contains("ALL CANCELED", t.k02);
            Assert.Contains("KT BURGER", t.k02);
        }

        [Fact]
        public void K6_MoveTabBill_PrintsTheTableMoveAndJoinNotices()
        {
            // Single throws unless exactly one port row has the unit type, so a missing or doubled
            // K01 or K02 unit fails here.
            System.Data.DataRow[] ports = clsConfig.getPorts();
            SortedList raw = new SortedList();
            var t = Tickets(() =>
            {
                // The direct variant prints on the K01 row at once. The flag true gives the TABLE
                // MOVE notice asserted below.
                Common.Direct_MakeMoveTabBill("KT SRC 11", "KT DST 12", true, ports.Single(r => r["UNITTYPE"].ToString() == "K01"));
                // This variant only fills `raw` by ref. The flag false gives the TABLE JOIN
                // notice, which reaches LPT1 only through the kitchenPrintout call that follows.
                Common.MakeMoveTabBill("KT SRC 13", "KT DST 14", false, ref raw, ports.Single(r => r["UNITTYPE"].ToString() == "K02"));
                Common.kitchenPrintout(raw);
            }, "KT SRC 11", "KT SRC 13");
            // The PDF and raw waits use different source tables as tokens, so each notice is
            // matched on its own printer.
            Assert.Contains("TABLE MOVE", Assert.Single(t.k01));
            Assert.Contains("KT DST 12", t.k01[0]);
            Assert.Contains("TABLE JOIN", t.k02);
            Assert.Contains("TARGET TABLE : KT DST 14", t.k02);
        }

        [Fact]
        public void P1_Printout_QueuesListsThatThePrintTimerPrintsInTurn()
        {
            // A random suffix on each text means output from earlier runs in lpt1.bin can never
            // match.
            string cash = "KT P1 CASH " + Guid.NewGuid().ToString("N").Substring(0, 6), kitchen = "KT P1 KITCHEN " + Guid.NewGuid().ToString("N").Substring(0, 6);
            long offset = new FileInfo(Lpt).Length;
            Common.Printout(new ArrayList { "CASH", cash, "PRTF(CUT,F)" });                                           // "CASH" lists go to LPT1
            Common.Printout(new SortedList { { "PT102", new ArrayList { "PRTF(@)", kitchen, "PRTF(CUT,F)" } } });   // kitchen lists by printer key
            string raw = Lpt1(offset, kitchen);
            // The cash index must fall between 0 and the kitchen index. That proves the cash text
            // was printed, and printed before the kitchen list queued after it.
            Assert.InRange(raw.IndexOf(cash), 0, raw.IndexOf(kitchen));

            // a printer whose COM port cannot be opened is reported and skipped: the printers after it still print
            Sql("DELETE FROM POSUNIT WHERE POS_ID = '01' AND UNITTYPE = 'K05'; INSERT INTO POSUNIT (POS_ID, UNITTYPE, BAS_PT, PORT, NAME) VALUES ('01', 'K05', 'PT100', 'COM8', 'KT DEAD KITCHEN')");
            try
            {
                offset = new FileInfo(Lpt).Length;
                // SortedList orders its keys, so PT100 on the failing COM8 is tried before PT102.
                // The PT102 text must still reach LPT1.
                Common.kitchenPrintout(new SortedList { { "PT100", new ArrayList { "KT P1 DEAD" } }, { "PT102", new ArrayList { "PRTF(@)", kitchen + " AFTER", "PRTF(CUT,F)" } } });
                // The wait is cut to 10 s, because the PT102 output should follow soon after the
                // failed port.
                Assert.Contains(kitchen + " AFTER", Lpt1(offset, kitchen + " AFTER", 10));
            }
            finally { Sql("DELETE FROM POSUNIT WHERE POS_ID = '01' AND UNITTYPE = 'K05'"); }
        }

        [Fact]
        public void P2_RemotePrinter_PrintsRowsOnANamedPortOrPrinter()
        {
            // GetContent builds one printable row, and the same list is reused with a new row for
            // the second call.
            var rows = new System.Collections.Generic.List<string[]> { PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "KT P2 PORT K01") };
            string[] before = PrintingTests.Pdfs("K01");
            // PrintByPortName resolves the POSUNIT unit type, while Print below takes the printer
            // name directly.
            RemotePrinter.PrintByPortName("K01", rows, 1, Models.Enum.PrintSizeEnum.Option0);   // POSUNIT unit type K01 -> printer K01
            rows[0] = PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "KT P2 PRINTER K01");
            RemotePrinter.Print("K01", rows, 1, Models.Enum.PrintSizeEnum.Default);
            Assert.Single(Pdfs(before, "KT P2 PORT K01"));
            Assert.Single(Pdfs(before, "KT P2 PRINTER K01"));
            // An unknown printer name raises PrintFailedException.
            Assert.Throws<POPsAPI.Exceptions.PrintFailedException>(() => RemotePrinter.Print("KT_NO_PRINTER", rows, 1, Models.Enum.PrintSizeEnum.Default));
        }

        [Fact]
        public void P3_CheckPorts_WarnsOfAComPortThatCannotBeOpened()
        {
            Sql("DELETE FROM POSUNIT WHERE POS_ID = '01' AND UNITTYPE IN ('K05', 'K06')");
            // Two COM units are added, and the final assert expects a warning only for the COM8
            // unit.
            Sql("INSERT INTO POSUNIT (POS_ID, UNITTYPE, BAS_PT, PORT, NAME) VALUES ('01', 'K05', 'PT105', 'COM9', 'KT COM KITCHEN'), ('01', 'K06', 'PT106', 'COM8', 'KT DEAD KITCHEN')");
            var seen = new System.Collections.Generic.List<string>();
            // The timer polls every 200 ms for open message forms, records each form's lblMessage
            // text and closes it, so no message form stays open.
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (var f in System.Windows.Forms.Application.OpenForms.OfType<F_BAS_MESSAGE>().ToList())
                {
                    seen.Add(f.Controls.Find("lblMessage", true)[0].Text);
                    f.Close();
                }
            };
            try
            {
                timer.Start();
                // The timer is started before CheckPorts, so any message form it shows is
                // collected while the check runs.
                Common.CheckPorts();
            }
            finally
            {
                timer.Dispose();
                Sql("DELETE FROM POSUNIT WHERE POS_ID = '01' AND UNITTYPE IN ('K05', 'K06')");
            }
            // Equality with a one-element array also proves that no other message appeared,
            // including none for COM9.
            Assert.Equal(new[] { "The port of KT DEAD KITCHEN cannot be opened." }, seen);
        }
    }
}
