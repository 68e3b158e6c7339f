/*
 * Saves point-of-sale orders to the database by building T-SQL batches that write the header,
 * line, modifier, kitchen memo, tax, delivery and received-order tables. It also cancels orders,
 * stores customer evaluation answers and reads the status of received orders. InsertOrder is the
 * main path: it either gets a new sale date and check number from the database, or, for a check
 * that already exists, queues deletes of its detail rows and rewrites them. It adds item rows
 * through AppenedOrderItem, which recurses into sub-items and calls AddQueryKitchenMemo, and then
 * runs the whole batch at once. After a successful update it compares the old and new ORDER_D
 * content, using the static column list filled by InitIgnoreColsForCompare, to restore
 * registration dates. Printing and SMS then start on background tasks tracked in the static
 * PrintTasks list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using POPsAPI.Helper;
using POPsAPI.Repositories.Bundle;
using POPs;
using POPsAPI.Exceptions;
using Models;
using Models.Enum;
using static ZENMETOR.Util.clsDBProcess;
using static ZENMETOR.Util.clsUtil;
using static POPsAPI.Helper.OrderHelper;
using static POPsAPI.Helper.Util;
using ZENMETOR.Util;

namespace POPsAPI.Repositories
{
    /// <summary>
    /// Static-only repository; every member is static, so the two lists below and
    /// Initializer.clsOrdCommon are shared by all calls in the process.
    /// </summary>
    public class OrderRepository : BaseRepository
    {
        /// <summary>
        /// Column names left out when old and new ORDER_D rows are turned into comparable content
        /// strings. InitIgnoreColsForCompare clears and refills it on every update, and it is read
        /// twice per update, before and after the batch runs.
        /// </summary>
        public static List<string> ignoreColsWhenCompareOldAndNewOrder = new List<string>();
        /// <summary>
        /// Print tasks that are still running. InsertOrder adds each task when it starts it and
        /// removes it in a continuation once it ends.
        /// </summary>
        public static List<Task> PrintTasks = new List<Task>();

        /// <summary>
        /// Returns the sale date and check number the order was stored under. When both are
        /// supplied, ReOrder is false and ORDER_H already has that pair, the existing check is
        /// rewritten in place; otherwise a new check number is allocated.
        /// </summary>
        public static OrderID InsertOrder(Order order, InsertOrderBundle bundle, SourceTypeEnum sourceType, string sourceID, string saledate = null, string checkno = null)
        {
            StringBuilder sbQuery = new StringBuilder();
            Dictionary<int, string> updateRegDateIndexes = null;
            Dictionary<int, string> noRegDateIndexes = null;
            List<OrderItemContent> oldOrderItems = null;
            List<OrderItemContent> newOrderItems = null;
            List<CancelledOrderItemDate> cancelledItemsDates = null;
            // A POS id in the bundle takes precedence; otherwise the terminal's own id from
            // getposid is used.
            string posID = bundle.PosID ?? getposid();
            string firstDateOld = null;
            // Customer and provider lookups run before the try block, so a failure in them is not
            // written to the error log by the catch below.
            string customerCode = order.Customer == null ? "" : GetOrInsertCustomer(order.Customer);
            string customerName =  order.Customer == null ? "" : order.Customer.LastName;
            string customerphone = order.Customer == null ? "" : order.Customer.Phone;
            string sProvider = order.ServiceProviderName == null ? null : GetOrInsertProvider(order.ServiceProviderName);
            // The override amount is the base amount of the order; tax, discount, tips and the AMT
            // column are all derived from it.
            double dAmt = order.OverrideAmt;
            // When the order has no server employee code, the current employee from getempno is
            // used.
            string serverEmpcode = (!string.IsNullOrWhiteSpace(order.ServerEmpCode)) ? order.ServerEmpCode : getempno();
            // Controls the HIDE column and whether printing and SMS run. It stays false for
            // Zenmetor and Window sources and is only set for other external sources.
            bool bHide = false;
            bool isUpdate = false;

            try
            {
                // An update in which every item is cancelled becomes a full cancellation. All is
                // also true for an empty item list, so an existing check sent with no items is
                // cancelled as well.
                if (!string.IsNullOrWhiteSpace(saledate) && !string.IsNullOrWhiteSpace(checkno))
                {
                    if (order.OrderItems.All(o => o.Cancelled))
                    {
                        // CancelOrder escapes its own arguments, which is why this call happens
                        // before the escaping below; escaping first would double the quotes.
                        CancelOrder(order.TableCode, saledate, checkno, "");
                        return new OrderID(saledate, checkno);
                    }
                }

                saledate = EscapeSql(saledate);
                checkno = EscapeSql(checkno);

                // 서버 현재시간 구하기
                string strNow = POPsAPI.Helper.Util.GetOpenningTime();

                ArrayList rows = new ArrayList();

                // Stores the order type in the shared clsOrdCommon; StartCalcDelivery below reads
                // m_takeProcess, so this must come before the charge calculations.
                Initializer.clsOrdCommon.m_takeProcess = Initializer.clsOrdCommon.convprocess(OrderHelper.FromProcType(order.OrderType).ToString());

                // A TableInfo supplied by the caller is used as is, and the sale date, check
                // number and tip set below are written onto that same object. Otherwise a blank
                // one is built, with the delivery charge, the table code and a total discount from
                // CalculateDCALL with zero rate and price.
                var m_tinfo = order.TableInfo ?? new TABLEINFO
                {
                    dDelCharge = order.DeliveryInfo?.DeliveryCharge ?? 0,
                    tablecode = order.TableCode,
                    dcrate = 0,
                    dcprice = 0,
                    strSurcharge_Rate_Bas = "",
                    dc_ratebas = "",
                    numguest = "0",
                    PagerNo = null,
                    Copoun = null,
                    DiscountBy = null,
                    dcall = CalculateDCALL(dAmt, 0, 0),
                    CarNumber = order.CarNumber
                };

                bool bExisting = false;
                
                // With ReOrder set, the lookup is skipped and bExisting stays false, so a reorder
                // always gets a new check number even when ids are passed.
                if (!bundle.ReOrder && !string.IsNullOrWhiteSpace(saledate) && !string.IsNullOrWhiteSpace(checkno))
                {
                    // The count comes back as a string; anything other than "0" means the header
                    // row exists.
                    bExisting = DBSelect(string.Format("SELECT count(*) FROM ORDER_H WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", saledate, checkno), true) != "0";
                }

                if (!bExisting)
                {

                    /* 계산서 번호 생성 및 계산서 일자 구하기 시작 */
                    // 계산서 번호 생성 및 계산서 일자 구하기 query 모듈
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // The batch asks F_CHECKNO for a 13-character key based on the opening time,
                    // splits it into an 8-character sale date and a 5-character check number,
                    // records the pair in check_num and returns both as one row.
                    sb.AppendLine("declare @cucheckno char(5),@ckey char(13) ");
                    sb.AppendLine("declare @cudate char(8) ");
                    sb.AppendLine("select @ckey = dbo.F_CHECKNO('" + strNow + "') ");
                    sb.AppendLine("select @cudate = left(@ckey,8) ");
                    sb.AppendLine("select @cucheckno = right(@ckey,5) ");
                    sb.AppendLine("insert into check_num select @cudate,@cucheckno ");
                    sb.AppendLine("select @cudate as SALEDATE ,@cucheckno as CHECK_NO ");

                    DataTable dt = new DataTable();

                    /* 마지막으로 계산서 번호, 계산서 날짜 출력*/
                    DBSelect(sb.ToString(), dt, true, true);
                    // Only the last returned row is kept; if none comes back, the sale date and
                    // check number keep whatever values m_tinfo already had.
                    foreach (DataRow rows1 in dt.Rows)
                    {
                        m_tinfo.saledate = rows1[0].ToString();
                        m_tinfo.check_num = rows1[1].ToString();
                    }

                    dt.Dispose();
                }
                else
                {

                    isUpdate = true;

                    // The ignore list must be rebuilt before GetContentStringOfOrderD reads it
                    // further down.
                    InitIgnoreColsForCompare();
                     
                    m_tinfo.saledate = saledate;
                    m_tinfo.check_num = checkno;

                    // Stores the registration date of each existing cancellation row (a main line
                    // with CANCEL_SNO set), keyed by the line it cancels. AppenedOrderItem uses
                    // this so that rewritten cancellations keep their original REG_DATE instead of
                    // the current time.
                    cancelledItemsDates = new List<CancelledOrderItemDate>();
                    DBSelect(string.Format("SELECT CANCEL_SNO, REG_DATE FROM ORDER_D WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}' AND CANCEL_SNO IS NOT NULL AND LNO = 0", saledate, checkno), rows, true);
                    foreach(string[] row in rows)
                    {
                        // A CANCEL_SNO that does not parse as an int throws here; the catch below
                        // logs the query built so far and rethrows.
                        cancelledItemsDates.Add(new CancelledOrderItemDate(int.Parse(row[0]), row[1]));
                    }

                }

                // Tax supplied by the caller wins; otherwise it is computed from the override
                // amount.
                double overrideSumTax = !order.OverrideSumTax.HasValue
                    ? CalculateSumTax(dAmt)
                    : (double)order.OverrideSumTax;
               
                // Grand total before the surcharge and delivery calculations, e.g. amount 100 −
                // discount 10 + tip 0 + surcharge 5 + tax 15 + delivery 2 = 112. Both it and the
                // tax are passed by ref to the calculations below.
                double overrideAmtPlusOtherCharges = dAmt - m_tinfo.dcall + m_tinfo.TipAmt
                    + m_tinfo.dSurcharge + overrideSumTax + m_tinfo.dDelCharge;


                // The order matters: settinfo hands the table info to clsOrdCommon, the two
                // calculations use it, and gettinfo reads it back so that the surcharge and
                // delivery fields used later come from the calculation.
                Initializer.clsOrdCommon.settinfo(m_tinfo);
                Initializer.clsOrdCommon.StartCalcSurcharge(ref overrideAmtPlusOtherCharges, ref overrideSumTax);
                Initializer.clsOrdCommon.StartCalcDelivery(ref overrideAmtPlusOtherCharges, ref overrideSumTax, Initializer.clsOrdCommon.m_takeProcess);
                m_tinfo = Initializer.clsOrdCommon.gettinfo();

                if (isUpdate)
                {
                    updateRegDateIndexes = new Dictionary<int, string>();
                    noRegDateIndexes = new Dictionary<int, string>();
                    // The old line content and FIRST_DATE have to be read before the batch runs.
                    // The DELETEs below are only queued in sbQuery and run together with the
                    // inserts in one DBExec.
                    oldOrderItems = GetContentStringOfOrderD(saledate, checkno, ignoreColsWhenCompareOldAndNewOrder.ToArray());
                    firstDateOld = DBSelect(string.Format("SELECT FIRST_DATE FROM ORDER_H WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", saledate, checkno), true);
                    // Detail, kitchen memo and modifier rows are deleted and written again in
                    // full, while ORDER_H is updated in place so that its key stays the same.
                    sbQuery.AppendLine(string.Format("DELETE FROM ORDER_D WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", saledate, checkno));
                    sbQuery.AppendLine(string.Format("DELETE FROM ORDER_K WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", saledate, checkno));
                    sbQuery.AppendLine(string.Format("DELETE FROM ORDER_M WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", saledate, checkno));
                }

                // Batch-level variables declared once and reused by every item, modifier and
                // kitchen memo statement that follows.
                sbQuery.AppendLine("DECLARE @tmCode varchar(max)");
                sbQuery.AppendLine("declare @tno int");

                /* 포장일 경우에는 CUSTOMER 데이터가 없는 경우 CUSTOMER_CODE를 생성을 해준다. */
                if (order.OrderType == Order.OrderTypeEnum.takeOut)
                {
                    // For takeout without a customer code, a new code is the highest existing code
                    // plus one; with an empty CUSTOMER table ISNULL gives '10000000' + 1 =
                    // 10000001.
                    sbQuery.AppendLine("/* CUSTOMER_CODE 가져오기 */");
                    sbQuery.AppendLine("DECLARE @CUSTOMERCODE CHAR(8)");
                    sbQuery.AppendLine("IF '" + customerCode + "' = ''");
                    sbQuery.AppendLine("\tBEGIN");
                    sbQuery.AppendLine("\t\tSELECT @CUSTOMERCODE = ISNULL(MAX(CUSTOMER_CODE) , '10000000') + 1 FROM CUSTOMER");
                    sbQuery.AppendLine("\tEND");
                    sbQuery.AppendLine("ELSE");
                    sbQuery.AppendLine("\t\tSET @CUSTOMERCODE = '" + customerCode + "'");
                    sbQuery.AppendLine("");
                }
                else
                {
                    // Other order types use the resolved code as is, which is an empty string when
                    // the order has no customer.
                    sbQuery.AppendLine("DECLARE @CUSTOMERCODE CHAR(8)");
                    sbQuery.AppendLine("SET @CUSTOMERCODE = '" + customerCode + "'"); 
                    sbQuery.AppendLine("");
                }

                // Field 15 of CF118 selects the automatic tip rule: 1 applies when the guest count
                // reaches field 9, 2 always applies, and 3 applies when the amount reaches field
                // 9. Field 10 is the tip percentage.
                string tipoptioncode = clsConfig.codevals("CF118", 15);

                if(!string.IsNullOrEmpty(tipoptioncode) && tipoptioncode!="0")
                {
                    string  guestnumTip = clsConfig.codevals("CF118", 9);
                    string  dTipValue = clsConfig.codevals("CF118", 10);
                

                    switch (tipoptioncode)
                    {
                        case "1":
                            if(str2int32(m_tinfo.numguest) >= str2int32(guestnumTip))
                            {
                                // e.g. amount 200 with a tip value of "10" gives 200 × 10 × 0.01 =
                                // 20.
                                m_tinfo.TipAmt=dAmt*str2float(dTipValue)*0.01;
                                
                            }
                            break;
                        case "2":
                            m_tinfo.TipAmt=dAmt*str2float(dTipValue)*0.01;
                            break;
                        case "3":
                            // Under option 3, field 9 is compared with the order amount rather
                            // than with the guest count.
                            if(dAmt >= str2float(guestnumTip))
                            {
                                m_tinfo.TipAmt=dAmt*str2float(dTipValue)*0.01;
                                
                            }
                            break;
                        default:
                            break;
                    }
                }

                if (order.NoTax)
                {
                    // Clears every tax part, so the TAX column below works out to 0 − 0 − 0 = 0.
                    m_tinfo.dDelChargeTax = m_tinfo.dSurcharge_Tax = overrideSumTax = 0;
                }

                // Maps ORDER_H column names to SQL literals that are already formatted (quoted
                // values, NULL, GETDATE(), or the @CUSTOMERCODE variable). ConvertOrderHToQuery
                // copies them into the SQL without changes.
                var obj = new Dictionary<string, object>();
                obj.Add("TAB_CODE", GetValueOrNULL(m_tinfo.tablecode));
                obj.Add("SALEDATE", GetValueOrNULL(m_tinfo.saledate));
                obj.Add("CHECK_NO", GetValueOrNULL(m_tinfo.check_num));

                obj.Add("PERSON", (string.IsNullOrWhiteSpace(m_tinfo.numguest)? "0" : m_tinfo.numguest));

                obj.Add("AMT", dAmt);
                // Surcharge tax and delivery tax are stored in their own columns, so they are
                // taken out of the item tax, e.g. 15 − 1 − 0.5 = 13.5.
                obj.Add("TAX", overrideSumTax - m_tinfo.dSurcharge_Tax - m_tinfo.dDelChargeTax);
                obj.Add("DC_RATE", m_tinfo.dcrate);
                obj.Add("DC_AMT", m_tinfo.dcprice);
                obj.Add("DC_ALL", m_tinfo.dcall);
                obj.Add("FIRST_EMPCODE", GetValueOrNULL(serverEmpcode));
                obj.Add("DEL_CHARGE", m_tinfo.dDelCharge);
                obj.Add("DC_Auth", GetValueOrNULL(m_tinfo.DiscountBy, true));

                // Takeout orders leave name and phone out of the header. Delivery and postpaid
                // orders get them written again by the final UPDATE ORDER_H.
                if (order.OrderType != Order.OrderTypeEnum.takeOut)
                {
                    obj.Add("CUSTOMERNAME", GetValueOrNULL(customerName== "" ? null : customerName, true));
                    obj.Add("CUSTOMERPHONE", GetValueOrNULL(customerphone=="" ? null : customerphone, true));  
                }


                obj.Add("SURCHARGE_RATE", m_tinfo.dSurcharge_Rate);
                obj.Add("SURCHARGE", m_tinfo.dSurcharge);
                obj.Add("SURCHARGE_TAX", m_tinfo.dSurcharge_Tax);
                obj.Add("SURCHARGE_RATE_BAS", GetValueOrNULL(m_tinfo.strSurcharge_Rate_Bas));
                obj.Add("DEL_CHARGE_TAX", m_tinfo.dDelChargeTax);
                obj.Add("NOTAX", order.NoTax ? "1" : "0");
                obj.Add("TIP_AMT", clsConfig.clacformatapply_price("110", m_tinfo.TipAmt));
                obj.Add("SERVER_EMPCODE", GetValueOrNULL(serverEmpcode));
                // An update keeps the header's original FIRST_DATE; a new order gets the database
                // time.
                obj.Add("FIRST_DATE", isUpdate ? string.Format("'{0}'", ToSQLDatetime(firstDateOld)) : "GETDATE()");
                obj.Add("LAST_DATE", "GETDATE()");
                obj.Add("DC_RATE_BAS", GetValueOrNULL(m_tinfo.dc_ratebas));
                obj.Add("BUSI_TYPE", "'" + OrderHelper.FromProcType(order.OrderType) + "'");
                obj.Add("SOURCE_TYPE", (int)sourceType);
                // The branch code is stored only for Window sources and is NULL for every other
                // source.
                obj.Add("BRANCH_CODE", sourceType == SourceTypeEnum.Window ? GetValueOrNULL(m_tinfo.branch) : "NULL");
                obj.Add("SOURCE_ID", GetValueOrNULL(sourceID, true));
                obj.Add("NOTE", GetValueOrNULL(order.Note, true));
                obj.Add("CUSTOMER_CODE", "@CUSTOMERCODE");
                // STATE is only set for held orders; otherwise the column is left out, so an
                // insert uses the table default and an update does not change it.
                if (order.HoldOrder)
                {
                    obj.Add("STATE", "'R'");
                }
                obj.Add("SPROVIDER_CODE", GetValueOrNULL(sProvider));
                obj.Add("PAGER_NO", GetValueOrNULL(m_tinfo.PagerNo, true));
                obj.Add("Coupon", GetValueOrNULL(m_tinfo.Copoun, true));
                obj.Add("CAR_NUMBER", GetValueOrNULL(m_tinfo.CarNumber, true));
                // The header is written as hidden at first; the last statement of the batch sets
                // HIDE to its real value.
                obj.Add("HIDE", '1');

                sbQuery.Append(ConvertOrderHToQuery(m_tinfo, isUpdate, obj));
                sbQuery.AppendLine();


                // Because && binds tighter than ||, a type 1 tax row is written when CF118 field 4
                // is non-empty and not "0", or when a surcharge basis is set. Its three tax values
                // come from slstSurchargeTaxs when present.
                if (clsConfig.codevals("CF118", 4) != "" && clsConfig.codevals("CF118", 4) != "0" || !string.IsNullOrEmpty(m_tinfo.strSurcharge_Rate_Bas))
                {
                    double TAX1 = m_tinfo.slstSurchargeTaxs != null ? str2float(m_tinfo.slstSurchargeTaxs["TAX1"].ToString()) : 0;
                    double TAX2 = m_tinfo.slstSurchargeTaxs != null ? str2float(m_tinfo.slstSurchargeTaxs["TAX2"].ToString()) : 0;
                    double TAX3 = m_tinfo.slstSurchargeTaxs != null ? str2float(m_tinfo.slstSurchargeTaxs["TAX3"].ToString()) : 0;
                    if (order.NoTax)
                    {
                        TAX1 = TAX2 = TAX3 = 0;
                    }
                    sbQuery.AppendLine(string.Format("DELETE FROM ORDER_TAX WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", m_tinfo.saledate, m_tinfo.check_num));
                    sbQuery.AppendLine("INSERT INTO ORDER_TAX (TAB_CODE, SALEDATE");
                    sbQuery.AppendLine("\t\t\t\t\t , CHECK_NO, TAXTYPE");
                    sbQuery.AppendLine("\t\t\t\t\t , CHARGEAMT");
                    sbQuery.AppendLine("\t\t\t\t\t , TAX1, TAX2, TAX3)");
                    sbQuery.AppendLine("VALUES('" + m_tinfo.tablecode + "','" + m_tinfo.saledate + "'");
                    sbQuery.AppendLine("\t    , '" + m_tinfo.check_num + "', '1'");
                    sbQuery.AppendLine("\t    , " + m_tinfo.dSurcharge);
                    sbQuery.AppendLine("\t    , " + TAX1 + ", " + TAX2 + ", " + TAX3 + ")");
                    sbQuery.AppendLine("");
                }

                // The DELETE clears every ORDER_TAX row of the check, including a type 1 row
                // inserted just above in the same batch, so takeout and delivery orders end up
                // with only this type 2 row for the delivery charge.
                if (order.OrderType == Order.OrderTypeEnum.takeOut || order.OrderType == Order.OrderTypeEnum.delivery)
                {
                    sbQuery.AppendLine(string.Format("DELETE FROM ORDER_TAX WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", m_tinfo.saledate, m_tinfo.check_num));
                    sbQuery.AppendLine("INSERT INTO ORDER_TAX (TAB_CODE, SALEDATE");
                    sbQuery.AppendLine("\t\t\t\t\t , CHECK_NO, TAXTYPE");
                    sbQuery.AppendLine("\t\t\t\t\t , CHARGEAMT");
                    sbQuery.AppendLine("\t\t\t\t\t , TAX1, TAX2, TAX3)");
                    sbQuery.AppendLine("VALUES('" + m_tinfo.tablecode + "','" + m_tinfo.saledate + "'");
                    sbQuery.AppendLine("\t    , '" + m_tinfo.check_num + "', '2'");
                    sbQuery.AppendLine("\t    , " + m_tinfo.dDelCharge);
                    sbQuery.AppendLine("\t    , 0, 0, 0)");
                    sbQuery.AppendLine("");
                }

                // Each item becomes SNO index+1 with LNO 0. Cancelled items are also written here
                // with their normal positive quantity, and items without a code get one from
                // SetDBItemCode first.
                for (int i = 0; i < order.OrderItems.Count; i++)
                {
                    Models.OrderItem orderItem = order.OrderItems[i];

                    if (orderItem.ItemCode == null)
                        SetDBItemCode(orderItem);

                    AppenedOrderItem(
                         sbQuery
                        , order
                        , orderItem.ItemCode
                        , orderItem.ItemCode
                        , (i + 1)
                        , 0
                        , posID
                        , m_tinfo
                        , orderItem
                        , isUpdate, ref cancelledItemsDates);

                }

                // Each cancelled item gets an extra row numbered after all items, e.g. with 3
                // items and item 2 cancelled the extra row has SNO 4, negative quantity and
                // CANCEL_SNO 2.
                int cancelSnoCounter = order.OrderItems.Count;
                foreach (Models.OrderItem item in order.OrderItems.Where(i => i.Cancelled) )
                {
                    cancelSnoCounter++;
                    AppenedOrderItem(
                        sbQuery
                       , order
                       , item.ItemCode
                       , item.ItemCode
                       , cancelSnoCounter
                       , 0
                       , posID
                       , m_tinfo
                       , item
                       , isUpdate, ref cancelledItemsDates, true);
                }

                // The delivery row is written only when delivery details are present, and the
                // customer address code is looked up or created while the batch is being built.
                if ((order.OrderType == Order.OrderTypeEnum.takeOut || order.OrderType == Order.OrderTypeEnum.delivery) && order.DeliveryInfo != null)
                {
                    sbQuery.AppendLine(string.Format("DELETE FROM ORDER_DEL WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", m_tinfo.saledate, m_tinfo.check_num));
                    sbQuery.AppendLine("INSERT INTO ORDER_DEL( TAB_CODE, SALEDATE");
                    sbQuery.AppendLine("\t\t\t\t\t , CHECK_NO, DEL_EMPCODE");
                    sbQuery.AppendLine("\t\t\t\t\t , STATE, DEP_DATE");
                    sbQuery.AppendLine("\t\t\t\t\t , ARR_DATE, DEL_CHARGE");
                    sbQuery.AppendLine("\t\t\t\t\t , DEL_COMP, DEL_MEMO ");
                    sbQuery.AppendLine("\t\t\t\t\t , ADDRESS_CODE)");
                    sbQuery.AppendLine("VALUES ( '" + m_tinfo.tablecode + "', '" + m_tinfo.saledate + "'");
                    sbQuery.AppendLine("\t\t , '" + m_tinfo.check_num + "', null");
                    sbQuery.AppendLine("\t\t , 0, null");
                    sbQuery.AppendLine("\t\t , null, " + m_tinfo.dDelCharge);
                    sbQuery.AppendLine("\t\t , " + order.DeliveryInfo.DeliveryComp);
                    sbQuery.AppendLine("\t\t , '" + EscapeSql(order.DeliveryInfo.DeliveryMemo) + "'");
                    sbQuery.AppendLine("\t\t , '" + GetOrInsertCustomerAddressCode(order.DeliveryInfo, customerCode) + "')");
                    sbQuery.AppendLine("");
                }

                // Update Table
                sbQuery.AppendLine("UPDATE TAB ");
                // Marks the table as in use; CancelOrder sets it back to '0' when the table has no
                // checks left.
                sbQuery.AppendLine("SET STATE = '1'");
                sbQuery.AppendLine(", REG_DATE = GETDATE() ");
                sbQuery.AppendLine("WHERE TAB_CODE = '" + m_tinfo.tablecode + "'");
                sbQuery.AppendLine("");

                // For external sources, CF153 field 2 is a comma-separated list of source type
                // numbers that are shown. E.g. "3,5" with source 5 gives bHide false and STATUS 1;
                // a source not in the list is hidden with STATUS 0.
                if (sourceType != SourceTypeEnum.Zenmetor && sourceType != SourceTypeEnum.Window)
                {
                    IEnumerable<SourceTypeEnum> importSourceType = clsConfig.codevals("CF153", 2)?.Split(',')
                        .Where(p => !string.IsNullOrWhiteSpace(p))
                        .Select(p => int.Parse(p.ToString()))
                        .Cast<SourceTypeEnum>();
                    bHide = importSourceType.Contains(sourceType) ? false : true;

                    // The received-order row is rewritten on every save. On an update TIME_PLACED
                    // keeps the header's original first date.
                    sbQuery.AppendLine(string.Format("DELETE FROM ORDER_RECEIVED WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", m_tinfo.saledate, m_tinfo.check_num));
                    sbQuery.AppendLine("INSERT INTO ORDER_RECEIVED ");
                    sbQuery.AppendLine(" (");
                    sbQuery.AppendLine("      TAB_CODE");
                    sbQuery.AppendLine("    , SALEDATE");
                    sbQuery.AppendLine("    , CHECK_NO");
                    sbQuery.AppendLine("    , TIME_PLACED");
                    sbQuery.AppendLine("    , CUSTOMER_CODE");
                    sbQuery.AppendLine("    , STATUS");
                    sbQuery.AppendLine("    , SOURCE_TYPE");
                    sbQuery.AppendLine(" )");
                    sbQuery.AppendLine("VALUES");
                    sbQuery.AppendLine(" (");
                    sbQuery.AppendLine(string.Format("      '{0}'", m_tinfo.tablecode));
                    sbQuery.AppendLine(string.Format("    , '{0}'", m_tinfo.saledate));
                    sbQuery.AppendLine(string.Format("    , '{0}'", m_tinfo.check_num));
                    sbQuery.AppendLine(string.Format("    , {0}", isUpdate ? GetValueOrNULL(ToSQLDatetime(firstDateOld)) : "GETDATE()"));
                    sbQuery.AppendLine(string.Format("    , {0}", GetValueOrNULL(customerCode)));
                    sbQuery.AppendLine(string.Format("    , '{0}'", bHide ? 0 : 1));
                    sbQuery.AppendLine(string.Format("    , '{0}'", (int)sourceType));
                    sbQuery.AppendLine(" )");
                }

                // Last statement of the batch: it sets the final HIDE value, and for delivery and
                // postpaid orders it also writes the escaped customer name and phone.
                sbQuery.AppendLine("UPDATE ORDER_H ");
                sbQuery.AppendLine(string.Format("SET HIDE = '{0}'", bHide ? "1" : "0"));
                if (order.OrderType == Order.OrderTypeEnum.delivery ||
                    order.OrderType == Order.OrderTypeEnum.postpaid)
                {
                    sbQuery.AppendLine(", CUSTOMERNAME = '" + EscapeSql(customerName) + "'");
                    sbQuery.AppendLine(", CUSTOMERPHONE = '" + EscapeSql(customerphone) + "' ");
                }
                sbQuery.AppendLine("WHERE SALEDATE = '" + m_tinfo.saledate + "'");
                sbQuery.AppendLine("    AND CHECK_NO = '" + m_tinfo.check_num + "'");
                                 
                // A result other than 0 counts as failure and ends in a DataProcessException,
                // which the catch logs along with the query.
                if (DBExec(sbQuery.ToString(), true) == 0)
                {
                    if (isUpdate)
                    {
                        newOrderItems = GetContentStringOfOrderD(saledate, checkno, ignoreColsWhenCompareOldAndNewOrder.ToArray());

                        // Each old line is matched to the first new line with the same content,
                        // and its old REG_DATE is kept for that position. E.g. old [A,B] and new
                        // [A,C,B]: A maps to 0, while B maps to 2, which is dropped because it is
                        // not below the old count of 2; the remaining old position 1 goes into
                        // noRegDateIndexes.
                        foreach (OrderItemContent itemContent in oldOrderItems)
                        {
                            int newIndex = newOrderItems.FindIndex(x => x.Content == itemContent.Content);

                            // Only the first old line claims a matching position, so if two old
                            // lines are identical, the second one does not get its date kept.
                            if (newIndex > -1 && newIndex < oldOrderItems.Count && !updateRegDateIndexes.ContainsKey(newIndex))
                            {
                                updateRegDateIndexes.Add(newIndex, itemContent.RegDate);
                            }
                        }

                        // Old positions with no preserved date are the lines treated as new or
                        // changed for the kitchen.
                        for (int i = 0; i < oldOrderItems.Count; i++)
                        {
                            if (!updateRegDateIndexes.ContainsKey(i))
                            {
                                noRegDateIndexes.Add(i, null);
                            }
                        }

                        StringBuilder sbUpdateRegDateQuery = new StringBuilder();
                        // Reorders get a new check, so there are no old lines to reconcile and
                        // this step is skipped.
                        if (!bundle.ReOrder)
                        {
                            sbUpdateRegDateQuery.AppendLine("DECLARE @tabCode varchar(max)");
                            sbUpdateRegDateQuery.AppendLine("DECLARE @saledate varchar(max)");
                            sbUpdateRegDateQuery.AppendLine("DECLARE @checkNo varchar(max)");
                            sbUpdateRegDateQuery.AppendLine("DECLARE @sno int");
                            sbUpdateRegDateQuery.AppendLine("");
                            // The cursor covers the new main lines only, leaving out cancellation
                            // rows and sub-lines. FETCH ABSOLUTE counts from 1, so each zero-based
                            // index is shifted by one.
                            sbUpdateRegDateQuery.AppendLine("DECLARE contact_cursor SCROLL CURSOR FOR  ");
                            sbUpdateRegDateQuery.AppendLine(string.Format("SELECT TAB_CODE, SALEDATE, CHECK_NO, SNO FROM ORDER_D WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}' AND cancel_sno is null and lno = 0", saledate, checkno));
                            sbUpdateRegDateQuery.AppendLine("");
                            sbUpdateRegDateQuery.AppendLine("OPEN contact_cursor;  ");
                            sbUpdateRegDateQuery.AppendLine("");

                            foreach (KeyValuePair<int, string> pair in updateRegDateIndexes)
                            {
                                sbUpdateRegDateQuery.AppendLine(string.Format("FETCH ABSOLUTE {0} FROM contact_cursor INTO @tabCode, @saledate, @checkNo, @sno", (pair.Key + 1)));
                                sbUpdateRegDateQuery.AppendLine(string.Format("UPDATE ORDER_D SET REG_DATE = '{0}' WHERE TAB_CODE = @tabCode AND SALEDATE = @saledate AND CHECK_NO = @checkNo AND SNO = @sno",
                                                                                ToSQLDatetime(pair.Value)));
                            }


                            // Unmatched positions have their kitchen display status set to 1,
                            // except where it is already 3 or 4.
                            foreach (KeyValuePair<int, string> pair in noRegDateIndexes)
                            {
                                sbUpdateRegDateQuery.AppendLine(string.Format("FETCH ABSOLUTE {0} FROM contact_cursor INTO @tabCode, @saledate, @checkNo, @sno", (pair.Key + 1)));
                                sbUpdateRegDateQuery.AppendLine("UPDATE ORDER_KDS_D SET KDS_STATUS = 1 WHERE TAB_CODE = @tabCode AND SALEDATE = @saledate AND CHECK_NO = @checkNo AND SNO = @sno AND KDS_STATUS <> 3 AND KDS_STATUS <> 4");
                            }
                            sbUpdateRegDateQuery.AppendLine("");
                            sbUpdateRegDateQuery.AppendLine("");
                            sbUpdateRegDateQuery.AppendLine("CLOSE contact_cursor;  ");
                            sbUpdateRegDateQuery.AppendLine("DEALLOCATE contact_cursor;  ");

                            // A forced reprint gives every non-cancelled line that has no
                            // cancellation row the header's LAST_DATE, which the batch has just
                            // set to the current time.
                            if (bundle?.ForceRePrintWholeOrderInKitchen == true)
                            {
                                sbUpdateRegDateQuery.AppendLine("UPDATE D SET D.REG_DATE = H.LAST_DATE FROM ORDER_D D");
                                sbUpdateRegDateQuery.AppendLine("INNER JOIN ORDER_H H ON H.SALEDATE = D.SALEDATE AND H.CHECK_NO = D.CHECK_NO");
                                sbUpdateRegDateQuery.AppendLine("WHERE D.CANCEL_SNO IS NULL");
                                sbUpdateRegDateQuery.AppendLine("AND (SELECT COUNT(*) FROM ORDER_D WHERE SALEDATE = H.SALEDATE AND CHECK_NO = H.CHECK_NO AND CANCEL_SNO = D.SNO) = 0");
                                sbUpdateRegDateQuery.AppendLine(string.Format("AND H.SALEDATE = '{0}' AND H.CHECK_NO = '{1}'", m_tinfo.saledate, m_tinfo.check_num));
                            }
                            // Updates the kitchen header's timestamp. The result of the DBExec
                            // below is not checked, and the method goes on to print either way.
                            sbUpdateRegDateQuery.AppendLine(string.Format("UPDATE ORDER_KDS_H SET LAST_DATE = GETDATE() WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", m_tinfo.saledate, m_tinfo.check_num));

                            DBExec(sbUpdateRegDateQuery.ToString(), true);
                        }
                    }

                    // Hidden orders are not printed and get no SMS.
                    if (!bHide)
                    {
                        // With no bundle, both the kitchen print and the order print default to
                        // true.
                        bool printKitchen = bundle?.PrintKitchen ?? true;
                        bool printOrder = true;
                        // An update that forces a full kitchen reprint but has no changed lines
                        // and the same line count skips the order print. noRegDateIndexes is only
                        // read when isUpdate is true, so its null value on inserts is never used.
                        if (isUpdate && bundle?.ForceRePrintWholeOrderInKitchen == true && noRegDateIndexes.Count == 0 && newOrderItems.Count == oldOrderItems.Count)
                        {
                            printOrder = false;
                        }
                        else
                        {
                            printOrder = bundle?.PrintOrder ?? true;
                        }

                        // The outer task starts the print as an attached child, adds it to
                        // PrintTasks and returns it; the continuation then removes that same task.
                        // InsertOrder does not wait for printing.
                        Task.Factory.StartNew(() =>
                         {
                             Task task = Task.Factory.StartNew(() => {
                                 PrintOrderAndKitchen(m_tinfo.saledate, m_tinfo.check_num, isUpdate, printOrder, printKitchen, posID);
                             }, TaskCreationOptions.AttachedToParent);
                             PrintTasks.Add(task);

                             return task;

                         }).ContinueWith((o) =>
                         {
                             return PrintTasks.Remove(o.Result); 
                         });


                        // When CF153 field 1 is "1" and a phone number is known, an "In Process"
                        // SMS is sent without waiting for it to finish.
                        if (clsConfig.codevals("CF153", 1) == "1" && !string.IsNullOrWhiteSpace(customerphone))
                        {
                            Task.Run(() =>
                            {
                                SendStatusSMS(customerphone, m_tinfo.check_num, "In Process");
                            });
                        }

                    }


                    return new OrderID(m_tinfo.saledate, m_tinfo.check_num);
                }
                else
                {
                    throw new DataProcessException("Order Process Error");
                }
            }
            catch (Exception ex)
            {
                // Logs the SQL built up to the point of failure and then rethrows the exception.
                writeerrlog("[Place Order Error]\nQuery: " + sbQuery.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// Refills the shared ignore list. The price columns are added only when CF122 field 16 is
        /// "0", and in that case a line whose price alone changed still counts as unchanged.
        /// </summary>
        private static void InitIgnoreColsForCompare()
        {
            ignoreColsWhenCompareOldAndNewOrder.Clear();
            ignoreColsWhenCompareOldAndNewOrder.Add("TAB_CODE");
            ignoreColsWhenCompareOldAndNewOrder.Add("POS_ID");
            ignoreColsWhenCompareOldAndNewOrder.Add("KDS_STATUS");
            ignoreColsWhenCompareOldAndNewOrder.Add("SERVER_EMPCODE");
            ignoreColsWhenCompareOldAndNewOrder.Add("REG_EMPCODE");
            ignoreColsWhenCompareOldAndNewOrder.Add("SPROVIDER_CODE");
            ignoreColsWhenCompareOldAndNewOrder.Add("FIRST_EMPCODE");
            ignoreColsWhenCompareOldAndNewOrder.Add("BRANCH_CODE");
            ignoreColsWhenCompareOldAndNewOrder.Add("SEAT_NO");
            ignoreColsWhenCompareOldAndNewOrder.Add("IsEntertainer");
            ignoreColsWhenCompareOldAndNewOrder.Add("SALEMAN");
            ignoreColsWhenCompareOldAndNewOrder.Add("KM_TYPE");
            ignoreColsWhenCompareOldAndNewOrder.Add("MODIFIER_TNO");
            ignoreColsWhenCompareOldAndNewOrder.Add("BAS_KM");
            ignoreColsWhenCompareOldAndNewOrder.Add("USEMEMO");
            ignoreColsWhenCompareOldAndNewOrder.Add("TNO");
            ignoreColsWhenCompareOldAndNewOrder.Add("DC_AMT");
            ignoreColsWhenCompareOldAndNewOrder.Add("DC_BAS");
            ignoreColsWhenCompareOldAndNewOrder.Add("DC_Auth");
            ignoreColsWhenCompareOldAndNewOrder.Add("OLD_LINK");
            if (clsConfig.codevals("CF122", 16) == "0")
            {
                ignoreColsWhenCompareOldAndNewOrder.Add("PRICE");
                ignoreColsWhenCompareOldAndNewOrder.Add("SPRICE");
                ignoreColsWhenCompareOldAndNewOrder.Add("MPRICE");
            }
        }

        /// <summary>
        /// Turns the column-to-literal map into an INSERT or an UPDATE of ORDER_H. On insert,
        /// entries with null values are skipped, and keys and values are filtered in the same
        /// dictionary order so the two lists stay aligned.
        /// </summary>
        private static string ConvertOrderHToQuery(TABLEINFO tableInfo, bool isUpdate, Dictionary<string, object> obj)
        {
            StringBuilder sb = new StringBuilder();

            if (!isUpdate)
            {
                sb.AppendLine("INSERT INTO ORDER_H");
                sb.AppendLine("(");
                sb.AppendLine(string.Join(", ", obj.Keys.Where(o => obj[o] != null).ToArray()));
                sb.AppendLine(")");
                sb.AppendLine("VALUES");
                sb.AppendLine("(");
                sb.AppendLine(string.Join(", ", obj.Values.Where(o => o != null).ToArray()));
                sb.AppendLine(")");
            }
            else
            {
                // Used only to put a comma before every assignment after the first one.
                int index = 0;
                sb.AppendLine("UPDATE ORDER_H SET ");
                foreach (var pair in obj)
                {
                    sb.Append(index == 0 ? "" : ", ");
                    sb.Append(pair.Key + " = " + pair.Value.ToString() + " ");
                    sb.AppendLine();
                    index++;
                }
                sb.AppendLine(string.Format("WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}' ", tableInfo.saledate, tableInfo.check_num));
            }

            return sb.ToString();
        }

        /// <summary>
        /// 주문 취소
        /// </summary>
        /// <param name="tabCode"></param>
        /// <param name="saledate"></param>
        /// <param name="checkno"></param>
        /// <param name="cancelReason"></param>
        /// <param name="print"></param>
        /// <param name="empCode"></param>
        public static void CancelOrder(string tabCode, string saledate, string checkno, string cancelReason, bool print = true, string empCode = null)
        {
            // The void kitchen data is gathered before the batch runs and printed only when the
            // batch succeeds.
            SortedList kit = null;

            if (print)
            {
                kit = Initializer.clsOrdCommon.MakeAllVOID(saledate, checkno);
            }

            tabCode = EscapeSql(tabCode);
            saledate = EscapeSql(saledate);
            checkno = EscapeSql(checkno);

            StringBuilder sbQuery = new StringBuilder();
            // Copies every ORDER_D row of the check into order_cancel, stamped with the cancelling
            // employee, or the current one when empCode is null.
            sbQuery.AppendLine("insert into order_cancel ");
            sbQuery.AppendLine("(TAB_CODE, SALEDATE, CHECK_NO, SNO,LNO");
            sbQuery.AppendLine(", STATE, POS_ID, ORDER_TYPE, ITEM_CODE");
            sbQuery.AppendLine(", ITEM_SUBMENU, QTY, PRICE,SPRICE");
            sbQuery.AppendLine(", MPRICE, DC_AMT, DC_BAS, OLD_LINK");
            sbQuery.AppendLine(", BUSI_TYPE, REG_EMPCODE, REG_DATE, CANCEL_EMP)");
            sbQuery.AppendLine("(select TAB_CODE, SALEDATE, CHECK_NO, SNO, LNO");
            sbQuery.AppendLine(", STATE, POS_ID, ORDER_TYPE, ITEM_CODE");
            sbQuery.AppendLine(", ITEM_SUBMENU, QTY, PRICE, SPRICE");
            sbQuery.AppendLine(", MPRICE, DC_AMT, DC_BAS, OLD_LINK");
            sbQuery.AppendLine(", BUSI_TYPE, REG_EMPCODE, REG_DATE, '" + (empCode ?? getempno()) + "' ");
            sbQuery.AppendLine("from ORDER_D");
            sbQuery.AppendLine("where SALEDATE = '" + saledate + "'");
            sbQuery.AppendLine("and CHECK_NO = '" + checkno + "')");
            sbQuery.AppendLine("");

            // Only the header row is deleted here; the ORDER_D rows copied above are not removed
            // by this batch.
            sbQuery.AppendLine(string.Format("DELETE FROM ORDER_H WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", saledate, checkno));
            sbQuery.AppendLine("");
            // The table goes back to state '0' only when F_CHECKNO_COUNT reports no checks left on
            // it.
            sbQuery.AppendLine("if dbo.F_CHECKNO_COUNT('" + tabCode + "')=0");
            sbQuery.AppendLine("update tab set state='0' ");
            sbQuery.AppendLine("where tab_code = '" + tabCode + "'");
            sbQuery.AppendLine("");
            // The cancel reason is stored with type 'C' under a key made by joining the table
            // code, sale date and check number.
            sbQuery.AppendLine("insert into reason_h");
            sbQuery.AppendLine("(hdate_link, htype, note)");
            sbQuery.AppendLine("values ('" + tabCode + saledate + checkno + "'");
            sbQuery.AppendLine(string.Format(", 'C', {0} )", GetValueOrNULL(cancelReason)));

            if (DBExec(sbQuery.ToString(), true) == 0)
            {
                if (print)
                    Initializer.clsOrdCommon.Printout(kit);
            }
            else
            {
                throw new Exception("Data Process Error");
            }
        }

        /// <summary>
        /// Writes one CUSTOMER_EVALUATION row per question, reading Answer and Customer_Code at the
        /// same index, so both arrays must be at least as long as QuesID. IDs continue from the
        /// highest existing one, and an empty table starts at 100. Returns true when the batch
        /// result is 0.
        /// </summary>
        public static bool AddQueryEvaluation(int[] QuesID, string[] Answer, int[] Customer_Code)
        {
            StringBuilder sbQuery = new StringBuilder();

            for (int i = 0; i < QuesID.Length; i++)
            {
                sbQuery.AppendLine("insert into CUSTOMER_EVALUATION (ID,QuesID,Answer,Customer_Code,Reg_Date) ");
                sbQuery.AppendLine("SELECT ISNULL(MAX(ID),99)+1");
                sbQuery.AppendLine(", '" + QuesID[i] + "'");
                sbQuery.AppendLine(", N'" + EscapeSql(Answer[i]) + "'");
                sbQuery.AppendLine(", '" + Customer_Code[i] + "'");
                sbQuery.AppendLine(", GETDATE() FROM CUSTOMER_EVALUATION");
                sbQuery.AppendLine("");
            }

            return DBExec(sbQuery.ToString(), true) == 0;
        }

        /// <summary>
        /// Get Status of Received Order (Mobile, Kiosk, etc.,)
        /// </summary>
        public static OrderStatusEnum GetReceivedOrderStatus(string saledate, string checkNo)
        {
            try
            {
                StringBuilder sbQuery = new StringBuilder();
                sbQuery.AppendLine(string.Format("SELECT STATUS FROM ORDER_RECEIVED WHERE SALEDATE = '{0}' AND CHECK_NO = '{1}'", EscapeSql(saledate), EscapeSql(checkNo)));

                string status = DBSelect(sbQuery.ToString(), true);

                return string.IsNullOrWhiteSpace(status)
                    ? OrderStatusEnum.Unknown
                    : (OrderStatusEnum)int.Parse(status);

            }
            catch
            {
                return OrderStatusEnum.Unknown;
            }
        }
        
        /// <summary>
        /// Writes one ORDER_D row for an item plus its modifiers and kitchen memos; a main line
        /// (lno 0) then writes each sub-item under the same SNO with LNO 1, 2, and so on. Sub-items
        /// store the main item's code in ITEM_CODE and their own code in ITEM_SUBMENU.
        /// </summary>
        private static void AppenedOrderItem(
            StringBuilder sbQuery
            , Order order
            , string primaryItemCode
            , string dbItemCode
            , int sno, int lno, string posID
            , TABLEINFO m_tinfo
            , Models.OrderItem item
            , bool isUpdate
            , ref List<CancelledOrderItemDate> cancelledItemsDates
            , bool doCancel = false)
        {
            int? cancelSno = null;
            string dtCrud = null;
            if (doCancel)
            {
                // The cancellation points back at the item's one-based position in the order,
                // which is the SNO its normal row was given.
                cancelSno = order.OrderItems.IndexOf(item) + 1;
                if(cancelledItemsDates != null && cancelledItemsDates.Any(o => o.CancelSno == cancelSno))
                {
                    // SingleOrDefault throws if two stored cancellation dates share the same
                    // CANCEL_SNO.
                    dtCrud = cancelledItemsDates.SingleOrDefault(o => o.CancelSno == cancelSno).RegDate;
                }
            }

            // If ITEM has no row for the code, T-SQL leaves @tmCode with the value it had before,
            // so the value from a previous line is kept.
            sbQuery.AppendLine(string.Format("SELECT @tmCode = ISNULL(TM_CODE, '') FROM ITEM WHERE ITEM_CODE = '{0}'", EscapeSql(dbItemCode)));
            sbQuery.AppendLine("insert into order_d");
            sbQuery.AppendLine("(");
            sbQuery.AppendLine("  TAB_CODE, SALEDATE, CHECK_NO");
            sbQuery.AppendLine(", SNO, LNO, STATE");
            sbQuery.AppendLine(", POS_ID, ORDER_TYPE, ITEM_CODE");
            sbQuery.AppendLine(", ITEM_SUBMENU, QTY");
            sbQuery.AppendLine(", PRICE, SPRICE");
            sbQuery.AppendLine(", MPRICE, BUSI_TYPE");
            sbQuery.AppendLine(", CANCEL_SNO");
            sbQuery.AppendLine(", REG_EMPCODE, REG_DATE");
            sbQuery.AppendLine(", DC_AMT, DC_BAS");
            sbQuery.AppendLine(", HOLDTIME");
            sbQuery.AppendLine(", TM_CODE");
            sbQuery.AppendLine(", SEAT_NO");
            sbQuery.AppendLine(", DC_Auth ");
            sbQuery.AppendLine(", ItemSize");
            sbQuery.AppendLine(", SizePrice");
            sbQuery.AppendLine(", IsEntertainer");
            sbQuery.AppendLine(", SALEMAN");
            sbQuery.AppendLine(")");
            sbQuery.AppendLine("values ");
            sbQuery.AppendLine("(");
            sbQuery.AppendLine("'" + m_tinfo.tablecode + "', '" + m_tinfo.saledate + "', '" + m_tinfo.check_num + "'");
            sbQuery.AppendLine(", '" + sno + "', '" + lno + "', '1'");
            sbQuery.AppendLine(",'" + EscapeSql(posID) + "', '1', '" + EscapeSql(primaryItemCode) + "'");
            // Cancellation rows store a negative quantity, which offsets the positive row written
            // for the same item.
            sbQuery.AppendLine(",'" + EscapeSql(dbItemCode) + "', " + ((doCancel) ? -item.Qty : item.Qty) + "");
            // Free items are stored with price 0, and their IsEntertainer column is set to 1
            // further down.
            sbQuery.AppendLine(", "+(item.IsFree ? 0 : item.OverridePrice) +", " + CalculateSprice(item));
            sbQuery.AppendLine(", " + CalculateMprice(item) + ", '" + OrderHelper.FromProcType(order.OrderType) + "'");
            // CANCEL_SNO is filled only on the main line of a cancellation; its sub-lines get
            // NULL.
            sbQuery.AppendLine(", " + (doCancel && lno == 0 ? cancelSno.ToString() : "NULL"));
            // A cancellation keeps the registration date it had before the rewrite if one was
            // found; every other row gets the current database time.
            sbQuery.AppendLine($", '{EscapeSql(order.ServerEmpCode)}', {(dtCrud != null? ("'" + ToSQLDatetime(dtCrud) + "'") : "getDate()")}");
            sbQuery.AppendLine($", {item.DCAmt}, '{EscapeSql(item.DCBas)}'");
            // A hold time makes HOLDTIME the current time plus that many minutes, e.g. 15 gives
            // now + 15 minutes.
            sbQuery.AppendLine($", {(!item.HoldTimeInMinute.HasValue ? "null" : "dateadd(minute," + item.HoldTimeInMinute + ", getdate())")}");
            sbQuery.AppendLine(", @tmCode");
            sbQuery.AppendLine(", " + (!item.SeatNo.HasValue ? "''" : "'" + item.SeatNo + "'") + "");
            sbQuery.AppendLine(", " + (item.DiscountAuth == null ? "null" : "'" + EscapeSql(item.DiscountAuth) + "'"));
            sbQuery.AppendLine(", " + (item.Size == null ? "null" : "'" + item.Size.SizeCode + "'"));
            sbQuery.AppendLine(", " + (item.Size == null ? "null" : $"'{item.Size.Price}'"));
            sbQuery.AppendLine($", '{(item.IsFree ? 1 : 0)}'");
            sbQuery.AppendLine($",{GetValueOrNULL(item.Saleman?.Trim())}");
            sbQuery.AppendLine(")");

            // Each modifier gets the next TNO within its SNO/LNO. The modifier name is stored only
            // for the 9999/999999 code pair; other modifiers store NULL.
            foreach (Models.Modifier modifier in item.Modifiers)
            {
                // modifier 등록
                sbQuery.AppendLine("select @tno=isnull(max(tno),0)+1 ");
                sbQuery.AppendLine("from order_m ");
                sbQuery.AppendLine("where tab_code = '" + m_tinfo.tablecode + "' and saledate = '" + m_tinfo.saledate + "'");
                sbQuery.AppendLine("    and check_no = '" + m_tinfo.check_num + "' and sno = " + sno);
                sbQuery.AppendLine("    and lno = " + lno);
                sbQuery.AppendLine("");

                sbQuery.AppendLine("insert into order_m");
                sbQuery.AppendLine("(TAB_CODE, SALEDATE, CHECK_NO");
                sbQuery.AppendLine(", SNO, LNO, TNO");
                sbQuery.AppendLine(", ITEM_CODE, MODIFIER_HCODE");
                sbQuery.AppendLine(", MODIFIER_ECODE, ADDITIONAL_CODE");
                sbQuery.AppendLine(", MPRICE");
                sbQuery.AppendLine(", MODIFIER_ENTITY_UNAME)");
                sbQuery.AppendLine("values(");
                sbQuery.AppendLine("'" + m_tinfo.tablecode + "', '" + m_tinfo.saledate + "', '" + m_tinfo.check_num + "'");
                sbQuery.AppendLine(", '" + sno + "', '" + lno + "', @tno");
                sbQuery.AppendLine(", '" + EscapeSql(dbItemCode) + "', '" + modifier.ModifierHCode + "'");
                sbQuery.AppendLine(", '" + modifier.ModifierECode + "', '" + modifier.AdditionalCode + "'");
                sbQuery.AppendLine(", " + modifier.OverridePrice + "");
                sbQuery.AppendLine(", CASE WHEN '" + modifier.ModifierHCode + "' = '9999'");
                sbQuery.AppendLine("        AND '" + modifier.ModifierECode + "' = '999999'");
                sbQuery.AppendLine("        THEN '" + EscapeSql(modifier.Name) + "'");
                sbQuery.AppendLine("        ELSE NULL END )");
                sbQuery.AppendLine("");
            }

            int kitchenMemoCounter = 0;
            foreach (Models.KitchenMemo.KitchenMemos kc in item.KitchenMemos)
            {
                AddQueryKitchenMemo(ref sbQuery, kitchenMemoCounter++, m_tinfo, sno.ToString(), lno.ToString(), kc);
            }

            // Only main lines expand sub-items, so sub-items of sub-items are never written.
            if (lno == 0)
            {
                foreach (Models.OrderItem subItem in item.SubItems)
                {
                    if (subItem.ItemCode == null)
                        SetDBItemCode(subItem);

                    lno++;

                    AppenedOrderItem(sbQuery, order
                        , primaryItemCode
                        , subItem.ItemCode
                        , sno
                        , lno
                        , posID
                        , m_tinfo
                        , subItem
                        , isUpdate, ref cancelledItemsDates, doCancel);
                }
            }
        }

        /// <summary>
        /// Appends the statements that insert one kitchen memo with the next TNO for its line. A
        /// user-typed memo goes into usememo as text; otherwise the memo code goes into bas_km.
        /// </summary>
        private static void AddQueryKitchenMemo(ref StringBuilder sb, int counter, POPs.TABLEINFO tinfo, string sno, string lno, Models.KitchenMemo.KitchenMemos memo)
        {
            sb.AppendLine("select @tno = isnull(max(tno),0)+1 ");
            sb.AppendLine("from order_k ");
            sb.AppendLine("where tab_code = '" + tinfo.tablecode + "' ");
            sb.AppendLine("and saledate = '" + tinfo.saledate + "' ");
            sb.AppendLine("and check_no = '" + tinfo.check_num + "' ");
            sb.AppendLine("and sno= " + sno + " ");
            sb.AppendLine("and lno= " + lno);
            sb.AppendLine("");
            sb.AppendLine(string.Format("insert into order_k (tab_code, saledate, check_no, sno, lno, tno, {0}) ", (memo.IsUserInput? "usememo" : "bas_km")));
            sb.AppendLine("values ('" + tinfo.tablecode + "'");
            sb.AppendLine(", '" + tinfo.saledate + "'");
            sb.AppendLine(", '" + tinfo.check_num + "'");
            sb.AppendLine(", '" + sno + "'");
            sb.AppendLine(", '" + lno + "'");
            sb.AppendLine(", @tno");
            sb.AppendLine(", "+(memo.IsUserInput? GetValueOrNULL(memo.GetKitchenMemo, true) : GetValueOrNULL(memo.GetKitchenMemoCode, true))+")");
            sb.AppendLine("");
        }
    }
}
