/*
 * Drives the POS UI helpers end to end against a live database and a serial-port capture file.
 * Each test calls Initializer.Initialize, puts in its own rows with Exec, calls the helper, then
 * checks what it returned, drew or wrote. Dialogs are answered by Answer with scripted replies
 * such as "ok", "cancel" or "sel:<text>". Its result is compared with the dialogs expected, in the
 * order they opened. Serial reads the capture file from a length taken just before the call, so
 * only output from that call counts. Settings a test changes are put back in a finally block, so a
 * failed assert cannot leak them into later tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Models;
using Models.Enum;
using POPsAPI.Common;
using POPsAPI.Helper;
using Xunit;
using ZENMETOR.Util;
using static POPsAPI.Tests.SecurityTests;

namespace POPsAPI.Tests
{
    // UI1-UI4 and the Util helpers on rows of their own: item Z16I / Z16W, tare weights CW916/917,
    // order 19000116/00016 on table Z16T, BTN_LAYOUT form Z16FORM
    [Collection("UI")]
    public class UiJobTests
    {
        [Fact]
        public void MessageDialog_ClosesPleaseWaitAndShowsTheMessage()
        {
            Initializer.Initialize();
            Util.ShowPleaseWait();
            // Single makes the test fail if ShowPleaseWait opened no wait form or more than one.
            F_BAS_WAIT wait = Application.OpenForms.OfType<F_BAS_WAIT>().Single();
            Assert.True(wait.Visible);
            // The message dialog has to close the wait form before it shows itself, so the only
            // dialog answered is the message.
            Assert.Equal(new[] { "F_BAS_MESSAGE:Z16 saved." }, Answer(() => Util.ShowMessageDialog("Z16 saved."), "ok"));
            // Checks that the same wait instance was disposed, not just hidden.
            Assert.True(wait.IsDisposed);
            Assert.Empty(Application.OpenForms.OfType<F_BAS_WAIT>());
            // Runs after the wait form is already disposed, so the test passes only if
            // HidePleaseWait copes with having nothing to hide.
            Util.HidePleaseWait();
        }

        // what the serial port (COM9 -> /tmp/prn/ttyS_R00) got after offset, waiting up to tenths/10 s for expect to appear
        private static string Serial(long offset, string expect, int tenths = 150)
        {
            string text = "";
            // Polls every 100 ms until expect appears or tenths polls have passed. With the
            // default 150 that is about 15 s. On timeout it returns the last text read, so the
            // caller's Contains fails and shows what did arrive.
            for (int i = 0; i < tenths && !text.Contains(expect); i++)
            {
                Thread.Sleep(100);
                // FileShare.ReadWrite lets the file be read while the writer still has it open.
                using (FileStream f = new FileStream("/tmp/prn/serial.bin", FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // Math.Max keeps the length at zero if the file is shorter than offset,
                    // instead of a negative array size.
                    byte[] b = new byte[Math.Max(0, f.Length - offset)];
                    f.Position = offset;
                    f.Read(b, 0, b.Length);
                    // ASCII decoding turns every byte above 127 into '?', which is why the
                    // expected café line shows '?'.
                    text = Encoding.ASCII.GetString(b);
                }
            }
            return text;
        }

        [Fact]
        public void CustomerDisplay_WritesTwoLinesOfTwentyToC00()
        {
            Initializer.Initialize();
            OrdCommon oc = Initializer.clsOrdCommon;
            // Each frame is ESC @ followed by two 20-column fields. "Cola" is padded with 16
            // spaces, and the 24-character second line is cut to "Total 2.50 and more ".
            string line = "\x1B@Cola                Total 2.50 and more ", welcome = "\x1B@Welcome             POPs Restaurant     ";
            // Takes the file length before the call so text from earlier tests cannot match.
            long at = new FileInfo("/tmp/prn/serial.bin").Length;
            oc.WriteCDP("Cola", "Total 2.50 and more text");
            Assert.Contains(line, Serial(at, line));

            // The four-argument form puts the label left and the value right in each 20-column
            // line. "Total" (5), 10 spaces and "12.50" (5) make 20.
            line = "\x1B@Total          12.50Change          0.50";
            at = new FileInfo("/tmp/prn/serial.bin").Length;
            oc.WriteCDP("Total", "12.50", "Change", "0.50");       // on its own thread
            Assert.Contains(line, Serial(at, line));

            line = "\x1B@SU Caf?         5.00Change          0.50";   // é is one letter, one byte, one column
            at = new FileInfo("/tmp/prn/serial.bin").Length;
            oc.WriteCDP("SU Café", "5.00", "Change", "0.50");
            Assert.Contains(line, Serial(at, line));

            at = new FileInfo("/tmp/prn/serial.bin").Length;
            oc.ClearCDPWait();                                     // the welcome text (POSUNIT C00 VALUE1/2) after 10 s
            // Only about 8 s are polled here, less than the 10 s delay, so the welcome text must
            // not have arrived yet.
            Assert.DoesNotContain(welcome, Serial(at, welcome, 80));
            // Polls again from the same offset for up to 15 s more, which covers the rest of the
            // delay.
            Assert.Contains(welcome, Serial(at, welcome));
        }

        [Fact]
        public void WeightList_PicksATareWeightOfTheItem()
        {
            Initializer.Initialize();
            // Deletes first so reruns start clean. Tray (weight 2) and Bowl (weight 3) both belong
            // to item Z16W through FILED2.
            Exec("DELETE FROM BAS_D WHERE BASH_CODE = 'CW' AND BASD_CODE IN ('916', '917'); " +
                 "INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, FILED2, HIDE) VALUES ('CW', '916', 'Z16 Tray', '2', 'Z16W', '0'), ('CW', '917', 'Z16 Bowl', '3', 'Z16W', '0')");
            // Starts non-null so the asserts read whatever Weight_List assigned.
            F_BAS_SEL.BAS_SEL r = new F_BAS_SEL.BAS_SEL();
            // The pick comes back with bName as BASH_CODE plus BASD_CODE, bTagEx as the FILED1
            // weight, and bText as name, new line, weight and a trailing space.
            Assert.Equal(new[] { "F_BAS_SEL:" }, Answer(() => r = new CLS_COMMON().Weight_List("Z16W"), "sel:Z16 Bowl"));
            Assert.Equal("CW917", r.bName);
            Assert.Equal("3", r.bTagEx);
            Assert.Equal("Z16 Bowl" + Environment.NewLine + "3 ", r.bText);
            // Cancelling the selection gives a result with no bName.
            Answer(() => r = new CLS_COMMON().Weight_List("Z16W"), "cancel");
            Assert.Null(r.bName);
            // CF118 FILED16 base weight 2: weights that are not a multiple are left out, with a warning
            Exec("UPDATE BAS_D SET FILED16 = '2' WHERE BASH_CODE = 'CF' AND BASD_CODE = '118'");
            // The finally puts the base weight back to 0 even when an assert fails.
            try
            {
                Assert.Equal(new[] { "F_BAS_MESSAGE:The weight is not a multiple of the base weight.", "F_BAS_SEL:" },
                    Answer(() => r = new CLS_COMMON().Weight_List("Z16W"), "ok", "sel:Z16 Tray"));
                Assert.Equal("CW916", r.bName);
            }
            finally { Exec("UPDATE BAS_D SET FILED16 = '0' WHERE BASH_CODE = 'CF' AND BASD_CODE = '118'"); }
        }

        [Fact]
        public void BtnLayout_PlacesFontsAndDisablesButtonsFromBtnLayoutRows()
        {
            Initializer.Initialize();
            // Shared prefix for the four rows. Each row then supplies LAYOUTTYPE, CODE, X, Y,
            // PAGE, ENABLECHK and the font columns.
            string row = "INSERT INTO BTN_LAYOUT (POS_ID, FORMTYPE, BUSI_TYPE, LAYOUTTYPE, CODE, X, Y, PAGE, ENABLECHK, FONTKIND, FONTSIZE, FONTCOLOR) VALUES ('"
                       + clsUtil.getposid() + "', 'Z16FORM', 'D', ";
            // BTN_A is placed at X 1 and BTN_B at X 0. BTN_C is on page 1. BTN_B's extra
            // LAYOUTTYPE '1' row has ENABLECHK '1'.
            Exec("DELETE FROM BTN_LAYOUT WHERE FORMTYPE = 'Z16FORM'; " +
                 row + "'0', 'BTN_A', 1, 0, 0, '0', N'Arial', 12, 'FF0000'); " +
                 row + "'0', 'BTN_B', 0, 0, 0, '0', N'Arial', 12, 'FF0000'); " +
                 row + "'0', 'BTN_C', 0, 0, 1, '0', N'Arial', 12, 'FF0000'); " +
                 row + "'1', 'BTN_B', 0, 0, 0, '1', N'Arial', 12, 'FF0000')");
            Panel panel = new Panel();
            POSButton a = new POSButton() { Location = new Point(10, 10) }, b = new POSButton() { Location = new Point(110, 10) },
                      c = new POSButton() { Location = new Point(10, 200) }, d = new POSButton() { Location = new Point(210, 10) };
            // d is left out of the panel, so only the sample copy can fill its cell.
            panel.Controls.AddRange(new Control[] { a, b, c });
            BtnLayoutController blc = new BtnLayoutController(3, 1, 2, "Z16FORM", "D");
            blc.AddBtn("BTN_A", a, 0, 0, 0);
            blc.AddBtn("BTN_B", b, 1, 0, 0);
            blc.AddBtn("BTN_C", c, 0, 0, 1);     // page 1
            blc.AddBtn("BTN_D", d, 2, 0, 0);     // no row: an empty copy of the sample takes its cell
            blc.SetButtonLayout(panel, true, true, new POSButton() { Name = "sample" });
            // a and b swap places. A's row at X 1 moves a to (110,10), where b started, and B's
            // row at X 0 moves b to (10,10).
            Assert.Equal(new Point(110, 10), a.Location);
            Assert.Equal(new Point(10, 10), b.Location);
            // c is on page 1 and keeps its own location.
            Assert.Equal(new Point(10, 200), c.Location);
            // BTN_D has no row, so a copy named "sample" is added to the panel at d's cell
            // (210,10).
            Assert.Equal(new Point(210, 10), panel.Controls.Cast<Control>().Single(x => x.Name == "sample").Location);
            // FONTCOLOR FF0000 is read as RGB and gives opaque red.
            Assert.Equal(Color.FromArgb(255, 255, 0, 0), a.ForeColor);
            Assert.Equal(12f, c.Font.Size);
            // The row gives only font kind and size, yet the expected font is bold.
            Assert.True(c.Font.Bold);
            blc.SetButtonEnable(a, "BTN_A");
            blc.SetButtonEnable(b, "BTN_B");
            // a has no LAYOUTTYPE '1' row and stays enabled. b's LAYOUTTYPE '1' row carries
            // ENABLECHK '1' and disables it.
            Assert.True(a.Enabled);
            Assert.False(b.Enabled);
        }

        [Fact]
        public void UtilHelpers_OrderItemTaxesAndTimes()
        {
            Initializer.Initialize();
            // The sale date 19000116 keeps these rows apart from real orders. The item gets
            // distinct prices 5, 6 and 7 so each price type can be told apart.
            Exec("DELETE FROM ITEM WHERE ITEM_CODE = 'Z16I'; INSERT INTO ITEM (ITEM_CODE, NAME1, PRICE, DINEINPRICE, DELIVERYPRICE) VALUES ('Z16I', N'Z16 Cola', 5, 6, 7); " +
                 "DELETE FROM ORDER_H WHERE SALEDATE = '19000116'; DELETE FROM ORDER_D WHERE SALEDATE = '19000116'; " +
                 "INSERT INTO ORDER_H (TAB_CODE, SALEDATE, CHECK_NO, SOURCE_TYPE, PAGER_NO) VALUES ('Z16T', '19000116', '00016', 2, N'P16'); " +
                 "INSERT INTO ORDER_D (TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO, ITEM_CODE, QTY, PRICE) VALUES ('Z16T', '19000116', '00016', 1, 0, 'Z16I', 2, 9)");
            // SOURCE_TYPE 2 on the header is expected to come back as CALLCENTER.
            Assert.Equal(SourceTypeEnum.CALLCENTER, Util.GetPlaceType("19000116", "00016"));
            Assert.Equal("P16", Util.GetPagerNumber("19000116", "00016"));
            Assert.Equal(9, double.Parse(Util.GetItemPrice("19000116", "00016", "1", "0")));   // ORDER_D.PRICE is the unit price of the line of 2
            // Sales gives PRICE 5, disposable gives DINEINPRICE 6, takeaway gives PRICE 5 again,
            // and delivery gives DELIVERYPRICE 7.
            Assert.Equal(new[] { 5.0, 6, 5, 7 }, new[] { ITEM_PRICE.SALES_PRICE, ITEM_PRICE.DISPOSEABLE_PRICE, ITEM_PRICE.TAKEAWAY_PRICE, ITEM_PRICE.DELIVERY_PRICE }
                .Select(t => double.Parse(Util.GetItemPrice("Z16I", t))));
            TaxInfo tax = Util.GetTaxesInfo();
            Assert.Equal("TAX|TAX 2|TAX 3", tax.Tax1Name + "|" + tax.Tax2Name + "|" + tax.Tax3Name);

            // At 03:00 on a day, minus 6 h is 21:00 the day before, so the result is 06:00 today.
            // At 08:00 it is 06:00 tomorrow.
            DateTime next = DateTime.Now.AddHours(-6).Date.AddDays(1).AddHours(6);   // CF110 FILED2 0600
            Assert.Equal(next, Util.GetNextClosingTime());
            Assert.Equal(next.AddDays(-1), Util.GetPreviousClosingTime());
            Assert.Equal("06:00", Util.GetOpenningTime());
            // Expects a thousands separator and two decimals.
            Assert.Equal("1,234.50", Util.GetNumberByCurrentPrecision(1234.5));
            Assert.Equal(411069, Util.GetPOPsVersion());                               // ProductVersion 4.11.069 of POPsAPI.dll (no entry assembly here)

            using (Bitmap bmp = new Bitmap(3, 1))
            {
                bmp.SetPixel(0, 0, Color.White); bmp.SetPixel(1, 0, Color.Black); bmp.SetPixel(2, 0, Color.FromArgb(200, 100, 200));
                // White maps to 0. Black and the mid-tone (200,100,200) both map to 1.
                Assert.Equal(new byte[] { 0, 1, 1 }, Util.ImageToBlackWhite(bmp));
            }
        }
    
        [Fact]
        public void TwoLanguageLine_UntranslatedWordKeepsTheWord()
        {
            Initializer.Initialize();
            // Z16 Tip has Arabic text and Z16 Note has none. The POS second language is set to ARA
            // so both calls print two languages.
            Exec("DELETE FROM LANGUAGE WHERE ENG IN ('Z16 Tip', 'Z16 Note'); INSERT INTO LANGUAGE (ENG, ARA) VALUES ('Z16 Tip', N'إكرامية'); " +
                 "UPDATE POS SET SECOUNDLANGUAGE = 'ARA' WHERE POS_ID = '" + clsUtil.getposid() + "'");
            try
            {
                List<string[]> rows = new List<string[]>();
                Initializer.clsOrdCommon.PrintLineInTwoLanguages(rows, "Z16 Tip");
                Initializer.clsOrdCommon.PrintLineInTwoLanguages(rows, "Z16 Note");
                // A translated word gives a second-language row, then the English one. An
                // untranslated word repeats the English text in both rows.
                Assert.Equal(new[] { "إكرامية", "Z16 Tip", "Z16 Note", "Z16 Note" }, rows.Where(r => r[0] == "STR").Select(r => r[2]));
            }
            finally { Exec("UPDATE POS SET SECOUNDLANGUAGE = NULL WHERE POS_ID = '" + clsUtil.getposid() + "'"); }
        }
    }
}
