/*
 * Settles checks at payment time. For each check it computes loyalty points and a tax-application
 * flag from configuration and ORDER_H, makes sure a CUSTOMER row exists, then runs
 * PROC_SALE_PROCESS, which returns the closed sale's HDATE/HNO. After a check succeeds it may link
 * a cash shortage or overage in DEL_SHORT_D and print or render a large-format receipt. Delivery
 * details are printed once after the loop. InsertCashPayment separately writes a cash tender row
 * to ORDER_AC under the next sequence number and stamps the employee on ORDER_H.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Models;
using ZENMETOR.Util;
using System.Data.SqlClient;
using System.Text;
using System.Data;
using System.Collections;
using POPsAPI.Common;
using System.Drawing;
using static POPsAPI.Initializer;
using Models.Enum;
using POPs;

namespace POPsAPI.Repositories
{
    public class SalesRepository
    {
        /// <summary>
        /// Calls the full overload with getReceiptImage false and no posID or cashbox override, and
        /// returns only the success flag.
        /// </summary>
        public static bool InsertFinalPay(List<SCHKINFO> checks, string _type, SettleType settleType, string strprocess, bool partialPayment
            , bool clearTable, bool print, PAYINFO _payinfo, double remBalance, string vncode, double totalAmt)
        {
            return InsertFinalPay(checks, _type, settleType, strprocess, partialPayment, clearTable, print, _payinfo, remBalance, vncode, totalAmt, false)
                .Item1;
        }

        public static Tuple<bool, List<Bitmap>> InsertFinalPay(List<SCHKINFO> checks, string _type, SettleType settleType, string strprocess, bool partialPayment
            , bool clearTable, bool print, PAYINFO _payinfo, double remBalance, string vncode, double totalAmt, bool getReceiptImage, string posID = null, string cashbox = null)
        {
            // A partial payment skips settlement entirely and reports success with no images, so
            // nothing is written here.
            if (partialPayment)
            {
                return new Tuple<bool, List<Bitmap>>(true, null);
            }

            // Blocks until every pending OrderRepository print task has finished, so settlement
            // starts only after earlier print jobs are done.
            Task.WaitAll(OrderRepository.PrintTasks.ToArray());

            var rtn = false;
            List<Bitmap> results = null;
            // The bitmap list exists only when images are requested, so the returned list is null
            // otherwise.
            if (getReceiptImage)
            {
                results = new List<Bitmap>();
            }

            // Holds the (HDATE, HNO) pair for each settled check. PrintDeliveryDetails reads it
            // after the loop.
            var DentryInfo = new List<KeyValuePair<string, string>>();

            // Checks are settled in the order the caller lists them.
            Queue<SCHKINFO> queue = new Queue<SCHKINFO>();

            foreach (var check in checks)
            {
                queue.Enqueue(check);
            }

            POPs.BILLPRINTOPT billprintopt = POPs.BILLPRINTOPT.SMALL;
            // Receipts are printed or rendered below only for the LARGE format, which is chosen
            // when digit 6 of CF120 is "1".
            if (clsConfig.codevals("CF120", 6) == "1")
                billprintopt = POPs.BILLPRINTOPT.LARGE;

            clsUtil.L4NLogger.AppendLog(" Beginning of InsertFinalPay \n", ZENMETOR.Util.Log4NetLogger.LogType.Information);

            int nClear = 0;
            // Sent as @CLEAR_GBN. It is "3" when the table should be cleared and "0" otherwise.
            if (clearTable)
                nClear = 0x3;

            string PaidTime = clsConfig.codevals("CF110", 2);
            // Expects at least four HHMM characters, so "2330" becomes "23:30". A shorter value
            // throws ArgumentOutOfRangeException.
            PaidTime = PaidTime.Substring(0, 2) + ":" + PaidTime.Substring(2, 2);
            string cDetailDecimalFormat = "";

            clsConfig.getformat("110", ref cDetailDecimalFormat);

            while (queue.Count > 0)
            {
                var check = queue.Dequeue();
                #region Calculate Points
                // The database function F_CALCPOINT computes the points for this check. A null
                // sale date or check number is sent as DBNull.
                SqlCommand pointSelect = new SqlCommand("SELECT dbo.F_CALCPOINT(@saledate, @check_no, @point_type)");
                pointSelect.Parameters.AddWithValue("@saledate", (object)check.saledate ?? DBNull.Value);
                pointSelect.Parameters.AddWithValue("@check_no", (object)check.check_num ?? DBNull.Value);
                pointSelect.Parameters.AddWithValue("@point_type", (object)clsConfig.codevals("CF130", 8) ?? DBNull.Value);
                string strPoint = SelectValue(pointSelect);

                // Only ORDER settlements earn points. Any other settle type forces "0" whatever
                // the function returned.
                if (settleType != SettleType.ORDER)
                    strPoint = "0";

                // The point value is reformatted with the "110" format. The same string is parsed
                // again for @ADDPOINT, so any rounding done by the format carries into the stored
                // points.
                strPoint = clsUtil.str2float(strPoint).ToString(cDetailDecimalFormat);
                #endregion

                #region Check if customer code is null
                // A code that is only whitespace is empty after trimming, so it also falls back to
                // the default.
                string customerCode = string.IsNullOrEmpty(check.customercode) ? "" : check.customercode.Trim();
                if (string.IsNullOrEmpty(customerCode))
                {
                    customerCode = "10000000";
                    strPoint = "0";
                }

                if (customerCode != "10000000")
                {
                    DataTable dtCustomerHistory = new DataTable();
                    SqlCommand customerSelect = new SqlCommand("SELECT * FROM CUSTOMER WHERE CUSTOMER_CODE = @customer_code");
                    customerSelect.Parameters.AddWithValue("@customer_code", customerCode);
                    // Inserts a minimal customer (type 0, not hidden) only when the select
                    // succeeds and finds no row. A failed select skips the insert.
                    if (clsDBProcess.DBSelect(customerSelect, dtCustomerHistory, true) == 0 && dtCustomerHistory.Rows.Count < 1)
                    {
                        SqlCommand customerInsert = new SqlCommand("INSERT INTO CUSTOMER (CUSTOMER_CODE, CUSTOMERTYPE, HIDE) VALUES (@customer_code, 0, 0)");
                        customerInsert.Parameters.AddWithValue("@customer_code", customerCode);
                        clsDBProcess.DBExec(customerInsert);
                    }
                }
                #endregion

                string TaxApp = "0";
                SqlCommand noTaxSelect = new SqlCommand(" SELECT NOTAX FROM ORDER_H WHERE SALEDATE = @saledate AND CHECK_NO = @check_no ");
                noTaxSelect.Parameters.AddWithValue("@saledate", (object)check.saledate ?? DBNull.Value);
                noTaxSelect.Parameters.AddWithValue("@check_no", (object)check.check_num ?? DBNull.Value);
                var isVATExempt = SelectValue(noTaxSelect);
                // An order header marked NOTAX "1" forces TaxApp "1". Otherwise strprocess picks
                // which CF109 digit applies, and any process not listed, such as DELIVERY, keeps
                // "0".
                if (isVATExempt == "1")
                {
                    TaxApp = "1";
                }
                else
                {
                    switch (strprocess)
                    {
                        case "DINEIN":
                            TaxApp = clsConfig.codevals("CF109", 5);
                            break;
                        case "TAKEOUT":
                        case "GIFTCARD":
                            // Only E or T values are returned. Any other BUSI_TYPE, or no row,
                            // comes back as an empty string from SelectValue and is handled as the
                            // takeout case.
                            SqlCommand busiTypeSelect = new SqlCommand(" SELECT BUSI_TYPE FROM ORDER_H WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND BUSI_TYPE IN ('E','T') ");
                            busiTypeSelect.Parameters.AddWithValue("@saledate", (object)check.saledate ?? DBNull.Value);
                            busiTypeSelect.Parameters.AddWithValue("@check_no", (object)check.check_num ?? DBNull.Value);
                            string strTakeOut = SelectValue(busiTypeSelect);
                            switch (strTakeOut)
                            {
                                case ""://takeout
                                    TaxApp = clsConfig.codevals("CF109", 6);
                                    break;
                                case "E"://eat in
                                    TaxApp = clsConfig.codevals("CF109", 7);
                                    break;
                                case "T":
                                    // For T, digit 8 applies only when the takeout digit 6 is "1";
                                    // otherwise TaxApp is "0".
                                    if (clsConfig.codevals("CF109", 6) != "1")
                                        TaxApp = "0";
                                    else
                                        TaxApp = clsConfig.codevals("CF109", 8);
                                    break;
                            }
                            break;
                    }
                }

                #region Proc Process
                SqlCommand command = new SqlCommand();
                command.CommandType = CommandType.StoredProcedure;
                SqlParameter param = null;

                param = new SqlParameter("@TABLECODE", check.tab_code);
                command.Parameters.Add(param);

                param = new SqlParameter("@SALEDATE", check.saledate);
                command.Parameters.Add(param);

                param = new SqlParameter("@CHECKNO", check.check_num);
                command.Parameters.Add(param);

                param = new SqlParameter("@CLOSETIME", PaidTime);
                command.Parameters.Add(param);

                // A caller-supplied cashbox or POS ID overrides the configured one. Null falls
                // back to clsConfig or clsUtil.
                param = new SqlParameter("@CASHBOX",  cashbox ?? clsConfig.getcashboxcode());
                command.Parameters.Add(param);

                param = new SqlParameter("@POSID", posID ?? clsUtil.getposid());
                command.Parameters.Add(param);

                // When the check has no registering employee, the current employee number is used.
                param = new SqlParameter("@REGEMP", (check.regempcode == null) ? clsUtil.getempno() : check.regempcode);
                command.Parameters.Add(param);

                param = new SqlParameter("@CUSTOMER", customerCode);
                command.Parameters.Add(param);

                param = new SqlParameter("@ADDPOINT", clsUtil.str2float(strPoint));
                command.Parameters.Add(param);

                param = new SqlParameter("@CLEAR_GBN", nClear.ToString());
                command.Parameters.Add(param);

                param = new SqlParameter("@PAGERNO", check.pagerNo ?? string.Empty);
                command.Parameters.Add(param);

                command.CommandText = "PROC_SALE_PROCESS";

                param = new SqlParameter("@TAXAPP", TaxApp);
                command.Parameters.Add(param);

                clsUtil.L4NLogger.AppendLog(" PROC_SALE_PROCESS Start ", ZENMETOR.Util.Log4NetLogger.LogType.Information);
                var dt = new DataTable();
                bool isSuccess = false;
                // The procedure must return a row with RESULT, HDATE and HNO. RESULT greater than
                // zero means success, and a RESULT that is not numeric counts as failure.
                if (clsDBProcess.DBSelect(command, dt) == 0 && dt.Rows.Count > 0)
                {
                    try
                    {
                        isSuccess = Convert.ToInt32(dt.Rows[0]["RESULT"].ToString()) > 0 ? true : false;
                    }
                    catch
                    {
                        isSuccess = false;
                    }

                    // HDATE and HNO identify the closed sale and feed DEL_SHORT_D and the delivery
                    // printout.
                    var hDate = dt.Rows[0]["HDATE"].ToString();
                    var hNo = dt.Rows[0]["HNO"].ToString();

                    if (isSuccess == false)
                    {
                        clsUtil.writeerrlog("Process filed.. unable to finish the Procedure... ");
                        // Returns at once with no images. Checks settled earlier in this call have
                        // already run the procedure.
                        return new Tuple<bool, List<Bitmap>>(false, null);
                    }

                    // Links the sale to the open cashier bank when a delivery has a shortage, or
                    // when there is any cash over for any process.
                    if ((strprocess == "DELIVERY" && _payinfo.shortage != 0) ||    // when sucess add entry to DELSHORT table 
                      _payinfo.cashover != 0)
                    {
                        InsertIntoDelShort(hDate, hNo);
                    }

                    if (billprintopt == BILLPRINTOPT.LARGE && (print || getReceiptImage))
                    {
                        // A delivery with CF124 digit 16 set to "0" gets no check receipt. Instead
                        // rtn is set so the delivery details print after the loop. rtn is set only
                        // in this branch, which needs LARGE format and either print or image
                        // output.
                        if (strprocess == "DELIVERY" && clsConfig.codevals("CF124", 16) == "0")
                        {
                            rtn = true;
                        }
                        else
                        {
                            ArrayList pList = new ArrayList();

                            if (getReceiptImage)
                            {
                                // The image path runs synchronously and adds one bitmap per check.
                                // The key is saledate and check number joined together.
                                results.Add(clsOrdCommon.MakeFinalCheck(check.saledate + check.check_num, pList, _type, _payinfo,
                                    PrintTypeEnum.TOCHECK, remBalance, vncode, true, posID));
                            }
                            else
                            {
                                // The print path runs on the thread pool without being awaited.
                                // MakeFinalCheck fills this iteration's pList, then Printout sends
                                // it, and neither affects the return value.
                                Task.Run(() =>
                                {
                                    clsOrdCommon.MakeFinalCheck(check.saledate + check.check_num, pList, _type, _payinfo, PrintTypeEnum.TOCHECK, remBalance, vncode, false, posID);
                                    clsOrdCommon.Printout(pList);
                                });
                            }
                        }
                    }

                    // Recorded for every successful check, whether or not anything was printed.
                    DentryInfo.Add(new KeyValuePair<string, string>(hDate, hNo));
                }
                else
                {
                    clsUtil.writeerrlog("Process filed.. unable to finish the Procedure... ");
                    return new Tuple<bool, List<Bitmap>>(false, null);
                }
                #endregion
            }

            if (rtn)
            {
                // Printed once for all checks, using the overall totalAmt and the single payment
                // info.
                clsOrdCommon.PrintDeliveryDetails(DentryInfo, totalAmt, _payinfo.dpayed, _payinfo.shortage, _payinfo.cashover);
            }

            clsUtil.L4NLogger.AppendLog(" PROC_SALE_PROCESS Finished ", ZENMETOR.Util.Log4NetLogger.LogType.Information);
            // results is null unless receipt images were requested.
            return new Tuple<bool, List<Bitmap>>(true, results);
        }

        /// <summary>
        /// Returns the first column of the first row as text. It returns an empty string when the
        /// select fails or has no rows, and a DBNull also becomes an empty string.
        /// </summary>
        private static string SelectValue(SqlCommand command)
        {
            var dt = new DataTable();
            if (clsDBProcess.DBSelect(command, dt) == 0 && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Copies each open cashier bank row (CLOSE_TYPE '0') for the POS from clsUtil.getposid()
        /// into DEL_SHORT_D, tagged with the sale's HDATE/HNO.
        /// </summary>
        private static void InsertIntoDelShort(string hdate, string HNO)        // insert specific order to DELSHORT TABLE
        {
            StringBuilder strBuilder = new StringBuilder();

            strBuilder.Append("insert into DEL_SHORT_D(HDATE, HNO, CASHBOX, POS_ID, SALE_HDATE, SALE_HNO)");
            strBuilder.Append(string.Format("          SELECT  HDATE, HNO, CASHBOX, POS_ID, '{0}', '{1}'", hdate, HNO));
            strBuilder.Append(string.Format("          FROM CASHIER_BANK WHERE POS_ID = '{0}' AND CLOSE_TYPE = '0' ", clsUtil.getposid()));
            clsDBProcess.DBExec(strBuilder.ToString(), true);
        }

        /// <summary>
        /// Runs as one batch. It takes the next SNO for the check, inserts a PY100 tender with
        /// PAY_GUBUN '0' and SETTLE_END '0', and sets REG_EMPCODE on ORDER_H. It returns true only
        /// when DBExec reports 0.
        /// </summary>
        public static bool InsertCashPayment(PAYINFO res, string App_type, SCHKINFO sckinfo, bool onlyPaidAmt = false, string posID = null, string cashBox = null)
        {
            StringBuilder strQuery = new StringBuilder();

            strQuery.AppendLine("DECLARE @nextsno INT");
            // Numbers tenders per check. With existing SNO 1 and 2 the new row gets 3, and the
            // first tender gets 1.
            strQuery.AppendLine("SELECT @nextsno = ISNULL(MAX(SNO),0)+1 ");
            strQuery.AppendLine(" FROM ORDER_AC WHERE TAB_CODE = @tab_code");
            strQuery.AppendLine(" AND SALEDATE = @saledate");
            strQuery.AppendLine(" AND CHECK_NO = @check_no");
            strQuery.AppendLine("");
            strQuery.AppendLine(" INSERT INTO ORDER_AC (TAB_CODE, SALEDATE, CHECK_NO, SNO");
            strQuery.AppendLine(", POS_ID, CASHBOX, PAY_GUBUN, PAY_TYPE");
            strQuery.AppendLine(", APPAMT, AMT, VAT, TIP_AMT, REG_EMPCODE");
            strQuery.AppendLine(", REG_DATE, APPTYPE, APPNO, APPDATE, EXPDATE");
            strQuery.AppendLine(", IDSTR, CARDCOMPANY_NAME, CARDCOMPANY_CODE, SETTLE_END, INMM");
            strQuery.AppendLine(" , CASH_PAID, CASH_CHANGE");
            strQuery.AppendLine(") ");
            strQuery.AppendLine(" VALUES ( ");
            strQuery.AppendLine(" @tab_code, @saledate, @check_no, @nextsno");
            strQuery.AppendLine(", @pos_id, @cashbox, '0', 'PY100'");
            strQuery.AppendLine(", @appamt, @amt, @vat, @tip_amt, @reg_empcode");
            strQuery.AppendLine(", GETDATE(), @apptype, @appno, @appdate, ''");
            strQuery.AppendLine(", @idstr, @cardcompany_name, @cardcompany_code, '0' ,'00'");
            strQuery.AppendLine(", @cash_paid, @cash_change");
            strQuery.AppendLine(" )");
            strQuery.AppendLine("");
            strQuery.AppendLine("UPDATE ORDER_H ");
            strQuery.AppendLine("SET REG_EMPCODE = @reg_empcode ");
            strQuery.AppendLine("WHERE TAB_CODE = @tab_code ");
            strQuery.AppendLine(" AND SALEDATE = @saledate ");
            strQuery.AppendLine(" AND CHECK_NO = @check_no ");

            SqlCommand command = new SqlCommand();

            // The SqlDbType argument is taken as the parameter's initial value and then replaced
            // through .Value, so it does not set the parameter's database type.
            command.Parameters.AddWithValue("@tab_code", System.Data.SqlDbType.Char).Value = (object)sckinfo.tab_code ?? DBNull.Value;

            command.Parameters.AddWithValue("@saledate", System.Data.SqlDbType.Char).Value = (object)sckinfo.saledate ?? DBNull.Value;

            command.Parameters.AddWithValue("@check_no", System.Data.SqlDbType.Char).Value = (object)sckinfo.check_num ?? DBNull.Value;

            command.Parameters.AddWithValue("@pos_id", System.Data.SqlDbType.Char).Value = posID ?? clsUtil.getposid();
            
            command.Parameters.AddWithValue("@cashbox", System.Data.SqlDbType.Char).Value = cashBox ?? clsConfig.getcashboxcode();
           
            // When there is change and onlyPaidAmt is false, the original balance is recorded
            // instead of the tendered amount. For a balance of 18 paid with 20, APPAMT and AMT are
            // 18, CASH_PAID is 20 and CASH_CHANGE is 2.
            command.Parameters.AddWithValue("@appamt", System.Data.SqlDbType.Money).Value =
                         (res.dchange == 0 || onlyPaidAmt) ?
                         res.dpayed :
                         res.dorgbal;

            command.Parameters.AddWithValue("@amt", System.Data.SqlDbType.Money).Value =
                         (res.dchange == 0 || onlyPaidAmt) ?
                         res.dpayed :
                         res.dorgbal;

            command.Parameters.AddWithValue("@vat", System.Data.SqlDbType.Money).Value = res.dpayedvat;

            command.Parameters.AddWithValue("@tip_amt", System.Data.SqlDbType.Money).Value = res.dpayedsvr;

            command.Parameters.AddWithValue("@reg_empcode", System.Data.SqlDbType.Char).Value = (object)sckinfo.regempcode ?? DBNull.Value;

            command.Parameters.AddWithValue("@apptype", System.Data.SqlDbType.Char).Value = (object)App_type ?? DBNull.Value;

            command.Parameters.AddWithValue("@appno", System.Data.SqlDbType.VarChar).Value = (object)res.strappno ?? DBNull.Value;

            command.Parameters.AddWithValue("@appdate", System.Data.SqlDbType.VarChar).Value = (object)res.strappdate ?? DBNull.Value;

            command.Parameters.AddWithValue("@idstr", System.Data.SqlDbType.NVarChar).Value = (object)res.strcardno ?? DBNull.Value;

            command.Parameters.AddWithValue("@cardcompany_name", System.Data.SqlDbType.NVarChar).Value = (object)res.strcpname ?? DBNull.Value;

            command.Parameters.AddWithValue("@cardcompany_code", System.Data.SqlDbType.VarChar).Value = (object)res.strcodeCP ?? DBNull.Value;
            
            // The tendered amount and the change are stored as given, whatever was recorded in
            // APPAMT.
            command.Parameters.AddWithValue("@cash_paid", System.Data.SqlDbType.Money).Value = res.dpayed;
           
            command.Parameters.AddWithValue("@cash_change", System.Data.SqlDbType.Money).Value = res.dchange;

            command.CommandText = strQuery.ToString();

            if (clsDBProcess.DBExec(command) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends a Tender notification with the check and the amount as text. Any exception is
        /// discarded, so a failed notification never reaches the caller.
        /// </summary>
        private static void SendNotify(string check, double amount)
        {
            try
            {
                Initializer.PopsManagementServer.SendNotify(POPsManagemntNotificationType.Tender, new object[] {check, amount.ToString()});
            }
            catch
            {
    
            }
        }
    }
}
