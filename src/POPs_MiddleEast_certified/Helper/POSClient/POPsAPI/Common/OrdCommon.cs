/*
 * Builds refund receipts and a card-void slip as ordered lists of text lines and PRTF(...) tokens,
 * written into the caller's ArrayList. MakeSaleBill first reads the original sale header by
 * receipt number. It then appends the shop header, optional demo and check-number lines, item
 * lines with negated quantity and price, totals, a tender block chosen by _type, and a footer,
 * with clsConfig.codevals settings switching parts on or off at each step. When the item-grouping
 * setting is on, it also sends the item rows through a scratch table TMP_RINFO, which one SQL
 * batch creates and drops. MakeCardVoidBill touches no database and writes a short fixed slip.
 */
using ZENMETOR.Util;
using Models;
using POPsMiddleEast_Certify.Helper;
using PrintXP.POSPrinter;
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Fills _al with a refund receipt for the sale whose HDATE+HNO equals orgrecno.
        /// Quantities, prices and tender amounts are printed multiplied by -1, while _nettotal,
        /// _taxtotal and _dcall print as passed. _dt supplies the item rows, and those rows may be
        /// altered, as described at the grouping step below.
        /// </summary>
        public void MakeSaleBill(string orgrecno, string _type, DataTable _dt, ArrayList _al, PAYINFO _payinfo, double _dcall, double _nettotal, double _taxtotal, PrintTarget _enmPrintTarget)
        {
            string strformat = "";
            // Line width in characters handed to aligndouble and RecpForm. The order-type line
            // uses half of it, 21.
            int PRTMAXWITH = 42;

            ArrayList arrData = new ArrayList();
            DataSet ds = new DataSet();

            String strWaiterOP = String.Empty;
            // Picks which employee-code column is passed to F_GETEMPNAME: SERVER_EMPCODE when this
            // setting is "1", otherwise REG_EMPCODE. The name is spliced into the SQL text as a
            // column name.
            if (clsConfig.codevals("CF124", 7) == "1")
            { strWaiterOP = "SERVER_EMPCODE"; }
            else
            { strWaiterOP = "REG_EMPCODE"; }

            // Column order matters: the loop below reads dr[0] as the table name, dr[1] as the
            // employee name and dr[2] as BUSI_TYPE by index. The code also reads CHECK_LINK and
            // REG_DATE by name from row 0. Single quotes in orgrecno are doubled before being
            // placed in the literal.
            arrData.Add("select dbo.F_GETTABLENAME(tab_code),dbo.F_GETEMPNAME(" + strWaiterOP + ") " + Environment.NewLine
                + ", SH.BUSI_TYPE, check_link, TAMT as TOTALDUE, SH.REG_DATE from SALE_H SH " + Environment.NewLine
                + "where SH.hdate+SH.hno = '" + (orgrecno ?? "").Replace("'", "''") + "'");

            // Fills strformat, the numeric format string used for every amount printed below.
            clsConfig.getformat("110", ref strformat);
            clsDBProcess.DBSelect(arrData, ds);


            // Any earlier contents of the caller's list are discarded, so the list holds only this
            // receipt.
            _al.Clear();
            _al.Add("CHECK");
            _al.Add("PRTF(@)");
            if (clsConfig.codevals("CF120", 1) == "1")
            {
                _al.Add("PRTF(ALIGN,C)");
                _al.Add("PRTF(IMAGE, 0)");
            }
            _al.Add("PRTF(ALIGN,C)");

            _al.Add("PRTF(BOLD1,1)");
            _al.Add("PRTF(FONT,1)");

            _al.Add(clsConfig.codevals("CF100", 1));

            _al.Add("PRTF(FONT,0)");

            if (clsConfig.codevals("CF100", 4).Length > 0)
            { _al.Add(clsConfig.codevals("CF100", 4)); }

            // The three address parts are joined with single spaces whenever any one of them is
            // non-empty, so empty parts leave extra spaces in the line.
            if (clsConfig.codevals("CF100", 11).Length > 0 ||
                clsConfig.codevals("CF100", 12).Length > 0 ||
                clsConfig.codevals("CF100", 5).Length > 0)
            {
                _al.Add(clsConfig.codevals("CF100", 11) + " " +
                        clsConfig.codevals("CF100", 12) + " " +
                        clsConfig.codevals("CF100", 5));
            }

            if (clsConfig.codevals("CF100", 6).Length > 0)
            { _al.Add(clsConfig.codevals("CF100", 6)); }

            #region POP H/O POP-932-1007 in case Post API phase2
            _al.Add("PRTF(FONT,0)");
            _al.Add("PRTF(BOLD1,0)");
            _al.Add("");
            // strappdate is read as yyyyMMddHHmmss and printed as MM/dd/yyyy HH:mm:ss. It must
            // have at least 14 characters, or Substring throws ArgumentOutOfRangeException.
            if (_payinfo.vncode == "VN106" && !String.IsNullOrEmpty(_payinfo.strappdate))
            {
                string tdate = _payinfo.strappdate;
                string strY = tdate.Substring(0, 4);
                string strM = tdate.Substring(4, 2);
                string strD = tdate.Substring(6, 2);
                string strH = tdate.Substring(8, 2);
                string strMin = tdate.Substring(10, 2);
                string strSec = tdate.Substring(12, 2);
                _al.Add("Original Sale: " + strM + "/" + strD + "/" + strY + " " + strH + ":" + strMin + ":" + strSec);
                _al.Add("");
                _al.Add(aligndouble("MID : " + _payinfo.MerchantID, "TID : " + _payinfo.TerminalID, PRTMAXWITH));
                #endregion
            }
            else
                _al.Add("");

            // A DEMO registration adds a banner line between the REVR on and off tokens.
            if (ActiviationHelper.GetInfo().Type == RegType.DEMO)
            {
                String ALIGN = "REVR";
                _al.Add("PRTF(" + ALIGN + ",1)");

                _al.Add("PRTF(FONT,5)");
                _al.Add("PRTF(BOLD1,1)");
                _al.Add("This is demo version.");
                _al.Add("");

                _al.Add("PRTF(" + ALIGN + ",0)");
            }

            _al.Add("PRTF(BOLD1,2)");
            _al.Add("PRTF(FONT,2)");
            _al.Add("Refund");
            _al.Add("PRTF(FONT,0)");

            _al.Add("PRTF(BOLD1,0)");
            _al.Add("PRTF(ALIGN,L)");
            _al.Add("");

            // ITをMASKさせる処理
            if (clsConfig.codevals("CF120", 19) != "1")
            {
                _al.Add("PRTF(BOLD1,2)");
                _al.Add("PRTF(FONT,2)");
                _al.Add("PRTF(ALIGN,C)");
                _al.Add(MaskCheckNo(ds.Tables[0].Rows[0]["CHECK_LINK"].ToString()));

                _al.Add("PRTF(FONT,0)");
                _al.Add("PRTF(BOLD1,0)");
                _al.Add("PRTF(ALIGN,L)");
                _al.Add("");
            }

            _al.Add(aligndouble("", "POS ID : " + clsUtil.getposid(), PRTMAXWITH));
            _al.Add("PRTF(BOLD1,1)");
            _al.Add("PRTF(FONT,2)");

            // Prints one line per header row. BUSI_TYPE "E" prints EAT IN and "R" prints DELIVERY
            // in place of the table name; any other value prints the table name from column 0.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                if (dr[2].ToString().Trim() == "E")
                { _al.Add(aligndouble("EAT IN", dr[1].ToString(), PRTMAXWITH / 2)); }
                else if (dr[2].ToString().Trim() == "R")
                { _al.Add(aligndouble("DELIVERY", dr[1].ToString(), PRTMAXWITH / 2)); }
                else
                    _al.Add(aligndouble(dr[0].ToString(), dr[1].ToString(), PRTMAXWITH / 2));

            }
            _al.Add("PRTF(BOLD1,0)");
            _al.Add("PRTF(FONT,0)");
            _al.Add(line);
            _al.Add("PRTF(ALIGN,C)");
            _al.Add(RecpForm("QTY", "NAME", "AMOUNT", PRTMAXWITH));
            _al.Add(line);
            _al.Add("PRTF(ALIGN,L)");

            // Grouping mode: the item rows are merged through SQL before printing. Without it, the
            // else branch prints each row of _dt exactly as given.
            if (clsConfig.codevals("CF120", 10) == "1")
            {
                StringBuilder sb = new StringBuilder();
                DataSet ds2 = new DataSet();

                sb.AppendLine("IF EXISTS (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='TMP_RINFO')");
                sb.AppendLine("BEGIN");
                sb.AppendLine("DROP TABLE TMP_RINFO");
                sb.AppendLine("END");
                // The table is dropped first if it exists, so a leftover TMP_RINFO from an earlier
                // run does not make CREATE TABLE fail.
                sb.AppendLine("CREATE TABLE dbo.TMP_RINFO( ");
                sb.AppendLine("SNO  int, HDATE char(8), HNO  char(4), ");
                sb.AppendLine("PRICE numeric(11,3), NAME nvarchar(256), QTY numeric(11,3)) ");
                // Empty SNO, HNO, PRICE or QTY are set to 0 in the caller's DataTable itself. This
                // matters because SNO, PRICE and QTY are spliced unquoted, and an empty value
                // would leave a gap in VALUES. Text values have their quotes doubled.
                foreach (DataRow dr in _dt.Rows)
                {
                    if (dr["SNO"] == null || dr["SNO"].ToString() == "") { dr["SNO"] = 0; }
                    if (dr["HNO"] == null || dr["HNO"].ToString() == "") { dr["HNO"] = 0; }
                    if (dr["PRICE"] == null || dr["PRICE"].ToString() == "") { dr["PRICE"] = 0; }
                    if (dr["QTY"] == null || dr["QTY"].ToString() == "") { dr["QTY"] = 0; }

                    sb.AppendLine("INSERT INTO TMP_RINFO(SNO, HDATE, HNO, PRICE, NAME, QTY) ");
                    sb.AppendLine("VALUES (" + dr["SNO"] + ",'" + dr["HDATE"].ToString().Replace("'", "''") + "','" + dr["HNO"].ToString().Replace("'", "''") + "'," + dr["PRICE"] + ",N'" + dr["NAME"].ToString().Replace("'", "''") + "'," + dr["QTY"] + ")");
                }


                // The result has three parts. Weighted items, WEIGHTCHK = '1', stay one row each.
                // Non-weighted items are summed per NAME and PRICE, separately for QTY >= 0 and
                // QTY < 0. For example, the same item at one price with rows of qty 1 and 2
                // becomes one row of qty 3 and prints as -3. A +1 and a -1 are not netted to zero.
                // A row with no matching SALE_D line of LNO = 0 is dropped.
                sb.AppendLine("		SELECT SNO, HDATE, HNO, PRICE, NAME, QTY");
                sb.AppendLine("		FROM TMP_RINFO A ");
                sb.AppendLine("		WHERE EXISTS (SELECT SNO ");
                sb.AppendLine("						FROM SALE_D B ");
                sb.AppendLine("						WHERE A.HDATE = B.HDATE ");
                sb.AppendLine("						  AND A.HNO = B.HNO ");
                sb.AppendLine("						  AND A.SNO =B.SNO ");
                sb.AppendLine("						  AND B.LNO = 0 ");
                sb.AppendLine("						  AND B.ITEM_CODE IN (SELECT ITEM_CODE FROM ITEM WHERE WEIGHTCHK = '1')) ");
                sb.AppendLine("");
                sb.AppendLine("		UNION ALL /* not weighted item and qty >= 0 */ ");
                sb.AppendLine("		SELECT MAX(SNO), MAX(HDATE), MAX(HNO), PRICE, NAME, SUM(QTY) ");
                sb.AppendLine("		FROM TMP_RINFO A ");
                sb.AppendLine("		WHERE EXISTS (SELECT SNO ");
                sb.AppendLine("						FROM SALE_D B ");
                sb.AppendLine("						WHERE A.HDATE = B.HDATE ");
                sb.AppendLine("						  AND A.HNO = B.HNO ");
                sb.AppendLine("						  AND A.SNO =B.SNO ");
                sb.AppendLine("						  AND B.LNO = 0 ");
                sb.AppendLine("						  AND B.ITEM_CODE IN (SELECT ITEM_CODE FROM ITEM WHERE ISNULL(WEIGHTCHK, '') <> '1')) ");
                sb.AppendLine("		AND QTY >= 0");
                sb.AppendLine("		GROUP BY NAME, PRICE");
                sb.AppendLine("");
                sb.AppendLine("		UNION ALL /* not weighted item and qty < 0 */ ");
                sb.AppendLine("		SELECT MAX(SNO), MAX(HDATE), MAX(HNO), PRICE, NAME, SUM(QTY) ");
                sb.AppendLine("		FROM TMP_RINFO A");
                sb.AppendLine("		WHERE EXISTS (SELECT SNO ");
                sb.AppendLine("						FROM SALE_D B ");
                sb.AppendLine("						WHERE A.HDATE = B.HDATE ");
                sb.AppendLine("						  AND A.HNO = B.HNO ");
                sb.AppendLine("						  AND A.SNO =B.SNO ");
                sb.AppendLine("						  AND B.LNO = 0 ");
                sb.AppendLine("						  AND B.ITEM_CODE IN (SELECT ITEM_CODE FROM ITEM WHERE ISNULL(WEIGHTCHK, '') <> '1')) ");
                sb.AppendLine("		AND QTY < 0");
                sb.AppendLine("		GROUP BY NAME, PRICE ");
                sb.AppendLine("ORDER BY HDATE, HNO, SNO ");
                sb.AppendLine("");
                sb.AppendLine("DROP TABLE dbo.TMP_RINFO ");


                // On a return value of 0, the caller's table is emptied and the local _dt is
                // switched to the grouped result. On any other return value, the ungrouped rows
                // are printed.
                if (clsDBProcess.DBSelect(sb.ToString(), ds2, true) == 0)
                {
                    _dt.Clear();
                    _dt = ds2.Tables[0];
                }

                foreach (DataRow dr in _dt.Rows)
                {
                    // For example, QTY 2 and PRICE 3.5 print as -2 and as -3.5 formatted with
                    // strformat.
                    string strQry = (clsUtil.str2float(dr["QTY"].ToString()) * -1).ToString();
                    string strNm = dr["NAME"].ToString();
                    string strPrc = (clsUtil.str2float(dr["PRICE"].ToString()) * -1).ToString(strformat);

                    _al.Add(RecpForm(strQry, strNm, strPrc, PRTMAXWITH));

                }
            }
            else
            {
                foreach (DataRow dr in _dt.Rows)
                {
                    string strQry = (clsUtil.str2float(dr["QTY"].ToString()) * -1).ToString();
                    string strNm = dr["NAME"].ToString();
                    string strPrc = (clsUtil.str2float(dr["PRICE"].ToString()) * -1).ToString(strformat);

                    _al.Add(RecpForm(strQry, strNm, strPrc, PRTMAXWITH));
                }
            }



            _al.Add(line);

            _al.Add("PRTF(BOLD1,1)");
            _al.Add(aligndouble("Sub Total", " : ", _nettotal.ToString(strformat), PRTMAXWITH));
            _al.Add(aligndouble("TAX", " : ", _taxtotal.ToString(strformat), PRTMAXWITH));

            // The discount line appears only for a positive _dcall. Zero or negative values print
            // nothing.
            if (_dcall > 0d)
            {
                _al.Add(aligndouble("Discount", " : ", _dcall.ToString(strformat), PRTMAXWITH));
            }

            _al.Add("PRTF(BOLD1,0)");
            _al.Add(line);

            _al.Add("PRTF(FONT,1)");

            // "CARD" prints the entry method as Swiped and "CARD1" as Terminal. Both share the
            // card block below.
            if (_type == "CARD" || _type == "CARD1")
            {
                #region Switch key 처리
                bool blstrSwitchKey = false;

                // The threshold comes from this setting, with an empty value read as 0. A
                // threshold of 0 or less never sets the flag. With a threshold of 25 and dpayed of
                // 10, the flag is set, and the merchant copy then shows strSignExempt in place of
                // the SIGN line.
                if ((string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))) > 0)
                {
                    if (_payinfo.dpayed < (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))))
                    {
                        blstrSwitchKey = true;
                    }
                }
                #endregion

                _al.Add(aligndouble(_payinfo.TenderType + " CARD", " : ", (_payinfo.dpayed * -1).ToString(strformat), PRTMAXWITH));
                _al.Add("PRTF(FONT,0)");

                if (_type == "CARD")
                    _al.Add(aligndouble("  Entry Method", " : ", "Swiped", PRTMAXWITH));
                else
                    _al.Add(aligndouble("  Entry Method", " : ", "Terminal", PRTMAXWITH));

                // VN106 puts TranType and strcpname in the label and uses 8 asterisks. Other
                // vendors use "Account No" and 12 asterisks. Either way the asterisks come before
                // the result of CreditInfo.creditlast4digit.
                if (!string.IsNullOrEmpty(_payinfo.strcardno))
                {
                    if (_payinfo.vncode == "VN106")
                        _al.Add(aligndouble("  " + _payinfo.TranType + " " + _payinfo.strcpname, " : ", "********" + CreditInfo.creditlast4digit(_payinfo.strcardno), PRTMAXWITH));
                    else
                        _al.Add(aligndouble("  Account No", " : ", "************" + CreditInfo.creditlast4digit(_payinfo.strcardno), PRTMAXWITH));
                }
                // Only the presence of an expiry date is checked. The printed value is always the
                // fixed text XX/XX.
                if (!string.IsNullOrEmpty(_payinfo.strcardexpdate))
                {
                    _al.Add(aligndouble("  Expiration Date", " : ", "XX/XX", PRTMAXWITH));
                }

                if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                { _al.Add(aligndouble("  Card Holder", " : ", _payinfo.CustomerName, PRTMAXWITH)); }


                // Skipped for VN106, because strcpname already appears in the account-number label
                // for that vendor.
                if (!string.IsNullOrEmpty(_payinfo.strcpname) && _payinfo.vncode != "VN106")
                { _al.Add(aligndouble("  Card Brand", " : ", _payinfo.strcpname, PRTMAXWITH)); }

                // Values longer than 12 characters keep only their last 12. For example, a
                // 16-character ID starts printing at index 4.
                if (!string.IsNullOrEmpty(_payinfo.strTroutID))
                {
                    String strTroutID = _payinfo.strTroutID;
                    if (strTroutID.Length > 12)
                    {
                        strTroutID = _payinfo.strTroutID.Substring(strTroutID.Length - 12, 12);
                    }

                    if (_payinfo.vncode == "VN106")
                        _al.Add(aligndouble("  APPROVAL", " : ", strTroutID, PRTMAXWITH));
                    else
                        _al.Add(aligndouble("  TroutD No", " : ", strTroutID, PRTMAXWITH));
                }

                _al.Add("  ----------------------------------------");

                _al.Add("PRTF(BOLD1,1)");
                // With a card number, the credit amount, refund message and merchant signature
                // area are printed. Without one, only the REFUND AMOUNT line is printed.
                if (!string.IsNullOrEmpty(_payinfo.strcardno))
                {
                    _al.Add(aligndouble("  CREDIT AMOUNT", " : ", (_payinfo.dpayed * -1).ToString(strformat), PRTMAXWITH));

                    #region REFUND
                    _al.Add(line);
                    _al.Add("");
                    _al.Add("PRTF(FONT,0)");
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add(strRefundMsg);
                    _al.Add("PRTF(ALIGN,L)");
                    _al.Add("");
                    _al.Add("");
                    #region Sign 출력
                    // A signature area is printed only on the merchant copy. The customer copy
                    // gets neither the SIGN line nor the exemption text.
                    if (_enmPrintTarget == PrintTarget.MERCHANT && !blstrSwitchKey)
                    {
                        _al.Add("PRTF(FONT,2)");

                        _al.Add("PRTF(LINE,2)");
                        _al.Add("SIGN : " + new String(' ', 14));
                        _al.Add("PRTF(LINE,0)");

                        _al.Add("PRTF(FONT,0)");
                        _al.Add("PRTF(ALIGN,C)");
                        if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                        {
                            _al.Add(_payinfo.CustomerName);
                        }
                        _al.Add("PRTF(ALIGN,L)");
                        _al.Add("PRTF(FONT,2)");
                    }
                    else if (_enmPrintTarget == PrintTarget.MERCHANT)
                    {
                        _al.Add("");
                        _al.Add("PRTF(FONT,0)");
                        _al.Add("PRTF(ALIGN,C)");
                        _al.Add(strSignExempt);

                        _al.Add("PRTF(ALIGN,L)");
                        _al.Add("");
                        _al.Add("");
                        _al.Add("PRTF(ALIGN,L)");
                        _al.Add("PRTF(FONT,2)");
                    }
                    #endregion
                    #endregion
                }
                else
                {
                    _al.Add(aligndouble("  REFUND AMOUNT", ":", (_payinfo.dpayed * -1).ToString(strformat), PRTMAXWITH));
                }
                _al.Add("PRTF(BOLD1,0)");
            }
            else if (_type == "CASH")
            {
                _al.Add(aligndouble("CASH", " : ", (_payinfo.dpayed * -1).ToString(strformat), PRTMAXWITH));
            }
            else if (_type == "POINT")
            {
                // The point block is printed only when the balance query returns a non-empty
                // value. The printed amount is dpayed negated, not the balance.
                string strPoint = clsDBProcess.DBSelect("select (addpoint - usepoint) from customer where customer_code = '" + (_payinfo.strcustomercode ?? "").Replace("'", "''") + "'", true);
                string strNm = clsDBProcess.DBSelect("SELECT dbo.F_GETCUSTOMERNAME('" + (_payinfo.strcustomercode ?? "").Replace("'", "''") + "')", true);
                if (!string.IsNullOrEmpty(strPoint))
                {
                    double dsass = clsUtil.str2float(strPoint);
                    _al.Add(aligndouble("POINT", string.Empty, (_payinfo.dpayed * -1).ToString(strformat), PRTMAXWITH));
                    _al.Add("PRTF(FONT,0)");
                }
            }
            else if (_type == "GIFT")
            {
                _al.Add(aligndouble("GIFT", string.Empty, (_payinfo.dpayed * -1).ToString(strformat), PRTMAXWITH));
                _al.Add("PRTF(FONT,0)");
                _al.Add(aligndouble("  GIFT CARD NO : ", _payinfo.strcardno, PRTMAXWITH));
                // Prints dchange as the remaining balance without negating it.
                _al.Add(aligndouble("  REMAINING BALANCE : ", string.Empty, _payinfo.dchange.ToString(strformat), PRTMAXWITH));
            }

            // Table Number or Pager No.
            if (m_tinfo.TablePagerNo != null)
            {
                _al.Add("");
                _al.Add("PRTF(ALIGN,C)");
                _al.Add("PRTF(FONT,1)");

                _al.Add("PRTF(BOLD1,0)");
                _al.Add(m_tinfo.TablePagerLabel + " : " + m_tinfo.TablePagerNo);


                _al.Add("PRTF(FONT,0)");
                _al.Add("");
            }

            _al.Add("PRTF(FONT,0)");
            _al.Add(line);
            _al.Add("PRTF(BOLD1,0)");

            #region POP-ICA ADD 2021-11-29
            // An empty value or "0" prints the current local time, and "1" prints the original
            // REG_DATE. Any other value prints no time line at all.
            switch (clsConfig.codevals("CF120", 18))
            {
                case "":
                case "0":
                    _al.Add(DateTime.Now.ToString());
                    break;
                case "1":
                    _al.Add(ds.Tables[0].Rows[0]["REG_DATE"].ToString());
                    break;
            }
            #endregion POP-ICA ADD 2021-11-29

            _al.Add("");
            _al.Add("PRTF(ALIGN,L)");
            _al.Add(clsConfig.codevals("CF120", 20));
            _al.Add("PRTF(ALIGN,C)");

            if (_payinfo.vncode == "VN106")
            {
                _al.Add("");
                _al.Add(strRefundPolicytMsg);
            }

            if (!string.IsNullOrEmpty(_payinfo.RefundReason))
            {
                _al.Add("PRTF(ALIGN,L)");
                _al.Add("");
                _al.Add("REFUND REASON: ");
                _al.Add(_payinfo.RefundReason);
                _al.Add("PRTF(ALIGN,C)");
            }

            // check_link must have at least 8 characters. The barcode encodes it from index 2, and
            // the text line splits it after 8. For example, ABCDEFGHIJ prints the barcode CDEFGHIJ
            // and the text ABCDEFGH-IJ.
            if (clsConfig.codevals("CF120", 13).ToString() == "1")
            {
                _al.Add("\x001dh" + "\x0050");// Set barcode height ( 0x50 = 80 )
                _al.Add("\x001dw" + "\x0002");// Set barcode width ( 0x02 = 2 )
                _al.Add(EpsonESCCommand.PrintBarcode1(EpsonESCCommand.BarcodeType1.CODE39, ds.Tables[0].Rows[0]["check_link"].ToString().Substring(2)));
                _al.Add(ds.Tables[0].Rows[0]["check_link"].ToString().Substring(0, 8) + "-" + ds.Tables[0].Rows[0]["check_link"].ToString().Substring(8));
                _al.Add("");
            }

            // Only MERCHANT and CUSTOMER add a copy label. Any other target prints none.
            switch (_enmPrintTarget)
            {
                case PrintTarget.MERCHANT:
                    _al.Add("Merchant Copy");
                    break;
                case PrintTarget.CUSTOMER:
                    _al.Add("Customer Copy");
                    break;
            }
            _al.Add("PRTF(LINEFEED,6)");
            _al.Add("PRTF(CUT,F)");

            ds.Dispose();
        }

        /// <summary>
        /// Fills _al with a short slip for a card void that must be cancelled by hand. It shows the
        /// receipt number as _strhdate + _hno, the card number with 12 leading asterisks, and
        /// dorgbal formatted with the same format as the refund receipt. No database is read.
        /// </summary>
        public void MakeCardVoidBill(string _strhdate, string _hno, ArrayList _al, PAYINFO _payinfo)
        {
            string strformat = "";
            int PRTMAXWITH = 42;

            clsConfig.getformat("110", ref strformat);

            // Any earlier contents of the caller's list are discarded, so only this slip is
            // printed.
            _al.Clear();
            _al.Add("CHECK");
            _al.Add("PRTF(@)");
            if (clsConfig.codevals("CF120", 1) == "1")
            {
                _al.Add("PRTF(ALIGN,C)");
                _al.Add("PRTF(IMAGE, 0)");
            }
            _al.Add("PRTF(ALIGN,C)");

            _al.Add("PRTF(BOLD1,1)");

            _al.Add("VOID ERROR");
            _al.Add("Cancel Manually");
            _al.Add(aligndouble("RECNO", ": ", _strhdate + _hno, PRTMAXWITH));
            _al.Add(aligndouble("Account No", ":", "************" + CreditInfo.creditlast4digit(_payinfo.strcardno), PRTMAXWITH));
            _al.Add(aligndouble("Amount", " : ", _payinfo.dorgbal.ToString(strformat), PRTMAXWITH));
            _al.Add("PRTF(BOLD1,0)");

            _al.Add("PRTF(LINEFEED,6)");
            _al.Add("PRTF(CUT,F)");
        }

    }
}
