/*
 * Builds the data behind the point-of-sale reports. Each public static method either runs a stored
 * procedure or scalar database function through clsDBProcess.DBSelect with named parameters, or
 * builds an inline SQL batch, and returns the resulting DataTable or DataSet unchanged. Date
 * bounds arrive as strings and are mostly compared directly against stored date columns; the
 * profit-loss and discount reports first normalise them to yyyyMMdd. A few methods post-process
 * rows in C#: REP_TotalSales reshapes one summary row into label/amount pairs, and
 * REP_DiscountReport classifies each discount row after three lookups. MakeCashierOutReportData
 * calls fifteen of the per-cashbox helpers in a fixed order, folds their rows into a
 * CashierOutReport_N and computes the derived totals last; REP_CASHIEROUT_DETIALS then flattens
 * that object into label/value string pairs. The class keeps no shared state, and each method
 * creates its own command and result containers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using ZENMETOR.Util;
using Models;
using POPsAPI.Helper;
using System.Linq;

namespace POPsAPI.Repositories
{
    /// <summary>
    /// Holds only static methods and no fields, so calls do not depend on each other. The helpers
    /// that take a date, an hno, a POS id and a cashbox are the building blocks that
    /// MakeCashierOutReportData combines into one cashier-out report.
    /// </summary>
    public class ReportsRepository
    {
        //SPC_REP_SALES_TOTAL
        public static DataTable Rep_Sales_Total(string hdate_from, string hdate_to)
        {
            // Runs SPC_REP_SALES_TOTAL for a date range and returns its single result set.
            // REP_TotalSales reads TOTAMT, SUBTOT, DC_AMT, CNT, the tax and the charge columns
            // from the first row, so the procedure's column names are a contract with that method.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "exec dbo.SPC_REP_SALES_TOTAL @hdate_from, @hdate_to ";
            cmd.Parameters.AddWithValue("@hdate_from", hdate_from);
            cmd.Parameters.AddWithValue("@hdate_to", hdate_to);
            // DBSelect fills dataTable in place, and the table created here is the one the caller
            // receives.
            clsDBProcess.DBSelect(cmd, dataTable, false);

            return dataTable;
        }
        public static DataTable REP_CASHIEROUT_DCDATA(string hdate_from, string hdate_to, int posid, string cashbox)
        {
            // Binds the date range to the procedure's @startdate/@enddate placeholders together
            // with a POS id and a cashbox. The names added here must match the placeholders in the
            // exec text, because the command runs as plain text.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "exec dbo.SPC_REP_CASHIEROUT @startdate, @enddate, @posid, @cashbox";
            cmd.Parameters.AddWithValue("@startdate", hdate_from);
            cmd.Parameters.AddWithValue("@enddate", hdate_to);
            cmd.Parameters.AddWithValue("@posid", posid);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        public static DataTable REP_CASHINOUT_PAYTYPE(string hdate_from, string hdate_to, int posid, string cashbox)
        {
            // Takes the same inputs and binds them the same way as REP_CASHIEROUT_DCDATA, but runs
            // the pay-type variant of the cashier-out procedure.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "exec dbo.SPC_REP_CASHIEROUT_PAYTYPE @startdate, @enddate, @posid, @cashbox";
            cmd.Parameters.AddWithValue("@startdate", hdate_from);
            cmd.Parameters.AddWithValue("@enddate", hdate_to);
            cmd.Parameters.AddWithValue("@posid", posid);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Lists the sold lines in the range, with revenue, cost, profit and margin computed in SQL
        /// from SALE_D price, cost and quantity; rbNet picks the sort order. Example line: price
        /// 10, cost 6, qty 3 gives TOTAL 30, COST 18, PROFIT 12 and MARGIN (10-6)/10*100 = 40.
        /// </summary>
        public static DataTable REP_PROFIT_LOSS_REPORT(string from, string to, bool rbNet)
        {
            DataTable dataTable = new DataTable();

            StringBuilder sqlQuery = new StringBuilder();
            sqlQuery.AppendLine(" SELECT CONVERT(DATETIME, SD.HDATE) AS HDATE, I.NAME1 ");
            sqlQuery.AppendLine(" , SD.QTY, SD.SPRICE AS PRICE ");
            sqlQuery.AppendLine(" , SD.SPRICE * SD.QTY AS TOTAL, SD.COST * SD.QTY AS COST ");
            sqlQuery.AppendLine(" , (SD.SPRICE - SD.COST) * SD.QTY AS PROFIT ");
            // The CASE guards the division: a zero selling price yields margin 0 instead of a
            // divide-by-zero error.
            sqlQuery.AppendLine(" , CASE WHEN SD.SPRICE = 0 THEN 0 ELSE (SD.SPRICE - SD.COST) / SD.SPRICE * 100 END AS MARGIN ");
            sqlQuery.AppendLine(" FROM SALE_D SD JOIN ITEM I ON SD.ITEM_CODE = I.ITEM_CODE ");
            sqlQuery.AppendLine(" WHERE SD.HDATE BETWEEN @datefrom AND @dateto ");
            // Keeps only lines whose item code equals their submenu code. REP_DetailSales uses the
            // same test to tell a main item from an indented submenu line, so submenu lines are
            // left out here.
            sqlQuery.AppendLine(" AND SD.ITEM_CODE = SD.ITEM_SUBMENU ");
            // Lines with zero cost are excluded, so items without a recorded cost never show a
            // margin of 100.
            sqlQuery.AppendLine(" AND SD.COST <> 0 ");
            // When rbNet is true, rows are ranked by profit descending, with ties broken by margin
            // ascending. When it is false, they are ranked by margin descending, with profit
            // ascending as the tie-breaker.
            if (rbNet)
            {
                sqlQuery.AppendLine(" ORDER BY PROFIT DESC, MARGIN");
            }
            else
            {
                sqlQuery.AppendLine(" ORDER BY MARGIN DESC, PROFIT");
            }

            SqlCommand cmd = new SqlCommand();
            // Both bounds are parsed with clsUtil.str2datetime and rewritten as yyyyMMdd. The
            // BETWEEN then compares eight-digit strings against SD.HDATE, and both end days are
            // included.
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = clsUtil.str2datetime(from).ToString("yyyyMMdd");
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = clsUtil.str2datetime(to).ToString("yyyyMMdd");
            cmd.CommandText = sqlQuery.ToString();
            clsDBProcess.DBSelect(cmd, dataTable, false);

            return dataTable;
        }

        /// <summary>
        /// Returns a DataSet with three result sets in this order: each branch's share of orders,
        /// order counts per branch code and name, and one detail row per mapped order. All three
        /// are limited to ORDER_H rows in the SALEDATE range with SOURCE_TYPE 1 and a non-null
        /// branch code.
        /// </summary>
        public static DataSet REB_ORDERBYBRANCH(string dateFrom, string dateTo)
        {
            DataSet ds = new DataSet();
            StringBuilder sqlQuery = new StringBuilder();
            sqlQuery.AppendLine(" declare @datefrom varchar(max) ");
            sqlQuery.AppendLine(" declare @dateTo varchar(max)  ");
            // @allcount is declared decimal, so COUNT(*) / @allcount is a decimal division rather
            // than an integer one. With integers, any share below the whole would truncate to 0.
            // Example: 10 of 40 orders gives 10/40*100 = 25.
            sqlQuery.AppendLine(" declare @allcount decimal  ");
            // The caller's values are copied into local varchar(max) variables, and the rest of
            // the batch reads those locals.
            sqlQuery.AppendLine(" set @datefrom = @paramDateFrom  ");
            sqlQuery.AppendLine(" set @dateTo = @paramDateTo   ");
            // The total is taken before the grouped query, using the same filters. If it is zero,
            // the grouped query also returns no rows, so the division never runs. Orders whose
            // branch code has no BRANCHES row count toward the total but fall into no group, so
            // the shares can add up to less than 100.
            sqlQuery.AppendLine(" select @allcount = COUNT (*) FROM ORDER_H WHERE SALEDATE BETWEEN @datefrom AND @dateto AND SOURCE_TYPE = 1 AND BRANCH_CODE IS NOT NULL ");
            sqlQuery.AppendLine("SELECT B.NAME,  ");
            sqlQuery.AppendLine(" 	   COUNT(*) AS CNT,	  ");
            sqlQuery.AppendLine("        ( COUNT(*) / @allcount) * 100  AS [%]  ");
            sqlQuery.AppendLine(" FROM ORDER_H H  ");
            sqlQuery.AppendLine("INNER JOIN BRANCHES B ON B.BRANCH_CODE = H.BRANCH_CODE ");
            sqlQuery.AppendLine(" WHERE H.SALEDATE BETWEEN @datefrom AND @dateto AND H.SOURCE_TYPE = 1 AND H.BRANCH_CODE IS NOT NULL ");
            sqlQuery.AppendLine(" GROUP BY B.NAME   ");
            sqlQuery.AppendLine(" ORDER BY [%] DESC, CNT DESC  ");
            sqlQuery.AppendLine(" ");
            sqlQuery.AppendLine(" ");
            // The second result set counts orders per branch code and name, without the
            // percentage, for callers that need the code.
            sqlQuery.AppendLine("SELECT  B.BRANCH_CODE AS BRANCH,");
            sqlQuery.AppendLine("	B.NAME AS NAME, ");
            sqlQuery.AppendLine("	 COUNT(*) AS CNT ");
            sqlQuery.AppendLine("FROM ORDER_H H ");
            sqlQuery.AppendLine("INNER JOIN BRANCHES B ON B.BRANCH_CODE = H.BRANCH_CODE ");
            sqlQuery.AppendLine("WHERE SALEDATE BETWEEN @datefrom AND @dateto AND SOURCE_TYPE = 1 AND H.BRANCH_CODE IS NOT NULL ");
            sqlQuery.AppendLine("GROUP BY B.BRANCH_CODE , B.NAME ");
            sqlQuery.AppendLine(" ");
            // The third result set has one row per order that has an ORDER_MAPPING entry keyed on
            // local sale date and check number. Local and remote check identifiers are rendered as
            // date + '-' + number.
            sqlQuery.AppendLine("SELECT  B.BRANCH_CODE AS BRANCH,");
            sqlQuery.AppendLine("	 M.LOCAL_SALEDATE + '-' + M.LOCAL_CHECKNO AS LOCALCHECK, ");
            sqlQuery.AppendLine("	 M.REMOTE_SALEDATE + '-' + M.REMOTE_CHECKNO AS REMOTECHECK, ");
            sqlQuery.AppendLine("	 SH.BUSI_TYPE, ");
            sqlQuery.AppendLine("	 C.LASTNAME AS CUSTOMER_NAME, ");
            sqlQuery.AppendLine("	 C.PHONE AS CUSTOMER_PHONE, ");
            sqlQuery.AppendLine("	 E.LASTNAME AS EMPNAME, ");
            sqlQuery.AppendLine("	 M.REG_DATE, ");
            sqlQuery.AppendLine("	 M.STATUS as MAPPING_STATUS,");
            sqlQuery.AppendLine("	 M.ORDER_LASTSTATUS ");
            sqlQuery.AppendLine("FROM ORDER_H SH  ");
            sqlQuery.AppendLine("INNER JOIN BRANCHES B ON B.BRANCH_CODE = SH.BRANCH_CODE ");
            sqlQuery.AppendLine("INNER JOIN ORDER_MAPPING M ON M.LOCAL_SALEDATE = SH.SALEDATE AND M.LOCAL_CHECKNO = SH.CHECK_NO ");
            // These inner joins drop orders with no mapping or no matching server employee. The
            // left join keeps orders without a customer, leaving CUSTOMER_NAME and CUSTOMER_PHONE
            // null.
            sqlQuery.AppendLine("INNER JOIN EMPLOYEE E ON SH.SERVER_EMPCODE = E.EMPLOYEE_CODE ");
            sqlQuery.AppendLine("LEFT JOIN CUSTOMER C ON C.CUSTOMER_CODE = SH.CUSTOMER_CODE ");
            sqlQuery.AppendLine("WHERE SALEDATE BETWEEN @datefrom AND @dateto AND SOURCE_TYPE = 1 AND SH.BRANCH_CODE IS NOT NULL ");

            SqlCommand cmd = new SqlCommand();
            // A null bound is sent as an empty string, so the batch still runs with an empty value
            // instead of a null parameter.
            cmd.Parameters.AddWithValue("@paramDateFrom", dateFrom ?? string.Empty);
            cmd.Parameters.AddWithValue("@paramDateTo", dateTo ?? string.Empty);
            cmd.CommandText = sqlQuery.ToString();
            clsDBProcess.DBSelect(cmd, ds, true);
            return ds;
        }

        /// <summary>
        /// Returns three result sets over SALE_H for the HDATE range: counts and shares per source
        /// type, payment totals per POS, and the raw check list ordered by source type.
        /// </summary>
        public static DataSet REP_SOURCETYPE(string dateFrom, string dateTo)
        {
            DataSet ds = new DataSet();
            StringBuilder sqlQuery = new StringBuilder();
            sqlQuery.AppendLine(" declare @datefrom varchar(max) ");
            sqlQuery.AppendLine(" declare @dateTo varchar(max) ");
            sqlQuery.AppendLine(" declare @allcount decimal ");
            sqlQuery.AppendLine(" set @datefrom = @paramDateFrom ");
            sqlQuery.AppendLine(" set @dateTo = @paramDateTo ");
            // @allcount counts every check in the range, including source type 1, while the
            // grouped query below excludes type 1. Each share is therefore a percentage of all
            // checks. Example: with 100 checks in range and 30 of type 2, type 2 shows 30 even
            // though the type 1 rows are not listed.
            sqlQuery.AppendLine(" select @allcount = COUNT (*) FROM SALE_H WHERE HDATE BETWEEN @datefrom AND @dateto ");
            sqlQuery.AppendLine("SELECT ISNULL(H.SOURCE_TYPE, 0) AS SOURCE, ");
            sqlQuery.AppendLine(" 	   COUNT(*) AS CNT,	 ");
            sqlQuery.AppendLine("        ( COUNT(*) / @allcount) * 100  AS [%] ");
            sqlQuery.AppendLine(" FROM SALE_H H ");
            sqlQuery.AppendLine(" WHERE H.HDATE BETWEEN @datefrom AND @dateto AND H.SOURCE_TYPE <> 1 ");
            sqlQuery.AppendLine(" GROUP BY ISNULL(H.SOURCE_TYPE, 0)  ");
            sqlQuery.AppendLine(" ORDER BY [%] DESC, CNT DESC ");
            // The per-POS totals join each check to its payment rows in VIEW_SALE_AC, so a check
            // paid in several parts appears once per payment. CNT therefore comes from a
            // correlated subquery over SALE_H, which counts each check once for that POS.
            sqlQuery.AppendLine("SELECT SA.POS_ID,P.[NAME] ");
            sqlQuery.AppendLine(", (SELECT COUNT (*) FROM SALE_H WHERE HDATE BETWEEN @datefrom AND @dateto AND POS_ID = SA.POS_ID) AS CNT  ");
            // Header-level figures (check discount, tip, surcharge, taxes) are added only on rows
            // with SNO of 1 or less, so they count once per check. Example: payments of 30 and 20
            // on one check with tip 5 add TAPPAMT 50 and tip 5, not 10. AMT subtracts tip,
            // surcharge and tax and adds back the check discount.
            sqlQuery.AppendLine(", SUM(SA.TAPPAMT + (CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.DC_AMT END) -(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TIP_AMT END)  ");
            sqlQuery.AppendLine("  - (CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.SURCHARGE END)  ");
            sqlQuery.AppendLine("  - (CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TAX1+SH.TAX2+SH.TAX3+SH.DEL_CHARGE_TAX+SH.SURCHARGE_TAX END)) AMT  ");
            sqlQuery.AppendLine(", ISNULL(SUM(SD.DC_AMT),0) DC_AMT  ");
            sqlQuery.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TIP_AMT END) TIP_AMT  ");
            sqlQuery.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SA.TIP_AMT END) TIP_ADJ  ");
            sqlQuery.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.SURCHARGE END) SURCHARGE  ");
            sqlQuery.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TAX1+SH.TAX2+SH.TAX3+SH.DEL_CHARGE_TAX+SH.SURCHARGE_TAX END) AS TAX  ");
            sqlQuery.AppendLine(", SUM(SA.TAPPAMT) AS TOTAL_AMOUNT ");
            sqlQuery.AppendLine("FROM SALE_H SH ");
            sqlQuery.AppendLine("JOIN VIEW_SALE_AC SA ON SH.HDATE = SA.HDATE AND SH.HNO = SA.HNO  ");
            // SALE_DC is left-joined per payment sequence, so payments without a discount keep
            // their row, and ISNULL turns a missing discount sum into 0. The POS join is also a
            // left join, leaving NAME null for an unknown POS id.
            sqlQuery.AppendLine("LEFT JOIN SALE_DC SD ON SH.HDATE = SD.HDATE AND SH.HNO = SD.HNO AND SA.SNO = SD.SNO  ");
            sqlQuery.AppendLine("LEFT JOIN POS P ON P.POS_ID=SA.POS_ID");
            sqlQuery.AppendLine("WHERE SH.HDATE BETWEEN @datefrom AND @dateto  ");
            sqlQuery.AppendLine("GROUP BY SA.POS_ID,P.[NAME] ");
            sqlQuery.AppendLine("ORDER BY SA.POS_ID ");
            // The third result set lists each check's raw amounts, with the five tax columns
            // summed into TAX.
            sqlQuery.AppendLine("SELECT SH.SOURCE_TYPE AS SOURCE, SH.CHECK_LINK ");
            sqlQuery.AppendLine(", SH.AMT, SH.DC_AMT, SH.TIP_AMT, SH.SURCHARGE, (SH.TAX1+SH.TAX2+SH.TAX3+SH.DEL_CHARGE_TAX+SH.SURCHARGE_TAX) TAX ,SH.TAMT, SH.POS_ID  ");
            sqlQuery.AppendLine("FROM SALE_H SH ");
            sqlQuery.AppendLine("WHERE SH.HDATE BETWEEN @datefrom AND @dateto  ");
            sqlQuery.AppendLine("ORDER BY SH.SOURCE_TYPE  ");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue("@paramDateFrom", dateFrom ?? string.Empty);
            cmd.Parameters.AddWithValue("@paramDateTo", dateTo ?? string.Empty);
            cmd.CommandText = sqlQuery.ToString();
            clsDBProcess.DBSelect(cmd, ds, true);
            return ds;
        }

        /// <summary>
        /// Category Actual Sales
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hno"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static DataTable REP_SALESTOTAL_CATEGORY(string hdate_from, string hno, int pos_id, string cashbox)
        {
            // Wraps SPC_SALESTOTAL_CATEGORY for one date, hno, POS id and cashbox.
            // MakeCashierOutReportData reads TOTAMT, TAX1 to TAX3, DC_AMT, SALEDC_AMT, SURCHARGE,
            // DEL_CHARGE, TIP_AMT and TIP_ADJ from its rows.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_SALESTOTAL_CATEGORY @hdate, @hno, @posid, @cashbox ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Category Actual Sales Summary
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hdate_to"></param>
        /// <returns></returns>
        public static DataTable REP_ACTUAL_SALESTOTAL_CAT_SUMMARY(string hdate_from, string hdate_to)
        {
            // Passes the begin and end dates to the summary procedure and returns its single
            // result set unchanged; the table's columns are whatever the procedure produces.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec SPC_ACTUAL_SALESTOTAL_CAT_SUMMARY @begdate, @enddate";
            cmd.Parameters.AddWithValue("@begdate", hdate_from);
            cmd.Parameters.AddWithValue("@enddate", hdate_to);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Server Amount
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hdate_to"></param>
        /// <returns></returns>
        public static DataTable REP_SERVER_AMOUNT(string hdate_from, string hdate_to)
        {
            // Runs SPC_SERVER_AMOUNT over the begin/end range and returns whatever columns the
            // procedure produces.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "exec dbo.SPC_SERVER_AMOUNT @begdate, @enddate";
            cmd.Parameters.AddWithValue("@begdate", hdate_from);
            cmd.Parameters.AddWithValue("@enddate", hdate_to);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Sales Amount By Type
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hdate_to"></param>
        /// <returns></returns>
        public static DataTable REP_SALES_AMOUNT_TYPE(string hdate_from, string hdate_to)
        {
            // This is the range-level variant; REP_SALES_AMOUNT_TYPE_DETAIL below takes a single
            // date and hno instead.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_SALES_AMOUNT_TYPE @begdate, @enddate ";
            cmd.Parameters.AddWithValue("@begdate", hdate_from);
            cmd.Parameters.AddWithValue("@enddate", hdate_to);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Sales Amount By Type
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hno"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static DataTable REP_SALES_AMOUNT_TYPE_DETAIL(string hdate_from, string hno, int pos_id, string cashbox)
        {
            // MakeCashierOutReportData reads from these rows the cash, card, check, gift,
            // house-account and point amounts and counts, their PRE_ counterparts, and CharityAmt
            // and PreCharityAmt.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_SALES_AMOUNT_TYPE_DETAIL @hdate, @hno, @posid, @cashbox ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        ///  Summary Other Activity Details
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hno"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static DataTable REP_SUMMARY_OTHER_ACTIVITY(string hdate_from, string hno, int pos_id, string cashbox)
        {
            // Rows carry a PAY_TYPE label and a TAMT. MakeCashierOutReportData keeps TAMT for the
            // labels PAY-IN-N-OUT, Refund, Void and House Account and ignores any other label.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_SUMMARY_OTHER_ACTIVITY @hdate, @Hno, @posid, @cashbox ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Returns the scalar result of dbo.F_BEGINNING_BALANCE for a date, hno and cashbox; unlike
        /// most siblings it takes no POS id. DBSelect hands back the value as a string, which
        /// Convert.ToDecimal parses, so a non-numeric string throws FormatException.
        /// </summary>
        public static decimal F_BEGINNING_BALANCE(string hdate_from, string hno, string cashbox)
        {
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SELECT dbo.F_BEGINNING_BALANCE(@hdate, @hno, @cashbox) ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            return Convert.ToDecimal(clsDBProcess.DBSelect(cmd));
        }
        /// <summary>
        /// Cash Out Item List
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hno"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static DataTable REP_CASHOUTITEMLIST(string hdate_from, string hno, int pos_id, string cashbox)
        {
            // Wraps SPC_CASHOUTITEMLIST with the same four inputs as the other per-cashbox helpers
            // and returns its rows unchanged.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_CASHOUTITEMLIST @hdate, @hno, @posid, @cashbox ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Estimated Balance Details
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="HNo"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static DataTable REP_ESTIMATED_BALANCE_DETAIL(string hdate_from, string HNo, int pos_id, string cashbox)
        {
            // Takes the same four inputs as the other per-cashbox helpers, bound under upper-case
            // parameter names that the exec text passes in the order written.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_ESTIMATED_BALANCE_DETAIL @HDATE,@Hno, @POSID, @cashbox ";
            cmd.Parameters.AddWithValue("@HDATE", hdate_from);
            cmd.Parameters.AddWithValue("@Hno", HNo);
            cmd.Parameters.AddWithValue("@POSID", pos_id);
            cmd.Parameters.AddWithValue("@CASHBOX", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// CASH TOTAL
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hno"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static decimal F_CASH_TOTAL(string hdate_from, string hno, int pos_id, string cashbox)
        {
            // This is the scalar counterpart of the helpers: it returns dbo.F_CASH_TOTAL as a
            // decimal. MakeCashierOutReportData uses it as CashTotal in the cash-in-register sum.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "SELECT dbo.F_CASH_TOTAL(@hdate, @hno, @posid, @cashbox) ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            return Convert.ToDecimal(clsDBProcess.DBSelect(cmd));
        }

        /// <summary>
        /// CASH PAYMENT PAY-IN PAY-OUT
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hno"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static DataTable SPC_CASH_PAYMENT(string hdate_from, string hno, int pos_id, string cashbox)
        {
            // Each returned row has cash_type and TAMT. MakeCashierOutReportData treats cash_type
            // "1" as a pay-in and every other value as a pay-out.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_CASH_PAYMENT @hdate, @hno, @posid, @cashbox ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Rows supply CASHERINAMT and CASHEROUTAMT. The cashier-out amount becomes CashOutAmt, the
        /// counted figure compared against the expected register total.
        /// </summary>
        public static DataTable SPC_CASHIER_INOUT_AMOUNT(string hdate_from, string hno, int pos_id, string cashbox)
        {
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_CASHIER_INOUT_AMOUNT @hdate, @hno, @posid, @cashbox ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Returns dbo.F_HOUSE_CASHIN as a decimal, using the same string-to-decimal conversion as
        /// F_CASH_TOTAL.
        /// </summary>
        public static decimal F_HOUSE_CASHIN(string hdate_from, string hno, int pos_id, string cashbox)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "Select dbo.F_HOUSE_CASHIN(@hdate, @hno, @posid, @cashbox)";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            return Convert.ToDecimal(clsDBProcess.DBSelect(cmd));
        }
        /// <summary>
        /// Follows the same pattern as F_HOUSE_CASHIN, for dbo.F_HOUSEPAY.
        /// </summary>
        public static decimal F_HOUSEPAY(string hdate_from, string hno, int pos_id, string cashbox)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "Select dbo.F_HOUSEPAY(@hdate, @hno, @posid, @cashbox)";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            return Convert.ToDecimal(clsDBProcess.DBSelect(cmd));
        }
        /// <summary>
        /// Rows supply ACT_CNT, ACT_AMT, RECH_CNT and RECH_AMT, which MakeCashierOutReportData maps
        /// to gift-card activation and recharge counts and amounts.
        /// </summary>
        public static DataTable SPC_GIFTCARD(string hdate_from, string hno, int pos_id, string cashbox)
        {
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_GIFTCARD @hdate, @hno, @posid, @cashbox ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Returns the scalar as the raw string DBSelect produces, with no numeric conversion.
        /// MakeCashierOutReportData stores it as CashierIn.
        /// </summary>
        public static string F_CASHIERBANK_CASHIERIN(string hdate_from, string hno, string cashbox)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "Select dbo.F_CASHIERBANK_CASHIERIN(@hdate, @hno, @cashbox)";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            return clsDBProcess.DBSelect(cmd);
        }
        /// <summary>
        /// Counterpart of F_CASHIERBANK_CASHIERIN; MakeCashierOutReportData stores its result as
        /// CashierOut.
        /// </summary>
        public static string F_CASHIERBANK_CASHIEROUT(string hdate_from, string hno, string cashbox)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = "Select dbo.F_CASHIERBANK_CASHIEROUT(@hdate, @hno, @cashbox)";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            return clsDBProcess.DBSelect(cmd);
        }

        /// <summary>
        /// A date-range procedure; unlike the per-cashbox helpers it takes no hno, POS id or
        /// cashbox.
        /// </summary>
        public static DataTable SPC_CASHIER_BANK_INFO(string begdate, string enddate)
        {
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_CASHIER_BANK_INFO @begdate, @enddate ";
            cmd.Parameters.AddWithValue("@begdate", begdate);
            cmd.Parameters.AddWithValue("@enddate", enddate);
            clsDBProcess.DBSelect(cmd, dataTable, false);

            return dataTable;
        }
        /// <summary>
        /// Rows supply PENDINGAMT and PENDINGCNT, which are read into pending and pendingcnt.
        /// </summary>
        public static DataTable SPC_PARTIALPAY(string hdate_from, string hno, int pos_id, string cashbox)
        {
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_PARTIALPAY @hdate, @hno, @posid, @cashbox ";
            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Looks up the cashier-in and cashier-out values of one CASHIER_BANK row. The key is the
        /// concatenation HDATE+HNO, so hdatehno must be the same combined string that
        /// MakeCashierOutReportData splits. A null argument is sent as an empty string.
        /// </summary>
        public static DataTable F_CASHIER_INOUT_DATETIME(string hdatehno, string cashbox)
        {
            DataTable dataTable = new DataTable();

            SqlCommand cmd = new SqlCommand();
            cmd.CommandText =
                " SELECT CASHIERIN, CASHIEROUT " +
                "FROM CASHIER_BANK " +
                "WHERE HDATE+HNO = @hdatehno " +
                "AND CASHBOX = @cashbox";
            cmd.Parameters.AddWithValue("@hdatehno", hdatehno ?? string.Empty);
            cmd.Parameters.AddWithValue("@cashbox", cashbox ?? string.Empty);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }
        /// <summary>
        /// Returns the name that dbo.F_GETEMPNAME gives for the EMPLOYEE_CODE of the matching
        /// cashier bank row. Each null input is bound as an empty string.
        /// </summary>
        public static string F_EMPLOYEENAME(string hdate, string hno, string cashbox)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText =
                " SELECT dbo.F_GETEMPNAME(EMPLOYEE_CODE) FROM CASHIER_BANK ";
            cmd.CommandText += "WHERE HDATE = @hdate AND HNO = @hno AND CASHBOX = @cashbox";
            cmd.Parameters.AddWithValue("@hdate", hdate ?? string.Empty);
            cmd.Parameters.AddWithValue("@hno", hno ?? string.Empty);
            cmd.Parameters.AddWithValue("@cashbox", cashbox ?? string.Empty);
            return clsDBProcess.DBSelect(cmd);
        }
        /// <summary>
        /// Matches the cashbox string against bash_code followed by BASD_CODE cast to text, so a
        /// cashbox value is that code pair run together. For example, bash_code 'X' with BASD_CODE
        /// 12 matches 'X12'.
        /// </summary>
        public static string F_CASHTRAYNAME(string cashbox)
        {
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = " select Name from BAS_D where bash_code+CAST(BASD_CODE AS VARCHAR) = @cashbox";
            cmd.Parameters.AddWithValue("@cashbox", cashbox ?? string.Empty);
            return clsDBProcess.DBSelect(cmd);
        }
        /// <summary>
        /// pos_id is bound here as a string, unlike the int POS ids the other helpers pass.
        /// </summary>
        public static DataTable SPC_CURRENT_CASHIEROUT(string pos_id)
        {
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.SPC_CURRENT_CASHIEROUT @pos_id";
            cmd.Parameters.AddWithValue("@pos_id", pos_id);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }

        /// <summary>
        /// Turns the first row of Rep_Sales_Total into an eight-row label/amount table. Every
        /// amount except the sales count is formatted with the string clsConfig.getformat fills for
        /// key "101". Rows[0] throws on an empty table, so the procedure must return at least one
        /// row.
        /// </summary>
        public static DataTable REP_TotalSales(string from, string to)
        {
            string format = "";
            // getformat writes into format through ref. If it leaves the string empty,
            // ToString("") falls back to the default general numeric format.
            clsConfig.getformat("101", ref format);
            DataTable dt = new DataTable();
            DataTable totalSales = Rep_Sales_Total(from, to);
            dt.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("Category Name"),
                new DataColumn("Amount")
            });
            // Sub Total is fed from TOTAMT and Total Amount from SUBTOT; TAX1, TAX2 and TAX3 are
            // added into a single Tax figure.
            double subT = clsUtil.str2float(totalSales.Rows[0]["TOTAMT"].ToString());
            double saledc_amt = clsUtil.str2float(totalSales.Rows[0]["saledc_amt"].ToString());
            double sub = clsUtil.str2float(totalSales.Rows[0]["SUBTOT"].ToString());
            double dc = clsUtil.str2float(totalSales.Rows[0]["DC_AMT"].ToString());
            double Not = clsUtil.str2float(totalSales.Rows[0]["CNT"].ToString());
            double service = clsUtil.str2float(totalSales.Rows[0]["SURCHARGE"].ToString());
            double de = clsUtil.str2float(totalSales.Rows[0]["DEL_CHARGE"].ToString());
            double tax = clsUtil.str2float(totalSales.Rows[0]["TAX1"].ToString())
                            + clsUtil.str2float(totalSales.Rows[0]["TAX2"].ToString())
                            + clsUtil.str2float(totalSales.Rows[0]["TAX3"].ToString());
            // CNT passes through double, back to a string and through int.Parse, so a whole count
            // like 12 prints as 12. A value with a fractional part would make int.Parse throw.
            dt.Rows.Add(new object[] { "Number of Sales", int.Parse(Not.ToString()).ToString() });
            dt.Rows.Add(new object[] { "Sub Total", subT.ToString(format) });
            dt.Rows.Add(new object[] { "Item Discount", saledc_amt.ToString(format) });
            dt.Rows.Add(new object[] { "Tax", tax.ToString(format) });
            dt.Rows.Add(new object[] { "Surcharge", service.ToString(format) });
            dt.Rows.Add(new object[] { "Delivery Charge", de.ToString(format) });
            // A zero discount prints the literal 0.00, without the configured format. Any other
            // value is shown negated by prefixing a minus sign; for example, 15 becomes -15.00
            // under a two-decimal format.
            dt.Rows.Add(new object[] { "Discount", dc == 0 ? "0.00" : $"-{dc.ToString(format)}" });
            dt.Rows.Add(new object[] { "Total Amount", sub.ToString(format) });
            return dt;
        }
        /// <summary>
        /// Returns one row per item line of each check in the range. The check's header amounts and
        /// payment sums repeat on every line of that check.
        /// </summary>
        public static DataTable REP_DetailSales(string from, string to)
        {
            DataTable dt = new DataTable();

            StringBuilder query = new StringBuilder();
            query.AppendLine("SELECT A.REG_DATE ");
            // Joins CHECK_LINK's first 8 characters and its next 5 with a hyphen; for example,
            // 'AAAAAAAABBBBB' becomes 'AAAAAAAA-BBBBB'.
            query.AppendLine("     , SUBSTRING(CHECK_LINK, 1, 8) + '-' + SUBSTRING(CHECK_LINK, 9, 5) AS RECEIPT_NUMBER ");
            // BUSI_TYPE 'E' shows 'Take Out' and 'R' shows 'Delivery'. Any other type shows the
            // table name from TAB, which is null when TAB_CODE matches no table.
            query.AppendLine("     , CASE WHEN A.BUSI_TYPE = 'E' THEN 'Take Out' ELSE CASE WHEN A.BUSI_TYPE = 'R' THEN 'Delivery' ELSE B.NAME END END AS NAME ");
            query.AppendLine("     , PERSON, NAME1 MENU, D.QTY, SPRICE, MAMT, AMT, DC_AMT ");
            query.AppendLine("     , ROUND(TAX1+TAX2+TAX3+SURCHARGE_TAX+DEL_CHARGE_TAX, @round) AS TAX ");
            query.AppendLine("     , ROUND(TIP_AMT, @round) AS TIP_AMT, ROUND(SURCHARGE, @round) AS SURCHARGE");
            query.AppendLine("     , ROUND(DEL_CHARGE, @round) AS DEL_CHARGE, ROUND(TAMT, @round) AS TAMT ");
            query.AppendLine("     , CASHAMT, CARDAMT, CHECKAMT, GIFTAMT, HOUSEACCOUNTAMT ");
            query.AppendLine("     , POINTAMT ");
            query.AppendLine("  FROM SALE_H A ");
            query.AppendLine("  LEFT OUTER JOIN TAB B ");
            query.AppendLine("    ON A.TAB_CODE = B.TAB_CODE ");
            query.AppendLine("  LEFT OUTER JOIN VIEW_SALE_ACSUM C ");
            query.AppendLine("    ON A.HDATE = C.HDATE AND A.HNO = C.HNO ");
            query.AppendLine("  JOIN ( ");
            // Submenu lines, where ITEM_CODE differs from ITEM_SUBMENU, are indented with '  - '
            // under their main item, and their names come from the submenu item.
            query.AppendLine("        SELECT HDATE, HNO, LNO, A.ITEM_CODE, (CASE WHEN A.ITEM_CODE = A.ITEM_SUBMENU THEN NAME1 ELSE '  - ' + NAME1 END) AS NAME1 ");
            query.AppendLine("             , SUM(A.QTY) QTY, SPRICE, (SUM(A.QTY)*SPRICE) MAMT ");
            query.AppendLine("          FROM SALE_D A LEFT OUTER JOIN ITEM B ON A.ITEM_SUBMENU = B.ITEM_CODE ");
            // Only LNO 0 lines are taken. The GROUP BY nets positive and negative quantities of
            // the same item and price, and HAVING drops lines that net to zero, such as +2
            // followed by -2.
            query.AppendLine("         WHERE LNO = 0 ");
            query.AppendLine("         GROUP BY HDATE, HNO, LNO, A.ITEM_CODE, NAME1, SPRICE, A.ITEM_SUBMENU ");
            query.AppendLine("        HAVING SUM(A.QTY) <> 0 ");
            query.AppendLine("        ) D ");
            // This is an inner join, so a check whose every line nets to zero does not appear at
            // all.
            query.AppendLine("    ON A.HDATE = D.HDATE AND A.HNO = D.HNO ");
            query.AppendLine(" WHERE A.HDATE BETWEEN @datefrom AND @dateto ");
            query.AppendLine(" ORDER BY RECEIPT_NUMBER, A.HDATE, D.LNO, B.NAME, NAME1 ");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = from;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = to;
            // Rounding digits come from configuration code FM101, value index 3, converted with
            // Convert.ToInt32. A non-numeric setting throws before the query runs.
            cmd.Parameters.AddWithValue(
                "@round", SqlDbType.Int
            ).Value = Convert.ToInt32(clsConfig.codevals("FM101", 3));
            cmd.CommandText = query.ToString();
            clsDBProcess.DBSelect(cmd, dt, false);

            return dt;
        }
        /// <summary>
        /// Returns one row per HDATE, summing the checks in the range. Rounding is applied per
        /// check inside the derived table before the daily SUM, so each day's totals are sums of
        /// rounded values.
        /// </summary>
        public static DataTable REP_SALESPERDAY(string from, string to)
        {
            DataTable dt = new DataTable();

            StringBuilder query = new StringBuilder();
            query.AppendLine(" SELECT CONVERT(DATETIME, A.HDATE) HDATE, SUM(PERSON) PERSON");
            query.AppendLine("        , SUM(AMT) AMT, SUM(DC_AMT) DC_AMT	");
            query.AppendLine("        , SUM(SUB) SUB, SUM(TAX) TAX, SUM(TIP_AMT) TIP_AMT, SUM(SURCHARGE) SURCHARGE");
            query.AppendLine(" 	    , SUM(DEL_CHARGE) DEL_CHARGE, SUM(TAMT) TAMT, SUM(CASHAMT) CASHAMT");
            query.AppendLine(" 	    , SUM(CARDAMT) CARDAMT, SUM(CHECKAMT) CHECKAMT, SUM(GIFTAMT) GIFTAMT");
            query.AppendLine(" 	    , SUM(HOUSEACCOUNTAMT) HOUSEACCOUNTAMT, SUM(POINTAMT) POINTAMT, '' ETC");
            // SUB is AMT minus DC_AMT per check, rounded to the configured digits; for example, 50
            // - 5 = 45.
            query.AppendLine(" FROM  (SELECT HDATE, HNO, PERSON, AMT, ROUND(DC_AMT, @round) AS DC_AMT, ROUND(AMT-DC_AMT, @round) AS SUB,  ");
            query.AppendLine(" 	          ROUND(TAX1+TAX2+TAX3+DEL_CHARGE_TAX+SURCHARGE_TAX, @round) AS TAX,				");
            query.AppendLine("               TIP_AMT, ROUND(SURCHARGE, @round) AS SURCHARGE, DEL_CHARGE, ROUND(TAMT, @round) AS TAMT      ");
            query.AppendLine("          FROM SALE_H																	");
            query.AppendLine("         WHERE HDATE BETWEEN @datefrom AND @dateto) A,							");
            // The comma join with this WHERE clause acts as an inner join on HDATE and HNO, so
            // checks with no VIEW_SALE_ACSUM row are left out of the day's totals. ETC is an empty
            // placeholder column.
            query.AppendLine("       (SELECT * FROM VIEW_SALE_ACSUM) B								");
            query.AppendLine(" WHERE A.HDATE = B.HDATE									");
            query.AppendLine(" AND A.HNO = B.HNO									");
            query.AppendLine(" GROUP BY A.HDATE									");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = from;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = to;
            cmd.Parameters.AddWithValue(
                "@round", SqlDbType.Int
            ).Value = Convert.ToInt32(clsConfig.codevals("FM101", 3));
            cmd.CommandText = query.ToString();
            clsDBProcess.DBSelect(cmd, dt, true);

            return dt;
        }
        /// <summary>
        /// Builds and runs the same query, parameters and rounding as REP_SALESPERDAY, so both
        /// return identical tables for the same range. A change to one does not carry over to the
        /// other.
        /// </summary>
        public static DataTable REP_SalesReportfortheday(string from, string to)
        {
            DataTable dt = new DataTable();

            StringBuilder query = new StringBuilder();
            query.AppendLine(" SELECT CONVERT(DATETIME, A.HDATE) HDATE, SUM(PERSON) PERSON");
            query.AppendLine("        , SUM(AMT) AMT, SUM(DC_AMT) DC_AMT	");
            query.AppendLine("        , SUM(SUB) SUB, SUM(TAX) TAX, SUM(TIP_AMT) TIP_AMT, SUM(SURCHARGE) SURCHARGE");
            query.AppendLine(" 	    , SUM(DEL_CHARGE) DEL_CHARGE, SUM(TAMT) TAMT, SUM(CASHAMT) CASHAMT");
            query.AppendLine(" 	    , SUM(CARDAMT) CARDAMT, SUM(CHECKAMT) CHECKAMT, SUM(GIFTAMT) GIFTAMT");
            query.AppendLine(" 	    , SUM(HOUSEACCOUNTAMT) HOUSEACCOUNTAMT, SUM(POINTAMT) POINTAMT, '' ETC");
            query.AppendLine(" FROM  (SELECT HDATE, HNO, PERSON, AMT, ROUND(DC_AMT, @round) AS DC_AMT, ROUND(AMT-DC_AMT, @round) AS SUB,  ");
            query.AppendLine(" 	          ROUND(TAX1+TAX2+TAX3+DEL_CHARGE_TAX+SURCHARGE_TAX, @round) AS TAX,				");
            query.AppendLine("               TIP_AMT, ROUND(SURCHARGE, @round) AS SURCHARGE, DEL_CHARGE, ROUND(TAMT, @round) AS TAMT      ");
            query.AppendLine("          FROM SALE_H																	");
            query.AppendLine("         WHERE HDATE BETWEEN @datefrom AND @dateto) A,							");
            query.AppendLine("       (SELECT * FROM VIEW_SALE_ACSUM) B								");
            query.AppendLine(" WHERE A.HDATE = B.HDATE									");
            query.AppendLine(" AND A.HNO = B.HNO									");
            query.AppendLine(" GROUP BY A.HDATE									");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = from;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = to;
            cmd.Parameters.AddWithValue(
                "@round", SqlDbType.Int
            ).Value = Convert.ToInt32(clsConfig.codevals("FM101", 3));
            cmd.CommandText = query.ToString();
            clsDBProcess.DBSelect(cmd, dt, true);

            return dt;
        }
        /// <summary>
        /// Lists the payment rows of type PY101 (the code REP_SalesByEmployee labels CARD) in the
        /// range. They are ordered by card company, approval date, approval number and IDSTR.
        /// </summary>
        public static DataTable REP_SalesReportByCardType(string from, string to)
        {
            DataTable dt = new DataTable();

            string apptype = string.Empty;

            StringBuilder query = new StringBuilder();
            query.AppendLine("SELECT CONVERT(DATETIME, HDATE) AS HDATE, CARDCOMPANY_NAME ");
            query.AppendLine("        , APPNO, IDSTR ");
            query.AppendLine("		, TAPPAMT AS AMT");
            query.AppendLine("		 ,REG_DATE AS APPDATE");
            query.AppendLine("		, '' NOTE ");
            query.AppendLine("FROM VIEW_SALE_AC");
            query.AppendLine("WHERE PAY_TYPE = 'PY101' ");
            query.AppendLine(" AND HDATE BETWEEN @datefrom AND @dateto ");
            if (!string.IsNullOrEmpty(apptype))
            {
                query.AppendLine(string.Format(" AND APPTYPE IN ({0}) ", apptype));
            }
            query.AppendLine("ORDER BY CARDCOMPANY_NAME ASC, APPDATE ASC, APPNO, IDSTR ASC");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = from;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = to;
            cmd.CommandText = query.ToString();
            clsDBProcess.DBSelect(cmd, dt, true);

            return dt;
        }
        /// <summary>
        /// Returns two result sets: totals per server employee and payment type, then one TOTAL row
        /// per employee. Both join checks to their payment rows, so header-level amounts use the
        /// SNO &gt; 1 guard to count only once per check.
        /// </summary>
        public static DataSet REP_SalesByEmployee(string from, string to)
        {
            string datefrm = from;
            string dateto = to;

            DataSet ds = new DataSet();
            StringBuilder query = new StringBuilder();

            //Transaction per employee
            query.AppendLine("SELECT SH.SERVER_EMPCODE AS EMPCODE, EMP.EMPLOYEE_NAME AS EMPNAME ");
            // Payment codes PY100 to PY105 map to readable labels. Any other code yields an empty
            // label, but each such code still forms its own group because grouping uses the raw
            // PAY_TYPE.
            query.AppendLine(", (CASE WHEN SA.PAY_TYPE = 'PY100' THEN 'CASH' ");
            query.AppendLine("		WHEN SA.PAY_TYPE = 'PY101' THEN 'CARD' ");
            query.AppendLine("		WHEN SA.PAY_TYPE = 'PY102' THEN 'CHECK' ");
            query.AppendLine("		WHEN SA.PAY_TYPE = 'PY103' THEN 'GIFT CARD' ");
            query.AppendLine("		WHEN SA.PAY_TYPE = 'PY104' THEN 'HOUSE ACCOUNT' ");
            query.AppendLine("		WHEN SA.PAY_TYPE = 'PY105' THEN 'POINT' ELSE '' END) AS PAY_TYPE ");
            // COUNT(column) skips nulls, so CNT counts the joined rows whose SALETYPE is null.
            // Example: 5 rows, 2 of which have a SALETYPE, give 5 - 2 = 3.
            query.AppendLine(", COUNT(*) - COUNT(SH.SALETYPE) AS CNT ");
            query.AppendLine(", SUM(SA.TAPPAMT) AS AMT ");
            query.AppendLine(", ISNULL(SUM(SD.DC_AMT),0) DC_AMT ");
            query.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TIP_AMT END) TIP_AMT ");
            query.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SA.TIP_AMT END) TIP_ADJ ");
            query.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.SURCHARGE END) SURCHARGE ");
            query.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TAX1+SH.TAX2+SH.TAX3+SH.DEL_CHARGE_TAX+SH.SURCHARGE_TAX END) AS TAX ");
            query.AppendLine(", SUM(SA.TAPPAMT) AS TOTAL_AMOUNT ");
            query.AppendLine("FROM SALE_H SH ");
            query.AppendLine("JOIN VIEW_SALE_AC SA ON SH.HDATE = SA.HDATE AND SH.HNO = SA.HNO ");
            query.AppendLine("LEFT JOIN SALE_DC SD ON SH.HDATE = SD.HDATE AND SH.HNO = SD.HNO AND SA.SNO = SD.SNO ");
            // This is an inner join to VIEW_EMPLOYEE, so sales whose server code matches no
            // employee are left out of both result sets.
            query.AppendLine("JOIN VIEW_EMPLOYEE EMP ON  SH.SERVER_EMPCODE= EMP.EMPLOYEE_CODE ");
            query.AppendLine("WHERE SH.HDATE BETWEEN @datefrom AND @dateto ");
            query.AppendLine("GROUP BY SH.SERVER_EMPCODE, SA.PAY_TYPE, EMP.EMPLOYEE_NAME ");
            query.AppendLine("ORDER BY EMPNAME, PAY_TYPE ");
            query.AppendLine(" ");
            query.AppendLine("SELECT SH.SERVER_EMPCODE AS EMPCODE, EMP.EMPLOYEE_NAME AS EMPNAME ");
            query.AppendLine(", 'TOTAL' AS PAY_TYPE ");
            query.AppendLine(", COUNT(*) - COUNT(SH.SALETYPE) AS CNT ");
            // AMT here is the net figure: payments plus the check discount, minus tip, surcharge
            // and taxes, with each header value counted only on the first payment row. It matches
            // REP_SOURCETYPE's per-POS AMT.
            query.AppendLine(", SUM(SA.TAPPAMT + (CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.DC_AMT END) -(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TIP_AMT END) ");
            query.AppendLine("  - (CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.SURCHARGE END) ");
            query.AppendLine("  - (CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TAX1+SH.TAX2+SH.TAX3+SH.DEL_CHARGE_TAX+SH.SURCHARGE_TAX END)) AMT ");
            query.AppendLine(", ISNULL(SUM(SD.DC_AMT),0) DC_AMT ");
            query.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TIP_AMT END) TIP_AMT ");
            query.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SA.TIP_AMT END) TIP_ADJ ");
            query.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.SURCHARGE END) SURCHARGE ");
            query.AppendLine(", SUM(CASE WHEN SA.SNO > 1 THEN 0 ELSE SH.TAX1+SH.TAX2+SH.TAX3+SH.DEL_CHARGE_TAX+SH.SURCHARGE_TAX END) AS TAX ");
            query.AppendLine(", SUM(SA.TAPPAMT) AS TOTAL_AMOUNT ");
            query.AppendLine("FROM SALE_H SH ");
            query.AppendLine("JOIN VIEW_SALE_AC SA ON SH.HDATE = SA.HDATE AND SH.HNO = SA.HNO ");
            query.AppendLine("LEFT JOIN SALE_DC SD ON SH.HDATE = SD.HDATE AND SH.HNO = SD.HNO AND SA.SNO = SD.SNO ");
            query.AppendLine("JOIN VIEW_EMPLOYEE EMP ON  SH.SERVER_EMPCODE= EMP.EMPLOYEE_CODE ");
            query.AppendLine("WHERE SH.HDATE BETWEEN @datefrom AND @dateto ");
            query.AppendLine("GROUP BY SH.SERVER_EMPCODE, EMP.EMPLOYEE_NAME ");
            query.AppendLine("ORDER BY EMPNAME ");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = datefrm;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = dateto;
            cmd.CommandText = query.ToString();
            clsDBProcess.DBSelect(cmd, ds, false);

            return ds;
        }

        /// <summary>
        /// Lists the checks in the range that have a nonzero tip, with the employee name from
        /// dbo.F_GETEMPNAME, ordered by server code.
        /// </summary>
        public static DataTable REP_GratuityReport(string from, string to)
        {
            string datefrm = from;
            string dateto = to;
            StringBuilder query = new StringBuilder();
            query.AppendLine("SELECT SERVER_EMPCODE, dbo.F_GETEMPNAME(SERVER_EMPCODE) EMPNAME ");
            query.AppendLine("		, CHECK_LINK CHECKLINK ");
            query.AppendLine("		, TAMT ");
            query.AppendLine("		, TIP_AMT ");
            query.AppendLine("		, REG_DATE ");
            query.AppendLine("FROM SALE_H ");
            query.AppendLine("WHERE HDATE ");
            query.AppendLine("BETWEEN @datefrom ");
            query.AppendLine("AND @dateto ");
            query.AppendLine("   AND TIP_AMT <> '0' ");
            // @employee_code is bound to an empty string, so the first half of this OR is true and
            // no employee filter applies.
            query.AppendLine("   AND (@employee_code = '' OR SERVER_EMPCODE = @employee_code) ");
            query.AppendLine("ORDER BY SERVER_EMPCODE ");
            query.AppendLine(" ");
            query.AppendLine("SELECT SERVER_EMPCODE,dbo.F_GETEMPNAME(SERVER_EMPCODE) EMPNAME, SUM(TAMT) SUMTAMT, SUM(TIP_AMT) SUMTIP ");
            query.AppendLine("FROM (SELECT SERVER_EMPCODE, dbo.F_GETEMPNAME(SERVER_EMPCODE) EMPNAME ");
            query.AppendLine("		, CHECK_LINK CHECKLINK ");
            query.AppendLine("		, TAMT ");
            query.AppendLine("		, TIP_AMT ");
            query.AppendLine("		, REG_DATE ");
            query.AppendLine("FROM SALE_H ");
            query.AppendLine("WHERE HDATE ");
            query.AppendLine("BETWEEN @datefrom ");
            query.AppendLine("AND @dateto ");
            query.AppendLine("   AND TIP_AMT <> '0' ");
            query.AppendLine(") A ");
            query.AppendLine("GROUP BY SERVER_EMPCODE ");
            query.AppendLine("ORDER BY SERVER_EMPCODE ");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = datefrm;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = dateto;
            cmd.Parameters.AddWithValue(
                "@employee_code", SqlDbType.VarChar
            ).Value = "";
            cmd.CommandText = query.ToString();

            DataSet dt = new DataSet();
            // The batch is read into a DataSet because it yields more than one result set; the
            // method returns the first one, the per-check detail.
            clsDBProcess.DBSelect(cmd, dt, true);
            return dt.Tables[0];
        }

        /// <summary>
        /// Groups CASH rows in the range by date, registration time, POS, type, account, employee
        /// and remark, and drops groups whose amounts sum to zero.
        /// </summary>
        public static DataTable REP_CashInOut(string from, string to)
        {
            DataTable dt = new DataTable();
            StringBuilder query = new StringBuilder();
            query.AppendLine("SELECT CONVERT(DATETIME, HDATE) HDATE, A.REG_DATE REGDATE, B.NAME COUNTER,		");
            // CASH_TYPE codes '0', '1', '2' and '4' are shown as localized texts fetched with
            // clsConfig.getmsg and bound as parameters; any other code gives a null CTYPE.
            query.AppendLine("	(CASE WHEN CASH_TYPE = '0' THEN @type0										");
            query.AppendLine("			WHEN CASH_TYPE = '1' THEN @type1						         	");
            query.AppendLine("			WHEN CASH_TYPE = '2' THEN @type2							    	");
            query.AppendLine("			WHEN CASH_TYPE = '4' THEN @type3									");
            query.AppendLine("			ELSE NULL END) AS CTYPE,											");
            query.AppendLine("       C.NAME ACCOUNT_NAME, SUM(AMT) AMT,										");
            query.AppendLine("       EMPLOYEE_NAME AS EMP, A.REMA												");
            query.AppendLine("FROM CASH A																");
            query.AppendLine("LEFT JOIN POS B ON A.POS_ID = B.POS_ID											");
            query.AppendLine("LEFT JOIN ACCOUNT C ON A.ACCOUNT_CODE = C.ACCOUNT_CODE							");
            query.AppendLine("LEFT JOIN VIEW_EMPLOYEE D ON A.REG_EMPCODE = D.EMPLOYEE_CODE					");
            query.AppendLine("WHERE HDATE BETWEEN @datefrom AND @dateto                                       ");
            query.AppendLine("GROUP BY HDATE, A.REG_DATE, B.NAME, CASH_TYPE, C.NAME, EMPLOYEE_NAME, A.REMA	");
            query.AppendLine("HAVING SUM(AMT) <> 0															");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = from;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = to;
            cmd.Parameters.AddWithValue(
                "@type0", SqlDbType.VarChar
            ).Value = clsConfig.getmsg("5399");
            cmd.Parameters.AddWithValue(
                "@type1", SqlDbType.VarChar
            ).Value = clsConfig.getmsg("2095");
            cmd.Parameters.AddWithValue(
                "@type2", SqlDbType.VarChar
            ).Value = clsConfig.getmsg("2096");
            cmd.Parameters.AddWithValue(
                "@type3", SqlDbType.VarChar
            ).Value = clsConfig.getmsg("1983");
            cmd.CommandText = query.ToString();
            clsDBProcess.DBSelect(cmd, dt, false);

            return dt;
        }

        /// <summary>
        /// Lists checks with BUSI_TYPE 'R' (shown as Delivery in REP_DetailSales) in the range,
        /// with delivery charge and total rounded to the configured digits.
        /// </summary>
        public static DataTable REP_DeliveryReport(string from, string to)
        {
            string datefrm = from;
            string dateto = to;
            StringBuilder query = new StringBuilder();
            query.AppendLine("SELECT H.HDATE, (SUBSTRING(H.CHECK_LINK, 1, 8) + '-' + SUBSTRING(H.CHECK_LINK, 9, 5)) AS RECEIPT_NO, H.AMT ");
            query.AppendLine(" , ROUND(DEL.DEL_CHARGE, @round) AS DEL_CHARGE, ROUND(H.TAMT, @round) AS TAMT ");
            query.AppendLine(" , dbo.F_GETEMPNAME(EMPLOYEE_CODE) AS NAME ");
            query.AppendLine(" FROM SALE_H H ");
            // Both joins are left joins, so a delivery check with no SALE_DEL row still appears,
            // with a null DEL_CHARGE.
            query.AppendLine(" LEFT JOIN SALE_DEL DEL ON H.HDATE = DEL.HDATE AND H.HNO = DEL.HNO ");
            query.AppendLine(" LEFT JOIN EMPLOYEE E ON DEL.DEL_EMPCODE = E.EMPLOYEE_CODE ");
            query.AppendLine(" WHERE H.BUSI_TYPE = 'R' ");
            query.AppendLine(" AND H.HDATE BETWEEN @datefrom AND @dateto ");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = datefrm;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = dateto;
            cmd.Parameters.AddWithValue(
                "@employee_code", SqlDbType.VarChar
            ).Value = "";
            cmd.Parameters.AddWithValue(
                "@round", SqlDbType.Int
            ).Value = Convert.ToInt32(clsConfig.codevals("FM101", 3));
            cmd.CommandText = query.ToString();

            DataTable dt = new DataTable();
            clsDBProcess.DBSelect(cmd, dt, true);
            return dt;
        }

        /// <summary>
        /// Merges two sources with UNION ALL. The first is items cancelled from open orders, with
        /// GUBUN '0'. The second is negative-quantity lines on closed checks, whose GUBUN is '2'
        /// for SALETYPE 'V', '3' for 'R' and '1' otherwise.
        /// </summary>
        public static DataTable REP_CancelledOrderHistory(string from, string to)
        {
            StringBuilder query = new StringBuilder();
            query.AppendLine("SELECT OC.CANCEL_DATE ");
            query.AppendLine(", OC.SALEDATE + '-' + OC.CHECK_NO AS CHECK_NUMBER ");
            query.AppendLine(", dbo.F_GETTABLENAME(OC.TAB_CODE) AS TABLENAME, I.NAME1, OC.QTY ");
            query.AppendLine(", OC.PRICE, OC.QTY * OC.PRICE AS SPRICE, '0' AS GUBUN  ");
            query.AppendLine(", dbo.F_GETEMPNAME(OC.CANCEL_EMP) AS EMPNAME, R.NOTE ");
            query.AppendLine("FROM ORDER_CANCEL OC  ");
            query.AppendLine("INNER JOIN ITEM I ");
            query.AppendLine("ON OC.ITEM_CODE = I.ITEM_CODE ");
            // The inner join requires a REASON_H row whose HDATE_LINK equals table code + sale
            // date + check number, so cancellations without a recorded reason are not listed.
            query.AppendLine("INNER JOIN REASON_H R ON OC.TAB_CODE+OC.SALEDATE+OC.CHECK_NO = R.HDATE_LINK ");
            // CONVERT style 112 renders CANCEL_DATE as yyyyMMdd text so it can be compared with
            // the eight-digit bounds.
            query.AppendLine("WHERE CONVERT(char(8), OC.CANCEL_DATE, 112) BETWEEN @datefrom ");
            query.AppendLine("AND @dateto ");
            query.AppendLine("UNION ALL ");
            query.AppendLine("SELECT SD.REG_DATE");
            query.AppendLine(", SUBSTRING(CHECK_LINK, 1, 8) + '-' + SUBSTRING(CHECK_LINK, 9, 5) AS CHECK_NUMBER");
            // Quantity and amount are negated, so a line of -2 at price 5 shows QTY 2 and SPRICE
            // 10, matching the positive figures of the cancellation half.
            query.AppendLine(", dbo.F_GETTABLENAME(SH.TAB_CODE) AS TABLENAME, I.NAME1, SD.QTY * (-1) AS QTY ");
            query.AppendLine(", SD.PRICE, SD.QTY * SD.PRICE * (-1) AS SPRICE ");
            query.AppendLine(", CASE WHEN SH.SALETYPE = 'V' THEN '2' WHEN SH.SALETYPE = 'R' THEN '3' ELSE '1' END AS GUBUN ");
            query.AppendLine(", dbo.F_GETEMPNAME(SD.REG_EMPCODE) AS EMPNAME, RH.NOTE ");
            query.AppendLine("FROM SALE_H SH  ");
            query.AppendLine("INNER JOIN SALE_D SD  ");
            query.AppendLine("ON SH.HDATE = SD.HDATE AND SH.HNO = SD.HNO ");
            query.AppendLine("LEFT JOIN ITEM I ");
            query.AppendLine("ON SD.ITEM_CODE = I.ITEM_CODE ");
            // Here the reason is keyed by HDATE + HNO and left-joined, so lines without a reason
            // keep a null NOTE.
            query.AppendLine("LEFT JOIN REASON_H RH ON SH.HDATE+SH.HNO = RH.HDATE_LINK ");
            query.AppendLine("WHERE SH.HDATE BETWEEN @datefrom");
            query.AppendLine("AND @dateto");
            query.AppendLine("AND SD.QTY < 0 ");
            // Only negative lines qualify, and only on checks with a positive PERSON count or with
            // SALETYPE 'V' or 'R'.
            query.AppendLine("AND (SH.PERSON > 0 OR SH.SALETYPE = 'V' OR SH.SALETYPE = 'R') ");
            query.AppendLine("ORDER BY OC.CANCEL_DATE ");

            SqlCommand cmd = new SqlCommand();
            cmd.Parameters.AddWithValue(
                "@datefrom", SqlDbType.VarChar
            ).Value = from;
            cmd.Parameters.AddWithValue(
                "@dateto", SqlDbType.VarChar
            ).Value = to;
            cmd.CommandText = query.ToString();

            DataTable dt = new DataTable();
            clsDBProcess.DBSelect(cmd, dt, false);
            return dt;
        }
        /// <summary>
        /// Builds a table of discount rows for the range with fixed display columns, plus a
        /// userdata column holding the source SALE_DC row itself, so callers can reach every raw
        /// column.
        /// </summary>
        public static DataTable REP_DiscountReport(string frm, string toData)
        {
            DataTable dt = new DataTable();
            dt.Columns.AddRange(new DataColumn[]
            {
                new DataColumn("Date"),
                new DataColumn("Check Number"),
                new DataColumn("POS"),
                new DataColumn("Employee"),
                new DataColumn("Discount Type"),
                new DataColumn("Price"),
                new DataColumn("userdata", typeof(DataRow)),
            });
            DataTable dt1 = new DataTable();
            StringBuilder query = new StringBuilder();
            query.AppendLine(@"SELECT DC.* FROM SALE_DC DC");
            query.AppendLine(@"INNER JOIN SALE_D D ON D.HDATE=DC.HDATE AND D.HNO=DC.HNO AND D.SNO=DC.SNO");
            // Both bounds go through ReportDateTime and are reduced to yyyyMMdd for the HDATE
            // comparison.
            query.AppendLine($@"WHERE DC.HDATE between '{ReportDateTime(frm).ToString("yyyyMMdd")}' and '{ReportDateTime(toData).ToString("yyyyMMdd")}' ");
            // When both inputs are longer than 10 characters, they are taken to carry a time, and
            // the range is also limited by SALE_D.REG_DATE to the minute. A plain 10-character
            // yyyy-MM-dd date gets only the day filter.
            if (frm.Length > 10 && toData.Length > 10) {
                query.AppendLine(@"AND D.REG_DATE BETWEEN CONVERT(DATETIME,'" + ReportDateTime(frm).ToString("yyyy-MM-dd HH:mm") + "') AND CONVERT(DATETIME,'" + ReportDateTime(toData).ToString("yyyy-MM-dd HH:mm") + "')");
            }
            
            // This DBSelect overload takes the SQL text directly rather than a command, so the
            // dates travel inside the text.
            clsDBProcess.DBSelect(query.ToString(), dt1, true, true);
            // For each discount row, three single-value lookups run against SALE_H, POS and
            // EMPLOYEE using the row's HDATE and HNO, so the report issues three extra queries per
            // row.
            foreach (DataRow dr in dt1.Rows)
            {
                SqlCommand checkCmd = new SqlCommand();
                checkCmd.CommandText = "select CHECK_LINK from SALE_H where HDATE=@hdate and HNO=@hno";
                checkCmd.Parameters.AddWithValue("@hdate", dr["HDATE"].ToString());
                checkCmd.Parameters.AddWithValue("@hno", dr["HNO"].ToString());
                string check = clsDBProcess.DBSelect(checkCmd);

                SqlCommand posCmd = new SqlCommand();
                posCmd.CommandText = "select P.NAME from POS P inner join SALE_H H on H.POS_ID=P.POS_ID where H.HDATE=@hdate and H.HNO=@hno";
                posCmd.Parameters.AddWithValue("@hdate", dr["HDATE"].ToString());
                posCmd.Parameters.AddWithValue("@hno", dr["HNO"].ToString());
                string pos = clsDBProcess.DBSelect(posCmd);

                SqlCommand empCmd = new SqlCommand();
                // The employee is the one registered on the sale header (REG_EMPCODE of SALE_H),
                // not on the discount line.
                empCmd.CommandText = @"select E.LASTNAME from EMPLOYEE E
                        inner join SALE_DC D on  D.HDATE = @hdate AND D.HNO = @hno
                        inner join SALE_H H on H.HDATE = D.HDATE
                            AND H.HNO = D.HNO
                        WHERE H.REG_EMPCODE = E.EMPLOYEE_CODE";
                empCmd.Parameters.AddWithValue("@hdate", dr["HDATE"].ToString());
                empCmd.Parameters.AddWithValue("@hno", dr["HNO"].ToString());
                string emp = clsDBProcess.DBSelect(empCmd);
                string type = string.Empty;
                string price = string.Empty;
               
                // A row whose employee lookup returns null is left out of the report.
                if (emp != null)
                {
                    if (dr["BAS_DC"].ToString() == "DC999")//Amount Discount
                    {
                        // DC999 rows with SALE_DID "0" are skipped by continue; DC999 rows tied to
                        // a line are labelled Manual Item Discount.
                        if (dr["SALE_DID"].ToString() != "0")
                        {
                            type = "Manual Item Discount";
                            price = dr["DC_AMT"].ToString();
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (dr["BAS_DC"].ToString() == "DC000")
                    {
                        type = "Manual Discount";
                        price = dr["DC_AMT"].ToString();
                    }
                    else
                    {
                        // For any other discount code, SALE_DID "0" gives Amount Discount and any
                        // other value gives Item Discount.
                        if (dr["SALE_DID"].ToString() == "0")
                        {
                            type = "Amount Discount";
                        }
                        else
                        {
                            type = "Item Discount";
                        }
                        price = dr["DC_AMT"].ToString();
                    }
                    double amt = 0;
                    // A DC_AMT that parses as a double is reformatted with the current precision;
                    // text that does not parse is passed through unchanged.
                    if (double.TryParse(price, out amt))
                    {
                        price = POPsAPI.Helper.Util.GetNumberByCurrentPrecision(amt);
                    }
                    // HDATE is written as stored, not converted to a date, and the original row
                    // goes into userdata.
                    dt.Rows.Add(dr["HDATE"].ToString(), check, pos, emp, type, price, dr);
                }
            }
            return dt;
        }

        /// <summary>
        /// TotalCashCollections
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hno"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static DataTable TotalCashCollectionsRep(string hdate_from, string hno, int pos_id, string cashbox)
        {
            // MakeCashierOutReportData reads TotalCash from the first row of this result and adds
            // it to the cash-in-register total.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.TotalCashCollections @hdate, @hno, @posid, @cashbox ";

            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);

            return dataTable;
        }

        /// <summary>
        /// House Account Details
        /// </summary>
        /// <param name="hdate_from"></param>
        /// <param name="hno"></param>
        /// <param name="pos_id"></param>
        /// <param name="cashbox"></param>
        /// <returns></returns>
        public static DataTable HouseAccountDetails(string hdate_from, string hno, int pos_id, string cashbox)
        {
            // Rows carry PayCode, PayCount and Total. MakeCashierOutReportData picks out the
            // PY100, PY101 and PY102 rows for the house-account cash, card and check lines.
            DataTable dataTable = new DataTable();
            SqlCommand cmd = new SqlCommand();
            cmd.CommandText = @"exec dbo.HouseAccountDetails @hdate, @hno, @posid, @cashbox ";

            cmd.Parameters.AddWithValue("@hdate", hdate_from);
            cmd.Parameters.AddWithValue("@hno", hno);
            cmd.Parameters.AddWithValue("@posid", pos_id);
            cmd.Parameters.AddWithValue("@cashbox", cashbox);
            clsDBProcess.DBSelect(cmd, dataTable, true);
            return dataTable;
        }

        /// <summary>
        /// cash payouts
        /// </summary>
        /// <param name="hdatehno"></param>
        /// <param name="cashbox"></param>
        /// <param name="posid"></param>
        /// <returns></returns>
        public static string[][] REP_CASHIEROUT_DETIALS(string hdatehno, string cashbox, int posid)
        {
            // Flattens the computed report into two-element arrays of label key and formatted
            // value, in a fixed order grouped by the prefixes A to F plus the house-account lines.
            // Counts go through the same precision helper as amounts.
            var data = MakeCashierOutReportData(hdatehno, cashbox, posid);

            List<string[]> rernobj = new List<string[]>();
            rernobj.Add(new string[] { "lbABeginningBalance", Util.GetNumberByCurrentPrecision(data.cashinamt) });
            rernobj.Add(new string[] { "lbACashTotal", Util.GetNumberByCurrentPrecision(data.CashTotal) });
            rernobj.Add(new string[] { "lbACashPaymentIn", Util.GetNumberByCurrentPrecision(data.CashPayIn) });
            rernobj.Add(new string[] { "lbACashPaymentOut", Util.GetNumberByCurrentPrecision(data.CashPayOut) });
            rernobj.Add(new string[] { "lbATotalCashinRegister", Util.GetNumberByCurrentPrecision(data.CashRegister) });
            rernobj.Add(new string[] { "lbACashierOut", Util.GetNumberByCurrentPrecision(data.CashOutAmt) });
            rernobj.Add(new string[] { "lbACashOverShort", Util.GetNumberByCurrentPrecision(data.CashDifAmt) });
            rernobj.Add(new string[] { "lblDelCashOver", Util.GetNumberByCurrentPrecision(data.CashDelShort) });

            rernobj.Add(new string[] { "lbBSalesTotal", Util.GetNumberByCurrentPrecision(data.SalesTotal) });
            rernobj.Add(new string[] { "lbBItemSaleTotalAmount", Util.GetNumberByCurrentPrecision(data.itemTotal) });
            rernobj.Add(new string[] { "lbBItemDiscount", Util.GetNumberByCurrentPrecision(data.itemDC) });
            rernobj.Add(new string[] { "lbBTax1", Util.GetNumberByCurrentPrecision(data.tax1) });
            rernobj.Add(new string[] { "lbBTax2", Util.GetNumberByCurrentPrecision(data.tax2) });
            rernobj.Add(new string[] { "lbBTax3", Util.GetNumberByCurrentPrecision(data.tax3) });
            rernobj.Add(new string[] { "lbBDiscount", Util.GetNumberByCurrentPrecision(data.discount) });
            rernobj.Add(new string[] { "lbBSurcharge", Util.GetNumberByCurrentPrecision(data.surcharge) });
            rernobj.Add(new string[] { "lbBDeliveryCharge", Util.GetNumberByCurrentPrecision(data.delcharge) });
            rernobj.Add(new string[] { "lbBGratuity", Util.GetNumberByCurrentPrecision(data.tip) });
            rernobj.Add(new string[] { "lbBTipAdjustment", Util.GetNumberByCurrentPrecision(data.tip_adj) });

            rernobj.Add(new string[] { "lbCTenderedfromSales", Util.GetNumberByCurrentPrecision(data.saletotal) });
            rernobj.Add(new string[] { "lbCabcTotal", Util.GetNumberByCurrentPrecision(data.abctotal) });
            rernobj.Add(new string[] { "lbCaCash", Util.GetNumberByCurrentPrecision(data.salecash) });
            rernobj.Add(new string[] { "lbCbCard", Util.GetNumberByCurrentPrecision(data.salecard) });
            rernobj.Add(new string[] { "lbCcCheck", Util.GetNumberByCurrentPrecision(data.salecheck) });
            rernobj.Add(new string[] { "lbCdGiftCard", Util.GetNumberByCurrentPrecision(data.salegift) });
            rernobj.Add(new string[] { "lbCeHouseAccount", Util.GetNumberByCurrentPrecision(data.salehouse) });

            rernobj.Add(new string[] { "lbCaCashCount", Util.GetNumberByCurrentPrecision(data.salecashcnt) });
            rernobj.Add(new string[] { "lbCbCardCount", Util.GetNumberByCurrentPrecision(data.salecardcnt) });
            rernobj.Add(new string[] { "lbCcCheckCount", Util.GetNumberByCurrentPrecision(data.salecheckcnt) });
            rernobj.Add(new string[] { "lbCdGiftCardCount", Util.GetNumberByCurrentPrecision(data.salegiftcnt) });
            rernobj.Add(new string[] { "lbCeHouseAccountCount", Util.GetNumberByCurrentPrecision(data.salehousecnt) });
            rernobj.Add(new string[] { "lbCfPointCount", Util.GetNumberByCurrentPrecision(data.salepointcnt) });

            rernobj.Add(new string[] { "lbDPartialPaid", Util.GetNumberByCurrentPrecision(data.pre_saletotal) });
            rernobj.Add(new string[] { "lbDaCash", Util.GetNumberByCurrentPrecision(data.pre_salecash) });
            rernobj.Add(new string[] { "lbDbCard", Util.GetNumberByCurrentPrecision(data.pre_salecard) });
            rernobj.Add(new string[] { "lbDcCheck", Util.GetNumberByCurrentPrecision(data.pre_salecheck) });
            rernobj.Add(new string[] { "lbDdGiftCard", Util.GetNumberByCurrentPrecision(data.pre_salegift) });
            rernobj.Add(new string[] { "lbDeHouseAccount", Util.GetNumberByCurrentPrecision(data.pre_salehouse) });
            rernobj.Add(new string[] { "lbDfPoint", Util.GetNumberByCurrentPrecision(data.pre_salepoint) });

            rernobj.Add(new string[] { "lbDaCashCount", Util.GetNumberByCurrentPrecision(data.pre_salecashcnt) });
            rernobj.Add(new string[] { "lbDbCardCount", Util.GetNumberByCurrentPrecision(data.pre_salecardcnt) });
            rernobj.Add(new string[] { "lbDcCheckCount", Util.GetNumberByCurrentPrecision(data.pre_salecheckcnt) });
            rernobj.Add(new string[] { "lbDdGiftCardCount", Util.GetNumberByCurrentPrecision(data.pre_salegiftcnt) });
            rernobj.Add(new string[] { "lbDeHouseAccountCount", Util.GetNumberByCurrentPrecision(data.pre_salehousecnt) });
            rernobj.Add(new string[] { "lbDfPointCount", Util.GetNumberByCurrentPrecision(data.pre_salepointcnt) });

            rernobj.Add(new string[] { "lbEPaidTotal", Util.GetNumberByCurrentPrecision(data.tpaidtotal) });
            rernobj.Add(new string[] { "lbERefundTotal", Util.GetNumberByCurrentPrecision(data.trefundtotal) });
            rernobj.Add(new string[] { "lbEVoidTotal", Util.GetNumberByCurrentPrecision(data.tvoidtotal) });
            rernobj.Add(new string[] { "lbEHouseAccountTotal", Util.GetNumberByCurrentPrecision(data.thousetotal) });

            rernobj.Add(new string[] { "lbFGiftCardActivation", Util.GetNumberByCurrentPrecision(data.giftAct) });
            rernobj.Add(new string[] { "lbFGiftCardRecharge", Util.GetNumberByCurrentPrecision(data.giftAdd) });
            // Gift card sales reuse salegift and salegiftcnt, the same values behind lbCdGiftCard
            // and lbCdGiftCardCount.
            rernobj.Add(new string[] { "lbFGiftCardSales", Util.GetNumberByCurrentPrecision(data.salegift) });

            rernobj.Add(new string[] { "lbFGiftCardActivationCount", Util.GetNumberByCurrentPrecision(data.giftActcnt) });
            rernobj.Add(new string[] { "lbFGiftCardRechargeCount", Util.GetNumberByCurrentPrecision(data.giftAddcnt) });
            rernobj.Add(new string[] { "lbFGiftCardSalesCount", Util.GetNumberByCurrentPrecision(data.salegiftcnt) });

            rernobj.Add(new string[] { "lblHouseCashCount", Util.GetNumberByCurrentPrecision(data.housecashcnt) });
            rernobj.Add(new string[] { "lblHouseCashAmount", Util.GetNumberByCurrentPrecision(data.housecash) });
            rernobj.Add(new string[] { "lblHouseCardCount", Util.GetNumberByCurrentPrecision(data.housecardcnt) });
            rernobj.Add(new string[] { "lblHouseCardAmount", Util.GetNumberByCurrentPrecision(data.housecard) });
            rernobj.Add(new string[] { "lblHouseCheckCount", Util.GetNumberByCurrentPrecision(data.housecheckcnt) });
            rernobj.Add(new string[] { "lblHouseCheckAmount", Util.GetNumberByCurrentPrecision(data.housecheck) });
            return rernobj.ToArray();
        }
        /// <summary>
        /// Gathers every cashier-out figure for one date, hno, POS and cashbox. Each helper's table
        /// is appended to ds, and later lookups address tables by position, so the Add order fixes
        /// indexes 0 to 10; inserting or removing a call shifts every later index. The derived
        /// totals are computed only after all inputs are loaded.
        /// </summary>
        public static CashierOutReport_N MakeCashierOutReportData(string hdatehno, string cashbox, int pos_id)
        {
            DataSet ds = new DataSet();
            CashierOutReport_N rernobj = new CashierOutReport_N();

            // Splits hdatehno into its first 8 characters (the date) and the rest (hno); for
            // example, a 12-character value gives an 8-character date and a 4-character hno. Input
            // shorter than 8 characters makes Substring throw.
            string hdate = hdatehno.Substring(0, 8);
            string hno = hdatehno.Substring(8);
            ds.Tables.Add(REP_SALES_AMOUNT_TYPE_DETAIL(hdate, hno, pos_id, cashbox));
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Each row overwrites the same fields, so when the procedure returns several rows
                // only the last row's values remain.
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    //Payment Method
                    rernobj.salecash = clsUtil.str2float(dr["CASHAMT"].ToString());
                    rernobj.salecashcnt = clsUtil.str2float(dr["CASHCNT"].ToString());
                    rernobj.salecard = clsUtil.str2float(dr["CARDAMT"].ToString());
                    rernobj.salecardcnt = clsUtil.str2float(dr["CARDCNT"].ToString());
                    rernobj.salecheck = clsUtil.str2float(dr["CHECKAMT"].ToString());
                    rernobj.salecheckcnt = clsUtil.str2float(dr["CHECKCNT"].ToString());
                    // abctotal is cash + card + check only; gift, house and point amounts are kept
                    // separately. Example: 100 + 60 + 15 = 175.
                    rernobj.abctotal = rernobj.salecash + rernobj.salecard + rernobj.salecheck;
                    rernobj.salegift = clsUtil.str2float(dr["GIFTAMT"].ToString());
                    rernobj.salegiftcnt = clsUtil.str2float(dr["GIFTCNT"].ToString());
                    rernobj.salehouse = clsUtil.str2float(dr["HOUSEACCOUNTAMT"].ToString());
                    rernobj.salehousecnt = clsUtil.str2float(dr["HOUSEACCOUNTCNT"].ToString());
                    rernobj.salepoint = clsUtil.str2float(dr["POINTAMT"].ToString());
                    rernobj.salepointcnt = clsUtil.str2float(dr["POINTCNT"].ToString());
                    //Pre-Payment Method
                    rernobj.pre_salecash = clsUtil.str2float(dr["PRE_CASHAMT"].ToString());
                    rernobj.pre_salecashcnt = clsUtil.str2float(dr["PRE_CASHCNT"].ToString());
                    rernobj.pre_salecard = clsUtil.str2float(dr["PRE_CARDAMT"].ToString());
                    rernobj.pre_salecardcnt = clsUtil.str2float(dr["PRE_CARDCNT"].ToString());
                    rernobj.pre_salecheck = clsUtil.str2float(dr["PRE_CHECKAMT"].ToString());
                    rernobj.pre_salecheckcnt = clsUtil.str2float(dr["PRE_CHECKCNT"].ToString());
                    rernobj.pre_abctotal = rernobj.pre_salecash + rernobj.pre_salecard + rernobj.pre_salecheck;
                    rernobj.pre_salegift = clsUtil.str2float(dr["PRE_GIFTAMT"].ToString());
                    rernobj.pre_salegiftcnt = clsUtil.str2float(dr["PRE_GIFTCNT"].ToString());
                    rernobj.pre_salehouse = clsUtil.str2float(dr["PRE_HOUSEACCOUNTAMT"].ToString());
                    rernobj.pre_salehousecnt = clsUtil.str2float(dr["PRE_HOUSEACCOUNTCNT"].ToString());
                    rernobj.pre_salepoint = clsUtil.str2float(dr["PRE_POINTAMT"].ToString());
                    rernobj.pre_salepointcnt = clsUtil.str2float(dr["PRE_POINTCNT"].ToString());

                    //charity
                    rernobj.CharityAmt = clsUtil.str2float(dr["CharityAmt"].ToString());
                    rernobj.Pre_CharityAmt = clsUtil.str2float(dr["PreCharityAmt"].ToString());
                }
            }

            // The category table becomes index 1 and supplies item totals, taxes, discounts,
            // charges and tips for the same keys.
            ds.Tables.Add(REP_SALESTOTAL_CATEGORY(hdate, hno, pos_id, cashbox));
            if (ds.Tables[1].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    rernobj.itemTotal = clsUtil.str2float(dr["TOTAMT"].ToString());
                    rernobj.tax1 = clsUtil.str2float(dr["TAX1"].ToString());
                    rernobj.tax2 = clsUtil.str2float(dr["TAX2"].ToString());
                    rernobj.tax3 = clsUtil.str2float(dr["TAX3"].ToString());
                    rernobj.discount = clsUtil.str2float(dr["DC_AMT"].ToString());
                    rernobj.itemDC = clsUtil.str2float(dr["SALEDC_AMT"].ToString());
                    rernobj.surcharge = clsUtil.str2float(dr["SURCHARGE"].ToString());
                    rernobj.delcharge = clsUtil.str2float(dr["DEL_CHARGE"].ToString());
                    rernobj.tip = clsUtil.str2float(dr["TIP_AMT"].ToString());
                    rernobj.tip_adj = clsUtil.str2float(dr["TIP_ADJ"].ToString());
                }
            }

            ds.Tables.Add(REP_SUMMARY_OTHER_ACTIVITY(hdate, hno, pos_id, cashbox));
            if (ds.Tables[2].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[2].Rows)
                {
                    // Labels other than these four leave the fields at their defaults.
                    switch (dr["PAY_TYPE"].ToString())
                    {
                        case "PAY-IN-N-OUT":
                            rernobj.tpaidtotal = clsUtil.str2float(dr["TAMT"].ToString());
                            break;
                        case "Refund":
                            rernobj.trefundtotal = clsUtil.str2float(dr["TAMT"].ToString());
                            break;
                        case "Void":
                            rernobj.tvoidtotal = clsUtil.str2float(dr["TAMT"].ToString());
                            break;
                        case "House Account":
                            rernobj.thousetotal = clsUtil.str2float(dr["TAMT"].ToString());
                            break;

                    }
                }
            }

            ds.Tables.Add(SPC_PARTIALPAY(hdate, hno, pos_id, cashbox));
            if (ds.Tables[3].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    rernobj.pending = clsUtil.str2float(dr["PENDINGAMT"].ToString());
                    rernobj.pendingcnt = clsUtil.str2float(dr["PENDINGCNT"].ToString());
                }
            }

            // These two tables fill positions 4 and 5, so the cash-payment table lands at index 6
            // as the lookups below expect.
            ds.Tables.Add(REP_ESTIMATED_BALANCE_DETAIL(hdate, hno, pos_id, cashbox));

            ds.Tables.Add(REP_CASHOUTITEMLIST(hdate, hno, pos_id, cashbox));

            // The scalar helpers return decimals, which are converted to double to match the
            // report object's fields.
            rernobj.cashinamt = Convert.ToDouble(F_BEGINNING_BALANCE(hdate, hno, cashbox));
            rernobj.CashTotal = Convert.ToDouble(F_CASH_TOTAL(hdate, hno, pos_id, cashbox));
            ds.Tables.Add(SPC_CASH_PAYMENT(hdate, hno, pos_id, cashbox));
            if (ds.Tables[6].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[6].Rows)
                {
                    if (dr["cash_type"].ToString() == "1")
                    {
                        rernobj.CashPayIn = clsUtil.str2float(dr["TAMT"].ToString());
                    }
                    else
                    {
                        rernobj.CashPayOut = clsUtil.str2float(dr["TAMT"].ToString());
                    }
                }
            }

            ds.Tables.Add(SPC_CASHIER_INOUT_AMOUNT(hdate, hno, pos_id, cashbox));
            if (ds.Tables[7].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[7].Rows)
                {
                    rernobj.CashInAmt = clsUtil.str2float(dr["CASHERINAMT"].ToString());
                    rernobj.CashOutAmt = clsUtil.str2float(dr["CASHEROUTAMT"].ToString());
                }
            }
            //Gift Card
            ds.Tables.Add(SPC_GIFTCARD(hdate, hno, pos_id, cashbox));
            if (ds.Tables[8].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[8].Rows)
                {
                    rernobj.giftActcnt = clsUtil.str2float(dr["ACT_CNT"].ToString());
                    rernobj.giftAct = clsUtil.str2float(dr["ACT_AMT"].ToString());
                    rernobj.giftAddcnt = clsUtil.str2float(dr["RECH_CNT"].ToString());
                    rernobj.giftAdd = clsUtil.str2float(dr["RECH_AMT"].ToString());
                }
            }
            // total cash collections
            ds.Tables.Add(TotalCashCollectionsRep(hdate, hno, pos_id, cashbox));
            if (ds.Tables[9].Rows.Count > 0)
            {
                // Only the first row's TotalCash is used.
                rernobj.CashCollections = clsUtil.str2float(ds.Tables[9].Rows[0]["TotalCash"].ToString());
            }
            // house account
            ds.Tables.Add(HouseAccountDetails(hdate, hno, pos_id, cashbox));
            if (ds.Tables[10].Rows.Count > 0)
            {
                // Each figure selects the single row with the given PayCode. SingleOrDefault
                // throws if two rows share a code and yields null when there is none.
                rernobj.housecashcnt = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY100").Select(m => m["PayCount"].ToString()).SingleOrDefault());
                rernobj.housecash = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY100").Select(m => m["Total"].ToString()).SingleOrDefault());
                rernobj.housecardcnt = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY101").Select(m => m["PayCount"].ToString()).SingleOrDefault());
                rernobj.housecard = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY101").Select(m => m["Total"].ToString()).SingleOrDefault());
                rernobj.housecheckcnt = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY102").Select(m => m["PayCount"].ToString()).SingleOrDefault());
                rernobj.housecheck = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY102").Select(m => m["Total"].ToString()).SingleOrDefault());
            }

            // SalesTotal = items + three taxes - discount + surcharge + delivery charge; item
            // discount and tips are not included. Example: 100 + 8 - 10 + 5 + 3 = 106.
            rernobj.SalesTotal = rernobj.itemTotal + rernobj.tax1 + rernobj.tax2 + rernobj.tax3 - rernobj.discount + rernobj.surcharge + rernobj.delcharge;
            rernobj.CashierIn = F_CASHIERBANK_CASHIERIN(hdate, hno, cashbox);
            rernobj.CashierOut = F_CASHIERBANK_CASHIEROUT(hdate, hno, cashbox);
            // saletotal adds all six tendered types, while etotal repeats the cash + card + check
            // sum already held in abctotal.
            rernobj.saletotal = rernobj.salecash + rernobj.salecard + rernobj.salecheck + rernobj.salegift + rernobj.salepoint + rernobj.salehouse;
            rernobj.pre_saletotal = rernobj.pre_salecash + rernobj.pre_salecard + rernobj.pre_salecheck + rernobj.pre_salegift + rernobj.pre_salepoint + rernobj.pre_salehouse;
            rernobj.etotal = rernobj.salecash + rernobj.salecard + rernobj.salecheck;
            // Expected cash in the register = beginning balance + cash total + pay-ins - pay-outs
            // + charity + cash collections. Example: 100 + 250 + 20 - 30 + 5 + 10 = 355.
            rernobj.CashRegister = rernobj.cashinamt + rernobj.CashTotal + rernobj.CashPayIn - rernobj.CashPayOut + rernobj.CharityAmt + rernobj.CashCollections;

            SqlCommand shortCmd = new SqlCommand();
            shortCmd.Parameters.AddWithValue("@hdate", hdate);
            shortCmd.Parameters.AddWithValue("@hno", hno);
            // With no cashbox, the delivery short amount is summed across all cashboxes for the
            // date and hno. Otherwise only that cashbox's rows count, and @cashbox is bound only
            // in that branch.
            if (String.IsNullOrEmpty(cashbox))
            {
                shortCmd.CommandText = "select isnull(sum(AMOUNT), 0) FROM DEL_SHORT_H where HDATE=@hdate AND HNO=@hno ";
            }
            else
            {
                shortCmd.CommandText = "select isnull(sum(AMOUNT), 0) FROM DEL_SHORT_H where HDATE=@hdate AND HNO=@hno and CASHBOX=@cashbox ";
                shortCmd.Parameters.AddWithValue("@cashbox", cashbox);
            }
            // isnull(sum, 0) guarantees a numeric string even when no rows match, so double.Parse
            // does not fail on an empty result.
            rernobj.CashDelShort = double.Parse(clsDBProcess.DBSelect(shortCmd));

            // Over/short = counted cashier-out amount - expected register + delivery short.
            // Example: 360 - 355 + 0 = 5 over; a counted 350 gives -5.
            rernobj.CashDifAmt = rernobj.CashOutAmt - rernobj.CashRegister + rernobj.CashDelShort;
            return rernobj;
        }
        /// <summary>
        /// Parses a report bound, first with DateTime.TryParse under the current culture, then as a
        /// compact yyyyMMdd string if it is exactly 8 characters long.
        /// </summary>
        public static DateTime ReportDateTime(string str)
        {
            DateTime date = DateTime.Now;
            // TryParse sets date to DateTime.MinValue when it fails, so the initial DateTime.Now
            // does not survive. An unparseable string of any other length returns
            // DateTime.MinValue.
            if (DateTime.TryParse(str, out date))
                return date;

            // Eight characters are split 4-2-2 into year, month and day. Non-digits make int.Parse
            // throw, and an invalid month or day makes the DateTime constructor throw. A null str
            // fails TryParse and then throws on Length.
            if (str.Length == 8)
            {
                return new DateTime(
                               int.Parse(str.Substring(0, 4)),
                               int.Parse(str.Substring(4, 2)),
                               int.Parse(str.Substring(6, 2)));
            }
            return date;
        }
    }
}
