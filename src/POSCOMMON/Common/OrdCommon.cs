/*
 * Builds printer command lists for order slips (waiting-number tickets, delivery address slips and
 * order bills) and sends them to a printer or by email. Each list is an ArrayList of plain text
 * lines mixed with PRTF(...) control entries, tagged by a leading entry such as "CHECK" or
 * "ORDER". A 1600 ms timer takes queued jobs from m_prtal one per tick and every 30th tick prints
 * the hold kitchen bill; init attaches its handler, and setPrintTimer starts or stops it.
 * MakeOrderBill loads every part of an order in one batched query, stars recently added items,
 * fills a TABLEINFO and passes it to DirectPrint_OrderBill to print or to return an image.
 * BillToEmail turns a receipt list into a PDF on a BackgroundWorker, emails it and deletes the
 * file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ZENMETOR.Util;
using PrintXP.POSPrinter;
using System.Data.SqlClient;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Timers;
using POPsAPI.Senders;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        public POSForm MyForm;
        /// <summary>
        /// Serializes BWorker_DoWork bodies so that two email jobs cannot overwrite the shared
        /// fields arrayList, SaleDate, CheckNumber, CustEmail and EmailTitle while one of them is
        /// still using them.
        /// </summary>
        private readonly object WorkerLock = new object();
        /// <summary>
        /// Replaced on every BillToEmail call; the completion handler disposes whichever instance
        /// this field holds at that moment.
        /// </summary>
        private BackgroundWorker bWorker;
        /// <summary>
        /// Filled from the worker argument inside the lock and read only within that same locked
        /// block.
        /// </summary>
        private List<string[]> arrayList;
        private string SaleDate;
        private string CheckNumber;
        private string CustEmail;
        private string EmailTitle;
        private const string SURCHARGE_MANUAL_PRICE = "T1000";

        public OrderFormState orderformstate = OrderFormState.CLOSED;
        string line = "------------------------------------------";

        /// <summary>
        /// Set through settinfo; MakeOrderBill copies only TablePagerNo and TablePagerLabel from it
        /// into the bill it builds.
        /// </summary>
        POPs.TABLEINFO m_tinfo = new POPs.TABLEINFO();

        // Hold
        int PRTMAXWITH = 42;
        /// <summary>
        /// Elapsed runs on a thread-pool thread. The handler disables the timer while it works, so
        /// ticks are 1600 ms apart measured from the end of the previous tick's work.
        /// </summary>
        Timer prttimer = new Timer(1600);
        /// <summary>
        /// FIFO queue of pending print jobs, each a SortedList or an ArrayList; the timer prints
        /// and removes the head entry on each tick.
        /// </summary>
        System.Collections.ArrayList m_prtal = new System.Collections.ArrayList();
        /// <summary>
        /// Tick counter for the hold kitchen bill cadence; reset to 0 each time it reaches 30.
        /// </summary>
        int icnt;
        public string prtTF = "";
        public string customerCode = "";
        public string customerName = "";
        public string customerPoint = "";

        /// <summary>
        /// When this is "E", convprocess maps TAKEOUT back to "E" instead of "T".
        /// </summary>
        public string m_takeProcess;

        public double sTax;

        public bool boolTerminal;

        public OrdCommon()
        {
        }

        /// <summary>
        /// Only stores the values; the customer fields default to empty strings and paidByTerminal
        /// defaults to false.
        /// </summary>
        public OrdCommon(string takeProcess, double sumTax, bool paidByTerminal = false, string customerCode = "", string customerName = "", string customerPoint = "")
        {
            this.customerPoint = customerPoint;
            m_takeProcess = takeProcess;
            sTax = sumTax;
            boolTerminal = paidByTerminal;
            this.customerCode = customerCode;
            this.customerName = customerName;
        }

        public void settinfo(POPs.TABLEINFO _tinfo)
        {
            m_tinfo = _tinfo;
        }

        public POPs.TABLEINFO gettinfo()
        {
            return m_tinfo;
        }
        /// <summary>
        /// Removing the handler before adding it means repeated init calls leave exactly one
        /// subscription, so each tick prints once.
        /// </summary>
        public void init()
        {
            prttimer.Elapsed -= new ElapsedEventHandler(prttimer_Elapsed);
            prttimer.Elapsed += new ElapsedEventHandler(prttimer_Elapsed);
            prttimer.Enabled = true;
        }
        int Reloaded;
        private PrintXP.POSPrinter.POSPrinter wcdpout = null;
        /// <summary>
        /// Each tick does at most two things: the periodic hold kitchen bill and one queued job.
        /// Remaining jobs wait for later ticks.
        /// </summary>
        private void prttimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Disabled first so a slow printer cannot cause a second tick to run alongside
                // this one; it is re-enabled at the end, or in the catch if anything throws.
                prttimer.Enabled = false;
                icnt += 1;
                // With the 1600 ms interval this fires about every 48 seconds (30 × 1.6 s) plus
                // the time each tick's work takes.
                if (icnt == 30)
                {
                    icnt = 0;
                    Printout(MakeHoldKitchenBill());
                }
                if (m_prtal.Count > 0)
                {
                    try
                    {
                        // The type check is an exact match, so a subclass or any other object type
                        // is not printed but is still dropped by the finally block.
                        if (m_prtal[0].GetType() == typeof(SortedList))
                        {
                            PrintoutInternal((SortedList)m_prtal[0], clsConfig.CFLang);
                        }
                        else if (m_prtal[0].GetType() == typeof(ArrayList))
                        {
                            PrintoutInternal((ArrayList)m_prtal[0], clsConfig.CFLang);
                        }
                    }
                    finally
                    {
                        // Runs even when printing throws, so a job that keeps failing is discarded
                        // rather than retried forever. The exception still reaches the outer
                        // catch, which logs it.
                        m_prtal.RemoveAt(0);
                    }
                }

                prttimer.Enabled = true;
            }
            catch (Exception ex)
            {
                clsUtil.L4NLogger.AppendLog("Hold Print Timer Error", Log4NetLogger.LogType.ERROR, ex);
                prttimer.Enabled = true;
            }
        }

        /// <summary>
        /// Start and Stop are the same as setting Enabled to true or false. The tick handler also
        /// toggles Enabled on its own.
        /// </summary>
        public void setPrintTimer(bool _use)
        {
            if (_use == true)
            {
                prttimer.Start();
            }
            else
            {
                prttimer.Stop();
            }
        }

        /// <summary>
        /// Appends a waiting-number ticket to _al. dt must have at least one row with WAITNO and
        /// REG_DATE columns, or indexing Rows[0] throws.
        /// </summary>
        public void Print_WaitNo(string hdate, string hno, System.Data.DataTable dt, ArrayList _al)
        {
            // Counts open reservations of type 1 for hdate and subtracts one. With 4 matching rows
            // the ticket prints "Current waiting : 3"; with 0 rows it prints -1.
            int num = Convert.ToInt32(Convert.ToInt32(clsDBProcess.DBSelect(new StringBuilder(String.Format("SELECT COUNT(*) FROM RESERVATION WHERE RESERVATION_TYPE = 1 AND HDATE = '{0}' AND STATE = 0", EscapeSql(hdate))).ToString(), true)) - 1);

            _al.Add("CHECK");
            _al.Add("PRTF(@)");
            // Slot 1 of CF123 set to "1" adds a centered image entry before the header.
            if (clsConfig.codevals("CF123", 1) == "1")
            {
                _al.Add("PRTF(ALIGN,C)");
                _al.Add("PRTF(IMAGE, 0)");
            }
            _al.Add("PRTF(BOLD1,1)");
            _al.Add("PRTF(ALIGN,C)");
            _al.Add("PRTF(FONT,5)");
            // Header text comes from message 1446 in large bold centered type, followed by the
            // waiting number itself.
            _al.Add(clsConfig.getmsg("1446"));
            _al.Add("");
            _al.Add(dt.Rows[0]["WAITNO"].ToString());

            _al.Add("PRTF(FONT,1)");
            _al.Add("");
            _al.Add(dt.Rows[0]["REG_DATE"].ToString());
            _al.Add("");

            _al.Add("PRTF(ALIGN,C)");
            _al.Add("PRTF(BOLD1,1)");
            _al.Add("PRTF(FONT,2)");
            // Printed in bold at font 2; the entries after it restore normal weight, font and left
            // alignment before the separator.
            _al.Add("Current waiting : " + num.ToString());
            _al.Add("PRTF(BOLD1,0)");
            _al.Add("PRTF(FONT,0)");
            _al.Add("PRTF(ALIGN,L)");
            _al.Add(line);

            _al.Add("PRTF(ALIGN,L)");
            // Footer text comes from slot 20 of CF123; the slip then feeds five lines and cuts.
            _al.Add(clsConfig.codevals("CF123", 20));
            _al.Add("PRTF(LINEFEED,5)");
            _al.Add("PRTF(CUT,F)");
        }

        /// <summary>
        /// Builds a delivery slip for one check into alres. If the query fails or finds no row, it
        /// returns without touching alres. Otherwise it clears alres and uses only the first row.
        /// </summary>
        public void MakeDeliveryAddress(string strSaleDate, string strCheckNum, ArrayList alres)
        {
            string filedname1 = "";
            DataTable dt = new DataTable();

            clsConfig.getformat("110", ref filedname1);

            StringBuilder strQuery = new StringBuilder();
            strQuery.AppendLine("SELECT OD.CHECK_NO");
            strQuery.AppendLine("    , CA.Address,CA.City, CA.State, CA.Zip, CA.Street");
            strQuery.AppendLine("	, ISNULL(CU.PHONE, CU.MOBILE) AS CUSTOMERPHONE");
            strQuery.AppendLine("	, dbo.F_GETCUSTOMERNAME(CU.CUSTOMER_CODE) AS NAME");
            strQuery.AppendLine("	, OD.DEL_MEMO");
            strQuery.AppendLine("FROM ORDER_DEL OD");
            strQuery.AppendLine("INNER JOIN CUSTOMER_ADDRESS CA");
            strQuery.AppendLine("ON OD.ADDRESS_CODE = CA.ADDRESS_CODE");
            strQuery.AppendLine("INNER JOIN CUSTOMER CU ");
            strQuery.AppendLine("ON CU.CUSTOMER_CODE = CA.CUSTOMER_CODE");
            strQuery.AppendLine($"WHERE OD.SALEDATE = '{EscapeSql(strSaleDate)}'");
            strQuery.AppendLine($"AND OD.CHECK_NO = '{EscapeSql(strCheckNum)}'");

            // DBSelect reports success with 0; any other value is treated as a failure, which is
            // logged before returning.
            if (clsDBProcess.DBSelect(strQuery.ToString(), dt, true, true) != 0)
            {
                ZENMETOR.Util.clsUtil.writeerrlog("Error");
                return;
            }

            if (dt.Rows.Count == 0)
                return;

            string strAdd = dt.Rows[0]["Address"].ToString();
            string strZip = dt.Rows[0]["Zip"].ToString();
            string strCity = dt.Rows[0]["City"].ToString();
            string strState = dt.Rows[0]["State"].ToString();
            string strCustomerPhone = dt.Rows[0]["CUSTOMERPHONE"].ToString();
            string strCustomerName = dt.Rows[0]["NAME"].ToString();
            string strDelMemo = dt.Rows[0]["DEL_MEMO"].ToString();
            // Cleared only after the data is in hand, so callers keep their old contents when
            // there is nothing to print.
            alres.Clear();

            alres.Add("ORDER");
            alres.Add("PRTF(FONT,0)");
            alres.Add("PRTF(BOLD1,0)");
            // The masked check number is right-aligned against the label to PRTMAXWITH columns by
            // aligndouble.
            alres.Add(aligndouble("CHECK NO ", MaskCheckNo(strCheckNum), this.PRTMAXWITH));
            alres.Add("PRTF(BOLD1,0)");
            alres.Add(line);

            alres.Add("PRTF(FONT,1)");
            alres.Add("PRTF(BOLD1,1)");
            alres.Add("Address : " + strAdd);
            // The ten leading spaces line the second address line up under the value after
            // "Address : ".
            alres.Add("          " + strCity + "," + strState + " " + strZip);
            alres.Add("Phone   : " + strCustomerPhone);
            alres.Add("Customer: " + strCustomerName);


            alres.Add("PRTF(BOLD1,0)");
            alres.Add("PRTF(FONT,0)");
            alres.Add(line);

            alres.Add("PRTF(FONT,1)");
            alres.Add("PRTF(BOLD1,0)");
            alres.Add("Memo    : " + strDelMemo);
            alres.Add("PRTF(BOLD1,0)");
            alres.Add("PRTF(FONT,0)");
            alres.Add(line);
            alres.Add("PRTF(ALIGN,L)");
            // The timestamp is the local time at slip creation, not the order time.
            alres.Add(System.DateTime.Now.ToString());
            alres.Add("PRTF(LINEFEED,5)");
            alres.Add("PRTF(CUT,F)");
            dt.Dispose();
        }

        public void MakeOrderBill(string _strsaledate, string _check_no, ArrayList _al)
        {
            // cnt 0 lets the main overload take the copy count from configuration.
            MakeOrderBill(_strsaledate, _check_no, _al, 0, false);
        }

        public System.Drawing.Bitmap MakeOrderBill(string _strsaledate, string _check_no, ArrayList _al, bool getBillImage)
        {
            // The bool only selects this overload; the call always asks for the image, whatever
            // value is passed.
            return MakeOrderBill(_strsaledate, _check_no, _al, 0, true);
        }

        /// <summary>
        /// With getBillImage true, it returns the rendered bill image. Otherwise it prints cnt
        /// copies, or the configured count when cnt is 0, and returns null. It also returns null on
        /// any query failure or missing order.
        /// </summary>
        public System.Drawing.Bitmap MakeOrderBill(string _strsaledate, string _check_no, ArrayList _al, int cnt, bool getBillImage = false)
        {
            string filedname1 = "";
            DataSet ds = new DataSet();
            POPs.TABLEINFO tinfo = new POPs.TABLEINFO { dcall = 0, dcprice = 0, dc_ratebas = "", Tax = 0, TotalAmount = 0, SubTotal = 0, dSurcharge = 0, dDelCharge = 0, EmpName = "" };
            clsConfig.getformat("110", ref filedname1);
            StringBuilder strHeader = new StringBuilder();

            // Result set 0 is the order header. SUBTOTAL is AMT minus DC_ALL, and TOTALDUE adds
            // tax, surcharge, delivery charge, their taxes and tip. For example, AMT 20, DC_ALL 2,
            // TAX 1.5 and TIP_AMT 3 with no other charges give a SUBTOTAL of 18 and a TOTALDUE of
            // 22.5.
            strHeader.AppendLine("SELECT dbo.F_GETEMPNAME(SERVER_EMPCODE) as EMPNAME,CHECK_NO ");
            strHeader.AppendLine(", dbo.F_GETTABLENAME(TAB_CODE) as TABLENAME, CUSTOMERPHONE ");
            strHeader.AppendLine(", dbo.F_GETCUSTOMERNAME(CUSTOMER_CODE) AS CUSTOMERNAME ");
            strHeader.AppendLine(", (AMT-DC_ALL) as SUBTOTAL, OH.DC_ALL as DC_ALL, TAX ");
            strHeader.AppendLine(", (AMT-DC_ALL+TAX+SURCHARGE+DEL_CHARGE+DEL_CHARGE_TAX+SURCHARGE_TAX + TIP_AMT) AS TOTALDUE ");
            strHeader.AppendLine(", OH.DC_RATE_BAS,OH.DC_AMT, OH.BUSI_TYPE ");
            strHeader.AppendLine(", DEL_CHARGE, SURCHARGE, DEL_CHARGE_TAX, SURCHARGE_TAX, TIP_AMT, PAGER_NO,(SELECT Mail FROM CUSTOMER C WHERE C.CUSTOMER_CODE=OH.CUSTOMER_CODE) AS CustomerEmail,Coupon, OH.CAR_NUMBER ");
            strHeader.AppendLine("FROM ORDER_H OH");
            strHeader.AppendLine("WHERE SALEDATE = @saledate and CHECK_NO = @check_no");

            strHeader.AppendLine("");
            strHeader.AppendLine("/* LNO = 0 */");
            // Result set 1 holds the top-level lines (LNO 0) that have a positive quantity and
            // have not been cancelled. A non-weighed line with QTY 0.5 is shown as quantity 1 with
            // "(Half)" appended and half the price. For example, PRICE 10 + SPRICE 2 + MPRICE 0
            // prints as 6.
            strHeader.AppendLine("SELECT CASE WHEN IT.WEIGHTCHK = 0 AND OD.QTY = 0.5 THEN 1 ELSE OD.QTY END AS QTY ");
            strHeader.AppendLine(", CASE WHEN IT.WEIGHTCHK = 0 AND OD.QTY = 0.5 THEN NAME1 + ' (Half)' ELSE NAME1 END AS NAME1 ");
            strHeader.AppendLine(", CASE WHEN IT.WEIGHTCHK = 0 AND OD.QTY = 0.5 AND IT.NAME2 <> '' AND IT.name2 IS NOT NULL THEN IT.NAME2 + ' (Half)' ELSE IT.NAME2 END AS NAME2 ");
            strHeader.AppendLine(", CASE WHEN IT.WEIGHTCHK = 0 AND OD.QTY = 0.5 THEN (OD.PRICE + OD.SPRICE + OD.MPRICE) * 0.5 ELSE (OD.PRICE + OD.SPRICE + OD.MPRICE) END AS PRICE ");
            strHeader.AppendLine(", LNO, OD.DC_AMT, BD.NAME, BD.FILED1, BD.FILED2, OD.SNO, IT.WEIGHTCHK ");
            // An empty seat becomes NULL, so the ORDER BY sorts seats numerically, and lines
            // without a seat sort ahead of numbered seats.
            strHeader.AppendLine(", CASE WHEN OD.SEAT_NO = '' THEN NULL ELSE CAST(OD.SEAT_NO AS INT) END  AS SEAT_NO, OD.REG_DATE AS REG_DATE ");
            strHeader.AppendLine(", CASE WHEN IT.WEIGHTCHK = 0 AND OD.QTY = 0.5 THEN 1 ELSE 0 END AS HALF, OD.MPRICE,OD.IsEntertainer ");
            strHeader.AppendLine("FROM ORDER_D OD ");
            strHeader.AppendLine("JOIN ITEM IT ON OD.ITEM_SUBMENU = IT.ITEM_CODE ");
            // DC_BAS is split into its first two and last three characters; for example, "01005"
            // matches BASH_CODE "01" and BASD_CODE "005". The left join keeps undiscounted lines.
            strHeader.AppendLine("LEFT OUTER JOIN BAS_D BD on BD.BASH_CODE = LEFT(OD.DC_BAS, 2) AND BD.BASD_CODE = RIGHT(OD.DC_BAS, 3) ");
            strHeader.AppendLine("WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND LNO = 0 AND OD.QTY > 0 ");
            strHeader.AppendLine("    AND SNO NOT IN (SELECT CANCEL_SNO FROM ORDER_D ");
            strHeader.AppendLine("    				WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND CANCEL_SNO IS NOT NULL) ");
            strHeader.AppendLine("ORDER BY SEAT_NO, OD.REG_DATE ");

            strHeader.AppendLine("");
            // Result set 2 gives the size name for each LNO and SNO pair of the check.
            strHeader.AppendLine("SELECT LNO,SNO,B.NAME FROM ORDER_D OD");
            strHeader.AppendLine("JOIN ITEM_SIZE MS ON MS.ItemCode = OD.ITEM_CODE AND OD.ItemSize = MS.SizeCode");
            strHeader.AppendLine("JOIN BAS_D B ON B.BASH_CODE + CONVERT(varchar,B.BASD_CODE) = MS.SizeCode");
            strHeader.AppendLine("WHERE OD.SALEDATE = @saledate");
            strHeader.AppendLine("AND OD.CHECK_NO = @check_no");
            
            strHeader.AppendLine("");
            // Result set 3 holds the sub-lines (LNO not 0) that have a positive quantity, with the
            // same cancellation filter as the top-level lines.
            strHeader.AppendLine("SELECT OD.QTY, NAME1, IT.NAME2, (OD.PRICE + OD.SPRICE + OD.MPRICE) AS PRICE, LNO, OD.SNO, OD.DC_AMT ");
            strHeader.AppendLine("FROM ORDER_D OD ");
            strHeader.AppendLine("JOIN ITEM IT ON OD.ITEM_SUBMENU = IT.ITEM_CODE ");
            strHeader.AppendLine("WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND NOT(LNO = 0) AND OD.QTY > 0 ");
            strHeader.AppendLine("    AND OD.SNO NOT IN (SELECT CANCEL_SNO FROM ORDER_D ");
            strHeader.AppendLine("         				WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND CANCEL_SNO IS NOT NULL) ");

            strHeader.AppendLine("");
            // Result set 4 lists modifiers in TNO order. Codes 9999/999999 print the stored
            // free-text name; all others print "group - entity". Rows whose SNO was cancelled, or
            // that are themselves cancel rows, are excluded.
            strHeader.AppendLine("SELECT OM.SALEDATE, OM.CHECK_NO, OM.SNO, OM.LNO ");
            strHeader.AppendLine(", CASE WHEN OM.MODIFIER_HCODE = '9999' AND OM.MODIFIER_ECODE = '999999' THEN OM.MODIFIER_ENTITY_UNAME ELSE BD.NAME + ' - ' +  MODE.NAME END  AS NAME ");
            strHeader.AppendLine("FROM ORDER_M OM ");
            strHeader.AppendLine("JOIN MODIFIER_ENTITY MODE ON OM.MODIFIER_ECODE = MODE.MODIFIER_ECODE ");
            strHeader.AppendLine("JOIN BAS_D BD ON OM.ADDITIONAL_CODE = BD.BASH_CODE + CONVERT(VARCHAR(4), BD.BASD_CODE) ");
            strHeader.AppendLine("WHERE OM.SALEDATE = @saledate AND OM.CHECK_NO = @check_no AND SNO NOT IN (SELECT CANCEL_SNO FROM ORDER_D ");
            strHeader.AppendLine("WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND CANCEL_SNO IS NOT NULL) AND SNO NOT IN (SELECT SNO FROM ORDER_D");
            strHeader.AppendLine("WHERE SALEDATE = @saledate AND CHECK_NO = @check_no AND CANCEL_SNO IS NOT NULL)");
            strHeader.AppendLine("ORDER BY OM.TNO ");

            strHeader.AppendLine("");
            strHeader.AppendLine("/* 선결제가 존재할 경우, 선결제에 대한 내용이 추가적으로 나와야 한다. */");
            // Result set 5 lists the payments already recorded on the check, with the payment type
            // name taken from BAS_D.
            strHeader.AppendLine("SELECT BD.NAME, APPAMT, APPTYPE, IDSTR, APPNO, COMPANYNO, CARDCOMPANY_NAME ");
            strHeader.AppendLine("FROM ORDER_AC OA ");
            strHeader.AppendLine("JOIN BAS_D BD ON OA.PAY_TYPE = BASH_CODE + CONVERT(VARCHAR(4), BASD_CODE) ");
            strHeader.AppendLine("WHERE OA.SALEDATE = @saledate AND OA.CHECK_NO = @check_no ");

            strHeader.AppendLine("");
            // Result set 6 gives delivery details. The left joins still return a row with empty
            // address columns for non-delivery orders, while the inner join on CUSTOMER returns no
            // row when the order has no matching customer.
            strHeader.AppendLine("SELECT OH.CHECK_NO");
            strHeader.AppendLine("    , CA.Address, CA.City, CA.State, CA.Zip, CA.Street");
            strHeader.AppendLine("	, ISNULL(CU.PHONE, CU.MOBILE) AS CUSTOMERPHONE");
            strHeader.AppendLine("	, dbo.F_GETCUSTOMERNAME(CU.CUSTOMER_CODE) AS NAME");
            strHeader.AppendLine("	, OD.DEL_MEMO");
            strHeader.AppendLine("	FROM ORDER_H OH ");
            strHeader.AppendLine("INNER JOIN CUSTOMER CU ");
            strHeader.AppendLine("ON CU.CUSTOMER_CODE = OH.CUSTOMER_CODE");
            strHeader.AppendLine("LEFT JOIN ORDER_DEL OD");
            strHeader.AppendLine("ON OD.CHECK_NO = OH.CHECK_NO AND OD.SALEDATE = OH.SALEDATE");
            strHeader.AppendLine("LEFT JOIN CUSTOMER_ADDRESS CA");
            strHeader.AppendLine("ON OD.ADDRESS_CODE = CA.ADDRESS_CODE");
            strHeader.AppendLine("WHERE OH.SALEDATE = @saledate");
            strHeader.AppendLine("AND OH.CHECK_NO = @check_no");
            strHeader.AppendLine("");

                // Both parameters end up holding the string assigned to Value, and SQL Server
                // receives the date and check number as data rather than as query text.
                SqlCommand dbCom = new SqlCommand();
                dbCom.Parameters.AddWithValue("@saledate", SqlDbType.Char).Value = _strsaledate;
                dbCom.Parameters.AddWithValue("@check_no", SqlDbType.Char).Value = _check_no;
                dbCom.CommandText = strHeader.ToString();

                if (clsDBProcess.DBSelect(dbCom, ds, true) != 0)
                {
                    clsUtil.writeerrlog("Error");
                    return null;
                }

                // An order with no header row has nothing to print, so it is logged and null is
                // returned.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    clsUtil.writeerrlog("Error");
                    return null;
                }

                // EGETOD-185 This mess is required because the date in order_d is stored wrong. Hopefully one day you can just compare times...
                try
                {
                    // {0} is replaced by min(reg_date) or max(reg_date). Each result is shifted
                    // back 3 seconds and covers all non-cancelled lines with a positive quantity.
                    string regDateBase = @" select Dateadd(""ss"", -3, {0}) as reg_date  from order_d " + Environment.NewLine +
                                         @" where saledate = '" + EscapeSql(_strsaledate) + @"' and check_no = '" + EscapeSql(_check_no) + @"' " + Environment.NewLine +
                                         @" and qty > 0 " + Environment.NewLine +
                                         @" and sno not in (select cancel_sno from order_d " + Environment.NewLine +
                                         @" where saledate = '" + EscapeSql(_strsaledate) + @"' and check_no = '" + EscapeSql(_check_no) + @"' and cancel_sno is not null) ";

                    string rawSmallest = clsDBProcess.DBSelect(string.Format(regDateBase, "min(reg_date)"), true);
                    string rawLargest = clsDBProcess.DBSelect(string.Format(regDateBase, "max(reg_date)"), true);

                    // When the earliest and latest times are equal, the order went in as one batch
                    // and no line is marked. The two values are compared as strings.
                    if (rawSmallest != rawLargest)
                    {
                        DateTime benchMark = default(DateTime);
                        benchMark = Convert.ToDateTime(rawLargest);
                        foreach (DataRow ipRow in ds.Tables[1].Rows)
                        {
                            // Lines entered within 3 seconds of the newest one get a "* " prefix,
                            // and older lines get two spaces to keep names aligned. For example,
                            // items at 12:00:00 and 12:05:10 give a benchmark of 12:05:07, so only
                            // the second is starred.
                            if (Convert.ToDateTime(ipRow["reg_date"].ToString()) >= benchMark)
                            {
                                ipRow["name1"] = "* " + ipRow["name1"].ToString();
                            }
                            else
                            {
                                ipRow["name1"] = "  " + ipRow["name1"].ToString();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure here only loses the markers; the bill is still built.
                    clsUtil.L4NLogger.AppendLog("MakeOrderBill", Log4NetLogger.LogType.ERROR, ex);
                }

                tinfo.dcall = 0;
                tinfo.dcprice = 0;
                tinfo.dc_ratebas = "";
                tinfo.Tax = 0;
                tinfo.TotalAmount = 0;
                tinfo.SubTotal = 0;
                tinfo.dSurcharge = 0;
                tinfo.dDelCharge = 0;
                tinfo.EmpName = "";

                try
                {
                    tinfo.dcall = clsUtil.str2float(ds.Tables[0].Rows[0]["DC_ALL"].ToString());
                    tinfo.dcprice = clsUtil.str2float(ds.Tables[0].Rows[0]["DC_AMT"].ToString());
                    tinfo.dc_ratebas = ds.Tables[0].Rows[0]["DC_RATE_BAS"].ToString();
                    // Tax on the bill combines order tax, delivery charge tax and surcharge tax;
                    // for example, 1.50 + 0.20 + 0.10 prints as 1.80.
                    tinfo.Tax = clsUtil.str2float(ds.Tables[0].Rows[0]["TAX"].ToString()) + clsUtil.str2float(ds.Tables[0].Rows[0]["DEL_CHARGE_TAX"].ToString())
                      + clsUtil.str2float(ds.Tables[0].Rows[0]["SURCHARGE_TAX"].ToString());
                    tinfo.TotalAmount = clsUtil.str2float(ds.Tables[0].Rows[0]["TOTALDUE"].ToString());
                    tinfo.SubTotal = clsUtil.str2float(ds.Tables[0].Rows[0]["SUBTOTAL"].ToString());
                    tinfo.dSurcharge = clsUtil.str2float(ds.Tables[0].Rows[0]["SURCHARGE"].ToString());
                    tinfo.dDelCharge = clsUtil.str2float(ds.Tables[0].Rows[0]["DEL_CHARGE"].ToString());
                    tinfo.EmpName = ds.Tables[0].Rows[0]["EMPNAME"].ToString();
                    tinfo.check_num = _check_no;
                    tinfo.saledate = _strsaledate;
                    tinfo.PagerNo = ds.Tables[0].Rows[0]["PAGER_NO"].ToString();
                    tinfo.tablename = ds.Tables[0].Rows[0]["TABLENAME"].ToString();
                    tinfo.CustomerName = ds.Tables[0].Rows[0]["CUSTOMERNAME"].ToString();
                    tinfo.CustomerPhone = ds.Tables[0].Rows[0]["CUSTOMERPHONE"].ToString();
                    tinfo.TipAmt = clsUtil.str2float(ds.Tables[0].Rows[0]["TIP_AMT"].ToString());
                    tinfo.strprocess = ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString();
                    // Pager values come from the table info passed to settinfo, not from the
                    // query.
                    tinfo.TablePagerNo = m_tinfo.TablePagerNo;
                    tinfo.TablePagerLabel = m_tinfo.TablePagerLabel;
                    tinfo.CustomerEmail = ds.Tables[0].Rows[0]["CustomerEmail"].ToString();
                    tinfo.CarNumber = ds.Tables[0].Rows[0]["CAR_NUMBER"].ToString();

                    if (getBillImage)
                    {
                        // The image path uses cnt as passed, which is 0 from the image overload.
                        return DirectPrint_OrderBill(tinfo, ds, clsConfig.GetPORT("B00"), cnt, true);
                    }

                    if (cnt == 0)
                        cnt = Convert.ToInt32(clsConfig.codevals("CF121", 3));

                    // Printing happens only when a driver exists for the B00 port or that port is
                    // named "email" (any case). Otherwise nothing is printed and null is still
                    // returned.
                    if (DocumentPrinter.CheckPrintDriver(clsConfig.GetPORT("B00")))
                    {
                        DirectPrint_OrderBill(tinfo, ds, clsConfig.GetPORT("B00"), cnt, false);
                    }
                    else if (clsConfig.GetPORT("B00").ToLower() == "email")
                    {
                        DirectPrint_OrderBill(tinfo, ds, clsConfig.GetPORT("B00"), cnt, false);
                    }
                }
                catch (Exception ex)
                {
                    // Any error while filling or printing is logged, and execution falls through
                    // to return null.
                    clsUtil.writeerrlog("[ORDER BILL ERROR] : " + ex.ToString());
                }

                ds.Dispose();

                return null;
            
        }

        /// <summary>
        /// check_no가 이전 ipos 및 이전 버전에 사용하던 코드가 전달된 경우를 예외처리한다.
        /// </summary>
        /// <param name="_strprocess"></param>
        /// <returns></returns>
        public string convprocess(string _strprocess)
        {
            // Converts in both directions: one-letter codes become names and names become
            // one-letter codes. Anything unrecognised yields "". "T" and "E" both map to TAKEOUT;
            // going back, TAKEOUT becomes "E" only when m_takeProcess is "E", otherwise "T".
            string retval = "";

            if (_strprocess.Length == 1)
            {
                switch (_strprocess)
                {
                    case "D":
                        retval = "DINEIN";
                        break;
                    case "T":
                    case "E":
                        retval = "TAKEOUT";
                        break;
                    case "C":
                        retval = "DRIVETHRU";
                        break;
                    case "R":
                        retval = "DELIVERY";
                        break;
                }
            }
            else
            {
                switch (_strprocess)
                {
                    case "DINEIN":
                        retval = "D";
                        break;
                    case "TAKEOUT":
                        if (m_takeProcess == "E")
                        {
                            retval = "E";
                        }
                        else
                        {
                            retval = "T";
                        }
                        break;
                    case "DELIVERY":
                        retval = "R";
                        break;
                    case "DRIVETHRU":
                        retval = "C";
                        break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns immediately. The argument array's order must match the unpacking in
        /// BWorker_DoWork: list, sale date, check number, email, title.
        /// </summary>
        public void BillToEmail(List<string[]> arr, string saledate, string check_num, string CustomerEmail, string Title)
        {
            bWorker = new BackgroundWorker();
            bWorker.DoWork += BWorker_DoWork;
            bWorker.RunWorkerCompleted += BWorker_RunWorkerCompleted;

            bWorker.RunWorkerAsync(new object[] { arr, saledate, check_num, CustomerEmail, Title });

        }

        private void BWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bWorker.Dispose();
        }

        private void BWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Everything inside runs one job at a time, including the dialogs and the PDF file
            // work, because the shared fields are overwritten at the start of each job.
            lock (WorkerLock)
            {
                object[] mail = (object[])e.Argument;
                arrayList = (List<string[]>)mail[0]; SaleDate = (string)mail[1]; CheckNumber = (string)mail[2]; CustEmail = (string)mail[3]; EmailTitle = (string)mail[4];
                // With no address supplied, it stops after message 6077 when email cannot be sent.
                // Otherwise it asks for an address, and cancelling the dialog ends the job with no
                // file created.
                if (string.IsNullOrEmpty(CustEmail))
                {
                    if (!EmailSender.CanSendEmail)
                    {
                        using (F_BAS_MESSAGE msg = new F_BAS_MESSAGE(clsConfig.getmsg("6077"), clsConfig.getmsg("6077")))
                        {
                            msg.ShowDialog();
                            msg.TopMost = true;
                            return;
                        }
                    }

                    using (F_BAS_EMAIL FEMail = new F_BAS_EMAIL())
                    {
                        FEMail.TopMost = true;
                        FEMail.TopLevel = true;
                        FEMail.ShowDialog();
                        if (FEMail.DialogResult == System.Windows.Forms.DialogResult.OK)
                        {
                            CustEmail = FEMail.InputText;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                // The receipt list is rendered as an image through the R00 port in image mode and
                // saved as PNG into memory for the PDF.
                var receipt = new MemoryStream(); ((System.Drawing.Image)(new DocumentPrinter(clsConfig.GetPORT("R00"), PRINTHILL.clsPOSPrint.PRINTTYPE.image, "ENG")).PrintRec(arrayList)).Save(receipt, System.Drawing.Imaging.ImageFormat.Png);
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(receipt.ToArray());
                // The page is 100 points wider and taller than the image, leaving a margin around
                // the receipt.
                iTextSharp.text.Document Document = new iTextSharp.text.Document(new iTextSharp.text.Rectangle(image.Width + 100, image.Height + 100));
                // The file name is the sale date followed by the check number, so a repeated email
                // for the same check overwrites the earlier temp file.
                var path = System.IO.Path.GetTempPath() + "\\" + SaleDate + CheckNumber + ".pdf";
                using (iTextSharp.text.pdf.PdfWriter pw = iTextSharp.text.pdf.PdfWriter.GetInstance(Document, new FileStream(path, FileMode.Create)))
                {
                    Document.Open();
                    Document.Add(image);
                    // The document must be closed before the file is attached so the PDF is
                    // complete on disk.
                    Document.Close();
                    Document.Dispose();
                }

                try
                {
                    // Checked again because the address dialog can return OK with empty text; in
                    // that case the PDF is made and then deleted without sending.
                    if (!string.IsNullOrEmpty(CustEmail))
                    {
                        EmailSender.Send(EmailTitle, CustEmail, new[] { path }, "This is an automatic email. please do not reply to this email.");
                    }
                }
                catch (Exception ex)
                {
                    // This is an exact text match on the exception message. That message shows
                    // 6077, and any other error shows its own message.
                    if (ex.Message == "Email Server does not Configured")
                    {
                        using (F_BAS_MESSAGE msg = new F_BAS_MESSAGE(clsConfig.getmsg("6077"), clsConfig.getmsg("6077")))
                        {
                            msg.ShowDialog();
                            msg.TopMost = true;
                            return;
                        }
                    }
                    else
                    {
                        using (F_BAS_MESSAGE msg = new F_BAS_MESSAGE(ex.Message, ex.Message))
                        {
                            msg.ShowDialog();
                        }
                    }
                }
                finally
                {
                    // The temp PDF is removed whether or not the send succeeded; a failed delete
                    // is only logged.
                    try
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                    catch (Exception exc)
                    {
                        clsUtil.L4NLogger.AppendLog("Receipt Email Error", Log4NetLogger.LogType.ERROR, exc);
                    }
                }
            }
        }

        /// <summary>
        /// Widths are measured with GetByteLen. When both parts fit in _maxlength, spaces are
        /// placed between them; for example, a 9-byte left part, a 4-byte right part and a maximum
        /// of 42 give 29 spaces. When they do not fit, the parts are joined with no gap and cut to
        /// _maxlength characters.
        /// </summary>
        public string aligndouble(string _leftstr, string _rightstr, int _maxlength)
        {
            string retstr = "";

            // The test "< _maxlength + 1" means the parts fit when their total equals _maxlength
            // exactly, which gives zero padding.
            if (clsUtil.GetByteLen(_leftstr) + clsUtil.GetByteLen(_rightstr) < (_maxlength + 1))
            {
                int cnt = _maxlength - clsUtil.GetByteLen(_leftstr) - clsUtil.GetByteLen(_rightstr);
                string space = "";
                for (int i = 0; i < cnt; i++)
                {
                    space = space + " ";
                }
                retstr = _leftstr + space + _rightstr;
            }
            else
            {
                retstr = _leftstr + _rightstr;

                if (retstr.Length > _maxlength)
                    retstr = retstr.Substring(0, _maxlength);
            }

            return retstr;
        }
    }
}
