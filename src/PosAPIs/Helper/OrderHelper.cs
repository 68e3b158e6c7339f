/*
 * Static helpers the order API uses around stored orders. They map order-type letters to and from
 * the order type enum, sum prices and tax over order items, find or insert customers, providers
 * and addresses through the repositories, and turn a stored check into printed bills, kitchen
 * tickets or per-line text. Orders are read through clsDBProcess with queries built from sale date
 * and check number, and settings come from clsConfig. CreateOrderListByPrint carries state between
 * calls in the caller's menuItemList: sub rows gather there until the next main row takes them
 * into one kitchen order and clears the list.
 */
using ZENMETOR.Util;
using Models;
using Models.KitchenMemo;
using POPsAPI.Exceptions;
using static POPsAPI.Initializer;
using POPsAPI.Repositories;
using POPsAPI.Senders;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using static Models.Order;

namespace POPsAPI.Helper
{
    public static class OrderHelper
    {
        /// <summary>
        /// The caller returns before the SMS is sent, because the send runs on a thread-pool task
        /// and no result or error comes back.
        /// </summary>
        public static void SendStatusSMS(string customerPhone, string orderNo, string status)
        {
            var message = new StringBuilder();
            message.AppendLine("Thank you for ordering from " + clsConfig.codevals("CF100", 1));
            message.AppendLine("Your Order number is: " + orderNo);
            message.AppendLine("Your Order status is: (" + status + ")");
            message.AppendLine();
            message.AppendLine("Thank you");

            // just in case the sender has a problem
            Task.Run(() =>
            {
                try
                {
                    // The sender value comes from SR102 field 2, and the display name comes from
                    // CF100 field 1, the same value the message thanks.
                    SMSSender.SendSMS(clsConfig.codevals("SR102", 2), customerPhone, clsConfig.codevals("CF100", 1), message.ToString());
                } catch
                {

                }
            });
        }

        /// <summary>
        /// Applies a percentage rate and then adds a flat amount. For amt 20, dcrate 10 and dcprice
        /// 1.5, the result is 20 * 0.10 + 1.5 = 3.5.
        /// </summary>
        internal static double CalculateDCALL(double amt, double dcrate, double dcprice)
        {
            return (double)amt * ((double)dcrate / 100) + dcprice;
        }

        /// <summary>
        /// Reads the stored type letter for the check, then prints the customer bill and/or the
        /// kitchen tickets, passing the type's label and its first letter to the kitchen bill
        /// builder.
        /// </summary>
        public static void PrintOrderAndKitchen(string saleDate, string checkNo, bool update, bool printOrder = true, bool printKitchen = true, string posID = null)
        {
            // The single-value select result goes to char.Parse, which throws unless it is exactly
            // one character, so an empty or null type stops the method before anything prints.
            var proc_call = clsDBProcess.DBSelect($"SELECT BUSI_TYPE FROM ORDER_H WHERE SALEDATE = '{saleDate?.Replace("'", "''")}' AND CHECK_NO = '{checkNo?.Replace("'", "''")}'", true);

            var type = OrderHelper.ToProcType(char.Parse(proc_call));
            var kitchenBill = "";
            // ToProcType only returns these five values, so kitchenBill always gets a label and
            // the Substring(0, 1) below never sees an empty string; "EAT IN" still yields 'E'.
            switch (type)
            {
                case OrderTypeEnum.DINEIN:
                    kitchenBill = "DINEIN";
                    break;
                case OrderTypeEnum.TAKEOUT:
                    kitchenBill = "TAKEOUT";
                    break;
                case OrderTypeEnum.EATIN:
                    kitchenBill = "EAT IN";
                    break;
                case OrderTypeEnum.DELIVERY:
                    kitchenBill = "DELIVERY";
                    break;
                case OrderTypeEnum.CARRYOUT:
                    kitchenBill = "CARRYOUT";
                    break;
            }

            if (printOrder)
            {
                var longBitmap = new ArrayList();
                // MakeOrderBill is given the empty list, and Printout then receives that same
                // list, so the bill content travels through it.
                clsOrdCommon.MakeOrderBill(saleDate, checkNo, longBitmap);
                clsOrdCommon.Printout(longBitmap);
            }
            if (printKitchen)
            {
                var contentSP = new SortedList();
                // A non-numeric setting makes Convert.ToInt32 throw here, after the order bill may
                // already have printed.
                var kCount = Convert.ToInt32(clsConfig.codevals("CF122", 6)); //KITCHEN+BAR PRINT COUNT

                // When posID is null, the current POS id from clsUtil.getposid is used.
                contentSP = clsOrdCommon.MakeKitchenBill(saleDate, checkNo, update, kCount, kitchenBill, kitchenBill.Substring(0, 1), false, null, posID ?? clsUtil.getposid());
                if (contentSP.Count != 0)
                {
                    clsOrdCommon.kitchenPrintout(contentSP);
                }
            }
        }

