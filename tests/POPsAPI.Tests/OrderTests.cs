/*
 * Integration tests that drive the order, customer, payment and delivery repositories against the
 * live database and the printer queue folders, then check the rows and printouts left behind.
 * Shared static helpers build a standard two-burger, one-fries order, insert it through Place,
 * read its ORDER_H row back by the SaleDate/CheckNo pair, pay it in cash through Pay, and change
 * one BAS_D configuration field only while an action runs. Each test seeds its own items, tables,
 * random phone numbers or GUID-based names, so it does not depend on rows from other tests. The UI
 * collection attribute puts this class in the same xUnit collection as the receipt and document
 * printer tests, so none of them run in parallel with each other. Printouts are found through the
 * PDF helpers of PrintingTests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Models;
using Models.Enum;
using POPs;
using POPsAPI.Helper;
using POPsAPI.Repositories;
using POPsAPI.Repositories.Bundle;
using Xunit;
using ZENMETOR.Util;
using OT = Models.Order.OrderTypeEnum;

namespace POPsAPI.Tests
{
    // Orders, customers, sales and delivery (O1-O10, CU1-CU3, S1-S3, D1-D4) on rows of their own: items IS12xx, tables I12x, phones 555-12xx
    [Collection("UI")]
    public class OrderTests
    {
        public OrderTests()
        {
            Initializer.Initialize();
            // xUnit builds a new instance for every test, so this constructor runs before each
            // one; IF NOT EXISTS makes the two item inserts a no-op after the first run.
            Exec("IF NOT EXISTS (SELECT 1 FROM ITEM WHERE ITEM_CODE = 'IS1201') INSERT INTO ITEM (ITEM_CODE, NAME1, PRICE) VALUES ('IS1201', N'IS12 BURGER', 10)");
            Exec("IF NOT EXISTS (SELECT 1 FROM ITEM WHERE ITEM_CODE = 'IS1202') INSERT INTO ITEM (ITEM_CODE, NAME1, PRICE) VALUES ('IS1202', N'IS12 FRIES', 4)");
        }

        /// <summary>
        /// Fails the test at once unless DBExec returns 0, so a failed setup or restore step never
        /// passes silently.
        /// </summary>
        internal static void Exec(string sql) { Assert.Equal(0, clsDBProcess.DBExec(sql, true)); }

        /// <summary>
        /// Fills a fresh DataTable and asserts DBSelect returned 0; callers index Rows[0] directly,
        /// so an empty result throws in the caller, not here.
        /// </summary>
        internal static DataTable Rows(string sql)
        {
            DataTable dt = new DataTable();
            Assert.Equal(0, clsDBProcess.DBSelect(sql, dt, true, true));
            return dt;
        }

        private static readonly Random Rnd = new Random();
        /// <summary>
        /// Random.Next excludes its upper bound, so the suffix is six digits from 100000 to 999998,
        /// e.g. 555-12 followed by 345678 gives 555-12345678.
        /// </summary>
        internal static string Phone() { return "555-12" + Rnd.Next(100000, 999999); }

        // an order of 2 burgers (10 each) and 1 fries (4): AMT 24
        internal static Order NewOrder(OT type, string phone = null, string table = null)
        {
            // OverrideAmt 24 equals 2 × 10 + 1 × 4; a customer is attached only when a phone is
            // given, and items are given by name rather than code.
            return new Order
            {
                OrderType = type, TableCode = table, OverrideAmt = 24, ServerEmpCode = "000001", Note = "IS12 NOTE",
                Customer = phone == null ? null : new CustomerInfo { FirstName = "Ann", LastName = "IS12 LEE", Phone = phone },
                OrderItems = new List<OrderItem>
                {
                    new OrderItem { Name = "IS12 BURGER", Qty = 2, OverridePrice = 10 },
                    new OrderItem { Name = "IS12 FRIES", Qty = 1, OverridePrice = 4 },
                }
            };
        }

        /// <summary>
        /// Fails unless exactly one ORDER_H row matches, so a duplicate or missing header is caught
        /// before any column is read.
        /// </summary>
        internal static DataRow Head(OrderID id)
        {
            DataTable dt = Rows("SELECT * FROM ORDER_H WHERE SALEDATE = '" + id.SaleDate + "' AND CHECK_NO = '" + id.CheckNo + "'");
            Assert.Equal(1, dt.Rows.Count);
            return dt.Rows[0];
        }


        // the text of the first PDF added to the queue's folder since `before` (its files then) that holds 'token' and 'and'
        internal static string Printed(string queue, string[] before, string token, int seconds = 90, string and = "")
        {
            // Returns null when no matching PDF appears in time; the empty default for 'and'
            // matches any text, since every string contains the empty string.
            return PrintingTests.NewPdfs(queue, before, seconds, token, and).FirstOrDefault();
        }

        /// <summary>
        /// WHERE fragment reused by the ORDER_* and ORDER_TAX queries; a SaleDate d and CheckNo c
        /// give SALEDATE = 'd' AND CHECK_NO = 'c'.
        /// </summary>
        internal static string Key(OrderID id) { return "SALEDATE = '" + id.SaleDate + "' AND CHECK_NO = '" + id.CheckNo + "'"; }

        internal static OrderID Place(Order order, SourceTypeEnum source = SourceTypeEnum.MYPOPS_MOBILE, string sourceId = null)
        {
            // Passes both print flags as false; the source defaults to MYPOPS_MOBILE and the
            // source id to none.
            return OrderRepository.InsertOrder(order, new InsertOrderBundle { PrintKitchen = false, PrintOrder = false }, source, sourceId);
        }

        // sets BAS_D CF<code> FILED<n> for the time of the action, then puts the old value back
        internal static void WithSetting(string code, int n, string value, Action action)
        {
            // Reads the current value first, so the finally block can write it back even when the
            // action fails an assertion; nested calls restore the inner setting before the outer
            // one.
            string old = clsConfig.codevals("CF" + code, n);
            // Template whose {0} is filled twice by string.Format: once with the new value, then
            // with the old one.
            string set = "UPDATE BAS_D SET FILED" + n + " = '{0}' WHERE BASH_CODE = 'CF' AND BASD_CODE = '" + code + "'";
            Exec(string.Format(set, value));
            try { action(); } finally { Exec(string.Format(set, old)); }
        }

        internal static Order Delivery(string phone)
        {
            // A delivery order on table I122 with a delivery charge of 3; the delivery test checks
            // that the provider name and address end up in SPROVIDER_CODE and ORDER_DEL.
            Order order = NewOrder(OT.DELIVERY, phone, "I122");
            order.ServiceProviderName = "IS12 RIDERS";
            order.DeliveryInfo = new DeliveryInfo { Address = "12 IS12 Road", Street = "IS12 Road", City = "IS12 City", State = "NY", Zip = "10012", DeliveryCharge = 3, DeliveryMemo = "ring twice" };
            return order;
        }

        // pays the whole check in cash and closes it; returns the sale's HDATE+HNO
        internal static string Pay(OrderID id, string process, string table, double total, bool print = true)
        {
            // Paid amount and original balance are both the total, so no change is recorded.
            PAYINFO pay = new PAYINFO { dpayed = total, dorgbal = total };
            SCHKINFO check = new SCHKINFO { tab_code = table, saledate = id.SaleDate, check_num = id.CheckNo, regempcode = "000001" };
            // The cash tender is written against the open check before InsertFinalPay settles it.
            Assert.True(SalesRepository.InsertCashPayment(pay, "0", check));
            Assert.True(SalesRepository.InsertFinalPay(new List<SCHKINFO> { check }, "", SettleType.ORDER, process, false, true, print, pay, 0, "", total));
            // The closed sale keeps SaleDate + CheckNo as its CHECK_LINK; the result is the
            // 8-character HDATE followed by the 4-character HNO.
            return clsDBProcess.DBSelect("SELECT HDATE + HNO FROM SALE_H WHERE CHECK_LINK = '" + id.SaleDate + id.CheckNo + "'", true);
        }

        [Fact]
        public void Initialize_StartsTheLibrary()
        {
            // Fails when the constructor's Initialize could not reach the database or did not
            // create the shared OrdCommon and management server objects.
            Assert.True(Initializer.Initialized);
            Assert.True(Initializer.CanAccessDatabase);
            Assert.NotNull(Initializer.clsOrdCommon);
            Assert.NotNull(Initializer.PopsManagementServer);
        }

        [Fact]
        public void InsertOrder_WritesTheOrderWithItsKeysAndShowsIt()
        {
            string phone = Phone();
            OrderID id = Place(NewOrder(OT.TAKEOUT, phone, "I121"));

            // Check numbers are five characters, and the sale date is formatted yyyyMMdd.
            Assert.Equal(5, id.CheckNo.Length);
            // Worked case: an order placed at 03:00 is six hours back on the previous day, so that
            // previous day is its sale date.
            Assert.Equal(DateTime.Now.AddHours(-6).ToString("yyyyMMdd"), id.SaleDate);   // the business day (CF110: it starts at 06:00)
            DataRow h = Head(id);
            Assert.Equal(id.CheckNo, h["CHECK_NO"].ToString());
            Assert.Equal("I121", h["TAB_CODE"].ToString());
            Assert.Equal("0", h["HIDE"].ToString());
            Assert.Equal("T", h["BUSI_TYPE"].ToString());
            Assert.Equal(24m, (decimal)h["AMT"]);
            // 1.92 is 8% of the 24 amount.
            Assert.Equal(1.92m, (decimal)h["TAX"]);
            Assert.Equal(CustomerRepository.GetCustomerCodeByPhone(phone), h["CUSTOMER_CODE"].ToString());
            DataTable d = Rows("SELECT ITEM_CODE, QTY, PRICE FROM ORDER_D WHERE " + Key(id) + " ORDER BY SNO");
            // The names were resolved to codes: IS12 BURGER to IS1201 and IS12 FRIES to IS1202,
            // kept in the order given by SNO.
            Assert.Equal(new[] { "IS1201:2", "IS1202:1" }, d.Rows.Cast<DataRow>().Select(r => r[0] + ":" + (int)(decimal)r[1]).ToArray());
        }

        [Fact]
        public void InsertOrder_Update_RewritesTheSameCheck()
        {
            Order order = NewOrder(OT.TAKEOUT, null, "I127");
            OrderID id = Place(order);
            order.OrderItems[1].Qty = 3;
            order.OverrideAmt = 32;
            // Passing the first check's date and number makes InsertOrder rewrite that check
            // instead of opening a new one.
            OrderID again = OrderRepository.InsertOrder(order, new InsertOrderBundle(), SourceTypeEnum.MYPOPS_MOBILE, null, id.SaleDate, id.CheckNo);

            Assert.Equal(id.CheckNo, again.CheckNo);
            // 32 equals 2 × 10 + 3 × 4 once the fries go from 1 to 3.
            Assert.Equal(32m, (decimal)Head(id)["AMT"]);
            Assert.Equal("2,3", string.Join(",", Rows("SELECT QTY FROM ORDER_D WHERE " + Key(id) + " ORDER BY SNO").Rows.Cast<DataRow>().Select(r => (int)(decimal)r[0])));
        }

        [Fact]
        public void InsertOrder_Delivery_WritesChargeAddressAndProvider()
        {
            string phone = Phone();
            OrderID id = Place(Delivery(phone));

            DataRow h = Head(id);
            // Delivery orders are stored with BUSI_TYPE R, takeout orders with T.
            Assert.Equal("R", h["BUSI_TYPE"].ToString());
            Assert.Equal(3m, (decimal)h["DEL_CHARGE"]);
            // The charge is taxed on its own: 0.24 is 8% of the 3 charge, while TAX stays at the
            // items' 1.92.
            Assert.Equal(0.24m, (decimal)h["DEL_CHARGE_TAX"]);
            Assert.Equal(1.92m, (decimal)h["TAX"]);
            Assert.Equal(ServiceProviderRepository.GetServiceProviderCodeByName("IS12 RIDERS"), h["SPROVIDER_CODE"].ToString());
            DataTable del = Rows("SELECT ADDRESS_CODE, DEL_CHARGE, DEL_MEMO FROM ORDER_DEL WHERE " + Key(id));
            Assert.Equal(1, del.Rows.Count);
            Assert.Equal("12 IS12 Road", CustomerRepository.GetAddressInfoByAddressCode(del.Rows[0][0].ToString()).Address);
            Assert.Equal("ring twice", del.Rows[0][2].ToString());
            // The delivery charge also gets an ORDER_TAX row of TAXTYPE 2 holding the 3.
            Assert.Equal(3m, (decimal)Rows("SELECT CHARGEAMT FROM ORDER_TAX WHERE TAXTYPE = '2' AND " + Key(id)).Rows[0][0]);

            // ordered again: a check of its own, the first one keeps its tax and delivery rows
            OrderID again = OrderRepository.InsertOrder(Delivery(phone), new InsertOrderBundle { ReOrder = true, PrintKitchen = false, PrintOrder = false }, SourceTypeEnum.MYPOPS_MOBILE, null, id.SaleDate, id.CheckNo);
            Assert.NotEqual(id.CheckNo, again.CheckNo);
            Assert.Equal(1, Rows("SELECT * FROM ORDER_TAX WHERE TAXTYPE = '2' AND " + Key(id)).Rows.Count);
            Assert.Equal(1, Rows("SELECT * FROM ORDER_DEL WHERE " + Key(id)).Rows.Count);
        }

        [Fact]
        public void InsertOrder_NoTax_StoresNoTax()
        {
            Order order = NewOrder(OT.TAKEOUT);
            order.NoTax = true;
            DataRow h = Head(Place(order));
            // NOTAX is stored as the string 1 and TAX as 0 instead of 1.92.
            Assert.Equal("1", h["NOTAX"].ToString());
            Assert.Equal(0m, (decimal)h["TAX"]);
        }

        [Fact]
        public void InsertOrder_FromASourceNotImported_IsHiddenAndFoundBySourceId()
        {
            string source = "IS12-" + Guid.NewGuid().ToString("N");
            // A fresh source id, so IsOrderExists below can match only this order.
            OrderID id = Place(NewOrder(OT.TAKEOUT), SourceTypeEnum.POS, source);

            // An order from the POS source with a source id is stored hidden (HIDE 1), unlike the
            // mobile orders of the other tests (HIDE 0).
            Assert.Equal("1", Head(id)["HIDE"].ToString());
            Assert.Equal(0, (int)OrderRepository.GetReceivedOrderStatus(id.SaleDate, id.CheckNo));
            // The second slot is the out parameter: Invoke writes the found OrderID back into this
            // array.
            object[] args = { source, null };
            // IsOrderExists is private static, so it is reached by reflection with Static |
            // NonPublic.
            Assert.True((bool)typeof(OrderHelper).GetMethod("IsOrderExists", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, args));
            Assert.Equal(id.CheckNo, ((OrderID)args[1]).CheckNo);
            // A check that does not exist reports Unknown instead of throwing.
            Assert.Equal(OrderStatusEnum.Unknown, OrderRepository.GetReceivedOrderStatus("19000101", "00000"));
        }

        [Fact]
        public void CancelOrder_MovesTheItemsToOrderCancelAndFreesTheTable()
        {
            // The table row is created once; its STATE reads 1 after the dine-in order and 0 once
            // that order is cancelled.
            Exec("IF NOT EXISTS (SELECT 1 FROM TAB WHERE TAB_CODE = 'I123') INSERT INTO TAB (TAB_CODE, NAME) VALUES ('I123', N'IS12')");
            OrderID id = Place(NewOrder(OT.DINEIN, null, "I123"));
            Assert.Equal("1", clsDBProcess.DBSelect("SELECT STATE FROM TAB WHERE TAB_CODE = 'I123'", true));

            OrderRepository.CancelOrder("I123", id.SaleDate, id.CheckNo, "IS12 changed mind", true, "000001");

            Assert.Equal("0", Rows("SELECT COUNT(*) FROM ORDER_H WHERE " + Key(id)).Rows[0][0].ToString());
            // One ORDER_CANCEL row per item line, the burger and the fries, stamped with the
            // cancelling employee.
            Assert.Equal(2, Rows("SELECT * FROM ORDER_CANCEL WHERE CANCEL_EMP = '000001' AND " + Key(id)).Rows.Count);
            // The reason row is linked by table code + sale date + check number.
            Assert.Equal("IS12 changed mind", clsDBProcess.DBSelect("SELECT NOTE FROM REASON_H WHERE HDATE_LINK = 'I123" + id.SaleDate + id.CheckNo + "'", true));
            Assert.Equal("0", clsDBProcess.DBSelect("SELECT STATE FROM TAB WHERE TAB_CODE = 'I123'", true));
        }

        [Fact]
        public void AddQueryEvaluation_StoresTheAnswers()
        {
            string answer = "IS12 " + Guid.NewGuid().ToString("N");
            // The three arrays are parallel, one entry per answer; the second answer carries an
            // apostrophe through the insert.
            Assert.True(OrderRepository.AddQueryEvaluation(new[] { 1, 2 }, new[] { answer, "it's fine" }, new[] { 10000001, 10000001 }));
            // The unique first answer marks where this run's rows start; Take(2) ignores any rows
            // added after them.
            DataTable dt = Rows("SELECT QuesID, Answer FROM CUSTOMER_EVALUATION WHERE ID >= (SELECT ID FROM CUSTOMER_EVALUATION WHERE Answer = N'" + answer + "') ORDER BY ID");
            Assert.Equal(new[] { "1:" + answer, "2:it's fine" }, dt.Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1]).Take(2).ToArray());
        }

        [Fact]
        public void GetOrdersDetails_ReturnsTheOpenOrder()
        {
            Order order = NewOrder(OT.TAKEOUT, null, "I124");
            // A modifier and a user-typed kitchen memo on the burger, read back as the ORDER_M and
            // ORDER_K tables of the details.
            order.OrderItems[0].Modifiers.Add(new Modifier { ModifierHCode = "9999", ModifierECode = "999999", Name = "NO ONION", OverridePrice = 0.5 });
            order.OrderItems[0].KitchenMemos.Add(new Models.KitchenMemo.KitchenMemos("", "", "", "WELL DONE", false) { IsUserInput = true });
            OrderID id = Place(order);

            DataSet ds = Util.GetOrdersDetails(new[] { "T" }, "I124", id.SaleDate, id.CheckNo);
            Assert.Equal(2, ds.Tables["ORDER_D"].Rows.Count);
            Assert.Equal("NO ONION", ds.Tables["ORDER_M"].Rows[0]["MODIFIER_ENTITY_UNAME"].ToString());
            Assert.Equal("WELL DONE", ds.Tables["ORDER_K"].Rows[0]["USEMEMO"].ToString());
            Assert.Equal("1", ds.Tables["ORDER_H"].Rows[0]["RECEIVED_STATUS"].ToString());
            // Asking for busi type D excludes this takeout (T) order, so no header comes back.
            Assert.Equal(0, Util.GetOrdersDetails(new[] { "D" }, "I124", id.SaleDate, id.CheckNo).Tables["ORDER_H"].Rows.Count);
        }

        [Fact]
        public void GetTipAMT_ReturnsTheAutomaticTip()
        {
            OrderID id = null;
            // CF118 fields 10 and 15 hold 10 and 2 only while the order is placed; the expected
            // tip 2.4 is 10% of the order's 24.
            WithSetting("118", 10, "10", () => WithSetting("118", 15, "2", () => id = Place(NewOrder(OT.TAKEOUT))));
            Assert.Equal(2.4, Initializer.clsOrdCommon.GetTipAMT(id.SaleDate, id.CheckNo), 3);
        }

        [Fact]
        public void CreateOrderListByPrint_AddsTheItemWithItsMemos()
        {
            var orders = new List<Models.KitchenMemo.OrderList.Order>();
            var menu = new List<Models.KitchenMemo.BaseKitchenMemoObject>();
            OrderHelper.CreateOrderListByPrint(ref orders, ref menu, "IS1201", "IS12 FRIES", "IS1202", "M", "1", "1", new List<string>());   // a sub-menu line waits for its item
            OrderHelper.CreateOrderListByPrint(ref orders, ref menu, "IS1201", "IS12 BURGER", "IS1201", "M", "1", "0", new List<string> { "NO SALT" });
            // A single order results: the fries line from the first call becomes the burger's only
            // sub-menu item, and the memo list passed with the burger becomes its kitchen memo.
            Models.KitchenMemo.MenuItem mi = Assert.Single(orders).GetMenuItem;
            Assert.Equal("IS12 BURGER", mi.ItemName);
            Assert.Equal("IS12 FRIES", Assert.Single(mi.SubMenuItems).ItemName);
            Assert.Equal(Models.KitchenMemo.SubProcessType.MODIFIER, mi.SubProcess);
            Assert.Equal("NO SALT", Assert.Single(mi.KitchenMemoList).GetKitchenMemo);
        }

        [Fact]
        public void Customer_InsertAndLookUp()
        {
            string phone = Phone();
            // The last name carries an apostrophe through the insert.
            string code = CustomerRepository.InsertCustomer(new CustomerInfo { FirstName = "Bo", LastName = "IS12 O'NEIL", Phone = phone });
            // Customer codes are 8 characters.
            Assert.Equal(8, code.Length);
            Assert.Equal(code, CustomerRepository.GetCustomerCodeByPhone(phone));
            Assert.Equal(phone, CustomerRepository.GetPhoneByCustomerCode(code));
            Assert.Equal("IS12 O'NEIL (" + phone + ")", CustomerRepository.GetCustomerName(phone));
            // A phone with no customer gives Unknown followed by the phone in brackets.
            Assert.Equal("Unknown (555-0000000)", CustomerRepository.GetCustomerName("555-0000000"));
            // Inserting a customer also adds exactly one CUSTOMER_CRM row.
            Assert.Equal(1, Rows("SELECT * FROM CUSTOMER_CRM WHERE CUSTOMER_CODE = '" + code + "'").Rows.Count);
        }

        [Fact]
        public void CustomerAddress_InsertUpdateAndLookUp()
        {
            string code = CustomerRepository.InsertCustomer(new CustomerInfo { LastName = "IS12 ADDR", Phone = Phone() });
            string city = "IS12 " + Guid.NewGuid().ToString("N").Substring(0, 8);
            CustomerRepository.InsertCustomerAddresss(new List<CustomerAddress> { new CustomerAddress { Address = "1 First St", City = city, Zip = "10001" } }, code);
            List<CustomerAddress> list = CustomerRepository.GetAddressesByCustomerCode(code);
            list[0].Address = "1 First Street";
            list.Add(new CustomerAddress { Address = "2 Second St", City = city });
            // The list read back carries each address's Address_Code, so this second insert
            // changes the first address and adds only the new one; the check below finds two
            // addresses, not three.
            CustomerRepository.InsertCustomerAddresss(list, code);

            Assert.Equal(new[] { "1 First Street", "2 Second St" }, CustomerRepository.GetAddressesByCustomerCode(code).Select(a => a.Address).OrderBy(a => a).ToArray());
            CustomerAddress first = CustomerRepository.GetAddressInfoByAddressCode(list[0].Address_Code);
            Assert.Equal(code, first.Customer_Code);
            Assert.Equal("10001", first.Zip);
            // Both addresses use the same new city, yet CITY holds it once.
            Assert.Equal(1, Rows("SELECT * FROM CITY WHERE City = N'" + city + "'").Rows.Count);
        }

        [Fact]
        public void ServiceProvider_InsertAndLookUp()
        {
            string name = "IS12 " + Guid.NewGuid().ToString("N");
            // The GUID makes the name new, so the lookup starts as null.
            Assert.Null(ServiceProviderRepository.GetServiceProviderCodeByName(name));
            string code = ServiceProviderRepository.InsertServiceProvider(name);
            Assert.Equal(code, ServiceProviderRepository.GetServiceProviderCodeByName(name));
            Assert.Equal(name, clsDBProcess.DBSelect("SELECT NAME FROM SERVICE_PROVIDER WHERE SPROVIDER_CODE = " + code, true));
        }

        [Fact]
        public void SendStatusSMS_WritesTheMessageToTheGateway()
        {
            // The gateway's outbox path comes from the SmsOutboxFile appSetting.
            string phone = Phone(), file = System.Configuration.ConfigurationManager.AppSettings["SmsOutboxFile"];
            OrderHelper.SendStatusSMS(phone, "00012", "Ready");
            // The outbox may be being written, so it is read shared and polled until a line holds
            // the phone between tabs.
            string line = PrintingTests.WaitFor(() => File.Exists(file) ? PrintingTests.ReadShared(file).Split('\n').FirstOrDefault(l => l.Contains("\t" + phone + "\t")) : null);
            Assert.NotNull(line);
            Assert.Contains("Thank you for ordering from POPs Restaurant", line);
            Assert.Contains("Your Order number is: 00012", line);
            Assert.Contains("Your Order status is: (Ready)", line);
        }

        [Fact]
        public void InsertFinalPay_TurnsTheCheckIntoASaleAndPrintsTheFinalCheck()
        {
            // R00's PDFs are listed before anything is paid; only files added later count as this
            // test's printout.
            string[] before = PrintingTests.Pdfs("R00");
            Exec("IF NOT EXISTS (SELECT 1 FROM TAB WHERE TAB_CODE = 'I125') INSERT INTO TAB (TAB_CODE, NAME) VALUES ('I125', N'IS12')");
            OrderID id = Place(NewOrder(OT.TAKEOUT, null, "I125"));
            string sale = null, text = null;
            WithSetting("124", 6, "1", () =>   // CF124/6: items on the check
            {
                // 25.92 equals the 24 amount plus 1.92 tax.
                sale = Pay(id, "TAKEOUT", "I125", 25.92);
                text = Printed("R00", before, id.SaleDate + "-" + id.CheckNo, 25, "IS12 BURGER");
                // the check is closed: paying it again fails and prints nothing
                string[] again = PrintingTests.Pdfs("R00");
                Assert.False(SalesRepository.InsertFinalPay(new List<SCHKINFO> { new SCHKINFO { tab_code = "I125", saledate = id.SaleDate, check_num = id.CheckNo } }, "", SettleType.ORDER, "TAKEOUT", false, true, true, new PAYINFO(), 0, "", 25.92));
                // Waits only 8 seconds; null means no new final check appeared after the listing
                // taken just before the second attempt.
                Assert.Null(Printed("R00", again, id.SaleDate + "-" + id.CheckNo, 8, "IS12 BURGER"));
            });

            // 12 characters: the 8-character HDATE plus the 4-character HNO.
            Assert.Equal(12, sale.Length);
            // Settling the check removes its ORDER_H row.
            Assert.Equal("0", Rows("SELECT COUNT(*) FROM ORDER_H WHERE " + Key(id)).Rows[0][0].ToString());
            DataRow h = Rows("SELECT TAMT, TAX1 FROM SALE_H WHERE HDATE + HNO = '" + sale + "'").Rows[0];
            Assert.Equal(25.92m, (decimal)h[0]);
            Assert.Equal(1.92m, (decimal)h[1]);
            Assert.Equal(2, Rows("SELECT * FROM SALE_D WHERE HDATE + HNO = '" + sale + "'").Rows.Count);
            Assert.Equal(25.92m, (decimal)Rows("SELECT SUM(AMT) FROM SALE_AC WHERE HDATE + HNO = '" + sale + "'").Rows[0][0]);   // the tenders go with the sale
            Assert.Equal("0", clsDBProcess.DBSelect("SELECT STATE FROM TAB WHERE TAB_CODE = 'I125'", true));                      // and the table is free
            Assert.NotNull(text);
            Assert.Contains("IS12 BURGER", text);
            Assert.Contains("IS12 FRIES", text);
            Assert.Contains("25.92", text);
        }

        [Fact]
        public void InsertCashPayment_WritesTheTenderAndGetTypesOfPaidNamesIt()
        {
            OrderID id = Place(NewOrder(OT.TAKEOUT, null, "I126"));
            // Change 4.08 equals 30 paid minus 25.92 owed.
            PAYINFO pay = new PAYINFO { dpayed = 30, dchange = 4.08, dorgbal = 25.92 };
            Assert.True(SalesRepository.InsertCashPayment(pay, "0", new SCHKINFO { tab_code = "I126", saledate = id.SaleDate, check_num = id.CheckNo, regempcode = "000002" }));

            DataRow ac = Rows("SELECT SNO, PAY_TYPE, AMT, CASH_PAID, CASH_CHANGE FROM ORDER_AC WHERE " + Key(id)).Rows[0];
            // AMT takes the original balance, not the amount handed over; the decimals come back
            // with three places, so 25.92 reads 25.920.
            Assert.Equal("1|PY100|25.920|30.000|4.080", string.Join("|", ac.ItemArray));
            Assert.Equal("000002", Head(id)["REG_EMPCODE"].ToString());
            // GetTypesOfPaid names the single PY100 tender CASH.
            Assert.Equal(new[] { "CASH" }, Util.GetTypesOfPaid(id.SaleDate, id.CheckNo));
        }

        [Fact]
        public void StartCalcSurchargeAndDelivery_AddChargesAndTheirTaxes()
        {
            // The surcharge rate is a BAS_D row of its own, IS/121, referred to as IS121 below;
            // deleting first lets the insert run again on every test run.
            Exec("DELETE FROM BAS_D WHERE BASH_CODE = 'IS' AND BASD_CODE = '121'; INSERT INTO BAS_D (BASH_CODE, BASD_CODE, NAME, FILED1, HIDE) VALUES ('IS', '121', 'IS12 10%', '10', '0')");
            var ord = Initializer.clsOrdCommon;
            double price = 20, tax = 1.6;
            WithSetting("118", 4, "1", () =>
            {
                // settinfo replaces the shared table info that both StartCalc methods read and
                // update, and gettinfo returns it afterwards.
                ord.settinfo(new TABLEINFO { strSurcharge_Rate_Bas = "IS121", dDelCharge = 3 });
                ord.StartCalcSurcharge(ref price, ref tax);
                ord.StartCalcDelivery(ref price, ref tax, "DELIVERY");
            });
            TABLEINFO t = ord.gettinfo();
            // Surcharge 2 is 10% of the price 20, and its tax 0.16 is 8% of 2.
            Assert.Equal(2, t.dSurcharge, 3);
            Assert.Equal(0.16, t.dSurcharge_Tax, 3);
            Assert.Equal(0.24, t.dDelChargeTax, 3);
            // Price 20 + 2 surcharge + 3 delivery charge = 25; tax 1.6 + 0.16 + 0.24 = 2.
            Assert.Equal(25, price, 3);
            Assert.Equal(2, tax, 3);
        }

        // a delivery order of driver 'emp' paid in cash; returns HDATE+HNO
        private static string DeliverySale(string emp)
        {
            // The driver's last name is DRIVER plus the code, the text the driver printouts are
            // searched by.
            Exec("IF NOT EXISTS (SELECT 1 FROM EMPLOYEE WHERE EMPLOYEE_CODE = '" + emp + "') INSERT INTO EMPLOYEE (EMPLOYEE_CODE, LASTNAME) VALUES ('" + emp + "', N'DRIVER " + emp + "')");
            OrderID id = Place(Delivery(Phone()));
            // The driver is set straight in ORDER_DEL before payment; the settlement test then
            // finds it in SALE_DEL.
            Exec("UPDATE ORDER_DEL SET DEL_EMPCODE = '" + emp + "' WHERE " + Key(id));
            string sale = null;
            // 29.16 equals items 24 + tax 1.92 + charge 3 + charge tax 0.24; CF124/16 is 0 only
            // while paying.
            WithSetting("124", 16, "0", () => sale = Pay(id, "DELIVERY", "I122", 29.16));
            return sale;
        }

        [Fact]
        public void InsertFinalPay_Delivery_PrintsTheDriverSettlement()
        {
            // Taken one second before the sale; only its date and hour are compared with the
            // printout.
            DateTime since = DateTime.Now.AddSeconds(-1);
            string[] before = PrintingTests.Pdfs("R00");
            // A random driver code, so this printout cannot match another test's driver.
            string emp = "D" + Rnd.Next(10000, 99999);
            string sale = DeliverySale(emp);
            Assert.Equal(emp, clsDBProcess.DBSelect("SELECT DEL_EMPCODE FROM SALE_DEL WHERE HDATE + HNO = '" + sale + "'", true));
            string text = Printed("R00", before, "DRIVER " + emp);
            Assert.NotNull(text);
            Assert.Contains(sale, text);
            Assert.Contains("29.16", text);
            Assert.Contains(": " + since.ToString("dd/MM/yyyy HH:"), text);   // printed on the 24-hour clock
        }

        [Fact]
        public void PrintDeliverySummery_PrintsCountAndAmountPerDriver()
        {
            string emp = "E" + Rnd.Next(10000, 99999);
            string sale = DeliverySale(emp);
            string[] before = PrintingTests.Pdfs("R00");
            // The summary is asked for on the sale's business day, the first 8 characters of HDATE
            // + HNO.
            Initializer.clsOrdCommon.PrintDeliverySummery(new[] { emp }, sale.Substring(0, 8));
            string text = Printed("R00", before, "DRIVER " + emp);
            Assert.NotNull(text);
            Assert.Contains("29.16", text);
        }

        [Fact]
        public void DeliveryAddress_RawListAndDriverSlip()
        {
            string phone = Phone();
            OrderID id = Place(Delivery(phone));
            var al = new System.Collections.ArrayList();
            Initializer.clsOrdCommon.MakeDeliveryAddress(id.SaleDate, id.CheckNo, al);
            // The raw list starts with an ORDER marker, followed by labelled lines such as the
            // address and the phone.
            Assert.Equal("ORDER", al[0]);
            Assert.Contains("Address : 12 IS12 Road", al.Cast<string>());
            Assert.Contains("Phone   : " + phone, al.Cast<string>());

            string[] before = PrintingTests.Pdfs("K04");
            // The direct variant prints the same details as a slip on the K04 queue, found there
            // by the phone.
            Initializer.clsOrdCommon.DirectPrint_DeliveryAddress(id.SaleDate, id.CheckNo);
            string text = Printed("K04", before, phone);
            Assert.NotNull(text);
            Assert.Contains("12 IS12 Road", text);
            Assert.Contains("ring twice", text);
        }
    }
}
