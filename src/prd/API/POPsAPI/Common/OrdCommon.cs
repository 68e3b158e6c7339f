/*
 * Builds printer-ready line lists for a POS: a voided-sale slip for one payment of a check, and
 * kitchen tickets for a check's order lines. Slip output is an ArrayList of plain text lines mixed
 * with PRTF(...) control strings for alignment, bold, font, image, line style, feed and cut, which
 * a printing layer reads in order. MakeKitchenBill collects the table or order-type label, the
 * customer phone and this POS's kitchen printers, then runs the query built by GetKitchenQuery. It
 * passes the rows through the MakeKitchenContent overload chain, which groups them by printer port
 * and hands each group to a label, direct or serial printing routine. Layout choices throughout
 * follow clsConfig code values.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using PrintXP.POSPrinter;

using ZENMETOR.Util;
using Models.KitchenMemo;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        #region [MakeCheck]
        /// <summary>
        /// Rebuilds _al in place as one or more copies of a void slip for a single payment row
        /// (SNO) of a check. The three queries are sent together and land in ds.Tables 0, 1 and 2
        /// in the order they are added to _bl: the check header, the order lines with LNO '0', and
        /// the payment. Tables[2] and Tables[0] must hold at least one row, since Rows[0] throws
        /// otherwise. Tables[1] is read only when the footer date option asks for REG_DATE.
        /// </summary>
        public void MakeFirstSaleCancelBill(string _saledate, string _checkno, string sno, ArrayList _al)
        {
            // _al belongs to the caller and is cleared first, so the CHECK entry always comes
            // before every PRTF command and text line.
            _al.Clear();
            _al.Add("CHECK");

            string app = "";
            string pay = "";
            string id = "";
            string appno = "";
            string expdate = "";
            string inname = "";
            string companyno = "";
            string cardcompany_name = "";
            string format = "";
            // Multiplier that turns the stored approved amount into the negative authorized amount
            // printed on the void.
            double minamt = -1;

            ArrayList _bl = new ArrayList();
            clsConfig.getformat("110", ref format);

            // Sections printed after PRTF(FONT,2) pass rlen / 2, which is 21, to aligndouble
            // instead of the full 42.
            int rlen = 42; // receipt line length

            DataSet ds = new DataSet();
            string EmpCode = string.Empty;

            // CF124 slot 7 picks which ORDER_H column name is spliced into the first query for the
            // employee-name lookup; the value is used as a column name, not as a quoted value.
            if (clsConfig.codevals("CF124", 7) == "1")
            {
                EmpCode = "SERVER_EMPCODE";
            }
            else
            {
                EmpCode = "REG_EMPCODE";
            }

            // The queries are built from strings, and each value passes through QuoteSqlValue
            // before it is placed between quotes.
            _bl.Add(@" SELECT dbo.F_GETTABLENAME(tab_code) as TNAME, BUSI_TYPE, " + Environment.NewLine
                  + "dbo.F_GETEMPNAME(" + EmpCode + ") as EMPNAME " + Environment.NewLine
                  + "from ORDER_H " + Environment.NewLine
                  + "WHERE SALEDATE = '" + QuoteSqlValue(_saledate) + "' AND CHECK_NO = '" + QuoteSqlValue(_checkno) + "' ");

            _bl.Add(@" SELECT OD.QTY, ITEM.NAME1 AS NAME, OD.PRICE, ITEM.WEIGHTCHK, OD.REG_DATE " + Environment.NewLine
                  + "FROM ORDER_D OD JOIN ITEM ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE " + Environment.NewLine
                  + "WHERE SALEDATE = '" + QuoteSqlValue(_saledate) + "' AND CHECK_NO = '" + QuoteSqlValue(_checkno) + "' AND LNO = '0'");

            _bl.Add(@" SELECT PAY_TYPE, APPTYPE, APPAMT, IDSTR, APPNO, CARDCOMPANY_NAME, IN_NAME, EXPDATE, COMPANYNO FROM ORDER_AC " + Environment.NewLine
                  + "WHERE SALEDATE = '" + QuoteSqlValue(_saledate) + "' AND CHECK_NO = '" + QuoteSqlValue(_checkno) + "' AND SNO = '" + QuoteSqlValue(sno) + "' ");

            // DBSelect fills ds with one table per statement in _bl, so the table indexes below
            // depend on the order of the Add calls above.
            clsDBProcess.DBSelect(_bl, ds);
            string p = ds.Tables[2].Rows[0]["PAY_TYPE"].ToString();
            string appt = ds.Tables[2].Rows[0]["APPTYPE"].ToString();            
            app = ds.Tables[2].Rows[0]["APPAMT"].ToString();
            id = ds.Tables[2].Rows[0]["IDSTR"].ToString();
            appno = ds.Tables[2].Rows[0]["APPNO"].ToString();
            // DataRow lookup by column name falls back to a case-insensitive match, so lower-case
            // names such as expdate still find EXPDATE.
            expdate = ds.Tables[2].Rows[0]["expdate"].ToString();
            inname = ds.Tables[2].Rows[0]["in_name"].ToString();
            companyno = ds.Tables[2].Rows[0]["companyno"].ToString();
            cardcompany_name = ds.Tables[2].Rows[0]["cardcompany_name"].ToString();

            pay = "";
            // Maps the PAY_TYPE code to a label. An unlisted code leaves pay empty, and the slip
            // then takes the non-card branch with a blank label.
            switch (p.ToUpper())
            {
                case "PY100":
                    pay = "CASH";
                    break;

                case "PY101":
                    pay = "CARD";
                    break;

                case "PY102":
                    pay = "CHECK";
                    break;

                case "PY103":
                    pay = "GIFT";
                    break;

                case "PY104":
                    pay = "INHOUSE";
                    break;

                case "PY105":
                    pay = "POINT";
                    break;

                case "PY106":
                    pay = "COUPON";
                    break;
            }

            // Copy count comes from CF120 slot 3 when set, else 1. A card payment with a stored
            // IDSTR uses slot 5 instead, else 2. Convert.ToInt32 throws on a non-numeric setting,
            // and a count of 0 leaves _al holding only CHECK.
            int paycnt = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3));
            if (pay.ToUpper() == "CARD" && !string.IsNullOrEmpty(id))  // 카드결제시
            {
                if (string.IsNullOrEmpty(clsConfig.codevals("CF120", 5)))
                {
                    paycnt = 2;
                }
                else
                {
                    paycnt = Convert.ToInt32(clsConfig.codevals("CF120", 5));
                }
            }

            for (int cnt = 0; cnt < paycnt; cnt++)
            {
                // Each pass emits a complete slip that ends in a cut, so the copies print one
                // after another.
                _al.Add("PRTF(@)");

                // When CF120 slot 1 is 1, a centered image is printed before the store header.
                if (clsConfig.codevals("CF120", 1) == "1")
                {
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add("PRTF(IMAGE, 0)");
                }

                _al.Add("PRTF(ALIGN,C)");

                _al.Add("PRTF(BOLD1,1)");
                _al.Add("PRTF(FONT,1)");
                // Header lines come from CF100 slots: slot 1 prints bold in FONT,1, and slots 4
                // and 6 print only when they are non-empty.
                _al.Add(clsConfig.codevals("CF100", 1));

                _al.Add("PRTF(FONT,0)");

                if (clsConfig.codevals("CF100", 4).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 4));
                }

                // Slots 11, 12 and 5 share one line, joined by single spaces. The line prints when
                // any of them has text, so an empty slot still leaves its separating space.
                if (clsConfig.codevals("CF100", 11).Length > 0
                    || clsConfig.codevals("CF100", 12).Length > 0
                    || clsConfig.codevals("CF100", 5).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5));
                }

                if (clsConfig.codevals("CF100", 6).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 6));
                }

                _al.Add("");
                _al.Add("PRTF(BOLD1,2)");
                _al.Add("PRTF(FONT,2)");
                _al.Add("Voided");
                _al.Add("PRTF(FONT,0)");
                _al.Add("PRTF(BOLD1,0)");
                _al.Add("");
                _al.Add("PRTF(ALIGN,L)");

                // Unless CF120 slot 19 is 1, the sale date and check number are printed large and
                // centered, joined by a hyphen.
                if (clsConfig.codevals("CF120", 19) != "1")
                {
                    _al.Add("PRTF(BOLD1,2)");
                    _al.Add("PRTF(FONT,2)");
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add(_saledate + "-" + _checkno);
                    _al.Add("PRTF(FONT,0)");
                    _al.Add("PRTF(BOLD1,0)");
                    _al.Add("PRTF(ALIGN,L)");
                    _al.Add("");
                }

                // An empty left text pushes the POS ID to the right edge of the 42 columns.
                _al.Add(aligndouble("", "POS ID : " + clsUtil.getposid(), rlen));

                _al.Add("PRTF(FONT,2)");
                _al.Add("PRTF(BOLD1,1)");

                // BUSI_TYPE E and R print a fixed order-type label beside the POS id. Any other
                // value prints the table name and the employee name from the first query.
                if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "E")
                {
                    _al.Add(aligndouble("EAT IN", clsUtil.getposid(), (rlen / 2)));
                }
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "R")
                {
                    _al.Add(aligndouble("DELIVERY", clsUtil.getposid(), (rlen / 2)));
                }
                else
                {
                    _al.Add(aligndouble(ds.Tables[0].Rows[0]["TNAME"].ToString(),
                        ds.Tables[0].Rows[0]["EMPNAME"].ToString(), (rlen / 2)));
                }

                _al.Add("PRTF(FONT,0)");
                _al.Add("PRTF(BOLD1,0)");
                _al.Add(line);

                // Non-card payments get one large line with the label and the amount formatted
                // with the format 110 string. Here the amount is shown as stored, not negated.
                if (pay != "CARD")
                {
                    _al.Add("PRTF(FONT,2)");
                    _al.Add(aligndouble(pay, " : ", clsUtil.str2float(app).ToString(format), (rlen / 2)));
                    _al.Add("PRTF(FONT,0)");
                }
                else // 카드결제시
                {
                    bool isexempt = false;

                    // Signature exemption applies when CF120 slot 7 holds a positive threshold and
                    // the approved amount is strictly below it. The slip then prints strSignExempt
                    // instead of the agreement and signature area. With a threshold of 25, an
                    // amount of 18.50 is exempt and 25.00 is not. An empty or non-positive slot 7
                    // never exempts.
                    if ((string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))) > 0)
                    {
                        if (clsUtil.str2float(app) < (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))))
                        {
                            isexempt = true;
                        }
                        else
                        {
                            isexempt = false;
                        }
                    }
                    else
                    {
                        isexempt = false;
                    }

                    _al.Add("PRTF(FONT,0)");

                    if (!string.IsNullOrEmpty(id))
                    {
                        // Only the last four digits from CreditInfo.creditlast4digit are shown,
                        // after twelve asterisks. The expiry line below always prints XX/XX,
                        // whatever expdate holds.
                        _al.Add(aligndouble("Account NO", " : ", "************" + CreditInfo.creditlast4digit(id), rlen));
                    }
                    if (!string.IsNullOrEmpty(expdate))
                    {
                        _al.Add(aligndouble("Expiration Date", " : ", "XX/XX", rlen));
                    }

                    if (!string.IsNullOrEmpty(inname) && clsConfig.codevals("CF120", 17) == "1")
                    {
                        _al.Add(aligndouble("Card Holder", " : ", inname, rlen));
                    }

                    string pm3_2 = clsConfig.codevals("CF143", 1);

                    // The card brand is left out when CF143 slot 1 is VN106, even if a brand name
                    // is stored.
                    if (!string.IsNullOrEmpty(cardcompany_name) && pm3_2 != "VN106")
                    {
                        _al.Add(aligndouble("Card Brand", " : ", cardcompany_name, rlen));
                    }

                    if (!string.IsNullOrEmpty(appno))
                    {
                        string strappno = appno;
                        // Approval numbers longer than 12 characters keep only their last 12, so a
                        // 15-character value drops its first 3.
                        if (strappno.Length > 12)
                        {
                            strappno = appno.Substring(strappno.Length - 12, 12);
                        }
                        _al.Add(aligndouble("TroutD No", " : ", strappno, rlen));
                    }

                    _al.Add("PRTF(FONT,2)");

                    if (!string.IsNullOrEmpty(id)) // 스와이프한 경우에만
                    {
                        // The approved amount is multiplied by minamt, so 12.50 becomes -12.50
                        // before formatting with format 110.
                        _al.Add(aligndouble("AUTHORIZED AMOUNT", " : ", (clsUtil.str2float(app) * minamt).ToString(format), rlen));

                        _al.Add("");
                        _al.Add("PRTF(LINE,0)");

                        _al.Add("PRTF(FONT,0)");
                        _al.Add("PRTF(ALIGN,C)");

                        if (!isexempt)
                        {
                            _al.Add(strAgreementMsg);
                            _al.Add("PRTF(ALIGN,L)");
                            _al.Add("");
                            _al.Add("");
                            _al.Add("PRTF(FONT,2)");
                            _al.Add("PRTF(LINE,2)");
                            // SIGN : followed by 14 spaces leaves room to sign. The card holder
                            // name prints centered below it when CF120 slot 17 is 1.
                            _al.Add("SIGN :" + new string(' ', 14));
                            _al.Add("PRTF(LINE,0)");
                            _al.Add("PRTF(FONT,0)");
                            _al.Add("PRTF(ALIGN,C)");

                            if (!string.IsNullOrEmpty(inname) && clsConfig.codevals("CF120", 17) == "1")
                            {
                                _al.Add(inname);
                            }
                        }
                        else
                        {
                            _al.Add(strSignExempt);
                        }

                        _al.Add("PRTF(ALIGN,L)");
                        _al.Add("PRTF(FONT,2)");
                    }
                    else
                    {
                        // Without an IDSTR, a card payment prints like the other types: a
                        // separator and a large CARD line with the amount as stored.
                        _al.Add("PRTF(FONT,0)");
                        _al.Add(line);
                        _al.Add("PRTF(FONT,2)");
                        _al.Add(aligndouble("CARD", ":", clsUtil.str2float(app).ToString(format), (rlen / 2)));
                    }
                }

                _al.Add("PRTF(FONT,0)");
                _al.Add(line);
                _al.Add("PRTF(BOLD1,0)");

                // The footer time depends on CF120 slot 18. Empty or 0 prints the current time,
                // and 1 prints REG_DATE of the first order line, so Tables[1] must then have a
                // row. Any other value prints no time.
                switch (clsConfig.codevals("CF120", 18))
                {
                    case "":
                    case "0":
                        _al.Add(DateTime.Now.ToString()); ;
                        break;
                    case "1":
                        _al.Add(ds.Tables[1].Rows[0]["REG_DATE"].ToString());
                        break;
                }
                _al.Add("PRTF(ALIGN,C)");
                _al.Add("Merchant Copy");
                _al.Add("PRTF(LINEFEED,6)");
                _al.Add("PRTF(CUT,F)");
            }

            // ds is disposed only after the loop, because every copy reads the header and
            // order-line tables.
            ds.Dispose();
        }
        
        /// <summary>
        /// Builds kitchen tickets for check_no on _saledate. When the kitchen query call returns 0,
        /// the result is whatever MakeKitchenContent returns. Otherwise the still-empty retsl is
        /// returned.
        /// </summary>
        public SortedList MakeKitchenBill(string _saledate, string check_no, bool update,
            int makeoption, string _ProcessType, string _TakeOutType, bool _rush, OrderList ordList, string posID)
        {
            SortedList retsl = new SortedList();

            SortedList printerIP = new SortedList();
            SortedList basname = new SortedList();
            SortedList basmodel = new SortedList();
            SortedList basfuturedev = new SortedList();

            ArrayList _al = new ArrayList();

            // custinfo starts as the value the helper returns for the table-name and phone query.
            // It is then replaced by a configured print message for DELIVERY, for TAKEOUT with
            // type T or E, and for EAT IN. TAKEOUT with any other type keeps the database value.
            string custinfo = clsDBProcess.DBSelect(@"select dbo.F_GETTABLENAME(tab_code), CUSTOMERPHONE from order_h " + Environment.NewLine
                             + "where saledate = '" + QuoteSqlValue(_saledate) + "' and check_no = '" + QuoteSqlValue(check_no) + "'", true);

            if (_ProcessType == "DELIVERY")
            {
                custinfo = clsConfig.getprintmsg("1137");
            }
            else if (_ProcessType == "TAKEOUT")
            {
                if (_TakeOutType == "T")
                {
                    custinfo = clsConfig.getprintmsg("5452"); // TO GO
                }
                else if (_TakeOutType == "E")
                {
                    custinfo = clsConfig.getprintmsg("5451"); // EAT IN
                }
            }
            else if (_ProcessType == "EAT IN")
            {
                custinfo = clsConfig.getprintmsg("5451"); // EAT IN
            }

            // A second query reads the phone on its own; it is later passed in the custinfo
            // position of MakeKitchenContent.
            string custphone = clsDBProcess.DBSelect(@"select CUSTOMERPHONE from order_h " + Environment.NewLine
                             + "where saledate = '" + QuoteSqlValue(_saledate) + "' and check_no = '" + QuoteSqlValue(check_no) + "'", true);

            // 프린터의 ip, 프린터명, 프린터모델 가지고 옴
            clsDBProcess.DBSelect(@"select bas_pt,port,name,posmodel from posunit " + Environment.NewLine
                            + "where pos_id = '" + QuoteSqlValue(clsUtil.getIniPosID()) + "'" + Environment.NewLine
                            + "and (unittype like 'K__') ", _al, true);

            // Each posunit row for this POS whose unit type is K plus exactly two characters
            // supplies bas_pt as the key, plus port, name and model. SortedList.Add throws
            // ArgumentException if two rows share a bas_pt. The POS id here comes from
            // clsUtil.getIniPosID, while the kitchen query uses the posID argument.
            foreach (string[] retstr in _al)
            {
                printerIP.Add(retstr[0].ToString(), retstr[1].ToString());
                basname.Add(retstr[0].ToString(), retstr[2].ToString());
                basmodel.Add(retstr[0].ToString(), retstr[3].ToString());
            }
            // _al is reused for the kitchen query rows, so the printer rows must be cleared first.
            _al.Clear();

            SqlCommand command = new SqlCommand();

            // GetKitchenQuery only sets the command text and parameters. DBSelect then runs it and
            // fills _al with string[] rows whose first element is PORT.
            GetKitchenQuery(command, _saledate, check_no, update, posID);

            if (clsDBProcess.DBSelect(command, _al) == 0)
            {
                // By argument position, custinfo goes to the _tablename parameter and custphone
                // goes to custinfo, with AllCanceled false.
                return MakeKitchenContent(_al, printerIP, basname, basmodel, retsl, makeoption, custinfo, _saledate, check_no, false, custphone, _rush, ordList, update);
            }

            return retsl;
        }
        #endregion

        /// <summary>
        /// Builds one batch: a SELECT over dbo.F_KITCHEN joined to ORDER_D, then an UPDATE that
        /// clears SizeChanged for the check. Both forms return the same twelve columns in the same
        /// order, with PORT first, and sort by port so each printer's rows arrive together. An
        /// F_KITCHEN row with LNO above 0 is matched to the ORDER_D line with LNO one lower, so its
        /// PRICE comes from that line.
        /// </summary>
        private void GetKitchenQuery(SqlCommand command, string _saledate, string check_no, bool update, string posid)
        {
            // CF122 slot 10 chooses the merged form; MakeKitchenContent reads slot 15 of the same
            // code for its own switch.
            bool isCF122 = clsConfig.codevals("CF122", 10) == "1" ? true : false;
            StringBuilder SB = new StringBuilder();

            if (isCF122)
            {
                SB.AppendLine(" SELECT *  ");
                // First branch: rows accepted by the correlated EXISTS with HAVING COUNT(*) > 1
                // print one per row, with TNO raised by 1.
                SB.AppendLine(" FROM (\t/* Modifier exists */");
                // Half portions: a QTY of 0.5 on a non-weighted item prints as 1, with the @half
                // suffix added to NAME and to a non-empty SUB_NAME. Weighted items keep their
                // fractional quantity.
                SB.AppendLine("         SELECT PORT, CASE WHEN A.QTY = 0.5 AND WEIGHTCHK <> '1' THEN 1 ELSE A.QTY END AS QTY ");
                SB.AppendLine(" \t\t, CASE WHEN A.QTY = 0.5 AND WEIGHTCHK <> '1' THEN NAME + @half ELSE NAME END AS NAME ");
                SB.AppendLine(" \t\t, A.SNO, A.LNO, MEMO, TNO+1 AS TNO, WEIGHTCHK, SUB_PORT ");
                SB.AppendLine(" \t\t, CASE WHEN A.QTY = 0.5 AND WEIGHTCHK <> '1' AND SUB_NAME IS NOT NULL AND SUB_NAME <> '' THEN SUB_NAME + @half ELSE SUB_NAME END AS SUB_NAME ");
                SB.AppendLine("        , CASE WHEN A.QTY IS NULL THEN NULL ELSE (OD.PRICE) END AS PRICE, IsEntertainer");
                SB.AppendLine(" \t\tFROM dbo.F_KITCHEN(@saledate, @check_no, @update, @posid) A ");
                SB.AppendLine(" \t\t\t\tINNER JOIN ORDER_D OD ON OD.SALEDATE = @saledate and OD.CHECK_NO = @check_no and OD.SNO = A.SNO AND OD.LNO = CASE WHEN A.LNO > 0 THEN A.LNO - 1 ELSE A.LNO END");
                SB.AppendLine("  \t\tWHERE EXISTS (SELECT PORT, SNO ");
                SB.AppendLine(" \t\t\t\t\t  FROM dbo.F_KITCHEN(@saledate, @check_no, @update, @posid) B ");
                SB.AppendLine("  \t\t\t\t\t  WHERE (A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO) OR A.LNO > 0 OR A.TNO > 0 ");
                SB.AppendLine("  \t\t\t\t\t  GROUP BY PORT, SNO ");
                SB.AppendLine("  \t\t\t\t\t  HAVING COUNT(*) > 1) ");
                SB.AppendLine(" ");
                // Second branch: weighted items whose port, SNO and LNO group has exactly one row
                // and LNO below 1 pass through unchanged, including TNO without the +1.
                SB.AppendLine("  \t\tUNION ALL /* No Modi or Combomenu (weighted) */ ");
                SB.AppendLine("         SELECT PORT, A.QTY, NAME, A.SNO, A.LNO, MEMO, TNO, WEIGHTCHK, SUB_PORT, SUB_NAME ");
                SB.AppendLine("        , CASE WHEN A.QTY IS NULL THEN NULL ELSE (OD.PRICE) END AS PRICE, IsEntertainer");
                SB.AppendLine(" \t\tFROM dbo.F_KITCHEN(@saledate, @check_no, @update, @posid) A ");
                SB.AppendLine(" \t\t\t\tINNER JOIN ORDER_D OD ON OD.SALEDATE = @saledate and OD.CHECK_NO = @check_no and OD.SNO = A.SNO AND OD.LNO = CASE WHEN A.LNO > 0 THEN A.LNO - 1 ELSE A.LNO END");
                SB.AppendLine("  \t\tWHERE EXISTS (SELECT PORT, SNO ");
                SB.AppendLine(" \t\t\t\t\t  FROM dbo.F_KITCHEN(@saledate, @check_no, @update, @posid) B ");
                SB.AppendLine("  \t\t\t\t\t  WHERE A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO AND A.LNO < 1 ");
                SB.AppendLine("  \t\t\t\t\t  GROUP BY PORT, SNO ");
                SB.AppendLine("  \t\t\t\t\t  HAVING COUNT(*) = 1)\t");
                SB.AppendLine("  \t\tAND WEIGHTCHK = '1'  ");
                SB.AppendLine(" ");
                SB.AppendLine(" \t\t");
                SB.AppendLine(" ");
                SB.AppendLine("  \t\tUNION ALL /* No Modi or Combomenu (not weighted) */ ");
                // Third branch: single non-weighted rows with the same port, name, memo, sub port,
                // sub name, quantity, price and IsEntertainer collapse into one row. Their QTY is
                // summed, so two rows of 1 print as 2, while a QTY of 0.5 prints 1 with the half
                // suffix. SNO, LNO, TNO and WEIGHTCHK take their MAX.
                SB.AppendLine("         SELECT PORT, CASE WHEN A.QTY = 0.5 THEN 1 ELSE SUM(A.QTY) END AS QTY");
                SB.AppendLine(" \t\t, CASE WHEN A.QTY = 0.5 THEN NAME + @half ELSE NAME END AS NAME ");
                SB.AppendLine("  \t\t, MAX(A.SNO), MAX(A.LNO), MEMO, MAX(TNO), MAX(WEIGHTCHK), SUB_PORT ");
                SB.AppendLine(" \t\t, CASE WHEN A.QTY = 0.5 AND SUB_NAME IS NOT NULL AND SUB_NAME <> '' THEN SUB_NAME + @half ELSE SUB_NAME END AS SUB_NAME ");
                SB.AppendLine("        , CASE WHEN A.QTY IS NULL THEN NULL ELSE (OD.PRICE) END AS PRICE, IsEntertainer");
                SB.AppendLine(" \t\tFROM dbo.F_KITCHEN(@saledate, @check_no, @update, @posid) A ");
                SB.AppendLine(" \t\tINNER JOIN ORDER_D OD ON OD.SALEDATE = @saledate and OD.CHECK_NO = @check_no and OD.SNO = A.SNO AND OD.LNO = CASE WHEN A.LNO > 0 THEN A.LNO - 1 ELSE A.LNO END");
                SB.AppendLine("  \t\tWHERE EXISTS (SELECT PORT, SNO ");
                SB.AppendLine(" \t\t\t\t\t  FROM dbo.F_KITCHEN(@saledate, @check_no, @update, @posid) B ");
                SB.AppendLine("  \t\t\t\t\t  WHERE A.PORT = B.PORT AND A.SNO = B.SNO AND A.LNO = B.LNO AND A.LNO < 1 ");
                SB.AppendLine("  \t\t\t\t\t  GROUP BY PORT, SNO ");
                SB.AppendLine("  \t\t\t\t\t  HAVING COUNT(*) = 1)\t");
                SB.AppendLine("  \t\tAND WEIGHTCHK <> '1'  ");
                SB.AppendLine("  \t\tGROUP BY PORT, NAME, MEMO, SUB_PORT, SUB_NAME, A.QTY, PRICE, IsEntertainer");
                SB.AppendLine("          ) a ");
                // The outer ORDER BY sorts the whole union by port first.
                SB.AppendLine(" ORDER BY PORT, SNO, LNO, MEMO, TNO; ");
                // The flag reset runs in the same batch after the SELECT and covers every ORDER_D
                // line of the check, not only the returned lines.
                SB.AppendLine("UPDATE ORDER_D SET SizeChanged=0 WHERE SALEDATE=@saledate AND CHECK_NO=@check_no;");

                // In AddWithValue the second argument is the initial value; the assignment to
                // Value right after replaces it with the real one.
                command.Parameters.AddWithValue("@saledate", SqlDbType.Char).Value = _saledate;
                command.Parameters.AddWithValue("@check_no", SqlDbType.Char).Value = check_no;
                command.Parameters.AddWithValue("@update", SqlDbType.Char).Value = update ? "1" : "0";
                command.Parameters.AddWithValue("@posid", SqlDbType.Char).Value = posid;
                // @half is message 1224 wrapped in a leading space and parentheses.
                command.Parameters.AddWithValue("@half", SqlDbType.NVarChar).Value = " (" + clsConfig.getmsg("1224") + ")";
                command.CommandText = SB.ToString();
            }
            else
            {
                // Plain form: one output row per F_KITCHEN row with the same half-portion rules
                // and TNO + 1, and no merging of repeated items.
                SB.AppendLine("SELECT PORT, CASE WHEN A.QTY = 0.5 AND WEIGHTCHK <> '1' THEN 1 ELSE A.QTY END AS QTY ");
                SB.AppendLine(", CASE WHEN A.QTY = 0.5 AND WEIGHTCHK <> '1' THEN NAME + @half ELSE NAME END AS NAME ");
                SB.AppendLine(", A.SNO, A.LNO, MEMO, TNO+1 AS TNO, WEIGHTCHK, SUB_PORT ");
                SB.AppendLine(", CASE WHEN A.QTY = 0.5 AND WEIGHTCHK <> '1' AND SUB_NAME IS NOT NULL AND SUB_NAME <> '' THEN SUB_NAME + @half ELSE SUB_NAME END AS SUB_NAME ");
                SB.AppendLine(", CASE WHEN A.QTY IS NULL THEN NULL ELSE (OD.PRICE) END AS PRICE, IsEntertainer");
                SB.AppendLine("FROM dbo.F_KITCHEN(@saledate, @check_no, @update, @posid) A");
                SB.AppendLine("INNER JOIN ORDER_D OD ON OD.SALEDATE = @saledate and OD.CHECK_NO = @check_no and OD.SNO = A.SNO AND OD.LNO = CASE WHEN A.LNO > 0 THEN A.LNO - 1 ELSE A.LNO END");
                SB.AppendLine("ORDER BY PORT, A.SNO, A.LNO, MEMO, TNO; ");
                SB.AppendLine("UPDATE ORDER_D SET SizeChanged=0 WHERE SALEDATE=@saledate AND CHECK_NO=@check_no;");

                command.Parameters.AddWithValue("@saledate", SqlDbType.Char).Value = _saledate;
                command.Parameters.AddWithValue("@check_no", SqlDbType.Char).Value = check_no;
                command.Parameters.AddWithValue("@update", SqlDbType.Char).Value = update ? "1" : "0";
                command.Parameters.AddWithValue("@posid", SqlDbType.Char).Value = posid;
                command.Parameters.AddWithValue("@half", SqlDbType.NVarChar).Value = " (" + clsConfig.getmsg("1224") + ")";
                command.CommandText = SB.ToString();
            }        
        }        

        /// <summary>
        /// Each shorter MakeKitchenContent overload fills defaults and forwards to a longer one,
        /// ending at the 16-parameter version. This one passes empty table, date, check and
        /// customer text, with Rush false.
        /// </summary>
        private SortedList MakeKitchenContent(ArrayList _al, SortedList _basport, SortedList _basname,
            SortedList _basmodel, SortedList _retsl, int makeoption, bool AllCanceled)
        {
            return MakeKitchenContent(_al, _basport, _basname, _basmodel, _retsl, makeoption, "", "", "", AllCanceled, "", false);
        }

        /// <summary>
        /// Reprint entry point: forwards with no OrderList, update false and price 0.000.
        /// </summary>
        private SortedList MakeKitchenContent(ArrayList _al, SortedList _basport, SortedList _basname, SortedList _basmodel, SortedList _retsl, int makeoption, string _tablename, string _saledate, string _check_no, bool AllCanceled, string custinfo, bool Rush, bool isReprint)
        {
            return MakeKitchenContent(_al, _basport, _basname, _basmodel, _retsl, makeoption, _tablename, _saledate, _check_no, AllCanceled, custinfo, Rush, null, isReprint, false, "0.000");
        }

        /// <summary>
        /// Forwards through the 14-parameter overload with a null OrderList and update false.
        /// </summary>
        private SortedList MakeKitchenContent(ArrayList _al, SortedList _basport, SortedList _basname, SortedList _basmodel, SortedList _retsl, int makeoption, string _tablename, string _saledate, string _check_no, bool AllCanceled, string custinfo, bool Rush)
        {
            return MakeKitchenContent(_al, _basport, _basname, _basmodel, _retsl, makeoption, _tablename, _saledate, _check_no, AllCanceled, custinfo, Rush, null, false);
        }

        /// <summary>
        /// Called by MakeKitchenBill; forwards with isReprint false and price 0.000.
        /// </summary>
        private SortedList MakeKitchenContent(ArrayList _al, SortedList _basport, SortedList _basname, SortedList _basmodel, SortedList _retsl, int makeoption, string _tablename, string _saledate, string _check_no, bool AllCanceled, string custinfo, bool Rush, OrderList ordList, bool update)
        {
            return MakeKitchenContent(_al, _basport, _basname, _basmodel, _retsl, makeoption, _tablename, _saledate, _check_no, AllCanceled, custinfo, Rush, ordList, false, update, "0.000");
        }

        /// <summary>
        /// Groups kitchen rows by their first element, the printer port, into _retsl, appending to
        /// any lists already there, then prints each group. Ports that pass the kitchen print
        /// driver check go to Label_Kitchen for PT103 unless AllCanceled, and to DirectPrit_Kitchen
        /// otherwise. All other ports go to Serial_KitchenPrintContent, the only call given _dtl,
        /// which is the list this method returns.
        /// </summary>
        private SortedList MakeKitchenContent(ArrayList _al, SortedList _basport, SortedList _basname, SortedList _basmodel, SortedList _retsl, 
            int makeoption, string _tablename, string _saledate, string _check_no, bool AllCanceled, string custinfo, bool Rush, OrderList ordList, bool isReprint, bool update, string price)
        {
            SortedList _dtl = new SortedList();

            string format = "#,##0";
            string decimalPoint = "";
            string mealCoursePrintType = clsConfig.codeval(clsConfig.codevals("CF118", 5));
            // CF118 slot 6 gives the number of price decimal places, so 2 turns #,##0 into
            // #,##0.00, while empty or 0 keeps whole numbers. A non-numeric value makes
            // Convert.ToInt32 throw.
            int decimalPointPlaces = string.IsNullOrEmpty(clsConfig.codevals("CF118", 6)) ? 0 : Convert.ToInt32(clsConfig.codevals("CF118", 6));
            bool isCF122 = clsConfig.codevals("CF122", 15) == "1" ? true : false;

            if (decimalPointPlaces > 0)
            {
                format += ".";
                // Padding the empty string to n characters with '0' yields n zeros.
                decimalPoint = decimalPoint.PadLeft(decimalPointPlaces, '0');
                format += decimalPoint;
            }

            // With no rows, the empty result is returned before _retsl is touched.
            if (_al.Count == 0) return _dtl;

            // 프린터별로 아이템 묶기.
            foreach (string[] strArray in _al)
            {
                if (!_retsl.ContainsKey(strArray[0]))
                {
                    ArrayList _ial = new ArrayList();
                    _ial.Add(strArray);

                    _retsl.Add(strArray[0], _ial);
                }
                else
                {
                    ((ArrayList)_retsl[strArray[0]]).Add(strArray);
                }
            }

            foreach (string _key in _retsl.Keys)
            {
                if (DocumentPrinter.CheckKitchenPrintDriver(_key))
                {
                    // prttimer is stopped around the driver-based print call and started again
                    // once that call returns.
                    prttimer.Stop();
                    if (_key == "PT103" && !AllCanceled)
                    {
                        Label_Kitchen(_retsl, makeoption, _tablename, _saledate, _check_no, custinfo, Rush, ordList, format, mealCoursePrintType, isCF122, _key, m_tinfo, isReprint, update);
                    }
                    else
                    {
                        DirectPrit_Kitchen(
                            _basname, _basmodel, _retsl, makeoption, _tablename, _saledate, _check_no,
                            AllCanceled, custinfo, Rush, ordList, format, mealCoursePrintType, isCF122, _key, m_tinfo, isReprint, update);
                    }

                    prttimer.Start();
                }
                else
                {
                    Serial_KitchenPrintContent(_basname, _basmodel, _retsl, makeoption, _tablename, _saledate, _check_no, AllCanceled, custinfo, Rush, ordList, _dtl, format, mealCoursePrintType, isCF122, _key, isReprint, update);
                }
            }

            return _dtl;
        }
    }
}
