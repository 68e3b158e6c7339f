/*
 * Records the opening and closing of a cash drawer in the database. It prints the matching slips
 * and reports, and at closing it can ask the configured card processor to settle its batch.
 * CashierIn inserts the rows that open a drawer and returns their HDATE/HNO key. CashierOut reads
 * that key's CASHIERIN time, totals sales, tenders and cash movements from then until now, and
 * writes them in one SQL batch with any end-of-day and settlement flags. SettleTransactions is the
 * only step that talks to a payment device, and it runs before that batch executes.
 * MakeReportsData gathers the tables that PrintCashierOut lays out section by section.
 */
using ZENMETOR.Util;
using PayPlus;
using POPsAPI.Common;
using POPsAPI.Exceptions;
using POPsAPI.Helper;
using Models;
using static CALDEFEN.clsPOSPrint;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Linq;

namespace POPsAPI.Repositories
{
    /// <summary>
    /// Every member is static, so the class holds no state of its own. All shared context comes
    /// from clsConfig, clsUtil and the database.
    /// </summary>
    public class CashierRepository : BaseRepository
    {
        /// <summary>
        /// Returns a DataSet whose first table lists the visible cash-unit denominations: BAS_D
        /// rows under BASH_CODE 'CU' with HIDE '0'. When G_Type is 1, a second SELECT is appended
        /// to the same batch. It returns this POS's PY101, PY102 and PY104 payment rows for the
        /// cash box between startDate and endDate, ordered by type and then time. Any other G_Type
        /// yields only the denomination table.
        /// </summary>
        public static DataSet LoadCashierInfos(int G_Type, string cashBox, string startDate, string endDate)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("SELECT BASD_CODE, NAME, HIDE, FILED1 AS UNIT ");
            sb.AppendLine("FROM BAS_D ");
            sb.AppendLine("WHERE (BASH_CODE = 'CU') AND HIDE = '0'");
            // FILED1 is cast to DECIMAL(18,5) so the sort is numeric, largest unit first. Compared
            // as text, "5" would sort above "100".
            sb.AppendLine("ORDER BY CAST(FILED1 AS DECIMAL(18,5)) DESC");
            sb.AppendLine("");

            if (G_Type == 1)
            {
                sb.AppendLine("SELECT PAY_TYPE, APPTYPE, TAPPAMT AS AMTS");
                sb.AppendLine("FROM VIEW_SALE_AC");
                // The POS id is taken from clsUtil.getposid() rather than from a parameter, unlike
                // CashierOut, which receives posid from its caller.
                sb.AppendLine("WHERE (POS_ID = '" + clsUtil.getposid() + "')");
                sb.AppendLine(" AND (CASHBOX = '" + cashBox + "')");
                sb.AppendLine(" AND (PAY_TYPE IN ('PY101', 'PY102', 'PY104'))");
                // Both bounds are parsed with Convert.ToDateTime and re-emitted as yyyy-MM-dd
                // HH:mm:ss. The inputs must therefore be date strings the current culture accepts,
                // or a FormatException escapes before any query runs. The range is inclusive at
                // both ends.
                sb.AppendLine(" AND (REG_DATE >= '" + Convert.ToDateTime(startDate).ToString("yyyy-MM-dd HH:mm:ss") + "') ");
                sb.AppendLine(" AND (REG_DATE <= '" + Convert.ToDateTime(endDate).ToString("yyyy-MM-dd HH:mm:ss") + "') ");
                sb.AppendLine("ORDER BY PAY_TYPE, REG_DATE");


            }

            DataSet ds = new DataSet();
            // Only a DBSelect return of -1 counts as failure. The exception text says "In" for
            // G_Type 0 and "Out" for any other value.
            if (clsDBProcess.DBSelect(sb.ToString(), ds, true) == -1)
            {
                throw new DataProcessException(string.Format("Cashier {0} Failed", (G_Type == 0 ? "In" : "Out")));
            }
            else
            {
                return ds;
            }
        }

