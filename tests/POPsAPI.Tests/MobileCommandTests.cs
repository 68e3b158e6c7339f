/*
 * Tests the commands that the service answers for mobile, kitchen and waitlist devices, each test
 * seeding and reading rows of its own with direct SQL. Exec fails the test on any non-zero DBExec
 * result, Q reads a single value as a string, Call and CallOn invoke non-public static methods of
 * CommandReceiverUtil or Util by reflection, and Item seeds a menu group, an item and the menu
 * link between them. The tests cover device licence status, access by security level, price and
 * order-screen edits, bills and discounts, table and check locks, announcements, the menu sync,
 * inventory transfers, log zipping with auto update, order status, and the conversion of optional
 * command data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Models;
using Models.Enum;
using POPsAPI.Common;
using POPsAPI.Helper;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    // M1-M12: commands the service answers for mobile/kitchen devices, on rows of their own
    // (POS Q1/Q2, employees M140nn, items 9140nn, groups Q14Gn, tables Q14Tn, dates 2114mmdd)
    public class MobileCommandTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Initialize runs before each one.
        /// </summary>
        public MobileCommandTests() { Initializer.Initialize(); }

        /// <summary>
        /// Fails the test unless DBExec returns 0, so a failed seed stops the test before its
        /// asserts run.
        /// </summary>
        private static void Exec(string sql) { Assert.Equal(0, clsDBProcess.DBExec(sql, true)); }
        private static string Q(string sql) { return clsDBProcess.DBSelect(sql, true); }
        // internal commands are called as the (missing) dispatcher would, after the licence gate
        private static object Call(string name, params object[] args) { return CallOn(typeof(CommandReceiverUtil), name, args); }
        /// <summary>
        /// GetMethod finds the method by name among non-public statics; an overloaded name throws
        /// AmbiguousMatchException and an unknown name leaves null, which fails on Invoke.
        /// Exceptions thrown inside the method arrive wrapped in TargetInvocationException.
        /// </summary>
        private static object CallOn(Type type, string name, params object[] args)
        {
            return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }
        /// <summary>
        /// Clears the item, its menu link and the group, then adds a visible group, an item in
        /// category Q14C with price 5 and cost 2, and a link at 1,1; more and values add columns
        /// and must each start with a comma, for example ", DINEINPRICE" with ", 4.5".
        /// </summary>
        private static void Item(string code, string group, string more = "", string values = "")
        {
            Exec($"DELETE FROM MENU_ITEM WHERE ITEM_CODE = '{code}'; DELETE FROM ITEM WHERE ITEM_CODE = '{code}'; DELETE FROM MENU_GROUP WHERE GROUP_CODE = '{group}'; " +
                 $"INSERT INTO MENU_GROUP (GROUP_CODE, NAME1, HIDE, LOCY, LOCZ) VALUES ('{group}', N'Group {group}', '0', 1, 0); " +
                 $"INSERT INTO ITEM (ITEM_CODE, CATEGORY_CODE, NAME1, PRICE, COST{more}) VALUES ('{code}', 'Q14C', N'Item {code}', 5, 2{values}); " +
                 $"INSERT INTO MENU_ITEM (GROUP_CODE, ITEM_CODE, LOCX, LOCY, LOCZ) VALUES ('{group}', '{code}', 1, 1, 0)");
        }

        [Fact]
        public void M1_DeviceLicence_ExpiredOrInactiveWithoutValidKey()
        {
            // Q1 is a mobile POS whose licence date is long past, and Q2 is a kitchen POS whose
            // date lies far ahead.
            Exec("DELETE FROM POS_LICENSE WHERE POS_ID IN ('Q1', 'Q2'); DELETE FROM POS WHERE POS_ID IN ('Q1', 'Q2'); " +
                 "INSERT INTO POS (POS_ID, NAME, POSTYPE) VALUES ('Q1', N'Handheld Q1', 1); INSERT INTO POS (POS_ID, NAME, POSTYPE) VALUES ('Q2', N'Kitchen Q2', 2); " +
                 "INSERT INTO POS_LICENSE VALUES ('Q1', 'KEY-Q1', 'DEV-Q1', 'CERT-Q1', '2000-01-01'); " +
                 "INSERT INTO POS_LICENSE VALUES ('Q2', 'KEY-Q2', 'DEV-Q2', 'CERT-Q2', '2999-01-01')");
            string posID;
            // The past date gives Expired, and the POS is still found, so posID is Q1.
            Assert.Equal(ClientActiveEnum.Expired, CommandReceiverUtil.IsPOSDeviceNumberActive("DEV-Q1", PosTypeEnum.Mobile, false, out posID));
            Assert.Equal("Q1", posID);
            // Q2 is Inactive despite its future date, and posID still names it; the third argument
            // set to true doesn't change that.
            Assert.Equal(ClientActiveEnum.Inactive, CommandReceiverUtil.IsPOSDeviceNumberActive("DEV-Q2", PosTypeEnum.Kitchen, false, out posID));
            Assert.Equal("Q2", posID);
            Assert.Equal(ClientActiveEnum.Inactive, CommandReceiverUtil.IsPOSDeviceNumberActive("DEV-Q2", PosTypeEnum.Kitchen, true, out posID));
            // Asking for DEV-Q2 as a Mobile device, when Q2 is seeded with POSTYPE 2, gives
            // Inactive with no posID.
            Assert.Equal(ClientActiveEnum.Inactive, CommandReceiverUtil.IsPOSDeviceNumberActive("DEV-Q2", PosTypeEnum.Mobile, false, out posID));
            Assert.Null(posID);
            // DEV-Q2 belongs to Q2, seeded with POSTYPE 2, and comes back as Kitchen; an unknown
            // device number gives null.
            Assert.Equal(PosTypeEnum.Kitchen, CallOn(typeof(Util), "GetPosTypeByDeviceNumber", "DEV-Q2"));
            Assert.Null(CallOn(typeof(Util), "GetPosTypeByDeviceNumber", "DEV-Q9"));
        }

        [Fact]
        public void M2_CheckMobileAccess_BySecurityLevel()
        {
            // M14001 gets level SC101 and M14002 gets SC100.
            Exec("DELETE FROM EMPLOYEE_SECURITY WHERE EMPLOYEE_CODE IN ('M14001', 'M14002'); " +
                 "INSERT INTO EMPLOYEE_SECURITY VALUES ('M14001', 'q14pw1', 'SC101'); INSERT INTO EMPLOYEE_SECURITY VALUES ('M14002', 'q14pw2', 'SC100')");
            // SC101 passes for both Mobile and Waitlist, while SC100 is refused for Kitchen.
            Assert.True(CommandReceiverUtil.CheckMobileAccess("M14001", PosTypeEnum.Mobile));
            Assert.True(CommandReceiverUtil.CheckMobileAccess("M14001", PosTypeEnum.Waitlist));
            Assert.False(CommandReceiverUtil.CheckMobileAccess("M14002", PosTypeEnum.Kitchen));
        }

        [Fact]
        public void M3_ChangePrice_ListsMenuItemsAndUpdatesItem()
        {
            Item("914003", "Q14G3");
            // Table 0 lists menu groups with their group code as CATEGORY_CODE, and table 1 lists
            // items under their menu group (Q14G3) rather than the item's own Q14C category.
            DataSet ds = CommandReceiverUtil.GetChangePriceCommand();
            Assert.Equal("Group Q14G3", ds.Tables[0].Select("CATEGORY_CODE = 'Q14G3'")[0]["CATEGORY_NAME"]);
            DataRow item = ds.Tables[1].Select("ITEM_CODE = '914003'")[0];
            Assert.Equal("Q14G3", item["CATEGORY_CODE"]);
            Assert.Equal(5m, item["PRICE"]);
            // The first argument is a SET list for the item's row; a non-numeric price makes the
            // update fail and return false, leaving 7.5 and 8 in place.
            Assert.True(CommandReceiverUtil.SetChangePriceCommand("PRICE = 7.5, DINEINPRICE = 8", "914003"));
            Assert.False(CommandReceiverUtil.SetChangePriceCommand("PRICE = 'free'", "914003"));
            Assert.Equal("7.500 8.000", Q("SELECT CONVERT(varchar, PRICE) + ' ' + CONVERT(varchar, DINEINPRICE) FROM ITEM WHERE ITEM_CODE = '914003'"));
        }

        [Fact]
        public void M4_OrderScreen_AddsAndRenamesCategoryAndMenu()
        {
            // The rows found through MENU_ITEM are deleted before MENU_ITEM itself, because the
            // subqueries read it. Q14X is seeded on purpose as a letter code for the assert below,
            // and Q14M is a modifier header for GetModifierCommand.
            Exec("DELETE FROM ITEM_PRINT WHERE ITEM_CODE IN (SELECT ITEM_CODE FROM MENU_ITEM WHERE GROUP_CODE = 'Q14G4'); " +
                 "DELETE FROM ITEM WHERE ITEM_CODE IN (SELECT ITEM_CODE FROM MENU_ITEM WHERE GROUP_CODE = 'Q14G4'); " +
                 "DELETE FROM MENU_ITEM WHERE GROUP_CODE = 'Q14G4'; DELETE FROM MENU_GROUP WHERE GROUP_CODE = 'Q14G4'; DELETE FROM ITEM_CATEGORY WHERE CATEGORY_CODE = 'Q14C4'; " +
                 "DELETE FROM ITEM WHERE ITEM_CODE = 'Q14X'; INSERT INTO ITEM (ITEM_CODE, NAME1) VALUES ('Q14X', N'Letter code'); " +
                 "DELETE FROM MODIFIER_H WHERE MODIFIER_HCODE = 'Q14M'; INSERT INTO MODIFIER_H (MODIFIER_HCODE, NAME) VALUES ('Q14M', N'Sauces')");
            // Mode "2" adds the category and group; repeating it is refused because they exist,
            // and mode "1" renames them.
            Assert.True(CommandReceiverUtil.SetOrderScreenCategory("2", "Q14 Drinks", "Q14G4", "Q14C4", "3", "1"));
            Assert.False(CommandReceiverUtil.SetOrderScreenCategory("2", "Q14 Drinks", "Q14G4", "Q14C4", "3", "1"));
            Assert.True(CommandReceiverUtil.SetOrderScreenCategory("1", "Q14 Cold drinks", "Q14G4", "Q14C4", "3", "1"));
            Assert.Equal("Q14 Cold drinks", Q("SELECT CATEGORY_NAME FROM ITEM_CATEGORY WHERE CATEGORY_CODE = 'Q14C4'"));
            // the new code is MAX(ITEM_CODE) + 1: with a letter code in ITEM nothing is written; other tests' letter codes are put aside meanwhile
            Assert.False(CommandReceiverUtil.SetOrderScreenMenu("2", "Q14 Cola", "2.5", "PT101", "1", "0", "", "Q14C4", "Q14G4", "2", "4", "1"));
            // SELECT INTO copies every non-numeric item code into a side table before deleting
            // them; the finally block puts them back and drops the table even if the assert fails.
            Exec("SELECT * INTO Q14_ITEM_ASIDE FROM ITEM WHERE ISNUMERIC(ITEM_CODE) = 0; DELETE FROM ITEM WHERE ISNUMERIC(ITEM_CODE) = 0");
            try { Assert.True(CommandReceiverUtil.SetOrderScreenMenu("2", "Q14 Cola", "2.5", "PT101", "1", "0", "", "Q14C4", "Q14G4", "2", "4", "1")); }
            finally { Exec("INSERT INTO ITEM SELECT * FROM Q14_ITEM_ASIDE; DROP TABLE Q14_ITEM_ASIDE"); }
            // The generated code is found through the only menu link in Q14G4.
            string code = Q("SELECT ITEM_CODE FROM MENU_ITEM WHERE GROUP_CODE = 'Q14G4'");
            // The 2.5 price is written to DELIVERYPRICE, and the printer PT101 is written to
            // ITEM_PRINT.
            Assert.Equal("Q14C4 2.500 PT101", Q($"SELECT I.CATEGORY_CODE + ' ' + CONVERT(varchar, I.DELIVERYPRICE) + ' ' + P.BAS_PT FROM ITEM I JOIN ITEM_PRINT P ON P.ITEM_CODE = I.ITEM_CODE WHERE I.ITEM_CODE = '{code}'"));
            // Mode "1" with the existing code renames the item and sets its price to 3.
            Assert.True(CommandReceiverUtil.SetOrderScreenMenu("1", "Q14 Cola Zero", "3", "PT101", "1", "0", code, "Q14C4", "Q14G4", "2", "4", "1"));

            // Table 0 holds groups, table 1 menu items with their LOCX and LOCY, and table 2
            // printer names, where PT101 is named Kitchen 1.
            DataSet ds = CommandReceiverUtil.GetOrderScreen();
            DataRow group = ds.Tables[0].Select("GROUP_CODE = 'Q14G4'")[0];
            Assert.Equal("Q14 Cold drinks|Q14C4|3", group["NAME1"] + "|" + group["CATEGORY_CODE"] + "|" + group["LOCY"]);
            DataRow menu = ds.Tables[1].Select($"ITEM_CODE = '{code}'")[0];
            Assert.Equal("Q14 Cola Zero|3.000|2|4", menu["NAME1"] + "|" + menu["PRICE"] + "|" + menu["LOCX"] + "|" + menu["LOCY"]);
            Assert.Equal("Kitchen 1", ds.Tables[2].Select("BAS_PT = 'PT101'")[0]["NAME"]);

            ds = CommandReceiverUtil.GetModifierCommand();
            // The modifier command returns 6 tables; basic entry 101 is ADD, and table 1 holds the
            // seeded Q14M header.
            Assert.Equal(6, ds.Tables.Count);
            Assert.Equal("ADD", ds.Tables[0].Select("BASD_CODE = '101'")[0]["NAME"]);
            Assert.Equal("Sauces", ds.Tables[1].Select("MODIFIER_HCODE = 'Q14M'")[0]["NAME"]);
        }

        [Fact]
        public void M5_BillsAndDiscounts_ListsBillsAndAppliesRateOrAmount()
        {
            // The bill's total is AMT + TAX + TIP_AMT = 20 + 2 + 1 = 23.
            Exec("DELETE FROM ORDER_H WHERE SALEDATE = '21140105'; " +
                 "INSERT INTO ORDER_H (TAB_CODE, SALEDATE, CHECK_NO, AMT, TAX, TIP_AMT) VALUES ('Q14T5', '21140105', '00001', 20, 2, 1)");
            // res[0] lists bills as check number, amount and total; res[1] lists rate discounts
            // and res[2] lists amount discounts, each as a name and a value.
            object[] res = (object[])Call("GetBillsAndDiscountTypes", "21140105");
            object[] bill = ((List<object[]>)res[0]).Single();
            Assert.Equal("00001 20.000 23.000", string.Join(" ", bill));
            Assert.Contains(new KeyValuePair<string, double>("10% OFF", 10), (List<KeyValuePair<string, double>>)res[1]);
            Assert.Contains(new KeyValuePair<string, double>("5 OFF", 5), (List<KeyValuePair<string, double>>)res[2]);

            // A rate of 10 on AMT 20 gives DC_ALL 2.000 under code DC101, with no amount code.
            Call("ApplyDiscount", "21140105", "00001", 10.0, 0.0);
            Assert.Equal("10.000 2.000 DC101 -", Q("SELECT CONVERT(varchar, DC_RATE) + ' ' + CONVERT(varchar, DC_ALL) + ' ' + DC_RATE_BAS + ' ' + ISNULL(DC_AMT_BAS, '-') FROM ORDER_H WHERE SALEDATE = '21140105'").TrimEnd());
            // An amount of 5 sets DC_AMT and DC_ALL to 5, empties the rate code and records DC102.
            Call("ApplyDiscount", "21140105", "00001", 0.0, 5.0);
            Assert.Equal("5.000 5.000 [] DC102", Q("SELECT CONVERT(varchar, DC_AMT) + ' ' + CONVERT(varchar, DC_ALL) + ' [' + RTRIM(DC_RATE_BAS) + '] ' + ISNULL(DC_AMT_BAS, '-') FROM ORDER_H WHERE SALEDATE = '21140105'"));
            // Adds DC code 114 with the value 2.5 in FILED2, so that a 2.5 discount has a code to
            // match.
            Exec("DELETE FROM BAS_D WHERE BASH_CODE = 'DC' AND BASD_CODE = '114'; INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED2, HIDE) VALUES ('DC', '114', '2.50 OFF', '2.5', '0')");
            Call("ApplyDiscount", "21140105", "00001", 0.0, 2.5);   // an amount with cents is applied with its code too
            Assert.Equal("2.500 DC114", Q("SELECT CONVERT(varchar, DC_ALL) + ' ' + ISNULL(DC_AMT_BAS, '-') FROM ORDER_H WHERE SALEDATE = '21140105'"));
        }

        [Fact]
        public void M6_LocksFromDevice_LockSeenThenUnlocked()
        {
            Exec("DELETE FROM CHECK_LOCK WHERE TAB_CODE = 'Q14T6'; DELETE FROM TAB WHERE TAB_CODE = 'Q14T6'; DELETE FROM ORDER_H WHERE SALEDATE = '21140106'; " +
                 "DELETE FROM POS WHERE POS_ID = 'Q2'; INSERT INTO POS (POS_ID, NAME, POSTYPE) VALUES ('Q2', N'Kitchen Q2', 2); " +
                 "INSERT INTO TAB (TAB_CODE, NAME) VALUES ('Q14T6', N'T6'); INSERT INTO ORDER_H (TAB_CODE, SALEDATE, CHECK_NO) VALUES ('Q14T6', '21140106', '00001')");
            // A CheckNO lock writes a CHECK_LOCK row with the POS and employee, while the table's
            // LOCK stays N.
            Call("Lock", "Q14T6", "21140106", "00001", "Q2", "M14001", OrdCommon.TableCheckLockType.CheckNO);
            Assert.Equal("N Q2 M14001", Q("SELECT T.LOCK + ' ' + C.POS_ID + ' ' + C.REG_EMP FROM TAB T JOIN CHECK_LOCK C ON C.TAB_CODE = T.TAB_CODE WHERE T.TAB_CODE = 'Q14T6'"));
            Assert.Equal("Q2", Call("IsLock", "Q14T6", null, null, OrdCommon.TableCheckLockType.Both));   // through the table's open checks
            // A Both lock writes the POS into TAB.LOCK and leaves one CHECK_LOCK row, not two.
            Call("Lock", "Q14T6", "21140106", "00001", "Q2", "M14001", OrdCommon.TableCheckLockType.Both);
            Assert.Equal("Q2 1", Q("SELECT LOCK + ' ' + CONVERT(varchar, (SELECT COUNT(*) FROM CHECK_LOCK WHERE TAB_CODE = 'Q14T6')) FROM TAB WHERE TAB_CODE = 'Q14T6'"));
            Assert.Equal("Q2", Call("IsLock", "Q14T6", null, null, OrdCommon.TableCheckLockType.Table));
            // Util's own IsLock gives the same answer as CommandReceiverUtil's.
            Assert.Equal("Q2", CallOn(typeof(Util), "IsLock", "Q14T6", null, null, OrdCommon.TableCheckLockType.Table));

            // Unlocking with Both resets LOCK to N and removes the check rows, after which IsLock
            // returns an empty string.
            Call("UnLock", "Q14T6", "21140106", "00001", OrdCommon.TableCheckLockType.Both);
            Assert.Equal("N 0", Q("SELECT LOCK + ' ' + CONVERT(varchar, (SELECT COUNT(*) FROM CHECK_LOCK WHERE TAB_CODE = 'Q14T6')) FROM TAB WHERE TAB_CODE = 'Q14T6'"));
            Assert.Equal("", Call("IsLock", "Q14T6", null, null, OrdCommon.TableCheckLockType.Both));
        }

        [Fact]
        public void M7_NotifyClients_AddsAnnouncement()
        {
            Exec("DELETE FROM ANNOUNCEMENT WHERE TITLE LIKE '%Q14T7%'");
            // Code 1 adds an NT103 announcement asking for the check, while code 9 adds nothing,
            // so exactly one row remains.
            Call("NotifyClients", "Q14T7", 1);
            Call("NotifyClients", "Q14T7", 9);
            Assert.Equal("NT103 1 Table Q14T7 asks for the check.", Q("SELECT BAS_NT + ' ' + ACTIVE + ' ' + CONTENTS FROM ANNOUNCEMENT WHERE TITLE LIKE '%Q14T7%'"));
            Assert.Equal("1", Q("SELECT COUNT(*) FROM ANNOUNCEMENT WHERE TITLE LIKE '%Q14T7%'"));
        }

        [Fact]
        public void M8_GetSyncMenu_AllTablesAndPricesByOrderType()
        {
            // The item gets a dine-in price of 4.5 and a delivery price of 6 besides its base
            // price of 5.
            Item("914008", "Q14G8", ", DINEINPRICE, DELIVERYPRICE", ", 4.5, 6");
            DataSet ds = CommandReceiverUtil.GetSyncMenu();
            // The sync set has 26 tables, reached by name.
            Assert.Equal(26, ds.Tables.Count);
            DataRow row = ds.Tables["CUSTOM_ITEM"].Select("ITEM_CODE = '914008'")[0];
            // Order types without their own price, here takeout and drive-thru, fall back to PRICE
            // 5.
            Assert.Equal("Q14G8 4.500 5.000 6.000 5.000", string.Join(" ", row["GROUP_CODE"], row["DINEIN_PRICE"], row["TAKEOUT_PRICE"], row["DELIVERY_PRICE"], row["DRIVETHRU_PRICE"]));
            Assert.Single(ds.Tables["MENU_ITEM"].Select("ITEM_CODE = '914008'"));
        }

        [Fact]
        public void M9_Inventory_ListsStockAndTransfers()
        {
            // Clears the transfer headers and lines for the date, so the first header number is
            // 0001; the item has 12 kg in stock.
            Item("914009", "Q14G9", ", ITEMTYPE, UNIT", ", '2', N'kg'");
            Exec("DELETE FROM IV WHERE ITEM_CODE = '914009'; INSERT INTO IV VALUES ('914009', 12); DELETE FROM SAH WHERE HDATE = '21140109'; DELETE FROM SAD WHERE HDATE = '21140109'");
            DataRow row = CommandReceiverUtil.GetInventoryItems().Select("ITEM_CODE = '914009'")[0];
            Assert.Equal("kg 12.000", row["UNIT"] + " " + row["QTY"]);

            var items = new List<InventoryItem> { new InventoryItem { ItemCode = "914009", Qty = 2.5, UnitCost = 4m } };
            Assert.True(CommandReceiverUtil.TransferInvItems("21140109", items));
            // The transfer header has HTYPE 90 and AMT = 2.5 × 4 = 10.
            Assert.Equal("0001 10.000", Q("SELECT HNO + ' ' + CONVERT(varchar, AMT) FROM SAH WHERE HTYPE = '90' AND HDATE = '21140109'"));
            Assert.Equal("1 914009 2.500 10.000", Q("SELECT CONVERT(varchar, SNO) + ' ' + ITEM_CODE + ' ' + CONVERT(varchar, QTY) + ' ' + CONVERT(varchar, AMT) FROM SAD WHERE HDATE = '21140109' AND HNO = '0001'"));
            items[0].ItemCode = "9140099";   // longer than ITEM_CODE: the insert fails
            // The failed insert makes the call return false.
            Assert.False(CommandReceiverUtil.TransferInvItems("21140109", items));
        }

        [Fact]
        public void M10_GetLogZipsLogFolder_AutoUpdateStopsBeforeExit()
        {
            // Writes a marker into the error log, which GetLog must then return inside a zip
            // archive.
            clsUtil.writeerrlog("Q14 M10 marker");
            using (var zip = new ZipArchive(new MemoryStream(CommandReceiverUtil.GetLog())))
                Assert.Contains(zip.Entries, e => new StreamReader(e.Open()).ReadToEnd().Contains("Q14 M10 marker"));
            // "Update Manager.exe" is not installed here: starting it throws before Environment.Exit(0) would end the test run
            Assert.False(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update Manager.exe")));
            Assert.Throws<Win32Exception>(() => CommandReceiverUtil.AutoUpdate());
        }

        [Fact]
        public void M11_GetOrderStatus_FromSaleOrderOrReceivedRow()
        {
            // CHECK_LINK joins the sale date and check number (21140111 + 00001), which links the
            // sale to check 00001. Check 00002 is open with received status 1, 00003 exists only
            // in ORDER_RECEIVED with status 2, and 00004 exists nowhere.
            Exec("DELETE FROM ORDER_RECEIVED WHERE SALEDATE = '21140111'; DELETE FROM ORDER_H WHERE SALEDATE = '21140111'; DELETE FROM SALE_H WHERE HDATE = '21140111'; " +
                 "INSERT INTO SALE_H (HDATE, HNO, CHECK_LINK, REG_DATE) VALUES ('21140111', '0001', '2114011100001', '2114-01-11 10:00:00'); " +
                 "INSERT INTO ORDER_H (TAB_CODE, SALEDATE, CHECK_NO) VALUES ('Q14T11', '21140111', '00002'); " +
                 "INSERT INTO ORDER_RECEIVED (TAB_CODE, SALEDATE, CHECK_NO, STATUS, LASTDATE) VALUES ('Q14T11', '21140111', '00002', 1, '2114-01-11 11:00:00'); " +
                 "INSERT INTO ORDER_RECEIVED (TAB_CODE, SALEDATE, CHECK_NO, STATUS, LASTDATE) VALUES ('Q14T11', '21140111', '00003', 2, '2114-01-11 12:00:00')");
            var res = CommandReceiverUtil.GetOrderStatus(new[] { "00001", "00002", "00003", "00004" }.Select(c => new KeyValuePair<string, string>("21140111", c)).ToList());
            // Results keep the request order: a linked sale gives OrderConfirmLocal with REG_DATE,
            // a received row gives its status and LASTDATE, status 2 gives Error, and an unknown
            // check gives OrderNotExist with an empty value.
            Assert.Equal(new[] { "OrderConfirmLocal 2114-01-11 10:00:00", "1 2114-01-11 11:00:00", "Error 2114-01-11 12:00:00", "OrderNotExist " },
                         res.Select(r => r.Key + " " + r.Value));
        }

        [Fact]
        public void M12_GetOptionalCommandData_ConvertsOrDefaults()
        {
            var rc = new CommandsReceiver();
            // The data covers a numeric string, an enum name, a JSON array, a value that isn't a
            // number, and null.
            object[] data = { "5", "Kitchen", "[\"a\",\"b\"]", "x", null };
            Assert.Equal(5, rc.GetOptionalCommandData<int?>(data, 0));
            Assert.Equal(PosTypeEnum.Kitchen, rc.GetOptionalCommandData<PosTypeEnum>(data, 1));
            Assert.Equal(new[] { "a", "b" }, rc.GetOptionalCommandData<List<string>>(data, 2, true));
            // "x" can't become an int, so the type's default of 0 comes back; null and an index
            // past the end both give null.
            Assert.Equal(0, rc.GetOptionalCommandData<int>(data, 3));
            Assert.Null(rc.GetOptionalCommandData<string>(data, 4));
            Assert.Null(rc.GetOptionalCommandData<string>(data, 9));
        }
    }
}