        /// <summary>
        /// Uses the MakeOrderBill overload with a trailing true and returns its Bitmap instead of
        /// printing; the list is not read afterwards.
        /// </summary>
        internal static Bitmap GetOrderBill(OrderID orderID)
        {
            var longBitmap = new ArrayList();
            return clsOrdCommon.MakeOrderBill(orderID.SaleDate, orderID.CheckNo, longBitmap, true);
        }

        /// <summary>
        /// Looks orders up by external source id and, when any match, outputs the first returned
        /// row's sale date and check number.
        /// </summary>
        internal static bool IsOrderExists(string sourceID, out OrderID orderID)
        {
            ArrayList rows = new ArrayList();
            clsDBProcess.DBSelect($"SELECT SALEDATE, CHECK_NO FROM ORDER_H WHERE SOURCE_ID = '{sourceID?.Replace("'", "''")}'", rows, true);


            if (rows.Count > 0)
            {
                // The row is read as a string array in SELECT column order, so index 0 is SALEDATE
                // and index 1 is CHECK_NO.
                string[] rowArray = rows[0] as string[];
                orderID = new OrderID(rowArray[0], rowArray[1]);
                return true;
            }
            else
            {
                orderID = null;
                return false;
            }
        }

        /// <summary>
        /// Handles one order row per call. A sub row becomes a SubMenuItem queued in menuItemList.
        /// A main row becomes a MenuItem that takes all queued sub items, is wrapped in an Order
        /// appended to orderList, and empties the queue. User memos become KitchenMemos on
        /// whichever item is built. Any exception is written to Debug output and the row is
        /// dropped.
        /// </summary>
        public static void CreateOrderListByPrint(ref List<Models.KitchenMemo.OrderList.Order> orderList, ref List<BaseKitchenMemoObject> menuItemList,
                                          string pItemCode, string itemName,
                                          string itemCode, string subProcess, string sNo, string lNo,
                                          List<string> kitchenMemos)
        {
            try
            {
                string P_PRICE = "0";
                bool isEdit = false;

                // With pItemCode "A1", a row with sNo "3", lNo "1" and itemCode "B2" is a sub row,
                // while lNo "0" with itemCode "A1" is the main row. A null lNo throws and lands in
                // the catch.
                if (!string.IsNullOrEmpty(sNo) && !(lNo.Equals("0") && itemCode.Equals(pItemCode)) && !string.IsNullOrEmpty(pItemCode))
                {
                    var smi = new SubMenuItem(sNo, P_PRICE, lNo, pItemCode, itemCode, itemName);
                    smi.IsEdit = isEdit;

                    if (kitchenMemos.Count > 0)
                    {
                        foreach (var kitchenMemo in kitchenMemos)
                        {
                            smi.AddKitchenMemo(new KitchenMemos("", "", "", kitchenMemo, true)
                            {
                                IsUserInput = true
                            });
                        }
                    }
                    menuItemList.Add(smi);
                }
                else
                {
                    if (string.IsNullOrEmpty(P_PRICE) || P_PRICE.Equals("0"))
                    {
                        // A row that is neither, such as an empty sNo with lNo "2", builds nothing
                        // and leaves the queued sub items for a later main row.
                        if ((lNo.Equals("0") && itemCode.Equals(pItemCode)))
                        {
                            var mi = new MenuItem(sNo, P_PRICE, lNo, itemCode, itemName, GetSubProcess(subProcess));
                            mi.IsEdit = isEdit;

                            if (kitchenMemos.Count > 0)
                            {
                                foreach (var kitchenMemo in kitchenMemos)
                                {
                                    mi.AddKitchenMemo(new KitchenMemos("", "", "", kitchenMemo, true)
                                    {
                                        IsUserInput = true
                                    });
                                }
                            }

                            // Every queued entry must be a SubMenuItem, because the foreach casts
                            // each one; the sort uses the entries' own ordering, so sub items
                            // attach in that order rather than arrival order.
                            menuItemList.Sort();
                            foreach (SubMenuItem subItem in menuItemList)
                            {
                                if (subItem != null)
                                {
                                    mi.AddSubMenuItem(subItem);
                                    // Once any attached sub item is edited, the main item stays
                                    // marked as edited.
                                    if (!mi.IsEdit)
                                    {
                                        mi.IsEdit = subItem.IsEdit;
                                    }
                                }
                            }
                            var order = new Models.KitchenMemo.OrderList.Order(mi);

                            orderList.Add(order);
                            // Clearing here means only sub rows arriving after this main row go to
                            // the next one.
                            menuItemList.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Customers are matched by phone only; when no code is found, a new customer is inserted
        /// and the value InsertCustomer returns is used as the code.
        /// </summary>
        internal static string GetOrInsertCustomer(CustomerInfo customer)
        {
            var customerCode = CustomerRepository.GetCustomerCodeByPhone(customer.Phone);

            if (customerCode == null)
                customerCode = CustomerRepository.InsertCustomer(customer);

            return customerCode;
        }

        /// <summary>
        /// Providers are matched by name; an unknown name is inserted and the returned value is
        /// used as its code.
        /// </summary>
        internal static string GetOrInsertProvider(string provider)
        {
            var providerCode = ServiceProviderRepository.GetServiceProviderCodeByName(provider);

            if (providerCode == null)
                providerCode = ServiceProviderRepository.InsertServiceProvider(provider);

            return providerCode;
        }

        /// <summary>
        /// Adds the override prices of the sub items and of the modifiers on those sub items. For
        /// sub items at 2 and 3 with one 0.5 modifier, the result is 5.5; the item's own modifiers
        /// belong to CalculateMprice.
        /// </summary>
        internal static double CalculateSprice(OrderItem item)
        {
            return item.SubItems.Sum(p => p.OverridePrice) + item.SubItems.Sum(m => m.Modifiers.Sum(x => x.OverridePrice));
        }

        internal static double CalculateMprice(OrderItem item)
        {
            return item.Modifiers.Sum(p => p.OverridePrice);
        }

        /// <summary>
        /// Treats the combined rate as a percentage: with rates 6, 1 and 0.5, an amount of 100
        /// gives 100 * 7.5 / 100 = 7.5.
        /// </summary>
        internal static double CalculateSumTax(double amt)
        {
            return (double)amt * (GetTaxRate() / 100);
        }

        /// <summary>
        /// Sums the three configured rates, each converted from its config string by str2float.
        /// </summary>
        internal static double GetTaxRate()
        {
            var taxRate1 = clsConfig.codevals("CF101", 2);
            var taxRate2 = clsConfig.codevals("CF102", 2);
            var taxRate3 = clsConfig.codevals("CF103", 2);

            return clsUtil.str2float(taxRate1) +
                   clsUtil.str2float(taxRate2) +
                   clsUtil.str2float(taxRate3);
        }

        /// <summary>
        /// Letters outside the five known ones, lower case included, fall back to TAKEOUT.
        /// </summary>
        public static Order.OrderTypeEnum ToProcType(char proc)
        {
            switch (proc)
            {
                case 'D': return Order.OrderTypeEnum.DINEIN;
                case 'T': return Order.OrderTypeEnum.TAKEOUT;
                case 'E': return Order.OrderTypeEnum.EATIN;
                case 'R': return Order.OrderTypeEnum.DELIVERY;
                case 'C': return Order.OrderTypeEnum.CARRYOUT;
                default: return Order.OrderTypeEnum.TAKEOUT;
            }
        }

        /// <summary>
        /// Inverse of ToProcType for the five types, so a stored letter reads back as the same
        /// type; any other enum value is written as 'T'.
        /// </summary>
        public static char FromProcType(Order.OrderTypeEnum proc)
        {
            switch (proc)
            {
                case OrderTypeEnum.DINEIN: return 'D'; ;
                case OrderTypeEnum.TAKEOUT: return 'T';
                case OrderTypeEnum.EATIN: return 'E';
                case OrderTypeEnum.DELIVERY: return 'R';
                case OrderTypeEnum.CARRYOUT: return 'C';
                default: return 'T';
            }
        }        

        /// <summary>
        /// Any code other than "S" or "M", including "X", null or an unknown letter, gives NORMAL.
        /// </summary>
        public static SubProcessType GetSubProcess(string subType)
        {
            var subProcess = SubProcessType.NORMAL;

            switch (subType)
            {
                case "X":
                    subProcess = SubProcessType.NORMAL;
                    break;
                case "S":
                    subProcess = SubProcessType.SUBMENU;
                    break;
                case "M":
                    subProcess = SubProcessType.MODIFIER;
                    break;
            }

            return subProcess;
        }

        /// <summary>
        /// Sub items take precedence, so an item with both sub items and modifiers is typed "S";
        /// GetSubProcess maps the code back to a SubProcessType.
        /// </summary>
        public static string GetSubType(OrderItem item)
        {
            if (item.SubItems.Count > 0)
                return "S";
            if (item.Modifiers.Count > 0)
                return "M";

            return "X";
        }

        /// <summary>
        /// Writes the looked-up code onto the item. A null, empty or whitespace result throws
        /// ItemDoesNotExistsException and leaves ItemCode unchanged.
        /// </summary>
        public static void SetDBItemCode(OrderItem item)
        {
            var itemCode = ItemRepository.GetItemCodeByName(item.Name);
            if (string.IsNullOrWhiteSpace(itemCode))
                throw new ItemDoesNotExistsException($"Order Item: \"{item.Name}\" does not exists");

            item.ItemCode = itemCode;
        }

        /// <summary>
        /// Matches on the Address text only, so City, State, Street and Zip are not compared. When
        /// nothing matches, the new address is appended to the fetched list, the whole list goes to
        /// InsertCustomerAddresss, and the list is read again so the returned code comes from the
        /// stored row.
        /// </summary>
        internal static string GetOrInsertCustomerAddressCode(DeliveryInfo customerDelInfo, string customerCode)
        {
            var addresses = CustomerRepository.GetAddressesByCustomerCode(customerCode);
            if (!addresses.Any(o => o.Address == customerDelInfo.Address))
            {
                addresses.Add(new CustomerAddress() {
                    Address = customerDelInfo.Address,
                    City = customerDelInfo.City,
                    State = customerDelInfo.State,
                    Street = customerDelInfo.Street,
                    Zip = customerDelInfo.Zip
                });

                CustomerRepository.InsertCustomerAddresss(addresses, customerCode);
                var addresses2 = CustomerRepository.GetAddressesByCustomerCode(customerCode);

                // First throws if the re-read list still holds no matching Address.
                return addresses2.First(o => o.Address == customerDelInfo.Address).Address_Code;
            }
            else
            {
                return addresses.First(o => o.Address == customerDelInfo.Address).Address_Code;
            }
        }

        /// <summary>
        /// Builds, for each SNO among a check's uncancelled detail rows, a block of column=value
        /// lines from ORDER_D joined with ORDER_K and ORDER_M. Date and time typed columns and any
        /// names in ignoreColumnsNames are skipped.
        /// </summary>
        internal static List<OrderItemContent> GetContentStringOfOrderD(string saledate, string checkNo, string[] ignoreColumnsNames)
        {
            var result = new List<OrderItemContent>();
            string[] ignoreColumnsType = new string[] { "date", "datetimeoffset", "datetime2", "smalldatetime", "datetime", "time" };

            var ds = new DataSet();
            Dictionary<string, string> colTypes = new Dictionary<string, string>();
            var strBuilder = new StringBuilder();
            // One batch runs two statements: the joined rows land in Tables[0], and the column
            // name and type list of the three tables lands in Tables[1].
            strBuilder.AppendLine("SELECT * from order_d D ");
            strBuilder.AppendLine(" LEFT JOIN ORDER_K K ON D.SALEDATE = K.SALEDATE AND D.CHECK_NO = K.CHECK_NO AND D.SNO = K.SNO AND D.LNO = K.LNO");
            strBuilder.AppendLine("LEFT JOIN ORDER_M M ON D.SALEDATE = M.SALEDATE AND D.CHECK_NO = M.CHECK_NO AND D.SNO = M.SNO AND D.LNO = M.LNO");
            strBuilder.AppendLine($"where D.saledate = '{saledate?.Replace("'", "''")}' and D.check_no = '{checkNo?.Replace("'", "''")}' and D.cancel_sno is null");
            strBuilder.AppendLine($"Select COLUMN_NAME, DATA_TYPE from INFORMATION_SCHEMA.COLUMNS IC where TABLE_NAME = 'ORDER_D'");
            strBuilder.AppendLine("union");
            strBuilder.AppendLine($"Select COLUMN_NAME, DATA_TYPE from INFORMATION_SCHEMA.COLUMNS IC where TABLE_NAME = 'ORDER_M'");
            strBuilder.AppendLine("union");
            strBuilder.AppendLine($"Select COLUMN_NAME, DATA_TYPE from INFORMATION_SCHEMA.COLUMNS IC where TABLE_NAME = 'ORDER_K'");
            clsDBProcess.DBSelect(strBuilder.ToString(), ds, true);
            // UNION removes only exact name and type pairs, so ToDictionary throws if one column
            // name has different data types across the tables.
            colTypes = ds.Tables[1].Rows.OfType<DataRow>()
                .Where(r => !ignoreColumnsType.Contains(r["DATA_TYPE"].ToString()))
                .ToDictionary(o => o["COLUMN_NAME"].ToString(), p => p["DATA_TYPE"].ToString());

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                strBuilder = new StringBuilder();

                for (int i = 0; i < ds.Tables[0].Columns.Count; i++)
                {
                    var columnName = ds.Tables[0].Columns[i].ColumnName;
                    // A column is written only when its result name is a key of colTypes, which
                    // already excludes date and time types.
                    if (!ignoreColumnsNames.Contains(columnName) && colTypes.ContainsKey(columnName)) {
                        // A DBNull value prints as an empty value, for example "MEMO=".
                        strBuilder.AppendLine(columnName + "=" + row[i]?.ToString().Trim() ?? "");
                    }
                }

                // Rows sharing an SNO, as when the joins return several memo or modifier rows for
                // one line, are appended into one entry that keeps the first row's REG_DATE.
                if (result.Any(o => o.Sno == row["SNO"].ToString()))
                {
                    result.Find(o => o.Sno == row["SNO"].ToString()).Content += strBuilder.ToString();
                }
                else
                {

                    result.Add(new OrderItemContent(row["SNO"].ToString(), strBuilder.ToString(), row["REG_DATE"].ToString()));
                }
            }
            return result;
        }
    }
    /// <summary>
    /// Holds one SNO's accumulated column text and the REG_DATE string of the first row seen for
    /// it.
    /// </summary>
    class OrderItemContent
    {
        internal string Sno { get; set; }
        internal string Content { get; set; }
        internal string RegDate { get; set; }

        public OrderItemContent(string sno, string content, string regDate)
        {
            Sno = sno;
            Content = content;
            RegDate = regDate;
        }
    }

    class CancelledOrderItemDate
    {
        internal int CancelSno { get; set; }
        internal string RegDate { get; set; }

        public CancelledOrderItemDate(int cancelSno, string regDate)
        {
            CancelSno = cancelSno;
            RegDate = regDate;
        }
    }
}