        /// <summary>
        /// Closes a cashier session identified by hdate/hno, or with editBlind revises an already
        /// closed one. It fills G_OutData with display-formatted totals and dt_Print with the sales
        /// summary. It returns 0 when the final batch succeeds, and -2 when the batch succeeds but
        /// a requested settlement did not complete. It returns -1 when the tender query, the
        /// Paid-In query or the batch fails. Any other exception is logged with the SQL built so
        /// far and rethrown.
        /// </summary>
        public static int CashierOut(ref Cash_Out_Data G_OutData, ref DataTable dt_Print, POPsAPI.Common.CLS_COMMON cmm, string hdate, string hno, string posid, string cashBox, ArrayList cuList, double customAmt, double totalAmt, bool editBlind, bool endOfDay, bool settle, string employeeCode, Action<string> cashierFormCallBack)
        {
            StringBuilder sb = new StringBuilder();
            // Fixed at 1 for every write below. It becomes the CLOSE_TYPE of the CASHIER_CASHUNIT
            // row that is inserted or matched, separating closing counts from the 0 that CashierIn
            // stores.
            int close_Type = 1;
            // The session window starts at the CASHIERIN time stamped when the drawer was opened
            // for this hdate/hno. Every query in this method uses the same pair of bounds.
            string startDate = clsDBProcess.DBSelect(string.Format(@"SELECT CASHIERIN FROM CASHIER_BANK WHERE HDATE = '{0}' AND HNO = '{1}'", hdate, hno), true);
            // endDate is captured once, so all queries below share one upper bound however long
            // the method runs. It is kept as a culture-formatted string and parsed back wherever
            // it is used.
            string endDate = DateTime.Now.ToString();
            try
            {
                DataTable dt = new DataTable();

                // 카드 결제수단 가져오기(CASH, CARD, POINT, COUPON)
                try
                {
                    // Groups this POS and cash box's payments in the window by PAY_TYPE, giving a
                    // count and an amount per type. Any non-zero DBSelect result ends the method
                    // with -1 before any SQL is written.
                    if ((clsDBProcess.DBSelect(" SELECT PAY_TYPE, " + Environment.NewLine +
                                                        " COUNT(PAY_TYPE) AS CNT " + Environment.NewLine +
                                                        " , SUM(TAPPAMT) AS AMTS  " + Environment.NewLine +
                                                        " FROM VIEW_SALE_AC " + Environment.NewLine +
                                                        " WHERE POS_ID = '" + posid + "' AND CASHBOX = '" + cashBox + "' " + Environment.NewLine +
                                                        " AND REG_DATE >= '" + Convert.ToDateTime(startDate).ToString("yyyy-MM-dd HH:mm:ss") + "' AND REG_DATE <= '" + Convert.ToDateTime(endDate).ToString("yyyy-MM-dd HH:mm:ss") + "' " + Environment.NewLine +
                                                        " GROUP BY PAY_TYPE " + Environment.NewLine +
                                                        " ORDER BY PAY_TYPE ", dt, true, true)) != 0)
                    {
                        return -1;
                    }

                    if (dt.Rows.Count > 0)
                    {
                        // Each recognised PAY_TYPE fills its own pair of G_OutData fields, and
                        // unlisted types leave the fields untouched. A row that throws is skipped
                        // by the empty catch, so one bad value does not stop the rest.
                        foreach (DataRow dr in dt.Rows)
                        {
                            try
                            {
                                switch (dr["PAY_TYPE"].ToString())
                                {
                                    case "PY100":
                                        // FN_Qty_Display turns the raw value into a display
                                        // string, using BASEAMT for money and QTY for counts.
                                        // These strings are parsed back with str2float when the
                                        // UPDATE is built, so whatever it produces must stay
                                        // parseable.
                                        G_OutData.Cash = cmm.FN_Qty_Display(dr["AMTS"].ToString(), BASQTY.BASEAMT);
                                        G_OutData.Cash_count = cmm.FN_Qty_Display(dr["CNT"].ToString(), BASQTY.QTY);
                                        break;
                                    case "PY101":
                                        G_OutData.Card = cmm.FN_Qty_Display(dr["AMTS"].ToString(), BASQTY.BASEAMT);
                                        G_OutData.Card_Count = cmm.FN_Qty_Display(dr["CNT"].ToString(), BASQTY.QTY);
                                        break;
                                    case "PY102":
                                        G_OutData.Check = cmm.FN_Qty_Display(dr["AMTS"].ToString(), BASQTY.BASEAMT);
                                        G_OutData.Check_Count = cmm.FN_Qty_Display(dr["CNT"].ToString(), BASQTY.QTY);
                                        break;
                                    case "PY103":
                                        G_OutData.Coupon = cmm.FN_Qty_Display(dr["AMTS"].ToString(), BASQTY.BASEAMT);
                                        G_OutData.Coupon_Count = cmm.FN_Qty_Display(dr["CNT"].ToString(), BASQTY.QTY);
                                        break;
                                    case "PY104":
                                        G_OutData.Misu = cmm.FN_Qty_Display(dr["AMTS"].ToString(), BASQTY.BASEAMT);
                                        G_OutData.Misu_Count = cmm.FN_Qty_Display(dr["CNT"].ToString(), BASQTY.QTY);
                                        break;
                                    case "PY105":
                                        G_OutData.Point = cmm.FN_Qty_Display(dr["AMTS"].ToString(), BASQTY.BASEAMT);
                                        G_OutData.Point_Count = cmm.FN_Qty_Display(dr["CNT"].ToString(), BASQTY.QTY);
                                        break;
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
                catch { }

                // 포스캐시inout
                string cashInOut = clsDBProcess.DBSelect(" SELECT SUM(CASE WHEN CASH_TYPE = '2' THEN AMT *-1  ELSE AMT   END)  FROM   CASH  WHERE REG_DATE >= '" + Convert.ToDateTime(startDate).ToString("yyyy-MM-dd HH:mm:ss") + "' AND REG_DATE <= '" + Convert.ToDateTime(endDate).ToString("yyyy-MM-dd HH:mm:ss") + "'  AND POS_ID = '" + posid + "'  AND CASHBOX = '" + cashBox + "' ", true);
                // Delivery shortages recorded in DEL_SHORT_H for this session and cash box are
                // summed, with ISNULL giving 0 when there are none. The next line negates the sum
                // because a shortage lowers the cash expected in the drawer: a total of 25 becomes
                // -25.
                double cashShortAmt = double.Parse(clsDBProcess.DBSelect(string.Format("select isnull(sum(AMOUNT), 0) FROM DEL_SHORT_H where HDATE='{0}' AND HNO='{1}' and CASHBOX='{2}' ", hdate, hno, cashBox), true));
                cashShortAmt = cashShortAmt * -1;
                try
                {
                    // cashInOut is the net CASH movement from the query above, which subtracts
                    // CASH_TYPE '2' amounts and adds every other type. An empty result is
                    // normalised to "0" in cashInOut itself, so Diffamt later sees the same value.
                    G_OutData.PosCash = cashInOut = cashInOut == "" ? "0" : cashInOut;
                    // PosCash adds the negated shortage to the net movement. With a net movement
                    // of 120 and 25 short, PosCash becomes 95.
                    G_OutData.PosCash = (clsUtil.str2float(G_OutData.PosCash) + cashShortAmt).ToString();
                    G_OutData.TotalAmt = cmm.FN_Qty_Display(totalAmt, BASQTY.BASEAMT);
                    // The drawer name is looked up with the cash-box code minus its first two
                    // characters, so "XX3" is looked up as "3". If this throws, the empty catch
                    // leaves CashBoxName as it was.
                    G_OutData.CashBoxName = CashDrawerRepository.GetCashDrawerName(cashBox.Substring(2));
                }
                catch
                {

                }


                string query = null;
                // With editBlind, the opening amount comes from this session's closed row
                // (CLOSE_TYPE '1') that is still marked BLIND_FLAG '1'. Otherwise it comes from
                // whichever row for this POS and cash box is still open (CLOSE_TYPE '0'), without
                // filtering by hdate/hno.
                if (editBlind)
                {
                    query = " SELECT CASHERINAMT " +
                                            " FROM CASHIER_BANK " +
                                            " WHERE HDATE = '" + hdate + "' " +
                                            " AND HNO = '" + hno + "' " +
                                            " AND CASHBOX = '" + cashBox + "' " +
                                            " AND POS_ID = '" + posid + "' " +
                                            " AND CLOSE_TYPE = '1' AND BLIND_FLAG = '1' ";
                }
                else
                {
                    query = " SELECT CASHERINAMT " +
                                        " FROM CASHIER_BANK " +
                                        " WHERE POS_ID = '" + posid + "' " +
                                        " AND CASHBOX = '" + cashBox + "' " +
                                        " AND CLOSE_TYPE = '0' ";
                }
                // CashInAmt is for display only and is not written by either UPDATE below.
                G_OutData.CashInAmt = cmm.FN_Qty_Display(clsDBProcess.DBSelect(query, true), BASQTY.BASEAMT);


                // 매출 정보
                query = " SELECT SUM(PERSON) AS PSN " + Environment.NewLine +
                                 " , COUNT(HDATE) AS CNT " + Environment.NewLine +
                                 " , COUNT(DISTINCT(TAB_CODE)) TABCNT" + Environment.NewLine +
                                 " , SUM(DC_AMT) AS DC_AMT " + Environment.NewLine +
                                 " , SUM(TIP_AMT) AS TIP_AMT " + Environment.NewLine +
                                 " , SUM(TAMT)  TOT_AMT " + Environment.NewLine +
                                 " FROM SALE_H " + Environment.NewLine +
                                 " WHERE REG_DATE >= '" + Convert.ToDateTime(startDate).ToString("yyyy-MM-dd HH:mm:ss") + "'  " + Environment.NewLine +
                                 " AND REG_DATE <= '" + Convert.ToDateTime(endDate).ToString("yyyy-MM-dd HH:mm:ss") + "'  " + Environment.NewLine +
                                 " AND POS_ID = '" + posid + "'  " + Environment.NewLine +
                                 " AND CASHBOX = '" + cashBox + "' ";

                // The SALE_H summary for the same window fills dt_Print, which the caller also
                // receives. If this query fails, the sales fields keep their previous values and
                // the method carries on.
                if (clsDBProcess.DBSelect(query, dt_Print, true, true) == 0)
                {
                    // Each aggregate is read from row 0, the single row a SUM/COUNT query without
                    // GROUP BY returns.
                    G_OutData.Samt = cmm.FN_Qty_Display(dt_Print.Rows[0]["TOT_AMT"].ToString(), BASQTY.BASEAMT);
                    G_OutData.Person = cmm.FN_Qty_Display(dt_Print.Rows[0]["PSN"].ToString(), BASQTY.QTY);
                    G_OutData.TableCnt = cmm.FN_Qty_Display(dt_Print.Rows[0]["TABCNT"].ToString(), BASQTY.QTY);
                    G_OutData.DC_Amt = cmm.FN_Qty_Display(dt_Print.Rows[0]["DC_AMT"].ToString(), BASQTY.BASEAMT);
                    G_OutData.Tip_Amt = cmm.FN_Qty_Display(dt_Print.Rows[0]["TIP_AMT"].ToString(), BASQTY.BASEAMT);
                    G_OutData.Scount = cmm.FN_Qty_Display(dt_Print.Rows[0]["CNT"].ToString(), BASQTY.QTY);
                    // Commas are stripped before parsing because FN_Qty_Display output may group
                    // digits. Trate is SALE_H rows per distinct table: 12 rows over 4 tables gives
                    // 3. When both counts parse to 0, the division yields NaN and Trate is set to
                    // "0".
                    if (!double.IsNaN(clsUtil.str2float(G_OutData.Scount.Replace(",", "")) / clsUtil.str2float(G_OutData.TableCnt.Replace(",", ""))))
                    {
                        G_OutData.Trate = cmm.FN_Qty_Display(clsUtil.str2float(G_OutData.Scount.Replace(",", "")) / clsUtil.str2float(G_OutData.TableCnt.Replace(",", "")), BASQTY.QTY);
                    }
                    else
                    {
                        G_OutData.Trate = "0";
                    }
                }

                // Paid-In / Paid-Out
                query = "  SELECT SUM(CASE CASH_TYPE " + Environment.NewLine +
                                    " WHEN '1' THEN AMT END) PAYIN  " + Environment.NewLine +
                                    " ,SUM(CASE CASH_TYPE  " + Environment.NewLine +
                                    " WHEN '2' THEN AMT END) PAYOUT  " + Environment.NewLine +
                                    " FROM   CASH  " + Environment.NewLine +
                                    " WHERE REG_DATE >= '" + Convert.ToDateTime(startDate).ToString("yyyy-MM-dd HH:mm:ss") + "'  " + Environment.NewLine +
                                    " AND REG_DATE <= '" + Convert.ToDateTime(endDate).ToString("yyyy-MM-dd HH:mm:ss") + "'  " + Environment.NewLine +
                                    " AND POS_ID = '" + posid + "'  " + Environment.NewLine +
                                    " AND CASHBOX = '" + cashBox + "' ";
                // dt_Print already holds the sales row, so this query's values are read from the
                // last row rather than row 0. Only this branch goes on to write anything; a failed
                // Paid-In query returns -1 and no SQL runs.
                if (clsDBProcess.DBSelect(query, dt_Print, true, true) == 0)
                {
                    G_OutData.PayIn = cmm.FN_Qty_Display(dt_Print.Rows[dt_Print.Rows.Count - 1]["PAYIN"].ToString(), BASQTY.BASEAMT);
                    G_OutData.PayOut = cmm.FN_Qty_Display(dt_Print.Rows[dt_Print.Rows.Count - 1]["PAYOUT"].ToString(), BASQTY.BASEAMT);
                    // Diffamt is the counted total minus the net cash movement, without the
                    // delivery shortage. Counting 500 against a net movement of 120 gives 380.
                    G_OutData.Diffamt = cmm.FN_Qty_Display((totalAmt - clsUtil.str2float(cashInOut)), BASQTY.BASEAMT);

                    // A fresh builder collects every statement of the close into one batch that
                    // runs once at the end. Nothing is written until settlement, when requested,
                    // has finished.
                    sb = new StringBuilder();
                    // 결산
                    // 수정결산:2, 본결산:1
                    if (editBlind)
                    {
                        sb.AppendLine("UPDATE CASHIER_BANK ");
                        // BLIND_FLAG becomes '2' here, but a statement appended near the end of
                        // the same batch sets it back to '1' for the same row. After the batch,
                        // the row again matches the editBlind lookup above.
                        sb.AppendLine("SET BLIND_FLAG = '2'");
                        sb.AppendLine(", BLIND_EDITEMP = '" + employeeCode + "'");
                        sb.AppendLine(", BLIND_EDITDATE = '" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                        sb.AppendLine(", CASHEROUTAMT = '" + clsUtil.str2float(totalAmt.ToString()) + "'");
                        sb.AppendLine(", DIFFAMT = '" + clsUtil.str2float(G_OutData.Diffamt) + "'");
                        sb.AppendLine(", DIFFMEMO = '' ");
                        // IsEndOfDay is written as '1' or SQL NULL, never as '0'.
                        sb.AppendLine(", IsEndOfDay = " + (endOfDay ? "'1'" : "null") + " ");
                        sb.AppendLine("WHERE HDATE = '" + hdate + "' ");
                        sb.AppendLine("AND HNO = '" + hno + "' ");
                        sb.AppendLine("AND CASHBOX = '" + cashBox + "' ");
                        sb.AppendLine("AND POS_ID = '" + posid + "' ");
                        sb.AppendLine("");
                        sb.AppendLine("UPDATE CASHIER_CASHUNIT ");
                        // cuList must hold at least sixteen entries, in CU100 to CU115 order. Each
                        // entry is inserted unquoted, so its ToString must already be a valid SQL
                        // number.
                        sb.AppendLine("SET CU100 = " + cuList[0].ToString());
                        sb.AppendLine(", CU101 = " + cuList[1].ToString());
                        sb.AppendLine(", CU102 = " + cuList[2].ToString());
                        sb.AppendLine(", CU103 = " + cuList[3].ToString());
                        sb.AppendLine(", CU104 = " + cuList[4].ToString());
                        sb.AppendLine(", CU105 = " + cuList[5].ToString());
                        sb.AppendLine(", CU106 = " + cuList[6].ToString());
                        sb.AppendLine(", CU107 = " + cuList[7].ToString());
                        sb.AppendLine(", CU108 = " + cuList[8].ToString());
                        sb.AppendLine(", CU109 = " + cuList[9].ToString());
                        sb.AppendLine(", CU110 = " + cuList[10].ToString());
                        sb.AppendLine(", CU111 = " + cuList[11].ToString());
                        sb.AppendLine(", CU112 = " + cuList[12].ToString());
                        sb.AppendLine(", CU113 = " + cuList[13].ToString());
                        sb.AppendLine(", CU114 = " + cuList[14].ToString());
                        sb.AppendLine(", CU115 = " + cuList[15].ToString());
                        sb.AppendLine(", AMT = " + customAmt.ToString());
                        sb.AppendLine("WHERE HDATE = '" + hdate + "' ");
                        sb.AppendLine("AND HNO = '" + hno + "' ");
                        sb.AppendLine("AND CASHBOX = '" + cashBox + "' ");
                        // The unit row is matched on CASHIER_TYPE 'C' and CLOSE_TYPE 1. That is
                        // the closing count inserted by an earlier normal CashierOut, not the
                        // opening count CashierIn stored with CLOSE_TYPE 0.
                        sb.AppendLine("AND CASHIER_TYPE = 'C' ");
                        sb.AppendLine("AND CLOSE_TYPE = '" + close_Type + "' ");
                        sb.AppendLine("");
                    }
                    else
                    {
                        sb.AppendLine("UPDATE CASHIER_BANK ");
                        // A normal close moves CLOSE_TYPE from '0' to '1' and stamps CASHIEROUT
                        // with the same endDate that bounded every query, so the stored window
                        // matches the stored totals.
                        sb.AppendLine("SET CLOSE_TYPE = '1'");
                        sb.AppendLine(", CLOSE_EMPCODE = '" + employeeCode + "'");
                        sb.AppendLine(", CASHIEROUT = '" + Convert.ToDateTime(endDate).ToString("yyyy-MM-dd HH:mm:ss") + "'");
                        sb.AppendLine(", CASHEROUTAMT = '" + clsUtil.str2float(totalAmt.ToString()) + "'");
                        // Every display string is parsed back with str2float, while SERVICE_AMT
                        // and SD are written as constant 0.
                        sb.AppendLine(", SAMT = '" + clsUtil.str2float(G_OutData.Samt) + "' ");
                        sb.AppendLine(", SCOUNT= '" + clsUtil.str2float(G_OutData.Scount) + "' ");
                        sb.AppendLine(", SERVICE_AMT = '0'");
                        sb.AppendLine(", DC_AMT = '" + clsUtil.str2float(G_OutData.DC_Amt) + "' ");
                        sb.AppendLine(", TIP_AMT = '" + clsUtil.str2float(G_OutData.Tip_Amt) + "' ");
                        sb.AppendLine(", CASH = '" + clsUtil.str2float(G_OutData.Cash) + "'");
                        sb.AppendLine(", CASH_COUNT = '" + clsUtil.str2float(G_OutData.Cash_count) + "'");
                        sb.AppendLine(", CARD = '" + clsUtil.str2float(G_OutData.Card) + "'");
                        sb.AppendLine(", CARD_COUNT = '" + clsUtil.str2float(G_OutData.Card_Count) + "'");
                        sb.AppendLine(", MISU = '" + clsUtil.str2float(G_OutData.Misu) + "'");
                        sb.AppendLine(", MISU_COUNT = '" + clsUtil.str2float(G_OutData.Misu_Count) + "'");
                        sb.AppendLine(", POINT = '" + clsUtil.str2float(G_OutData.Point) + "'");
                        sb.AppendLine(", POINT_COUNT = '" + clsUtil.str2float(G_OutData.Point_Count) + "'");
                        sb.AppendLine(", COUPON = '" + clsUtil.str2float(G_OutData.Coupon) + "'");
                        sb.AppendLine(", COUPON_COUNT = '" + clsUtil.str2float(G_OutData.Coupon_Count) + "'");
                        // The PY102 totals kept in G_OutData.Check go into the BANK columns.
                        sb.AppendLine(", BANK = '" + clsUtil.str2float(G_OutData.Check) + "'");
                        sb.AppendLine(", BANK_COUNT = '" + clsUtil.str2float(G_OutData.Check_Count) + "'");
                        sb.AppendLine(", PERSON = '" + clsUtil.str2float(G_OutData.Person) + "' ");
                        sb.AppendLine(", TRATE = '" + clsUtil.str2float(G_OutData.Trate) + "' ");
                        // POSCASH stores the shortage-adjusted figure, while DIFFAMT comes from
                        // the unadjusted net movement.
                        sb.AppendLine(", POSCASH = '" + clsUtil.str2float(G_OutData.PosCash) + "'");
                        sb.AppendLine(", DIFFAMT = '" + clsUtil.str2float(G_OutData.Diffamt) + "'");
                        sb.AppendLine(", DIFFMEMO = ''");
                        sb.AppendLine(", CASH_IN = '" + clsUtil.str2float(G_OutData.PayIn) + "'");
                        sb.AppendLine(", CASH_OUT = '" + clsUtil.str2float(G_OutData.PayOut) + "'");
                        sb.AppendLine(", SD = '0' ");
                        sb.AppendLine(", IsEndOfDay = " + (endOfDay ? "'1'" : "null") + " ");
                        sb.AppendLine("WHERE HDATE = '" + hdate + "' ");
                        sb.AppendLine("AND HNO = '" + hno + "' ");
                        sb.AppendLine("AND CASHBOX = '" + cashBox + "' ");
                        sb.AppendLine("AND POS_ID = '" + posid + "' ");
                        sb.AppendLine("");

                        // A normal close inserts a new unit row with CLOSE_TYPE 1 instead of
                        // updating the opening one. A session therefore keeps one unit row per
                        // close type, and editBlind later updates the closing one.
                        sb.AppendLine("INSERT INTO CASHIER_CASHUNIT (HDATE, HNO, CASHBOX, CASHIER_TYPE, CLOSE_TYPE, CU100, CU101, CU102, CU103, CU104, CU105, ");
                        sb.AppendLine("CU106, CU107, CU108, CU109, CU110, CU111, CU112, CU113, CU114, CU115, AMT) ");
                        sb.AppendLine("VALUES ('" + hdate + "', ");
                        sb.AppendLine("'" + hno + "', ");
                        sb.AppendLine("'" + cashBox + "', ");
                        sb.AppendLine("'C', ");
                        sb.AppendLine("'" + close_Type + "', ");
                        // FN_ArraytoString supplies the sixteen CU values joined with commas. The
                        // count 16 matches the CU100 to CU115 columns listed above.
                        sb.AppendLine(cmm.FN_ArraytoString(cuList, " , ", 16));
                        sb.AppendLine(", " + customAmt + ")");
                        sb.AppendLine("");
                    }

                    // End of day marks every SALE_H row still at ENDCLOSE '0', across all POS ids
                    // and cash boxes, not just this session's. The log line is written now, before
                    // the batch has run.
                    if (endOfDay)
                    {
                        sb.AppendLine("UPDATE SALE_H SET ENDCLOSE = '1' ");
                        sb.AppendLine("WHERE ENDCLOSE = '0' ");
                        sb.AppendLine("");

                        clsUtil.writeinfolog("End-of-Day by POSID = " + posid);
                    }

                    // isShowedError records that settlement was requested but did not complete. It
                    // turns an otherwise successful result into -2.
                    bool isShowedError = false;
                    if (settle)
                    {
                        // 정산이 나갔는지에 대한 유무를 숫자로 리턴
                        // 리턴 0:정산 나감, -1:정산 나가다가 취소되는 경우, -2:정산 나가는데 에러나는 경우
                        int cc = SettleTransactions(cashierFormCallBack);


                        // SettleTransactions is called just above, before the batch executes, so
                        // the processor batch may already be closed if the SQL later fails. It
                        // yields 0 on success or when the operator chooses to go ahead, -1 on
                        // failure or refusal, and -100 when no branch set a result. Only 0 adds
                        // the SALE_AC update; -1 and -100 set isShowedError.
                        if (cc != -1 && cc != -100) //결제모듈에서 취소가 아니면
                        {
                            if (cc == 0)
                            {
                                // When the configured processor code is VN103, FIELD1 is also
                                // cleared on the rows being marked. Both variants mark every
                                // SALE_AC row whose SETTLE_END is '0' or NULL, regardless of POS
                                // or cash box.
                                if (clsConfig.codevals("CF143", 1) == "VN103")
                                {
                                    sb.AppendLine("UPDATE SALE_AC SET FIELD1 = '', SETTLE_END = '1' ");
                                    sb.AppendLine("WHERE SETTLE_END = '0' or SETTLE_END is null");
                                    sb.AppendLine("");
                                }
                                else
                                {
                                    sb.AppendLine("UPDATE SALE_AC SET SETTLE_END = '1' ");
                                    sb.AppendLine("WHERE SETTLE_END = '0' or SETTLE_END is null");
                                    sb.AppendLine("");
                                }
                                // The settlement log line is written before the batch runs, so it
                                // records the processor result, not the database update.
                                clsUtil.writeinfolog("SETTLEMENT by POSID = " + posid);
                            }
                        }
                        else  //취소되서 에러 Flag 만들기
                        {
                            isShowedError = true;
                        }
                    }

                    if (editBlind)
                    {
                        sb.AppendLine("UPDATE CASHIER_BANK SET BLIND_FLAG = '1' ");
                        sb.AppendLine("WHERE HDATE = '" + hdate + "' ");
                        sb.AppendLine("AND HNO = '" + hno + "' ");
                        sb.AppendLine("AND CASHBOX = '" + cashBox + "' ");
                        sb.AppendLine("AND POS_ID = '" + posid + "' ");
                        sb.AppendLine("");
                    }

                    // All statements go to the database in a single DBExec call. A non-zero result
                    // maps to -1 whatever settlement did.
                    int result = clsDBProcess.DBExec(Convert.ToString(sb), true);

                    return (result == 0) ? (isShowedError ? -2 : 0) : -1;
                }
                else
                {
                    return -1;
                }

            }
            catch (Exception ex)
            {
                // sb holds whatever SQL had been appended when the exception occurred. It is empty
                // if the failure came before the write batch was started.
                clsUtil.writeerrlog("[Cashier-out Error]\nQuery: " + sb.ToString());
                throw ex;
            }
        }

        //Ticket 번호 -> 캐시어에서 입력한 것 출격
        public static Bitmap PrintCashierIn(string G_CashBox_Name, string G_EMPLOYEE, string[] lbMoney, string[] meQty, string[] lbTotal, string lbCashTotal, string meCash, string lbCash, bool getReceiptImage = false)
        {
            // Prints the opening count slip titled by print message 5390, or with getReceiptImage
            // returns it as a Bitmap. When the slip is printed, it returns null.
            return DirectPrintCashIn("5390", G_CashBox_Name, G_EMPLOYEE, lbMoney, meQty, lbTotal, lbCashTotal, meCash, lbCash, getReceiptImage);
        }

        public static void PrintCashUnit(string G_CashBox_Name, string G_EMPLOYEE, string[] lbMoney, string[] meQty, string[] lbTotal, string lbCashTotal, string meCash, string lbCash)
        {
            // Produces the same slip as PrintCashierIn, titled by message 5393. It always goes to
            // the printer and is never returned as an image.
            DirectPrintCashIn("5393", G_CashBox_Name, G_EMPLOYEE, lbMoney, meQty, lbTotal, lbCashTotal, meCash, lbCash, false);
        }

        /// <summary>
        /// Builds the slip as an ordered list of printer commands: each GetContent entry is a
        /// FORMAT, FONT or STR instruction. A FONT entry therefore applies to the STR lines after
        /// it until the next FONT. lbMoney, meQty and lbTotal are parallel arrays of denomination,
        /// quantity and line total, and the last two must be at least as long as lbMoney.
        /// </summary>
        private static Bitmap DirectPrintCashIn(string _title, string G_CashBox_Name, string G_EMPLOYEE, string[] lbMoney, string[] meQty, string[] lbTotal, string lbCashTotal, string meCash, string lbCash, bool getReceiptImage)
        {
            string sTitle = _title;
            string[,] printArray;

            // 시제, 시간 정보
            List<string[]> resultPrint = new List<string[]>();
            // ReceiptBuilder writes into the same resultPrint list, so its header lines and the
            // GetContent entries below interleave in call order.
            ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter> receipt = new ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter>(resultPrint);
            // printArray has one row per denomination and three columns: label, quantity and
            // total. It only holds the values for the line layout.
            printArray = new string[lbMoney.Length, 3];

            receipt.AddHeader();
            receipt.AddEmptyLine();

            // The title is centred in the largest bold font, then alignment returns to NEAR for
            // the body.
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD4", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg(sTitle)));

            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
            // When CFLang is "ARA", each two-column line swaps its sides, so values print where
            // labels otherwise go. Every later language branch in this method mirrors its columns
            // the same way.
            if (clsConfig.CFLang == "ARA")
            {
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(G_CashBox_Name + "/" + G_EMPLOYEE, clsConfig.getprintmsg("5391") + "/" + clsConfig.getprintmsg("5375"))));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(DateTime.Now.ToString(), clsConfig.getprintmsg("1775"))));
            }
            else
            {
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("5375") + "/" + clsConfig.getprintmsg("5391"), G_EMPLOYEE + "/" + G_CashBox_Name)));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("1775"), DateTime.Now.ToString())));
            }

            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));

            if (clsConfig.CFLang == "ARA")
            {
                // The padding spaces move to the other side of the middle column when the order is
                // mirrored, keeping the middle header apart from its neighbour.
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content(clsConfig.getprintmsg("1523"), clsConfig.getprintmsg("1911") + "          ", clsConfig.getprintmsg("5019"))));
            }
            else
            {
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content(clsConfig.getprintmsg("5019"), "          " + clsConfig.getprintmsg("1911"), clsConfig.getprintmsg("1523"))));
            }
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
            // One line is printed per denomination. An empty lbMoney prints only the headers and
            // totals.
            for (int i = 0; i < lbMoney.Length; i++)
            {
                printArray[i, 0] = lbMoney[i]; printArray[i, 1] = meQty[i]; printArray[i, 2] = lbTotal[i];
                if (clsConfig.CFLang == "ARA")
                {
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content(printArray[i, 2], printArray[i, 1] + "               ", printArray[i, 0])));
                }
                else
                {
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content(printArray[i, 0], "               " + printArray[i, 1], printArray[i, 2])));
                }
            }
            if (clsConfig.CFLang == "ARA")
            {
                // lbCash is the label and meCash the value in the non-mirrored order, printed as
                // one line before the rule and the bold total.
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(meCash, lbCash)));
            }
            else
            {
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(lbCash, meCash)));
            }
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
            if (clsConfig.CFLang == "ARA")
            {
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(lbCashTotal, clsConfig.getprintmsg("5392"))));
            }
            else
            {
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("5392"), lbCashTotal)));
            }
            // Six blank lines pad the bottom of the slip.
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));

            // The printer is opened on the port configured for R00 and disposed when the block
            // ends, whichever path is taken.
            using (PrintXP.POSPrinter.DocumentPrinter priRes = new PrintXP.POSPrinter.DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), PRINTTYPE.IR, "R00"))

            {
                if (getReceiptImage)
                {
                    // With getReceiptImage, the same command list becomes a Bitmap for the caller,
                    // and PrintData is not called.
                    return priRes.GetBitmap(resultPrint);
                }
                else
                {
                    priRes.PrintData(resultPrint, 1);
                    return null;
                }

            }
        }

        /// <summary>
        /// Prints or renders the closing report for one hdate/hno session. All figures come from
        /// MakeReportsData, which is called before the try, so its exceptions reach the caller
        /// without the report log entry. Each chk flag includes one lettered section, and all
        /// default to true.
        /// </summary>
        public static Bitmap PrintCashierOut(string titleCode, int posId, string hdate_from, string hno, string cashbox, bool chkACashInOut = true,
            bool chkBSalesTotal = true, bool chkCTenderedfromSale = true, bool chkDPartialPaid = true, bool chkEOtherActivity = true,
            bool chkFGiftCardSummary = true, bool chkGHouseAccountSummary = true, bool chkHItemList = true, bool getReceiptImage = false)
        {
            DataSet ds;
            var result = MakeReportsData(hdate_from, hno, posId, cashbox, out ds);

            // no starts at 65, the character code of 'A'. Section A prints it as is, and each
            // later included section increments it before use, so letters close up when sections
            // are left out: with only A and C included, C is labelled 'B'. E and H increment
            // without printing a letter, so with every section included F and G still print as 'F'
            // and 'G'.
            int no = 65;
            CLS_COMMON cmm = new CLS_COMMON();

            List<string[]> resultPrint = new List<string[]>();
            ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter> receipt = new ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter>(resultPrint);

            try
            {
                receipt.AddHeader();
                receipt.AddEmptyLine();

                #region Title
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD4", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg(titleCode)));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                // Body text is aligned FAR when CFLang is "ARA" and NEAR otherwise.
                if (clsConfig.CFLang == "ARA")
                {
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "FAR", ""));
                }
                else
                {
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                }
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                // The employee and cash-tray lines appear only for a positive posId. The time
                // lines below are printed regardless.
                if (posId > 0)
                {
                    var EMPLOYEENAME = ReportsRepository.F_EMPLOYEENAME(hdate_from, hno, cashbox);
                    var CASHTRAYNAME = ReportsRepository.F_CASHTRAYNAME(cashbox);
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("5375") + ": ", EMPLOYEENAME)));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("1620") + "/" + clsConfig.getprintmsg("5391") + ": ", posId + "/" + CASHTRAYNAME)));
                }
                // result.CashierIn and result.CashierOut are the time strings MakeReportsData read
                // from CASHIER_BANK, not amounts.
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("5400") + ": ", result.CashierIn)));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("5401") + ": ", result.CashierOut)));

                #endregion
                #region A
                if (chkACashInOut)
                {
                    receipt.AddDobuleLine();
                    receipt.AddRichString(string.Format("{0}. ", (char)no) + clsConfig.getprintmsg("5125"), null, 1, Alignment.Left);
                    receipt.AddDobuleLine();
                    // Section A lists cashinamt, CashTotal, CashPayIn, CashPayOut, CharityAmt and
                    // CashCollections, then CashRegister in bold, which MakeReportsData derives
                    // from them. Below the dashed line come CashOutAmt, CashDifAmt and the negated
                    // delivery shortage.
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("5399"), cmm.FN_Qty_Display(result.cashinamt, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("5406"), cmm.FN_Qty_Display(result.CashTotal, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("5413"), cmm.FN_Qty_Display(result.CashPayIn, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("5414"), cmm.FN_Qty_Display(result.CashPayOut, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("6211"), cmm.FN_Qty_Display(result.CharityAmt, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("6283"), cmm.FN_Qty_Display(result.CashCollections, BASQTY.BASEAMT))));

                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("5392"), cmm.FN_Qty_Display(result.CashRegister, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" ---------------------------------", "")));

                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("1348"), cmm.FN_Qty_Display(result.CashOutAmt, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("6008"), cmm.FN_Qty_Display(result.CashDifAmt, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - Delivery Cash Short", cmm.FN_Qty_Display(result.CashDelShort, BASQTY.BASEAMT))));
                }
                #endregion

                #region B
                if (chkBSalesTotal)
                {
                    no++;
                    receipt.AddDobuleLine();
                    // Section B's heading line carries SalesTotal. itemDC prints in parentheses
                    // beneath itemTotal and is not part of SalesTotal.
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(((char)no).ToString() + ". " + clsConfig.getprintmsg("5271"), cmm.FN_Qty_Display(result.SalesTotal, BASQTY.BASEAMT))));
                    receipt.AddDobuleLine();
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("5461"), cmm.FN_Qty_Display(result.itemTotal, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content("   (" + clsConfig.getprintmsg("5443") + ")", "(" + cmm.FN_Qty_Display(result.itemDC, BASQTY.BASEAMT) + ")")));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("1701"), cmm.FN_Qty_Display(result.tax1, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("1702"), cmm.FN_Qty_Display(result.tax2, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("1703"), cmm.FN_Qty_Display(result.tax3, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("1612"), cmm.FN_Qty_Display(result.discount, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("1376"), cmm.FN_Qty_Display(result.surcharge, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("1517"), cmm.FN_Qty_Display(result.delcharge, BASQTY.BASEAMT))));
                }
                #endregion
                #region C
                if (chkCTenderedfromSale)
                {
                    no++;
                    receipt.AddDobuleLine();

                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                    // Section C's heading shows saletotal, which covers all six tenders. The next
                    // line shows abctotal, which is only salecash, salecard and salecheck.
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(((char)no).ToString() + ". " + clsConfig.getprintmsg("5402"), cmm.FN_Qty_Display(result.saletotal, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content("   abc" + clsConfig.getprintmsg("1585") + "(a+b+c+Gratuity)", cmm.FN_Qty_Display(result.abctotal, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                    // The column header right-pads the two captions to widths 10 and 18 so they
                    // sit above the count and amount columns.
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("1778"), String.Format("{0,10}", clsConfig.getprintmsg("1911")) + String.Format("{0,18}", (clsConfig.getprintmsg("1523"))))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                    // Each tender line is a triple: the label, the count formatted as QTY behind
                    // fixed padding, and the amount formatted as BASEAMT.
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("a. " + clsConfig.getprintmsg("1584"), "                         " + cmm.FN_Qty_Display(result.salecashcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.salecash, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("b. " + clsConfig.getprintmsg("5198"), "                         " + cmm.FN_Qty_Display(result.salecardcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.salecard, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("c. " + clsConfig.getprintmsg("1586"), "                         " + cmm.FN_Qty_Display(result.salecheckcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.salecheck, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("d. " + clsConfig.getprintmsg("1886"), "                         " + cmm.FN_Qty_Display(result.salegiftcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.salegift, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("e. " + clsConfig.getprintmsg("1644"), "                         " + cmm.FN_Qty_Display(result.salehousecnt, BASQTY.QTY), cmm.FN_Qty_Display(result.salehouse, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("f.  " + clsConfig.getprintmsg("5308"), "                         " + cmm.FN_Qty_Display(result.salepointcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.salepoint, BASQTY.BASEAMT))));
                }
                #endregion
                #region D
                // Section D repeats section C's layout with the pre_ fields and pre_saletotal. It
                // has no abc line and no double-line separator of its own.
                if (chkDPartialPaid)
                {
                    no++;
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(((char)no).ToString() + ". " + clsConfig.getprintmsg("6003"), cmm.FN_Qty_Display(result.pre_saletotal, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("1778"), String.Format("{0,10}", clsConfig.getprintmsg("1911")) + String.Format("{0,18}", (clsConfig.getprintmsg("1523"))))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("a. " + clsConfig.getprintmsg("1584"), "                         " + cmm.FN_Qty_Display(result.pre_salecashcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.pre_salecash, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("b. " + clsConfig.getprintmsg("5198"), "                         " + cmm.FN_Qty_Display(result.pre_salecardcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.pre_salecard, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("c. " + clsConfig.getprintmsg("1586"), "                         " + cmm.FN_Qty_Display(result.pre_salecheckcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.pre_salecheck, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("d. " + clsConfig.getprintmsg("1886"), "                         " + cmm.FN_Qty_Display(result.pre_salegiftcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.pre_salegift, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("e. " + clsConfig.getprintmsg("1644"), "                         " + cmm.FN_Qty_Display(result.pre_salehousecnt, BASQTY.QTY), cmm.FN_Qty_Display(result.pre_salehouse, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("f.  " + clsConfig.getprintmsg("5308"), "                         " + cmm.FN_Qty_Display(result.pre_salepointcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.pre_salepoint, BASQTY.BASEAMT))));
                }
                #endregion
                #region E
                // Section E's heading carries no letter. It prints tip with tip_adj in
                // parentheses, then the totals MakeReportsData took from the other-activity rows.
                if (chkEOtherActivity)
                {
                    no++;
                    receipt.AddDobuleLine();
                    receipt.AddRichString(clsConfig.getprintmsg("5405"), null, 1, Alignment.Left);
                    receipt.AddDobuleLine();

                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(" - " + clsConfig.getprintmsg("5257"), cmm.FN_Qty_Display(result.tip, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content("   (" + clsConfig.getprintmsg("1052") + ")", "(" + cmm.FN_Qty_Display(result.tip_adj, BASQTY.BASEAMT) + ")")));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content("- " + clsConfig.getprintmsg("5997"), cmm.FN_Qty_Display(result.tpaidtotal.ToString(), BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content("- " + clsConfig.getprintmsg("5998"), cmm.FN_Qty_Display(result.trefundtotal.ToString(), BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content("- " + clsConfig.getprintmsg("5999"), cmm.FN_Qty_Display(result.tvoidtotal.ToString(), BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content("- " + clsConfig.getprintmsg("6000"), cmm.FN_Qty_Display(result.thousetotal.ToString(), BASQTY.BASEAMT))));
                }
                #endregion
                #region F
                if (chkFGiftCardSummary)
                {
                    no++;

                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(((char)no).ToString() + ". " + clsConfig.getprintmsg("6004"), "")));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("1525"), String.Format("{0,18}", (clsConfig.getprintmsg("1911"))) + String.Format("{0,18}", (clsConfig.getprintmsg("1523"))))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("- " + clsConfig.getprintmsg("6005"), "                         " + cmm.FN_Qty_Display(result.giftActcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.giftAct, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("- " + clsConfig.getprintmsg("6006"), "                         " + cmm.FN_Qty_Display(result.giftAddcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.giftAdd, BASQTY.BASEAMT))));
                    // The third gift-card line reuses salegift and salegiftcnt, the same gift
                    // tender figures printed in section C.
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("- " + clsConfig.getprintmsg("6007"), "                         " + cmm.FN_Qty_Display(result.salegiftcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.salegift, BASQTY.BASEAMT))));
                }
                #endregion
                #region G
                if (chkGHouseAccountSummary)
                {
                    no++;

                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(((char)no).ToString() + ". " + clsConfig.getprintmsg("6002"), "")));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("1778"), String.Format("{0,10}", clsConfig.getprintmsg("1911")) + String.Format("{0,18}", (clsConfig.getprintmsg("1523"))))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                    // These lines come from the HouseAccountDetails rows that MakeReportsData
                    // selects by PayCode PY100, PY101 and PY102.
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("a. " + clsConfig.getprintmsg("1584"), "                         " + cmm.FN_Qty_Display(result.housecashcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.housecash, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("b. " + clsConfig.getprintmsg("5198"), "                         " + cmm.FN_Qty_Display(result.housecardcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.housecard, BASQTY.BASEAMT))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", Util.Str3Content("c. " + clsConfig.getprintmsg("1586"), "                         " + cmm.FN_Qty_Display(result.housecheckcnt, BASQTY.QTY), cmm.FN_Qty_Display(result.housecheck, BASQTY.BASEAMT))));


                }
                #endregion
                #region H
                if (chkHItemList)
                {
                    no++;
                    receipt.AddDobuleLine();
                    receipt.AddRichString(clsConfig.getprintmsg("1153"), null, 1, Alignment.Left);
                    receipt.AddDobuleLine();

                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Util.Str2Content(clsConfig.getprintmsg("5209"), clsConfig.getprintmsg("1344") + "/" + clsConfig.getprintmsg("1523"))));
                    resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));



                    // ds.Tables[5] is the REP_CASHOUTITEMLIST table, sixth in the order
                    // MakeReportsData adds tables. Changing that order changes what prints here.
                    foreach (DataRow row in ds.Tables[5].Rows)
                    {
                        if (row["ITEM_CODE"].ToString() == "999999")
                        {
                            receipt.AddDoubleAlignmentRichString(row["NAME"].ToString(), cmm.FN_Qty_Display(Convert.ToDouble(row["CNT"].ToString()), BASQTY.BASEAMT), 1, 1);
                        }
                        else
                        {
                            receipt.AddDoubleAlignmentRichString(row["NAME"].ToString(), cmm.FN_Qty_Display(Convert.ToDouble(row["CNT"].ToString()), BASQTY.QTY), 1, 1);
                        }
                    }
                }
                #endregion
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE2", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                // The footer stamps the local time at which the report was built.
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5299") + " : " + DateTime.Now.ToString()));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                resultPrint.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));


                // Output follows the same R00 port and the same choice between bitmap and print as
                // DirectPrintCashIn.
                using (PrintXP.POSPrinter.DocumentPrinter priRes = new PrintXP.POSPrinter.DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), PRINTTYPE.IR, "R00"))
                {
                    if (getReceiptImage)
                    {
                        return priRes.GetBitmap(resultPrint);
                    }
                    else
                    {
                        priRes.PrintData(resultPrint, 1);
                        return null;
                    }

                }

            }
            catch (Exception ex)
            {
                // Errors from building or printing are logged under DailyCashoutReport and
                // rethrown to the caller.
                clsUtil.L4NLogger.AppendLog("DailyCashoutReport", Log4NetLogger.LogType.Error, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Closes the card batch on the processor selected by CF143 value 1, reading further CF143
        /// values as that processor's connection settings. formCallBack receives SHOW_WAIT,
        /// HIDE_WAIT and, for VN102, FOCUS. Its presence is also what allows any dialog, so passing
        /// null runs with no messages and no override prompt. Returns 0, -1, or the initial -100.
        /// </summary>
        private static int SettleTransactions(Action<string> formCallBack)
        {
            // -100 survives only if no branch assigns rtnCode, as for an unmatched processor code
            // or an exception thrown before assignment. CashierOut treats it like a refusal.
            int rtnCode = -100;
            CardInfo criGroup = new CardInfo();
            // The request is tagged as a credit tender for every processor branch.
            criGroup.m_tenderType = Tender_Type.TENDER_CREDIT.ToString();

            string vanCode = clsConfig.codevals("CF143", 1);

            try
            {   
                // The wait indicator is shown only when a processor code is set and a callback
                // exists. The finally block applies the same test to hide it, so show and hide
                // stay paired even when a branch throws.
                if (vanCode.Trim() != "" && formCallBack != null)
                {
                    formCallBack("SHOW_WAIT");
                }

                switch (vanCode)
                {
                    case "VN100": //Elavon
                        ResponseResult rsp_el = new ResponseResult();
                        criGroup.MerchantNumber = clsConfig.codevals("CF143", 5);
                        criGroup.UserID = clsConfig.codevals("CF143", 3);
                        criGroup.PIN = clsConfig.codevals("CF143", 4);
                        criGroup.IP = clsConfig.codevals("CF143", 2);
                        criGroup.OperationMode = clsConfig.codevals("CF143", 6);
                        // This branch sends the transaction type "settle" with the merchant
                        // number, user, PIN, address and mode from CF143 values 2 to 6.
                        criGroup.m_tranType = "settle";

                        rsp_el = new ProcessElavon().ProcessTransaction(criGroup);

                        // Success here requires ResultTxt to equal "SCHEDULED FOR SETTLEMENT",
                        // ignoring case. Any other text counts as a refusal, and a null ResultTxt
                        // moves the check to the error fields.
                        if (rsp_el.ResultTxt != null)
                        {
                            if (rsp_el.ResultTxt.ToUpper() == "SCHEDULED FOR SETTLEMENT")
                            {
                                clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT SUCCESS : " + criGroup.m_tranType + "] - " +
                                    "Vancode : " + vanCode + Environment.NewLine +
                                    "Result : " + rsp_el.ResultCode + Environment.NewLine +
                                    "Result Message : " + rsp_el.ResultTxt + Environment.NewLine +
                                    "Transaction ID : " + rsp_el.TransactionID + Environment.NewLine +
                                    "Batch Main Count : " + rsp_el.BatchMainCount + Environment.NewLine +
                                    "Batch Main Amount : " + rsp_el.BatchMainAmount + Environment.NewLine +
                                    "Batch Gift Count : " + rsp_el.GiftCount + Environment.NewLine +
                                    "Batch Gift Amount : " + rsp_el.GiftAmount + Environment.NewLine);

                                rtnCode = 0;
                            }
                            else
                            {
                                // ResultCode and ResultTxt are both checked before they are shown.
                                // Without a callback, the failure is only written to the credit
                                // log.
                                if (rsp_el.ResultCode != null && rsp_el.ResultTxt != null)
                                {
                                    clsUtil.writecreditlog(Environment.NewLine + "[BATCH CLOSE ERROR] - " +
                                        "Vancode : " + vanCode + Environment.NewLine +
                                        "Result Code : " + rsp_el.ResultCode.ToString() + Environment.NewLine +
                                        "Result Message : " + rsp_el.ResultTxt.ToString());

                                    if (formCallBack != null)
                                    {
                                        Util.ShowMessageDialog("Transaction was not approved. \nResult Code : " + rsp_el.ResultCode.ToString() + "\nResult Message : " + rsp_el.ResultTxt.ToString());
                                    }
                                }
                                else
                                {
                                    clsUtil.writecreditlog(Environment.NewLine + "Transaction was not approved.");

                                    if (formCallBack != null)
                                    {
                                        Util.ShowMessageDialog("Transaction was not approved.");
                                    }
                                }

                                rtnCode = -1;
                            }
                        }
                        else if (rsp_el.ErrorCode != null)
                        {
                            clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                "Vancode : " + vanCode + Environment.NewLine +
                                "Error Code : " + rsp_el.ErrorCode.ToString() + Environment.NewLine +
                                "Error Name : " + rsp_el.ErrorName.ToString() + Environment.NewLine +
                                "Error Message : " + rsp_el.ErrorMessage.ToString());

                            if (formCallBack != null)
                            {
                                Util.ShowMessageDialog("Failed to process the transaction. \nError Code : " + rsp_el.ErrorCode.ToString() + "\nError Name : " + rsp_el.ErrorName.ToString() + "\nError Message : " + rsp_el.ErrorMessage.ToString());
                            }

                            rtnCode = -1;
                        }
                        else
                        {
                            clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                "Vancode : " + vanCode + Environment.NewLine +
                                "An unknown error occurred on the settlement.");

                            if (formCallBack != null)
                            {
                                Util.ShowMessageDialog("An unknown error occurred on the settlement.");
                            }

                            rtnCode = -1;
                        }

                        // Each processor branch ends with this fallback. On failure, OK lets the
                        // close go ahead as if settled (0), so CashierOut marks SALE_AC rows
                        // settled and the processor batch has to be closed by hand. Cancel keeps
                        // -1.
                        if (rtnCode != 0 && formCallBack != null)
                        {
                            using (var fm = new F_BAS_MESSAGE("Information", "Settlement failed.\nDo you want to close transactions anyway?\nIf yes, you need to batch out manually.", MsgBtn.OKCANCEL))
                            {
                                if (((Form)fm).ShowDialog() == DialogResult.OK)
                                {
                                    rtnCode = 0;
                                }
                                else
                                {
                                    rtnCode = -1;
                                }
                            }
                        }

                        break;

                    case "VN101": //Precidia Debit
                        criGroup.IP = clsConfig.codevals("CF143", 2);
                        criGroup.Port = clsConfig.codevals("CF143", 3);
                        criGroup.CaptureSignature = clsConfig.codevals("CF143", 4);
                        criGroup.MacAddress = clsConfig.codevals("CF143", 5);
                        criGroup.OperationMode = clsConfig.codevals("CF143", 6);
                        // The transaction type here is BATCHCLOSE, with address, port, signature
                        // flag, MAC address and mode from CF143 values 2 to 6.
                        criGroup.m_tranType = "BATCHCLOSE";

                        ResponseResult rsp_pd = new ResponseResult();
                        rsp_pd = new ProcessPrecidia().ProcessTransaction(criGroup);

                        // This branch succeeds only when ResultCode reads "APPROVED", ignoring
                        // case. A refusal shows ResultCode and ResultTxt together.
                        if (rsp_pd.ResultCode.ToString().ToUpper() == "APPROVED")
                        {
                            clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT SUCCESS : " + criGroup.m_tranType + "] - " +
                                     "Vancode : " + vanCode + Environment.NewLine +
                                     "Result : " + rsp_pd.ResultCode + Environment.NewLine +
                                     "Result Message : " + rsp_pd.ResultTxt + Environment.NewLine +
                                     "Total Item Count : " + rsp_pd.TotalItemCount + Environment.NewLine +
                                     "Total Amount : " + rsp_pd.TotalAmount + Environment.NewLine +
                                     "Credit Card Sale Count : " + rsp_pd.CCSaleCount + Environment.NewLine +
                                     "Credit Card Sale Amount : " + rsp_pd.CCSaleAmount + Environment.NewLine +
                                     "Credit Card Refund Count : " + rsp_pd.CCRefundCount + Environment.NewLine +
                                     "Credit Card Refund Amount : " + rsp_pd.CCRefundAmount + Environment.NewLine +
                                     "Debit Card Sale Count : " + rsp_pd.DCSaleCount + Environment.NewLine +
                                     "Debit Card Sale Amount : " + rsp_pd.DCSaleAmount + Environment.NewLine +
                                     "Debit Card Refund Count : " + rsp_pd.DCRefundCount + Environment.NewLine +
                                     "Debit Card Refund Amount : " + rsp_pd.DCRefundAmount + Environment.NewLine +
                                     "Merchant ID : " + rsp_pd.MerchantID + Environment.NewLine +
                                     "Terminal ID : " + rsp_pd.TerminalID + Environment.NewLine);

                            rtnCode = 0;
                        }
                        else
                        {
                            clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                    "Vancode : " + vanCode + Environment.NewLine +
                                    rsp_pd.ResultCode + " : " + rsp_pd.ResultTxt);

                            if (formCallBack != null)
                            {
                                Util.ShowMessageDialog(rsp_pd.ResultCode + " : \n" + rsp_pd.ResultTxt);
                            }

                            rtnCode = -1;
                        }

                        if (rtnCode != 0 && formCallBack != null)
                        {
                            using (var fm = new F_BAS_MESSAGE("Information", "Settlement failed.\nWould you like to close transactions anyway?\nIf yes, you need to batch out manually.", MsgBtn.OKCANCEL))
                            {
                                if (((Form)fm).ShowDialog() == DialogResult.OK)
                                {
                                    rtnCode = 0;
                                }
                                else
                                {
                                    rtnCode = -1;
                                }
                            }
                        }

                        break;

                    case "VN102":
                        try
                        {
                            //BATCH CLOSE
                            ResponseResult rspgroup;
                            string host = clsConfig.codevals("CF143", 2);
                            string mode = clsConfig.codevals("CF143", 6);
                            string cport = clsConfig.codevals("CF143", 3);
                            string lanedrid = clsConfig.codevals("CF143", 4);
                            string lanechannel = clsConfig.codevals("CF143", 8);
                            string timeout = clsConfig.codevals("CF143", 7);
                            // The configured timeout is in seconds and is converted to
                            // milliseconds, so "30" becomes "30000". The value "-1" is passed
                            // through unchanged.
                            if (timeout != "-1")
                            {
                                timeout = (Convert.ToInt64(timeout) * 1000).ToString();
                            }

                            criGroup.m_batchTranType = BatchTranType.BATCHCLOSE;

                            DateTime dtlocal = DateTime.Now;
                            // TranDate is the local time as yyyyMMddHHmmss, and ECRRefNum carries
                            // CF143 value 8.
                            string DateForPOSLink = dtlocal.ToString("yyyyMMddHHmmss");
                            criGroup.TranDate = DateForPOSLink;
                            criGroup.ECRRefNum = lanechannel;

                            // Communication settings are set on the class before the instance is
                            // created. ProcessBatch and then SettleCredit run on that instance,
                            // and GetBatchResponse is read only after SettleCredit reports OK.
                            ProcessPOSLink.SetCommunication(host, timeout, mode, cport, lanedrid);
                            ProcessPOSLink ptgroup = new ProcessPOSLink();
                            ptgroup.ProcessBatch(criGroup);

                            ResponseResult SettleResponse = ptgroup.SettleCredit();

                            // ProcessTransCode gives the transport outcome. "OK" leads to reading
                            // the batch result, "TimeOut" shows configured message 1763, and
                            // anything else shows ProcessTransMsg.
                            if (SettleResponse.ProcessTransCode.ToString() == "OK")
                            {
                                ResponseResult BatchResponse = ptgroup.GetBatchResponse();

                                if (BatchResponse != null && BatchResponse.ResultCode != null)
                                {
                                    // A batch result other than "OK" is reported to the operator
                                    // as having no open batch, and no credit log entry is written
                                    // for it.
                                    if (BatchResponse.ResultTxt.ToString() != "OK")
                                    {
                                        string msg = "Result Code : " + BatchResponse.ResultCode.ToString() + "\r\n" + BatchResponse.ResultTxt.ToString() + "\r\nFound No Open Batch File";

                                        if (formCallBack != null)
                                        {
                                            Util.ShowMessageDialog(msg);
                                        }

                                        rtnCode = -1;
                                    }
                                    else
                                    {
                                        clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT SUCCESS] - " +
                                            "Vancode : " + vanCode + Environment.NewLine +
                                            "ResultCode = " + BatchResponse.ResultCode + Environment.NewLine +
                                            "ResultTxt = " + BatchResponse.ResultTxt + Environment.NewLine +
                                            "CreditCount = " + BatchResponse.CreditCount + Environment.NewLine +
                                            "CreditAmount = " + BatchResponse.CreditAmount + Environment.NewLine +
                                            "DebitCount = " + BatchResponse.DebitCount + Environment.NewLine +
                                            "DebitAmount = " + BatchResponse.DebitAmount + Environment.NewLine +
                                            "EBTCount = " + BatchResponse.EBTCount + Environment.NewLine +
                                            "EBTAmount = " + BatchResponse.EBTAmount + Environment.NewLine +
                                            "GiftCount = " + BatchResponse.GiftCount + Environment.NewLine +
                                            "GiftAmount = " + BatchResponse.GiftAmount + Environment.NewLine +
                                            "LoyaltyCount = " + BatchResponse.LoyaltyCount + Environment.NewLine +
                                            "LoyaltyAmount = " + BatchResponse.LoyaltyAmount + Environment.NewLine +
                                            "CashCount = " + BatchResponse.CashCount + Environment.NewLine +
                                            "CashAmount = " + BatchResponse.CashAmount + Environment.NewLine +
                                            "CHECKCount = " + BatchResponse.CHECKCount + Environment.NewLine +
                                            "CHECKAmount = " + BatchResponse.CHECKAmount + Environment.NewLine +
                                            "Timestamp = " + BatchResponse.Timestamp + Environment.NewLine +
                                            "Terminal ID = " + BatchResponse.TerminalID + Environment.NewLine +
                                            "Merchant ID = " + BatchResponse.MerchantID + Environment.NewLine +
                                            "HostTraceNum = " + BatchResponse.HostTraceNum + Environment.NewLine +
                                            "BatchNum = " + BatchResponse.BatchNum + Environment.NewLine +
                                            "AuthCode = " + BatchResponse.AuthCode + Environment.NewLine +
                                            "HostCode = " + BatchResponse.HostCode + Environment.NewLine +
                                            "HostResponse = " + BatchResponse.HostResponse + Environment.NewLine +
                                            "Message = " + BatchResponse.HostMessage + Environment.NewLine +
                                            "ExtData = " + BatchResponse.ExtData);

                                        rtnCode = 0;
                                    }
                                }
                                else
                                {
                                    clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                           "Vancode : " + vanCode + Environment.NewLine +
                                           "Unknown error: bg.BatchResponse is null.");

                                    if (formCallBack != null)
                                    {
                                        Util.ShowMessageDialog("Unknown error: bg.BatchResponse is null.");
                                    }

                                    rtnCode = -1;
                                }
                            }
                            else if (SettleResponse.ProcessTransCode.ToString() == "TimeOut")
                            {
                                clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                   "Vancode : " + vanCode + Environment.NewLine +
                                   "Timeout");

                                if (formCallBack != null)
                                {
                                    Util.ShowMessageDialog(clsConfig.getmsg("1763"));
                                }

                                rtnCode = -1;
                            }
                            else
                            {
                                clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                   "Vancode : " + vanCode + Environment.NewLine +
                                   "Process Trans Message : " + SettleResponse.ProcessTransMsg.ToString());

                                if (formCallBack != null)
                                {
                                    Util.ShowMessageDialog("Process Trans Message: " + SettleResponse.ProcessTransMsg.ToString());
                                }

                                rtnCode = -1;
                            }

                            // FOCUS is sent only when the code above finished without throwing. An
                            // exception skips it and is only logged.
                            if (formCallBack != null)
                            {
                                formCallBack("FOCUS");
                            }
                        }
                        catch (Exception ex_pl)
                        {
                            // The exception is logged, but rtnCode keeps its last value, -100 if
                            // nothing had assigned it, so the fallback prompt below still appears.
                            clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT]Receive - " +
                                   "Vancode : " + vanCode + Environment.NewLine + ex_pl.Message);
                        }

                        if (rtnCode != 0 && formCallBack != null)
                        {
                            using (var fm = new F_BAS_MESSAGE("Information", "Settlement failed.\nWould you like to close transactions anyway?\nIf yes, you need to batch out manually.", MsgBtn.OKCANCEL))
                            {
                                if (((Form)fm).ShowDialog() == DialogResult.OK)
                                {
                                    rtnCode = 0;
                                }
                                else
                                {
                                    rtnCode = -1;
                                }
                            }
                        }

                        break;

                    case "VN103":
                        string returnBalance = "", settlementResult = "";

                        // The host string joins the non-empty CF143 values 2 and 3 with a
                        // semicolon: "PC1" and "HOST" give "PC1;HOST". If only one is set, it is
                        // used alone.
                        string clientPC = clsConfig.codevals("CF143", 2);
                        string hostName = clsConfig.codevals("CF143", 3);
                        string host2Name = "";
                        if (!string.IsNullOrEmpty(clientPC))
                        {
                            host2Name = clientPC;
                        }
                        if (!string.IsNullOrEmpty(hostName))
                        {
                            if (!string.IsNullOrEmpty(clientPC))
                            {
                                host2Name += ";";
                            }
                            host2Name += hostName;
                        }

                        criGroup.HostName = host2Name;
                        criGroup.MerchantNumber = clsConfig.codevals("CF143", 5);
                        criGroup.SecureDeviceID = clsConfig.codevals("CF143", 10);
                        criGroup.ComPort = clsConfig.codevals("CF143", 6);
                        criGroup.TerminalName = clsConfig.codevals("CF143", 9);
                        criGroup.TerminalID = clsConfig.codevals("CF143", 8);
                        // ECRRefNum starts as the POS id and is replaced by the summary's
                        // OperatorID when the summary contains one.
                        criGroup.ECRRefNum = clsUtil.getposid();
                        criGroup.m_tranType = "BatchSummary";

                        ProcessDatacap cp = new ProcessDatacap();
                        returnBalance = cp.GetBatchSummary(criGroup);

                        XmlDocument xmlDoc = new XmlDocument();
                        // With XmlResolver set to null, the parser does not resolve external
                        // resources referenced by the response.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(returnBalance);

                        // If several CmdResponse nodes exist, the last one's values win. With
                        // none, status stays empty and the branch fails.
                        XmlNodeList Command_Response = xmlDoc.SelectNodes("/RStream/CmdResponse");
                        string status = "", textResponse = "";
                        foreach (XmlNode colNodes in Command_Response)
                        {
                            if (colNodes["CmdStatus"] != null)
                                status = colNodes["CmdStatus"].InnerText.Trim();

                            if (colNodes["TextResponse"] != null)
                                textResponse = colNodes["TextResponse"].InnerText.Trim();
                        }

                        if (status == "Success")
                        {
                            clsUtil.writecreditlog(Environment.NewLine + "[BATCH SUMMARY] - " +
                                "Vancode : " + vanCode + Environment.NewLine + returnBalance);

                            // Each summary field that is present is copied onto criGroup, so the
                            // batch number and totals reported by GetBatchSummary travel with the
                            // CloseBatch request.
                            XmlNodeList Batch_Summary = xmlDoc.SelectNodes("/RStream/BatchSummary");

                            foreach (XmlNode colNodes in Batch_Summary)
                            {
                                if (colNodes["OperatorID"] != null)
                                    criGroup.ECRRefNum = colNodes["OperatorID"].InnerText.Trim();

                                if (colNodes["BatchNo"] != null)
                                    criGroup.BatchNo = colNodes["BatchNo"].InnerText.Trim();

                                if (colNodes["BatchItemCount"] != null)
                                    criGroup.BatchItemCount = colNodes["BatchItemCount"].InnerText.Trim();

                                if (colNodes["NetBatchTotal"] != null)
                                    criGroup.NetBatchTotal = colNodes["NetBatchTotal"].InnerText.Trim();

                                if (colNodes["CreditPurchaseCount"] != null)
                                    criGroup.CreditPurchaseCount = colNodes["CreditPurchaseCount"].InnerText.Trim();

                                if (colNodes["CreditPurchaseAmount"] != null)
                                    criGroup.CreditPurchaseAmount = colNodes["CreditPurchaseAmount"].InnerText.Trim();

                                if (colNodes["CreditReturnCount"] != null)
                                    criGroup.CreditReturnCount = colNodes["CreditReturnCount"].InnerText.Trim();

                                if (colNodes["CreditReturnAmount"] != null)
                                    criGroup.CreditReturnAmount = colNodes["CreditReturnAmount"].InnerText.Trim();

                                if (colNodes["DebitPurchaseCount"] != null)
                                    criGroup.DebitPurchaseCount = colNodes["DebitPurchaseCount"].InnerText.Trim();

                                if (colNodes["DebitPurchaseAmount"] != null)
                                    criGroup.DebitPurchaseAmount = colNodes["DebitPurchaseAmount"].InnerText.Trim();

                                if (colNodes["DebitReturnCount"] != null)
                                    criGroup.DebitReturnCount = colNodes["DebitReturnCount"].InnerText.Trim();

                                if (colNodes["DebitReturnAmount"] != null)
                                    criGroup.DebitReturnAmount = colNodes["DebitReturnAmount"].InnerText.Trim();
                            }

                            criGroup.m_tranType = "BatchClose";
                            // An empty BatchItemCount, including the case where no BatchSummary
                            // node came back, counts as nothing to settle. The branch then fails
                            // without calling CloseBatch.
                            if (!String.IsNullOrEmpty(criGroup.BatchItemCount))
                            {
                                settlementResult = cp.CloseBatch(criGroup);
                                // The same XmlDocument is reloaded, and status and textResponse
                                // are overwritten by the close response.
                                xmlDoc.LoadXml(settlementResult);

                                Command_Response = xmlDoc.SelectNodes("/RStream/CmdResponse");
                                foreach (XmlNode colNodes in Command_Response)
                                {
                                    if (colNodes["CmdStatus"] != null)
                                        status = colNodes["CmdStatus"].InnerText.Trim();

                                    if (colNodes["TextResponse"] != null)
                                        textResponse = colNodes["TextResponse"].InnerText.Trim();
                                }

                                if (status == "Success")
                                {
                                    clsUtil.writecreditlog(Environment.NewLine + "[CLOSED BATCH] - " +
                                     "Vancode : " + vanCode + Environment.NewLine + settlementResult);

                                    rtnCode = 0;
                                }
                                else
                                {
                                    clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                        "Vancode : " + vanCode + Environment.NewLine + settlementResult);

                                    // The if governs the whole using statement, so without a
                                    // callback no dialog is created.
                                    if (formCallBack != null)
                                    using (var fm = new F_BAS_MESSAGE(clsConfig.getmsg("1309"), "The settlement wasn't succeeded. Please try again."))
                                    {
                                        ((Form)fm).ShowDialog();
                                    }

                                    rtnCode = -1;
                                }
                            }
                            else
                            {
                                clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                        "Vancode : " + vanCode + Environment.NewLine + "There are no transactions for the settlement.");

                                if (formCallBack != null)
                                using (var fm = new F_BAS_MESSAGE(clsConfig.getmsg("1309"), "There are no transactions for the settlement."))
                                {
                                    ((Form)fm).ShowDialog();
                                }

                                rtnCode = -1;
                            }
                        }
                        else
                        {
                            // A failed summary is logged but not shown. With a callback, the
                            // operator sees only the fallback prompt.
                            clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                   "Vancode : " + vanCode + Environment.NewLine + "Status Code : " + status + Environment.NewLine + "Error Message : " + textResponse);

                            rtnCode = -1;
                        }

                        if (rtnCode != 0 && formCallBack != null)
                        {
                            using (var fm = new F_BAS_MESSAGE("Information", "Settlement failed.\nWould you like to close transactions anyway?\nIf yes, you need to batch out manually.", MsgBtn.OKCANCEL))
                            {
                                if (((Form)fm).ShowDialog() == DialogResult.OK)
                                {
                                    rtnCode = 0;
                                }
                                else
                                {
                                    rtnCode = -1;
                                }
                            }
                        }

                        break;

                    case "VN104":
                        criGroup.m_tranType = "SETTLEMENT";
                        criGroup.MerchantName = clsConfig.codevals("CF143", 2);
                        criGroup.MerchantSiteID = clsConfig.codevals("CF143", 5);  //SiteID 번호
                        // In this branch MerchantNumber comes from CF143 value 4, whereas the
                        // VN100 and VN103 branches read it from value 5.
                        criGroup.MerchantNumber = clsConfig.codevals("CF143", 4);  //MID 번호

                        ResponseResult rsp_pm = new ResponseResult();
                        rsp_pm = new ProcessMerchantWarehouse().ProcessTransaction(criGroup);

                        // Success requires ResultCode "SUCCESS", ignoring case. The log lists
                        // response fields under their own captions, such as BatchNum as the
                        // transaction count and RefNum as the token.
                        if (rsp_pm.ResultCode.ToUpper() == "SUCCESS")
                        {
                            clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT SUCCESS] - " +
                                "Vancode : " + vanCode + Environment.NewLine +
                                "Authorization Code = " + rsp_pm.AuthCode + Environment.NewLine +
                                "Batch Amount = " + rsp_pm.ApprovedAmount + Environment.NewLine +
                                "Batch Status = " + rsp_pm.ResultCode + Environment.NewLine +
                                "Error Message = " + rsp_pm.ErrorMessage + Environment.NewLine +
                                "Extra Data = " + rsp_pm.ExtraData + Environment.NewLine +
                                "Token = " + rsp_pm.RefNum + Environment.NewLine +
                                "Transaction Count = " + rsp_pm.BatchNum + Environment.NewLine +
                                "Transaction Date = " + rsp_pm.Timestamp + Environment.NewLine);

                            rtnCode = 0;
                        }
                        else
                        {
                            clsUtil.writecreditlog(Environment.NewLine + "[SETTLEMENT ERROR] - " +
                                    "Vancode : " + vanCode + Environment.NewLine +
                                "Result Code : " + rsp_pm.ResultCode.ToString() + Environment.NewLine + 
                                "Error Message : " + rsp_pm.ErrorMessage.ToString());

                            string msgBox = "Result Code : " + rsp_pm.ResultCode.ToString() + "\r\n" + rsp_pm.ErrorMessage.ToString();
                            if (formCallBack != null)
                            using (var fm = new F_BAS_MESSAGE(clsConfig.getmsg("1309"), msgBox))
                            {
                                ((Form)fm).ShowDialog();
                            }

                            rtnCode = -1;
                        }

                        if (rtnCode != 0 && formCallBack != null)
                        {
                            using (var fm = new F_BAS_MESSAGE("Information", "Settlement failed.\nWould you like to close transactions anyway?\nIf yes, you need to batch out manually.", MsgBtn.OKCANCEL))
                            {
                                if (((Form)fm).ShowDialog() == DialogResult.OK)
                                {
                                    rtnCode = 0;
                                }
                                else
                                {
                                    rtnCode = -1;
                                }
                            }
                        }

                        break;

                    //NHN TeleCheck
                    case "VN105":
                        // VN105 and VN106 report success without contacting any device, so
                        // CashierOut marks SALE_AC rows settled straight away.
                        rtnCode = 0;

                        break;

                    case "VN106":
                        rtnCode = 0;
                        break;
                }
            }
            catch
            {
            }
            finally
            {
                if (vanCode.Trim() != "" && formCallBack != null)
                {
                    formCallBack("HIDE_WAIT");
                }
            }

            // The caller receives whatever the branch left: 0, -1 or -100.
            return rtnCode;
        }

        // 캐셔인
        public static Tuple<string, string> CashierIn(CLS_COMMON clsCommon, ArrayList al, string customAmt, string cashBox, double totalCash, string PosID, string EmpCode)
        {
            // Opens a cashier session. One batch inserts the CASH opening entry, the CASHIER_BANK
            // row with CLOSE_TYPE 0, and the CASHIER_CASHUNIT counts. The method returns HDATE
            // with the CASHIER_BANK HNO, the key CashierOut uses to read CASHIERIN.
            StringBuilder sb = new StringBuilder();

            int close_Type = 0;
            // HDATE is the system date as yyyyMMdd, and both GetHno calls receive it.
            string Hdt = DateTime.Now.ToString("yyyyMMdd");
            string Hno = "";

            // CashIn
            Hno = GetHno(close_Type, Hdt, "CASH");
            // The CASH row gets its own HNO from GetHno for table CASH. CASH_TYPE '0' separates
            // this opening entry from the '1' and '2' rows that CashierOut sums as paid in and
            // paid out.
            sb.AppendLine("INSERT INTO CASH (HDATE, HNO, CASHBOX, POS_ID, CASH_TYPE, ACCOUNT_CODE, AMT, REG_EMPCODE) ");
            sb.Append("VALUES ( '" + Hdt + "'");
            sb.Append(", '" + Hno + "'");
            sb.Append(", '" + cashBox + "'");
            sb.Append(", '" + PosID + "'");
            sb.Append(", '0', '7001', " + totalCash.ToString() ?? "");
            sb.Append(", '" + EmpCode + "')");
            sb.AppendLine("");

            // cashier_bank
            Hno = GetHno(close_Type, Hdt, "CASHIER_BANK");
            // Hno was reassigned from GetHno for CASHIER_BANK just before this line. That value,
            // not the CASH one, is shared by the bank row, the unit row and the returned tuple.
            sb.AppendLine("INSERT INTO CASHIER_BANK (HDATE, HNO, CASHBOX, POS_ID, CLOSE_TYPE, EMPLOYEE_CODE, CASHIER_TYPE, CASHIERIN, CASHERINAMT, IsStartOfDay)");
            sb.Append("VALUES ('" + Hdt + "'");
            sb.Append(", '" + Hno + "'");
            sb.Append(", '" + cashBox + "'");
            sb.Append(", '" + PosID + "'");
            sb.Append(", '" + close_Type + "'");
            sb.Append(", '" + EmpCode + "'");
            // CASHIERIN is stamped with the database server's GETDATE(), the value CashierOut
            // later uses as the start of its window.
            sb.Append(", 'C', GETDATE()");
            // IsStartOfDay is evaluated while the SQL is built, before these inserts run. It
            // reports 1 only when no CASHIER_BANK row is open on any POS.
            sb.Append(", " + totalCash.ToString() + ", " + IsStartOfDay()+")");
            sb.AppendLine("");

            sb.AppendLine("INSERT INTO CASHIER_CASHUNIT (HDATE, HNO, CASHBOX, CASHIER_TYPE, CLOSE_TYPE, CU100, CU101, CU102, CU103, CU104, CU105");
            sb.Append(", CU106, CU107, CU108, CU109, CU110, CU111, CU112, CU113, CU114, CU115, AMT)");
            sb.Append("VALUES ('" + Hdt + "'");
            sb.Append(", '" + Hno + "'");
            sb.Append(", '" + cashBox + "'");
            sb.Append(", 'C'");
            sb.Append(", '" + close_Type + "'");
            // FN_ArraytoString supplies the sixteen CU100 to CU115 values from al.
            sb.Append(", " + clsCommon.FN_ArraytoString(al, " ,", 16));
            // Commas are stripped from customAmt, and an empty value becomes 0: "1,250" is written
            // as 1250.
            sb.Append(", " + (customAmt.Replace(",", "") == "" ? "0" : customAmt.Replace(",", "")) + ")");
            sb.AppendLine("");

            int result = clsDBProcess.DBExec(Convert.ToString(sb), true);

            // The pair is the HDATE/HNO key that CashierOut and the report methods take as hdate
            // and hno.
            return new Tuple<string, string>(Hdt, Hno);
        }

        /// <summary>
        /// Produces the HNO for a new row in table CashType. The database function F_HDATEHNO
        /// receives the table name and the configured day-close time. When it returns at least
        /// twelve characters, everything from the ninth character on is the HNO. A shorter value
        /// falls back to the largest stored HNO for Hdt and G_Type, and an empty function result
        /// yields null.
        /// </summary>
        private static string GetHno(int G_Type, string Hdt, string CashType)
        {
            string Hno = "";
            string dayCloseTime = clsConfig.codevals("CF110", 2);
            // The day-close time is stored as HHmm and reformatted, so "0300" becomes "03:00". The
            // value must have at least four characters, or Substring throws.
            dayCloseTime = dayCloseTime.Substring(0, 2) + ":" + dayCloseTime.Substring(2, 2);
            string var_MaxHno = clsDBProcess.DBSelect(" SELECT dbo.F_HDATEHNO('" + CashType + "' , '" + dayCloseTime + "') ", true);

            if (var_MaxHno != "" && var_MaxHno != null)
            {
                // MaxHno가 존재하면 뒤의 숫자로 Hno 설정
                if (var_MaxHno.Length >= 12)
                {
                    // For "123456780007", the HNO is "0007". The first eight characters are not
                    // compared with Hdt.
                    Hno = var_MaxHno.Substring(8);
                }
                else
                {
                    // MaxHno가 존재하지 않으면 새로 채번
                    var_MaxHno = clsDBProcess.DBSelect(" SELECT MAX(HNO) " +            // MAX(HNO) 가져오기
                        " FROM " + CashType +             // 테이블 선택
                        " WHERE HDATE = '" + Hdt + "' " +               // 해당 날짜 내에서
                        " AND CLOSE_TYPE = '" + G_Type + "'", true);    // 해당하는 CloseType의 것을 찾기

                    // The stored maximum is returned unchanged. If the table has none for that
                    // date and close type, Hno stays empty.
                    if (var_MaxHno != "" && var_MaxHno != null)
                    {
                        Hno = var_MaxHno;
                    }
                }

                return Hno;
            }

            return null;
        }

        /// <summary>
        /// Returns 1 when CASHIER_BANK has no row with CLOSE_TYPE '0', meaning no drawer is open on
        /// any POS, and 0 otherwise. CashierIn stores the value as the IsStartOfDay of the row it
        /// inserts.
        /// </summary>
        private static int IsStartOfDay()
        {
            int result = 0;

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("SELECT * FROM CASHIER_BANK");
            sb.AppendLine("WHERE CLOSE_TYPE = '0'");
            sb.AppendLine("");

            DataTable dt = new DataTable();
            // Only whether any row comes back matters. The selected columns are never read.
            clsDBProcess.DBSelect(Convert.ToString(sb), dt, true, true);

            if (dt.Rows.Count < 1)
            {
                result = 1;
            }

            return result;
        }

        
        /// <summary>
        /// Fills a CashierOutReport_N for one session and returns in ds every table it loaded, in a
        /// fixed order. The order is: amount types 0, category totals 1, other activity 2, partial
        /// pay 3, estimated balance 4, item list 5, cash payments 6, cashier in/out 7, gift cards
        /// 8, collections 9, house accounts 10. Callers index ds by position, so that order must be
        /// kept. The derived totals are computed after all tables are read.
        /// </summary>
        public static CashierOutReport_N MakeReportsData(string hdate_from, string hno, int pos_id, string cashbox, out DataSet ds)
        {
            ds = new DataSet();

            CashierOutReport_N result = new CashierOutReport_N();

            ds.Tables.Add(ReportsRepository.REP_SALES_AMOUNT_TYPE_DETAIL(hdate_from, hno, pos_id, cashbox));
            // In every looped table, later rows overwrite earlier ones, so each query is expected
            // to return one summary row. An empty table leaves the fields at their defaults.
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow rw in ds.Tables[0].Rows)
                {
                    result.salecash = clsUtil.str2float(rw["CASHAMT"].ToString());
                    result.salecashcnt = clsUtil.str2float(rw["CASHCNT"].ToString());
                    result.salecard = clsUtil.str2float(rw["CARDAMT"].ToString());
                    result.salecardcnt = clsUtil.str2float(rw["CARDCNT"].ToString());
                    result.salecheck = clsUtil.str2float(rw["CHECKAMT"].ToString());
                    result.salecheckcnt = clsUtil.str2float(rw["CHECKCNT"].ToString());
                    // abctotal is cash plus card plus check only: 100, 50 and 25 give 175.
                    result.abctotal = result.salecash + result.salecard + result.salecheck;
                    result.salegift = clsUtil.str2float(rw["GIFTAMT"].ToString());
                    result.salegiftcnt = clsUtil.str2float(rw["GIFTCNT"].ToString());
                    result.salehouse = clsUtil.str2float(rw["HOUSEACCOUNTAMT"].ToString());
                    result.salehousecnt = clsUtil.str2float(rw["HOUSEACCOUNTCNT"].ToString());
                    result.salepoint = clsUtil.str2float(rw["POINTAMT"].ToString());
                    result.salepointcnt = clsUtil.str2float(rw["POINTCNT"].ToString());

                    result.pre_salecash = clsUtil.str2float(rw["PRE_CASHAMT"].ToString());
                    result.pre_salecashcnt = clsUtil.str2float(rw["PRE_CASHCNT"].ToString());
                    result.pre_salecard = clsUtil.str2float(rw["PRE_CARDAMT"].ToString());
                    result.pre_salecardcnt = clsUtil.str2float(rw["PRE_CARDCNT"].ToString());
                    result.pre_salecheck = clsUtil.str2float(rw["PRE_CHECKAMT"].ToString());
                    result.pre_salecheckcnt = clsUtil.str2float(rw["PRE_CHECKCNT"].ToString());
                    // pre_abctotal follows the same rule for the pre_ tender fields.
                    result.pre_abctotal = result.pre_salecash + result.pre_salecard + result.pre_salecheck;
                    result.pre_salegift = clsUtil.str2float(rw["PRE_GIFTAMT"].ToString());
                    result.pre_salegiftcnt = clsUtil.str2float(rw["PRE_GIFTCNT"].ToString());
                    result.pre_salehouse = clsUtil.str2float(rw["PRE_HOUSEACCOUNTAMT"].ToString());
                    result.pre_salehousecnt = clsUtil.str2float(rw["PRE_HOUSEACCOUNTCNT"].ToString());
                    result.pre_salepoint = clsUtil.str2float(rw["PRE_POINTAMT"].ToString());
                    result.pre_salepointcnt = clsUtil.str2float(rw["PRE_POINTCNT"].ToString());

                    result.CharityAmt = clsUtil.str2float(rw["CharityAmt"].ToString());
                    result.Pre_CharityAmt = clsUtil.str2float(rw["PreCharityAmt"].ToString());
                }
            }

            ds.Tables.Add(ReportsRepository.REP_SALESTOTAL_CATEGORY(hdate_from, hno, pos_id, cashbox));
            if (ds.Tables[1].Rows.Count > 0)
            {
                foreach (DataRow rw in ds.Tables[1].Rows)
                {
                    result.itemTotal = clsUtil.str2float(rw["TOTAMT"].ToString());
                    result.tax1 = clsUtil.str2float(rw["TAX1"].ToString());
                    result.tax2 = clsUtil.str2float(rw["TAX2"].ToString());
                    result.tax3 = clsUtil.str2float(rw["TAX3"].ToString());
                    result.discount = clsUtil.str2float(rw["DC_AMT"].ToString());
                    result.itemDC = clsUtil.str2float(rw["SALEDC_AMT"].ToString());
                    result.surcharge = clsUtil.str2float(rw["SURCHARGE"].ToString());
                    result.delcharge = clsUtil.str2float(rw["DEL_CHARGE"].ToString());
                    result.tip = clsUtil.str2float(rw["TIP_AMT"].ToString());
                    result.tip_adj = clsUtil.str2float(rw["TIP_ADJ"].ToString());
                }
            }

            ds.Tables.Add(ReportsRepository.REP_SUMMARY_OTHER_ACTIVITY(hdate_from, hno, pos_id, cashbox));
            if (ds.Tables[2].Rows.Count > 0)
            {
                foreach (DataRow rw in ds.Tables[2].Rows)
                {
                    // Only the four PAY_TYPE labels below are read, and other rows are ignored.
                    switch (rw["PAY_TYPE"].ToString())
                    {
                        case "PAY-IN-N-OUT":
                            result.tpaidtotal = clsUtil.str2float(rw["TAMT"].ToString());
                            break;
                        case "Refund":
                            result.trefundtotal = clsUtil.str2float(rw["TAMT"].ToString());
                            break;
                        case "Void":
                            result.tvoidtotal = clsUtil.str2float(rw["TAMT"].ToString());
                            break;
                        case "House Account":
                            result.thousetotal = clsUtil.str2float(rw["TAMT"].ToString());
                            break;
                    }
                }
            }

            ds.Tables.Add(ReportsRepository.SPC_PARTIALPAY(hdate_from, hno, pos_id, cashbox));
            if (ds.Tables[3].Rows.Count > 0)
            {
                foreach (DataRow rw in ds.Tables[3].Rows)
                {
                    result.pending = clsUtil.str2float(rw["PENDINGAMT"].ToString());
                    result.pendingcnt = clsUtil.str2float(rw["PENDINGCNT"].ToString());
                }
            }

            // Tables 4 and 5 are added without being read here. Table 5 is the item list
            // PrintCashierOut prints.
            ds.Tables.Add(ReportsRepository.REP_ESTIMATED_BALANCE_DETAIL(hdate_from, hno, pos_id, cashbox));

            ds.Tables.Add(ReportsRepository.REP_CASHOUTITEMLIST(hdate_from, hno, pos_id, cashbox));

            result.cashinamt = Convert.ToDouble(ReportsRepository.F_BEGINNING_BALANCE(hdate_from, hno, cashbox));
            result.CashTotal = Convert.ToDouble(ReportsRepository.F_CASH_TOTAL(hdate_from, hno, pos_id, cashbox));

            ds.Tables.Add(ReportsRepository.SPC_CASH_PAYMENT(hdate_from, hno, pos_id, cashbox));
            if (ds.Tables[6].Rows.Count > 0)
            {
                foreach (DataRow rw in ds.Tables[6].Rows)
                {
                    // cash_type "1" rows feed CashPayIn, and every other value, not just "2",
                    // feeds CashPayOut.
                    if (rw["cash_type"].ToString() == "1")
                    {
                        result.CashPayIn = clsUtil.str2float(rw["TAMT"].ToString());
                    }
                    else
                    {
                        result.CashPayOut = clsUtil.str2float(rw["TAMT"].ToString());
                    }
                }
            }

            ds.Tables.Add(ReportsRepository.SPC_CASHIER_INOUT_AMOUNT(hdate_from, hno, pos_id, cashbox));
            if (ds.Tables[7].Rows.Count > 0)
            {
                foreach (DataRow rw in ds.Tables[7].Rows)
                {
                    result.CashInAmt = clsUtil.str2float(rw["CASHERINAMT"].ToString());
                    result.CashOutAmt = clsUtil.str2float(rw["CASHEROUTAMT"].ToString());
                }
            }

            ds.Tables.Add(ReportsRepository.SPC_GIFTCARD(hdate_from, hno, pos_id, cashbox));
            if (ds.Tables[8].Rows.Count > 0)
            {
                foreach (DataRow rw in ds.Tables[8].Rows)
                {
                    result.giftActcnt = clsUtil.str2float(rw["ACT_CNT"].ToString());
                    result.giftAct = clsUtil.str2float(rw["ACT_AMT"].ToString());
                    result.giftAddcnt = clsUtil.str2float(rw["RECH_CNT"].ToString());
                    result.giftAdd = clsUtil.str2float(rw["RECH_AMT"].ToString());
                }
            }

            ds.Tables.Add(ReportsRepository.TotalCashCollectionsRep(hdate_from, hno, pos_id, cashbox));
            if (ds.Tables[9].Rows.Count > 0)
            {
                // Only the first row's TotalCash is used.
                result.CashCollections = clsUtil.str2float(ds.Tables[9].Rows[0]["TotalCash"].ToString());
            }

            ds.Tables.Add(ReportsRepository.HouseAccountDetails(hdate_from, hno, pos_id, cashbox));

            if (ds.Tables[10].Rows.Count > 0)
            {
                // Each house-account figure selects the row for one PayCode. SingleOrDefault
                // throws if a PayCode appears twice, and passes null to str2float when the code is
                // absent.
                result.housecashcnt = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m=>m["PayCode"].ToString()== "PY100").Select(m=>m["PayCount"].ToString()).SingleOrDefault());
                result.housecash = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY100").Select(m => m["Total"].ToString()).SingleOrDefault());

                result.housecardcnt = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY101").Select(m => m["PayCount"].ToString()).SingleOrDefault());
                result.housecard = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY101").Select(m => m["Total"].ToString()).SingleOrDefault());

                result.housecheckcnt = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY102").Select(m => m["PayCount"].ToString()).SingleOrDefault());
                result.housecheck = clsUtil.str2float(ds.Tables[10].Rows.Cast<DataRow>().Where(m => m["PayCode"].ToString() == "PY102").Select(m => m["Total"].ToString()).SingleOrDefault());
            }

            // SalesTotal is item total plus three taxes, minus discount, plus surcharge and
            // delivery charge; itemDC is not part of it. For 1000, taxes of 50, 0 and 0, a
            // discount of 30, a surcharge of 10 and a delivery charge of 5, it comes to 1035.
            result.SalesTotal = result.itemTotal + result.tax1 + result.tax2 + result.tax3 - result.discount + result.surcharge + result.delcharge;
            // The in/out times are read as strings for printing and take no part in the totals.
            result.CashierIn = ReportsRepository.F_CASHIERBANK_CASHIERIN(hdate_from, hno, cashbox);
            result.CashierOut = ReportsRepository.F_CASHIERBANK_CASHIEROUT(hdate_from, hno, cashbox);
            // saletotal adds all six sale tenders, while etotal repeats the three in abctotal.
            result.saletotal = result.salecash + result.salecard + result.salecheck + result.salegift + result.salepoint + result.salehouse;
            result.pre_saletotal = result.pre_salecash + result.pre_salecard + result.pre_salecheck + result.pre_salegift + result.pre_salepoint + result.pre_salehouse;
            result.etotal = result.salecash + result.salecard + result.salecheck;

            // With no cash box given, the delivery shortage is summed over every cash box for the
            // session.
            if (string.IsNullOrEmpty(cashbox))
            {
                result.CashDelShort = double.Parse(clsDBProcess.DBSelect(string.Format(@"select isnull(sum(AMOUNT), 0) FROM DEL_SHORT_H where HDATE='{0}' AND HNO='{1}' ", hdate_from, hno), true));
            }
            else
            {
                result.CashDelShort = double.Parse(clsDBProcess.DBSelect(string.Format(@"select isnull(sum(AMOUNT), 0) FROM DEL_SHORT_H where HDATE='{0}' AND HNO='{1}' and CASHBOX='{2}' ", hdate_from, hno, cashbox), true));
            }

            // The shortage is negated so that it lowers the expected cash, as CashierOut does.
            result.CashDelShort = result.CashDelShort * -1;
            // CashRegister is the cash the drawer should hold. Opening 200, cash sales 500, paid
            // in 50, paid out 30, charity 10, collections 20 and a 25 shortage give
            // 200+500+50−30+10+20−25 = 725.
            result.CashRegister = result.cashinamt + result.CashTotal + result.CashPayIn - result.CashPayOut + result.CharityAmt + result.CashCollections + result.CashDelShort;
            // CashDifAmt compares the counted closing amount with that expectation: counting 720
            // against 725 gives -5.
            result.CashDifAmt = result.CashOutAmt - result.CashRegister;

            return result;
        }
    }
}
