/*
 * Tests the path from the call center to a branch, with both ends in one process and one database.
 * The constructor seeds a branch, an item and a table, then registers a CommandsReceiver under the
 * branch's product key, so ORD_SENDER calls for that branch reach a receiver in this process. The
 * tests check connection states, sending an order and reading its rows back, status queries, a
 * back-office permission that publishes a notification, and refusal of unreachable or older
 * branches. State is shared through the database and SignalRManager's static handler registry, so
 * each test reseeds the rows it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using Models;
using Models.Enum;
using POPsAPI.Common;
using POPsAPI.Helper;
using POPsAPI.Repositories;
using POPsAPI.Repositories.Bundle;
using POPsServiceClient;
using POPsServiceClient.Models;
using Xunit;
using ZENMETOR.Util;

namespace POPsAPI.Tests
{
    // call center and branch are one process and one database here; the branch answers through the cloud stand-in
    public class ManagementTests
    {
        /// <summary>
        /// Key must match both the PRODUCT_KEY seeded for Branch and the key the receiver is
        /// registered under, because the tests expect a call addressed to Branch to reach that
        /// receiver.
        /// </summary>
        const string Branch = "MS15", Key = "MS15-KEY", Item = "MS15I", Table = "MS15T";

        public ManagementTests()
        {
            Initializer.Initialize();
            // Each row is deleted before it is inserted, so rows left by an earlier run or test
            // don't cause a duplicate key.
            clsDBProcess.DBExec("DELETE FROM BRANCHES WHERE BRANCH_CODE = '" + Branch + "'\n"
                + "INSERT INTO BRANCHES (BRANCH_CODE, NAME, PRODUCT_KEY) VALUES ('" + Branch + "', 'Branch 15', '" + Key + "')\n"
                + "DELETE FROM ITEM WHERE ITEM_CODE = '" + Item + "'\n"
                + "INSERT INTO ITEM (ITEM_CODE, NAME1, PRICE) VALUES ('" + Item + "', 'MS15 Burger', 7.5)\n"
                + "DELETE FROM TAB WHERE TAB_CODE = '" + Table + "'\n"
                + "INSERT INTO TAB (TAB_CODE, NAME) VALUES ('" + Table + "', 'MS15')", true);
            SignalRManager.RegisterHandler(Key, new CommandsReceiver().Receive);   // the branch's receiver, connected with the branch's key
        }

        /// <summary>
        /// Returns one value as a string; the asserts build pipe-joined values inside the query so
        /// several columns can be compared in one string.
        /// </summary>
        static string Sql(string sql) { return clsDBProcess.DBSelect(sql, true); }

        [Fact]
        public void ManagementServer_NoActivationKeepsInitOff_PropertyConnects()
        {
            Initializer.PopsManagementServer.Init();
            Assert.Null(Initializer.PopsManagementServer.socketClient);   // demo install: the call-center gate holds
            Assert.True(Initializer.PopsManagementServer.SignalRManager.Connected);   // the lazy property connects to SignalREndPoint
        }

        [Fact]
        public void BackOfficePermission_GrantedByManager_NotifiesTheCloud()
        {
            // Seeds a cashier with level SC101 and a manager with SC102; the manager's LOGINPW,
            // m15m, is the password the timer types into the dialog.
            clsDBProcess.DBExec("DELETE FROM EMPLOYEE WHERE EMPLOYEE_CODE IN ('M15C01', 'M15M01')\n"
                + "DELETE FROM EMPLOYEE_SECURITY WHERE EMPLOYEE_CODE IN ('M15C01', 'M15M01')\n"
                + "INSERT INTO EMPLOYEE (EMPLOYEE_CODE, LASTNAME) VALUES ('M15C01', 'Cashier Fifteen'), ('M15M01', 'Manager Fifteen')\n"
                + "INSERT INTO EMPLOYEE_SECURITY (EMPLOYEE_CODE, LOGINPW, BASH_SC) VALUES ('M15C01', 'm15c', 'SC101'), ('M15M01', 'm15m', 'SC102')", true);
            // The count is taken first so that Skip(before) inspects only notifications published
            // by this test.
            int before = SignalRManager.PublishedNotifications.Length;
            Timer t = new Timer { Interval = 200 };   // the manager types his password into the dialog FN_Security opens
            // The tick keeps running while FN_Security waits on its dialog, and it does nothing
            // until an F_BAS_QTY form is open.
            t.Tick += (o, e) =>
            {
                F_BAS_QTY f = Application.OpenForms.OfType<F_BAS_QTY>().FirstOrDefault();
                if (f == null) return;
                // The timer stops before the form is filled, so a later tick can't type into a
                // second dialog or click OK twice.
                t.Stop();
                f.Controls.Find("txtInput", true)[0].Text = "m15m";
                ((Button)f.Controls.Find("btnOK", true)[0]).PerformClick();
            };
            t.Start();
            // The cashier becomes the current employee; the finally block resets it to null and
            // disposes the timer even if the assert fails, so later tests don't run as this
            // employee.
            clsUtil.setempno("M15C01");
            try { Assert.True(CLS_COMMON.FN_Security(600)); }
            finally { clsUtil.setempno(null); t.Dispose(); }
            // The lambda maps a match to "" and no match to null, which lets WaitFor poll until a
            // notify_BackOffice carries the cashier's LASTNAME as its first data item, giving up
            // after the limit of 10.
            Assert.NotNull(PrintingTests.WaitFor(() => SignalRManager.PublishedNotifications.Skip(before)
                .Any(n => n.CommandName == "notify_BackOffice" && (string)n.CommandData[0] == "Cashier Fifteen") ? "" : null, 10));
        }

        [Fact]
        public void CallCenter_SendsOrderToBranch_RowsArriveAndStatusComesBack()
        {
            // Clears the detail lines before the headers of earlier checks on this table.
            clsDBProcess.DBExec("DELETE FROM ORDER_D WHERE TAB_CODE = '" + Table + "'\nDELETE FROM ORDER_H WHERE TAB_CODE = '" + Table + "'", true);
            Assert.Equal(ORD_SENDER.ConnectionEnum.Connected, ORD_SENDER.CheckBranchByBranchCode(Branch, 5).Result);

            // One item at quantity 2 and 7.5 each, so OverrideAmt is 2 × 7.5 = 15.
            Order order = new Order { OrderType = Order.OrderTypeEnum.DINEIN, TableCode = Table, OverrideAmt = 15,
                OrderItems = { new OrderItem { ItemCode = Item, Qty = 2, OverridePrice = 7.5 } } };
            // Item2 is the branch's check id: its first 8 characters are the sale date and the
            // rest is the check number, and both are used to find the new rows.
            Tuple<ORD_SENDER.SendOrderEnum, string> sent = ORD_SENDER.SendToBranch(Branch, order, new OrderID("20991231", "00015"), null, 20).Result;
            Assert.Equal(ORD_SENDER.SendOrderEnum.Success, sent.Item1);
            string saledate = sent.Item2.Substring(0, 8), checkNo = sent.Item2.Substring(8);
            string where = " WHERE SALEDATE = '" + saledate + "' AND CHECK_NO = '" + checkNo + "'";
            // SOURCE_ID joins the OrderID's date and number, "20991231" + "00015" =
            // "2099123100015"; the header is expected with SOURCE_TYPE 2 and HIDE 0.
            Assert.Equal("MS15T|2|2099123100015|0", Sql("SELECT RTRIM(TAB_CODE) + '|' + CONVERT(varchar, SOURCE_TYPE) + '|' + SOURCE_ID + '|' + HIDE FROM ORDER_H" + where));
            Assert.Equal("MS15I|2.000", Sql("SELECT ITEM_CODE + '|' + CONVERT(varchar, QTY) FROM ORDER_D" + where + " AND LNO = 0"));

            // GroupBy with a constant key makes the one group keyed by Branch that this method
            // takes; the second entry names a check that doesn't exist.
            List<KeyValuePair<ORD_SENDER.StatusEnum?, string>> status = ORD_SENDER.GetOrdersStatusByBranch(new[] {
                new StatusOrder { RemoteSaleDate = saledate, RemoteCheckNo = checkNo },
                new StatusOrder { RemoteSaleDate = "20991231", RemoteCheckNo = "99999" } }.GroupBy(o => Branch).Single()).Result;
            // Statuses come back in request order: InProcess for the check just sent, NotFound for
            // the unknown one.
            Assert.Equal(new ORD_SENDER.StatusEnum?[] { ORD_SENDER.StatusEnum.InProcess, ORD_SENDER.StatusEnum.NotFound }, status.Select(s => s.Key));

            order.OrderItems.Add(new OrderItem { Name = "MS15 NO SUCH ITEM", Qty = 1, OverridePrice = 1 });   // the branch has no such item
            // A new OrderID keeps this send apart from the 00015 order; the whole order is refused
            // with NoItemError.
            Assert.Equal(ORD_SENDER.SendOrderEnum.NoItemError, ORD_SENDER.SendToBranch(Branch, order, new OrderID("20991231", "00017"), null, 20).Result.Item1);
        }

        [Fact]
        public void CheckBranch_UnreachableOrOldBranchIsRefused()
        {
            // No handler is registered for the key MS15-OFF, so nothing answers for this branch.
            clsDBProcess.DBExec("DELETE FROM BRANCHES WHERE BRANCH_CODE = 'MS15X'\nINSERT INTO BRANCHES (BRANCH_CODE, PRODUCT_KEY) VALUES ('MS15X', 'MS15-OFF')", true);
            Assert.Equal(ORD_SENDER.ConnectionEnum.NonConnected, ORD_SENDER.CheckBranchByBranchCode("MS15X", 1).Result);
            // A send to a branch that doesn't answer is reported as NonConnected.
            Assert.Equal(ORD_SENDER.SendOrderEnum.NonConnected, ORD_SENDER.SendToBranch("MS15X", new Order(), new OrderID("20991231", "00016"), null, 1).Result.Item1);
            SignalRManager.RegisterHandler("MS15-OLD", r => ORD_SENDER.MIN_VERSION - 1);   // a branch still running an older program
            // The handler replies with a version one below MIN_VERSION, so the check reports
            // VersionOld instead of Connected.
            Assert.Equal(ORD_SENDER.ConnectionEnum.VersionOld, ORD_SENDER.CheckBranchByProductKey("MS15-OLD", 1).Result);
        }
    }
}
