/*
 * Receipt printing tests: each seeds a sale or open order under the fixed business day HD straight
 * into the SALE_* or ORDER_* tables, or places and pays one through OrderTests, then runs one
 * OrdCommon print job and checks the printed text. Jobs that fill an ArrayList are sent with
 * Printout while the R00 unit is pointed at COM9 and read from the serial capture file; the
 * Direct_ and driver jobs print through the CUPS queue and are read back from PDFs. BAS_D fields
 * switched with Config are set back in finally blocks, and OnRawPort restores the unit's port the
 * same way, so a failed assertion leaves the shared settings as the next test expects. Every use
 * of Oc first resets the shared table info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Models;
using Models.Enum;
using POPsAPI.Common;
using OT = Models.Order.OrderTypeEnum;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    // R1-R13: each job from Initializer.Initialize() on a sale/order of its own, printed on R00 (CUPS) or COM9 (raw)
    [Collection("UI")]
    public class ReceiptTests
    {
        private const string HD = "19010110";   // business day of these tests' sales and orders

        // the shared OrdCommon after the start; the current table set as the front end (or InsertOrder) sets it: the raw
        // MakeFinalCheck reads m_tinfo.TablePagerNo and throws while no table was ever set
        private static OrdCommon Oc { get { Initializer.Initialize(); Initializer.clsOrdCommon.settinfo(new POPs.TABLEINFO()); return Initializer.clsOrdCommon; } }

        /// <summary>
        /// Unlike OrderTests.Exec, calls DBExec with the statement alone, and fails the test on any
        /// result but 0.
        /// </summary>
        private static void Sql(string sql) { Assert.Equal(0, clsDBProcess.DBExec(sql)); }

        // items <tag>B "<tag> BURGER", <tag>S "<tag> SALAD" and the modifier <tag>MOD "<tag> CHEESE" (printed "ADD - <tag> CHEESE" on the burger)
        private static void Items(string tag)
        {
            // Deleting first lets the tests recreate the same items on every run.
            Sql("DELETE FROM ITEM WHERE ITEM_CODE IN ('" + tag + "B', '" + tag + "S'); DELETE FROM MODIFIER_ENTITY WHERE MODIFIER_ECODE = '" + tag + "MOD'");
            Sql("INSERT INTO ITEM (ITEM_CODE, NAME1, PRICE) VALUES ('" + tag + "B', '" + tag + " BURGER', 6.5), ('" + tag + "S', '" + tag + " SALAD', 7)");
            Sql("INSERT INTO MODIFIER_ENTITY (MODIFIER_ECODE, NAME, ITEM_CODE) VALUES ('" + tag + "MOD', '" + tag + " CHEESE', '" + tag + "B')");
        }

        // a closed sale HD/hno (check HD+chk): 2 x "<tag> BURGER" 6.50, 1 x "<tag> SALAD" 7.00, tax 1.60, total 21.60, paid in cash
        private static void Sale(string tag, string hno)
        {
            // The check number is 1 followed by hno: hno 0101 gives check 10101 and CHECK_LINK HD
            // + 10101, the link R1 prints by.
            string chk = "1" + hno;
            Sql("DELETE FROM SALE_H WHERE HDATE='" + HD + "' AND HNO='" + hno + "'; DELETE FROM SALE_D WHERE HDATE='" + HD + "' AND HNO='" + hno + "'; " +
                "DELETE FROM SALE_AC WHERE HDATE='" + HD + "' AND HNO='" + hno + "'; DELETE FROM SALE_M WHERE HDATE='" + HD + "' AND HNO='" + hno + "'");
            Items(tag);
            Sql("INSERT INTO SALE_M (HDATE, HNO, SNO, LNO, TNO, MODIFIER_HCODE, MODIFIER_ECODE, ADDITIONAL_CODE) VALUES ('" + HD + "', '" + hno + "', 1, 0, 1, '0001', '" + tag + "MOD', 'MA101')");
            // Amount 20 equals 2 × 6.50 + 7.00, with tax 1.6 and total 21.6, on table 1000.
            Sql("INSERT INTO SALE_H (HDATE, HNO, CHECK_LINK, TAB_CODE, REG_EMPCODE, SERVER_EMPCODE, POS_ID, BUSI_TYPE, SALETYPE, AMT, TAX1, TAMT) VALUES ('" +
                HD + "', '" + hno + "', '" + HD + chk + "', '1000', '100000', '100000', '01', 'D', '0', 20, 1.6, 21.6)");
            Sql("INSERT INTO SALE_D (HDATE, HNO, SNO, LNO, ITEM_CODE, ITEM_SUBMENU, QTY, PRICE, SPRICE) VALUES ('" + HD + "', '" + hno + "', 1, 0, '" + tag + "B', '" + tag + "B', 2, 6.5, 6.5), ('" +
                HD + "', '" + hno + "', 2, 0, '" + tag + "S', '" + tag + "S', 1, 7, 7)");
            // A 21.6 tender with 30 paid and 8.4 change, its card columns filled as well.
            Sql("INSERT INTO SALE_AC (HDATE, HNO, SNO, POS_ID, CASHBOX, PAY_TYPE, APPAMT, AMT, CASH_PAID, CASH_CHANGE, APPTYPE, IDSTR, APPNO, CARDCOMPANY_NAME, CANCEL_SNO) VALUES ('" +
                HD + "', '" + hno + "', 1, '01', 'CB101', 'PY100', 21.6, 21.6, 30, 8.4, '1', '4111111111111111', 'AP1234', 'VISA', 0)");
        }

        // an open order HD/chk on table 1000 with the same items and totals as Sale (2 x BURGER 6.50, 1 x SALAD 7.00, tax 1.60)
        private static void Order(string tag, string chk)
        {
            // Clears the header, items, tenders and modifiers of this check before writing them
            // anew.
            foreach (string t in new[] { "ORDER_H", "ORDER_D", "ORDER_AC", "ORDER_M" })
                Sql("DELETE FROM " + t + " WHERE SALEDATE='" + HD + "' AND CHECK_NO='" + chk + "'");
            Items(tag);
            Sql("INSERT INTO ORDER_M (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, TNO, ITEM_CODE, MODIFIER_HCODE, MODIFIER_ECODE, ADDITIONAL_CODE) VALUES ('1000', '" +
                HD + "', '" + chk + "', 1, 0, 1, '" + tag + "B', '0001', '" + tag + "MOD', 'MA101')");
            Sql("INSERT INTO ORDER_H (TAB_CODE, SALEDATE, CHECK_NO, AMT, TAX, FIRST_EMPCODE, SERVER_EMPCODE, REG_EMPCODE, BUSI_TYPE, STATE) VALUES ('1000', '" +
                HD + "', '" + chk + "', 20, 1.6, '100000', '100000', '100000', 'D', '0')");
            Sql("INSERT INTO ORDER_D (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, POS_ID, ITEM_CODE, ITEM_SUBMENU, QTY, PRICE, BUSI_TYPE, REG_EMPCODE) VALUES ('1000', '" +
                HD + "', '" + chk + "', 1, 0, '01', '" + tag + "B', '" + tag + "B', 2, 6.5, 'D', '100000'), ('1000', '" + HD + "', '" + chk + "', 2, 0, '01', '" + tag + "S', '" + tag + "S', 1, 7, 'D', '100000')");
        }

        // a sale placed and paid through the library: 2 x "<tag> BURGER" at 8.50 with a 1.25 modifier, less a line discount of 1.00 a burger,
        // 1 x "<tag> SALAD" at 3.25 (sub total 20.75), the burgers first or last; returns its HDATE+HNO and its check link
        private static string[] DiscountedSale(string tag, bool burgersLast = false)
        {
            Items(tag);
            // The line discount is 1 a burger, so 2 on the line of 2.
            OrderItem burgers = new OrderItem { ItemCode = tag + "B", Qty = 2, OverridePrice = 8.5, DCAmt = 1, DCBas = "DC999" }, salad = new OrderItem { ItemCode = tag + "S", Qty = 1, OverridePrice = 3.25 };
            // 20.75 equals 2 × (8.50 + 1.25) − 2 × 1 + 3.25; the tag doubles as the table code.
            Order order = new Order { OrderType = OT.DINEIN, TableCode = tag, ServerEmpCode = "000001", OverrideAmt = 20.75, OrderItems = burgersLast ? new List<OrderItem> { salad, burgers } : new List<OrderItem> { burgers, salad } };
            burgers.Modifiers.Add(new Modifier { ModifierHCode = "0001", ModifierECode = tag + "MOD", Name = tag + " CHEESE", OverridePrice = 1.25 });
            // Placed from the POS source with no source id.
            OrderID id = OrderTests.Place(order, SourceTypeEnum.POS);
            // The amount paid is read back as AMT + TAX, so whatever tax the library computed is
            // settled in full.
            double total = clsUtil.str2float(clsDBProcess.DBSelect("SELECT AMT + TAX FROM ORDER_H WHERE " + OrderTests.Key(id), true));
            // Paid with printing switched off; the second element is the check link SaleDate +
            // CheckNo.
            return new[] { OrderTests.Pay(id, "DINEIN", tag, total, false), id.SaleDate + id.CheckNo };
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static string SerialFile { get { return Path.Combine(PrintingTests.PrnDir, "serial.bin"); } }

        // runs the job with the receipt printer R00 on the raw port COM9 and returns the bytes it sent there (waits for the token)
        private static string OnRawPort(string token, Action job)
        {
            // Only bytes written past this offset belong to the job; the capture file must already
            // exist.
            long from = new FileInfo(SerialFile).Length;
            // Points R00 at the raw port only for the job; the finally block sets it back to R00.
            Sql("UPDATE POSUNIT SET PORT = 'COM9' WHERE POS_ID = '01' AND UNITTYPE = 'R00'");
            try
            {
                job();
                return PrintingTests.WaitFor(() =>
                {
                    byte[] b = File.ReadAllBytes(SerialFile);
                    string s = Latin1.GetString(b, (int)from, b.Length - (int)from);
                    // Done once the token is in and a cut (GS V) follows it, so the whole ticket
                    // has arrived.
                    return s.Contains(token) && s.LastIndexOf("\u001DV") > s.IndexOf(token) ? s : null;
                }, 20);
            }
            finally { Sql("UPDATE POSUNIT SET PORT = 'R00' WHERE POS_ID = '01' AND UNITTYPE = 'R00'"); }
        }


        // runs the job and returns the texts of the PDFs that it added to the driver queue, once one holds the token
        private static string[] OnQueue(string queue, string token, Action job)
        {
            // The queue's PDFs are listed before the job, so only its own printouts are returned.
            string[] before = PrintingTests.Pdfs(queue);
            job();
            return PrintingTests.NewPdfs(queue, before, 90, token);
        }

        private static void HasAll(string text, params string[] parts)
        {
            Assert.NotNull(text);
            foreach (string part in parts) Assert.Contains(part, text);
        }

        private static void HasSale(string text, string tag)
        {
            HasAll(text, tag + " BURGER", "ADD - " + tag + " CHEESE", tag + " SALAD", "13.00", "7.00", "1.60", "21.60");
        }

        /// <summary>
        /// Non-overlapping occurrences from the length lost by removing them: "abab" and "ab" give
        /// (4 − 0) / 2 = 2.
        /// </summary>
        private static int Count(string text, string part) { return (text.Length - text.Replace(part, "").Length) / part.Length; }

        private static void Config(string code, int field, string value)
        {
            // The code's first two characters are the BASH_CODE and the rest the BASD_CODE: CF120
            // gives CF and 120.
            Sql("UPDATE BAS_D SET FILED" + field + " = '" + value + "' WHERE BASH_CODE = '" + code.Substring(0, 2) + "' AND BASD_CODE = '" + code.Substring(2) + "'");
        }

        [Fact]
        public void R1_FinalCheck_PrintsTheSaleOnTheReceiptPrinter()
        {
            Sale("R01", "0101");
            PAYINFO pay = new PAYINFO();
            // by the check link, as InsertFinalPay asks for it: printed on R00, or drawn as an image for a device
            HasSale(OnQueue("R00", "R01 BURGER", () => Oc.MakeFinalCheck(HD + "10101", new ArrayList(), "CASH", pay, PrintTypeEnum.Receipt, 0, "", false)).Single(), "R01");
            // With true as the last argument the check comes back as a bitmap instead of being
            // printed; a receipt is taller than it is wide.
            using (System.Drawing.Bitmap image = Oc.MakeFinalCheck(HD + "10101", new ArrayList(), "CASH", pay, PrintTypeEnum.Receipt, 0, "", true))
                Assert.True(image.Height > image.Width);

            ArrayList al = new ArrayList();
            // The date and number overload fills al; Printout then sends it to R00, which is on
            // COM9 meanwhile.
            HasSale(OnRawPort("R01 BURGER", () => { Oc.MakeFinalCheck(HD, "0101", al, pay, false, PrintTypeEnum.Receipt, true); Oc.Printout(al); }), "R01");

            Config("CF120", 10, "1");       // sorted item list (Item_Print2)
            try
            {
                HasSale(OnQueue("R00", "R01 BURGER", () => Oc.MakeFinalCheck(HD, "0101", new ArrayList(), pay, false, PrintTypeEnum.Receipt, true)).Single(), "R01");
                HasSale(OnRawPort("R01 BURGER", () => { Oc.MakeFinalCheck(HD, "0101", al, pay, false, PrintTypeEnum.Receipt, true); Oc.Printout(al); }), "R01");
            }
            finally { Config("CF120", 10, "0"); }

            // a line discount on a line of 2: the line at its full price (19.50), the discount apart
            string[] sale = DiscountedSale("R01");
            // 19.50 equals 2 × 9.75, followed by the −2.00 discount and the 20.75 sub total.
            HasAll(OnQueue("R00", "R01 BURGER", () => Oc.MakeFinalCheck(sale[1], new ArrayList(), "CASH", pay, PrintTypeEnum.Receipt, 0, "", false)).Single(), "19.50", "-2.00", "20.75");
            HasAll(OnRawPort("R01 BURGER", () => { Oc.MakeFinalCheck(sale[0].Substring(0, 8), sale[0].Substring(8), al, pay, false, PrintTypeEnum.Receipt, true); Oc.Printout(al); }), "19.50", "-2.00", "20.75");

            // the sorted list (CF120/10 = 1) prints the discount once after its line, also after the last line
            string[] last = DiscountedSale("R01", true);
            Config("CF120", 10, "1");
            try
            {
                // Counted on the burgers-first sale through the queue, while the burgers-last sale
                // goes through the raw port below.
                Assert.Equal(1, Count(OnQueue("R00", "R01 BURGER", () => Oc.MakeFinalCheck(sale[1], new ArrayList(), "CASH", pay, PrintTypeEnum.Receipt, 0, "", false)).Single(), "OPEN DISCOUNT"));
                HasAll(OnRawPort("R01 BURGER", () => { Oc.MakeFinalCheck(last[0].Substring(0, 8), last[0].Substring(8), al, pay, false, PrintTypeEnum.Receipt, true); Oc.Printout(al); }), "OPEN DISCOUNT", "-2.00");
            }
            finally { Config("CF120", 10, "0"); }
        }

        [Fact]
        public void R2_Reprint_AllInOneOnTheRawPort_IndividualChecksOnTheDriver()
        {
            Sale("R02", "0201");
            HasSale(OnRawPort("R02 BURGER", () => Oc.RePrintChecks(HD, "0201", PrintTypeEnum.Receipt, 0, "")), "R02");     // all in one (CF120/6 = 1): MakeFinalCheck

            Config("CF120", 6, "0");    // individual: one check per payment line (ReGenCheck)
            Config("CF120", 3, "2");    // two copies
            try
            {
                string[] pdf = OnQueue("R00", "R02 BURGER", () => Oc.RePrintChecks(HD, "0201", PrintTypeEnum.Receipt, 0, ""));
                // CF120/3 = 2 gives two PDFs.
                Assert.Equal(2, pdf.Length);
                HasSale(pdf[0], "R02");
                Config("CF120", 10, "1");   // sorted item list (Item_Print2)
                HasSale(OnQueue("R00", "R02 BURGER", () => Oc.RePrintChecks(HD, "0201", PrintTypeEnum.Receipt, 0, ""))[0], "R02");
            }
            finally { Config("CF120", 6, "1"); Config("CF120", 3, "1"); Config("CF120", 10, "0"); }
        }

        [Fact]
        public void R3_CheckOfAnOpenOrder_PrintsTheOrderOnce()
        {
            // The check number 10301 follows the 1 + number pattern of the sales.
            Order("R03", "10301");
            Config("CF120", 3, "2");
            try
            {
                string[] pdf = OnQueue("R00", "R03 BURGER", () => Oc.MakeCheckBill(HD, "10301", new ArrayList(), "CASH", new PAYINFO(), PrintTypeEnum.Receipt, ""));
                // Two copies, as set just above.
                Assert.Equal(2, pdf.Length);
                HasSale(pdf[0], "R03");
            }
            finally { Config("CF120", 3, "1"); }
        }

        [Fact]
        public void R4_OrderBill_PrintsTheOpenOrderOnTheBillPrinter()
        {
            Order("R04", "10401");
            // The order bill goes to the B00 queue, not R00.
            string[] pdf = OnQueue("B00", "R04 BURGER", () => Oc.MakeOrderBill(HD, "10401", new ArrayList()));
            Assert.Single(pdf);
            HasSale(pdf[0], "R04");
        }

        [Fact]
        public void R5_TenderReceiptOfAClosedSale_AllThreeGenerationsOnBothPaths()
        {
            Sale("R05", "0501");
            // The card number and the paid 21.6 are used by the Direct_ variants.
            PAYINFO pay = new PAYINFO { strcardno = "4111111111111111", dpayed = 21.6 };
            Action<ArrayList>[] raw =
            {
                al => Oc.MakeSaleBill(HD + "0501" + "1", al, false, PrintTypeEnum.Receipt),             // R5a
                al => Oc.MakeSaleBill(HD, "0501", "1", al, PrintTypeEnum.Receipt, 0, ""),               // R5b
                al => Oc.MakeSaleBill(HD + "0501", "CASH", al, pay, 0),                                 // R5d
            };
            Action[] driver =
            {
                () => Oc.Direct_MakeSaleBill(HD + "0501" + "1", false, PrintTypeEnum.Receipt, pay),
                () => Oc.Direct_MakeSaleBill(HD, "0501", "1", PrintTypeEnum.Receipt, 0, "", new POPs.TABLEINFO(), pay),
                () => Oc.Direct_MakeSaleBill(HD + "0501", "CASH", pay, 0),
            };
            for (int i = 0; i < 3; i++)     // R5a/R5b: items with negated quantities (SD.QTY*-1), no modifiers (never loaded); R5d: unit prices
            {
                ArrayList al = new ArrayList();
                // i is read inside the lambdas while the loop is still on that index, so both
                // paths of a pair run the same generation.
                string[] texts = { OnRawPort("R05 BURGER", () => { raw[i](al); Oc.Printout(al); }), OnQueue("R00", "R05 BURGER", driver[i]).Single() };
                foreach (string text in texts)
                    HasAll(text, "R05 BURGER", "R05 SALAD", i < 2 ? "-13.00" : "6.50", "7.00", "CASH", "21.60");
            }

            // a line discount on a line of 2: the reprint shows the line at its full price and the discount once, and they add up to the sub total
            string sale = DiscountedSale("R05")[0];
            ArrayList bill = new ArrayList();
            string reprint = OnRawPort("R05 BURGER", () => { Oc.MakeSaleBill(sale.Substring(0, 8), sale.Substring(8), "", bill, PrintTypeEnum.Receipt, 0, ""); Oc.Printout(bill); });
            HasAll(reprint, "19.50", "3.25", "20.75");
            // The discount appears exactly once.
            Assert.Equal(1, Count(reprint, "-2.00"));
        }

        [Fact]
        public void R6_RefundReceipt_ListsTheReturnedLinesNegated_MergedWhenSorted()
        {
            Sale("R06", "0601");
            System.Data.DataTable dt = new System.Data.DataTable();
            foreach (string c in "SNO,HDATE,HNO,PRICE,NAME,QTY".Split(',')) dt.Columns.Add(c);
            // Two returned burger lines with the same SNO and price, which the sorted list merges.
            dt.Rows.Add(1, HD, "0601", 6.5, "R06 BURGER", 1);
            dt.Rows.Add(1, HD, "0601", 6.5, "R06 BURGER", 1);
            dt.Rows.Add(2, HD, "0601", 7, "R06 SALAD", 1);
            PAYINFO pay = new PAYINFO { dpayed = 21.6 };
            for (int sorted = 0; sorted < 2; sorted++)      // CF120/10 = 1: lines of one item and price merged (through TMP_RINFO)
            {
                Config("CF120", 10, sorted.ToString());
                try
                {
                    ArrayList al = new ArrayList();
                    // Each path gets its own copy of the table.
                    string[] texts = { OnRawPort("R06 BURGER", () => { Oc.MakeSaleBill(HD + "0601", "CASH", dt.Copy(), al, pay, 0, 20, 1.6, OrdCommon.PrintTarget.CUSTOMER); Oc.Printout(al); }),
                        OnQueue("R00", "R06 BURGER", () => Oc.Direct_MakeSaleBill(HD + "0601", "CASH", dt.Copy(), pay, 0, 20, 1.6, OrdCommon.PrintTarget.CUSTOMER, new POPs.TABLEINFO())).Single() };
                    foreach (string text in texts)
                    {
                        // Unsorted, the two burger lines print apart; sorted, they print as one,
                        // hence 2 − sorted.
                        Assert.Equal(2 - sorted, Count(text, "R06 BURGER"));
                        // A merged quantity of −2 or −1 for each line; 20.00 and 1.60 are the
                        // amount and tax passed in.
                        HasAll(text, sorted == 1 ? "-2" : "-1", "-6.50", "R06 SALAD", "-7.00", "20.00", "1.60");
                    }
                }
                finally { Config("CF120", 10, "0"); }
            }
        }

        // a card number as the payment hosts' records keep it (IDSTR, PAYINFO.strcardno): encrypted for CreditInfo.creditlast4digit
        private static string Card(string number)
        {
            // The AES key is the SHA-256 hash of a fixed string; the result is the base64 of the
            // random IV followed by the ciphertext (CBC with PKCS7 by default), so the same number
            // encrypts differently on each call.
            using (System.Security.Cryptography.SHA256 sha = System.Security.Cryptography.SHA256.Create())
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes("CARD_KEY_PLACEHOLDER"));
                byte[] plain = Encoding.UTF8.GetBytes(number);
                return Convert.ToBase64String(aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)).ToArray());
            }
        }

        [Fact]
        public void R7_PrepaymentCancelSlip_ShowsTheCancelledPrepayment()
        {
            Order("R07", "10701");
            // A 10.00 card prepayment on the open order, its number stored in encrypted form.
            Sql("INSERT INTO ORDER_AC (TAB_CODE, SALEDATE, CHECK_NO, SNO, POS_ID, PAY_TYPE, APPAMT, AMT, APPTYPE, IDSTR, APPNO, CARDCOMPANY_NAME) VALUES ('1000', '" +
                HD + "', '10701', 1, '01', 'PY101', 10, 10, '1', '" + Card("4111111111117777") + "', 'AP7777', 'VISA')");
            ArrayList al = new ArrayList();
            string[] texts = { OnRawPort(HD + "-10701", () => { Oc.MakeFirstSaleCancelBill(HD, "10701", "1", al); Oc.Printout(al); }),
                OnQueue("R00", HD + "-10701", () => Oc.Direct_MakeFirstSaleCancelBill(HD, "10701", "1")).Single() };
            foreach (string text in texts)
                HasAll(text, "************7777", "VISA", "AP7777", "-10.00");
        }

        [Fact]
        public void R8_CardVoidErrorSlip_ShowsReceiptMaskedCardAndAmount()
        {
            // No sale rows are seeded; the slip is found by HD + 0801.
            PAYINFO pay = new PAYINFO { strcardno = Card("4111111111114321"), dorgbal = 21.6 };
            ArrayList al = new ArrayList();
            string[] texts = { OnRawPort(HD + "0801", () => { Oc.MakeCardVoidBill(HD, "0801", al, pay); Oc.Printout(al); }),
                OnQueue("R00", HD + "0801", () => Oc.Direct_MakeCardVoidBill(HD, "0801", pay)).Single() };
            foreach (string text in texts)
                HasAll(text, "VOID ERROR", "************4321", "21.60");
        }

        [Fact]
        public void R9_DeclinedSlip_ShowsTheCardMasked()
        {
            PAYINFO pay = new PAYINFO { TranType = "DECLINED R09", TenderType = "CREDIT ", ApprovedAmount = "21.60", strcardno = Card("4111111111119876"), strcpname = "VISA", AuthCode = "" };
            string text = OnQueue("R00", "DECLINED R09", () => Oc.DeclinedPrint(pay, "M")).Single();
            HasAll(text, "21.60", "VISA", "************9876");
        }

        [Fact]
        public void R10_SplitAmountSlip_ListsTheSplits()
        {
            ArrayList split = new ArrayList { "SPLIT R10 1/2   10.80", "SPLIT R10 2/2   10.80" };
            ArrayList al = new ArrayList();
            string[] texts = { OnRawPort("SPLIT R10 2/2", () => { Oc.Print_SplitAmt("11001", split, al); Oc.Printout(al); }),
                OnQueue("R00", "SPLIT R10 2/2", () => Oc.Direct_Print_SplitAmt("11001", split)).Single() };
            // The check number 11001 prints as 11-001.
            foreach (string text in texts)
                HasAll(text, "Check# 11-001", "SPLIT R10 1/2", "10.80");
        }

        [Fact]
        public void R11_WaitingNumberTicket_ShowsNumberAndHowManyWaitBefore()
        {
            Sql("DELETE FROM RESERVATION WHERE HDATE = '" + HD + "'");
            // Three waiting entries, numbers 41 to 43, all with STATE 0.
            Sql("INSERT INTO RESERVATION (HDATE, HNO, RESERVATION_TYPE, WAITNO, STATE) VALUES ('" + HD + "', '0001', 1, 41, 0), ('" + HD + "', '0002', 1, 42, 0), ('" + HD + "', '0003', 1, 43, 0)");
            System.Data.DataTable dt = new System.Data.DataTable();
            // REG_DATE is read as the database filled it, since the insert does not set it.
            clsDBProcess.DBSelect("SELECT WAITNO, REG_DATE FROM RESERVATION WHERE HDATE = '" + HD + "' AND HNO = '0003'", dt, true, true);
            ArrayList al = new ArrayList();
            // For entry 0003, number 43, two entries (41 and 42) wait before it.
            HasAll(OnRawPort("Current waiting : 2", () => { Oc.Print_WaitNo(HD, "0003", dt, al); Oc.Printout(al); }), "WAITING NUMBER\n\n43\n", "Please wait for your number");
        }

        [Fact]
        public void R13_CashOpen_KicksTheDrawerOnlyForAcceptedTenders()
        {
            const string kick = "\u001Bp\u0000\u0019\u00FA";      // ESC p 0 25 250 through the receipt printer
            string raw = OnRawPort("R13 MARK", () => { Oc.CASHOPEN("CARD"); Oc.Printout(new ArrayList { "CHECK", "R13 MARK" }); });
            Assert.DoesNotContain(kick, raw.Substring(0, raw.IndexOf("R13 MARK")));    // CF110/12 = 0: a card alone does not open it
            // With CASH among the tenders the drawer kick reaches the port.
            Assert.NotNull(OnRawPort(kick, () => Oc.CASHOPEN("CARD", "CASH")));
        }

        [Fact]
        public void R12_EmailedReceipt_IsMailedToTheCustomerAsPdf()
        {
            string[] hnos = { "1201", "1202" };     // two customers' final checks, e-mailed one right after the other
            foreach (string hno in hnos)
            {
                Sale("R12", hno);
                Sql("DELETE FROM CUSTOMER WHERE CUSTOMER_CODE = '1200" + hno + "'");
                // Customer code 1200 followed by hno, e.g. 12001201, linked to its sale below.
                Sql("INSERT INTO CUSTOMER (CUSTOMER_CODE, LASTNAME, Mail) VALUES ('1200" + hno + "', 'Mailer', 'r12-" + hno + "@guest.example')");
                Sql("UPDATE SALE_H SET CUSTOMER_CODE = '1200" + hno + "' WHERE HDATE = '" + HD + "' AND HNO = '" + hno + "'");
            }
            string dir = System.Configuration.ConfigurationManager.AppSettings["SmtpPickupDirectory"];
            Directory.CreateDirectory(dir);
            string[] before = Directory.GetFiles(dir), mails;
            // Port email on the R00 unit sends the final check as a mail into the pickup folder.
            Sql("UPDATE POSUNIT SET PORT = 'email' WHERE POS_ID = '01' AND UNITTYPE = 'R00'");
            try
            {
                foreach (string hno in hnos)
                    Oc.MakeFinalCheck(HD, hno, new ArrayList(), new PAYINFO(), false, PrintTypeEnum.Receipt, true);
                // Each mail is polled until one for that customer ends with --, the closing MIME
                // boundary.
                mails = hnos.Select(hno => PrintingTests.WaitFor(() => Directory.GetFiles(dir).Except(before).Select(PrintingTests.ReadShared)
                    .FirstOrDefault(t => t.Contains("r12-" + hno + "@guest.example") && t.TrimEnd().EndsWith("--")))).ToArray();   // the whole mail, not one being written
            }
            finally { Sql("UPDATE POSUNIT SET PORT = 'R00' WHERE POS_ID = '01' AND UNITTYPE = 'R00'"); }
            for (int i = 0; i < hnos.Length; i++)   // each customer gets one mail, with his own check
                HasAll(mails[i], "To: r12-" + hnos[i] + "@guest.example", "Subject: Final Bill", "content-type: application/pdf; name=\"\\\\" + HD + hnos[i] + ".pdf\"");
            string mail = mails[0];
            // The attachment's body is the part after the first blank line that follows its
            // content-disposition header.
            string b64 = mail.Substring(mail.IndexOf("content-disposition: attachment")).Split(new[] { "\n\n", "\r\n\r\n" }, StringSplitOptions.None)[1];
            // Base64 has no '-', so cutting at the first '-' stops at the boundary line; the line
            // breaks are removed before decoding.
            string pdf = Latin1.GetString(Convert.FromBase64String(b64.Split('-')[0].Replace("\r", "").Replace("\n", "")));
            HasAll(pdf, "%PDF", "/Subtype/Image");     // the receipt drawn as an image (DocumentPrinter.PrintRec) wrapped in a PDF
        }
    }
}
