/*
 * Runs one order through the library against a live database. It initializes, makes sure two
 * sample items exist and inserts a take-out order, then reads the order's total back from ORDER_H.
 * It pays that total in cash, settles the check and polls the R00 PDF folder. Exit code 0 means a
 * new PDF appeared; 1 means the payment failed or nothing was printed in time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Models;
using Models.Enum;
using POPs;
using POPsAPI.Repositories;
using POPsAPI.Repositories.Bundle;
using ZENMETOR.Util;

namespace POPsAPI.Example
{
    // A front end's part: start the library, take one take-out order, pay it in cash; the final check prints on R00.
    internal static class Program
    {
        private static int Main()
        {
            // Must run before any repository call; it throws when the database does not answer,
            // which ends the program.
            Initializer.Initialize();
            // The IF NOT EXISTS guard lets the example run again without adding the items a second
            // time.
            clsDBProcess.DBExec("IF NOT EXISTS (SELECT 1 FROM ITEM WHERE ITEM_CODE = 'EX0001') INSERT INTO ITEM (ITEM_CODE, NAME1, PRICE) VALUES ('EX0001', N'CHEESEBURGER', 9.5)", true);
            clsDBProcess.DBExec("IF NOT EXISTS (SELECT 1 FROM ITEM WHERE ITEM_CODE = 'EX0002') INSERT INTO ITEM (ITEM_CODE, NAME1, PRICE) VALUES ('EX0002', N'LEMONADE', 3)", true);

            // OrderItems has no new here: the collection initializer calls Add on the list the
            // Order object already created.
            Order order = new Order
            {
                OrderType = Order.OrderTypeEnum.TAKEOUT, TableCode = "EX1", ServerEmpCode = "000001", OverrideAmt = 22,
                OrderItems = { new OrderItem { Name = "CHEESEBURGER", Qty = 2, OverridePrice = 9.5 }, new OrderItem { Name = "LEMONADE", Qty = 1, OverridePrice = 3 } }
            };
            OrderID id = OrderRepository.InsertOrder(order, new InsertOrderBundle(), SourceTypeEnum.Window, null);
            // The total is read back as AMT + TAX instead of being summed here, so it reflects
            // whatever prices and tax the insert stored.
            double total = clsUtil.str2float(clsDBProcess.DBSelect("SELECT AMT + TAX FROM ORDER_H WHERE SALEDATE = '" + id.SaleDate + "' AND CHECK_NO = '" + id.CheckNo + "'", true));
            Console.WriteLine("Order {0}-{1} placed, total {2:0.00}", id.SaleDate, id.CheckNo, total);

            // Set one second back, so a PDF stamped slightly before this point still counts as
            // new.
            DateTime start = DateTime.Now.AddSeconds(-1);
            // The paid amount and dorgbal are both the total, which makes it an exact cash payment
            // with no change.
            PAYINFO cash = new PAYINFO { dpayed = total, dorgbal = total };
            SCHKINFO check = new SCHKINFO { tab_code = order.TableCode, saledate = id.SaleDate, check_num = id.CheckNo, regempcode = "000001" };
            // Because of &&, the final settlement runs only when the cash payment returned true.
            bool paid = SalesRepository.InsertCashPayment(cash, "0", check)
                && SalesRepository.InsertFinalPay(new List<SCHKINFO> { check }, "", SettleType.ORDER, "TAKEOUT", false, true, true, cash, 0, "", total);
            Console.WriteLine(paid ? "Paid in cash, sale " + clsDBProcess.DBSelect("SELECT HDATE + '-' + HNO FROM SALE_H WHERE CHECK_LINK = '" + id.SaleDate + id.CheckNo + "'", true) : "Payment failed");

            // the final check is printed in the background: wait for the receipt printer's next PDF
            string dir = "/tmp/prn/pdf/R00", pdf = null;
            // At most 100 checks 200 ms apart, about 20 seconds; the sleep runs after each failed
            // check, and no check runs when payment failed.
            for (int i = 0; paid && pdf == null && i < 100; i++, Thread.Sleep(200))
                pdf = Directory.GetFiles(dir, "*.pdf").Where(f => File.GetLastWriteTime(f) > start).OrderBy(File.GetLastWriteTime).LastOrDefault();
            Console.WriteLine(pdf == null ? "No final check printed" : "Final check printed on R00: " + pdf);
            return pdf == null ? 1 : 0;
        }
    }
}
