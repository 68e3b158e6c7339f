/*
 * Builds the text of a sale receipt for one payment on a check, as a list of printer directives
 * and text lines that the caller hands to a printer. MakeSaleBill runs five SELECTs in one batch,
 * turns the header totals into formatted strings, and reads the first payment row for the
 * requested sequence number. It then appends one full receipt per copy, each ending in a cut. The
 * copy count, logo, item layout, barcode and card details are switched by clsConfig.codevals
 * settings. Entries of the form "PRTF(...)" are formatting directives, and every other entry is a
 * line of text.
 */
using ZENMETOR.Util;
using Models.Enum;
using POPsMiddleEast_Certify.Helper;
using PrintXP.POSPrinter;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// _recno_sno packs a 12-character receipt key and a payment sequence number. _al is the
        /// caller's list, which this method clears and refills. bcancel flips the sign of the
        /// tender amount, and _enmPrintType picks the title and the void or refund handling.
        /// </summary>
        public void MakeSaleBill(string _recno_sno, ArrayList _al, bool bcancel,PrintTypeEnum _enmPrintType)
        {
            // Anything already in _al is discarded. Every result begins with the "CHECK" marker,
            // and the receipt copies follow it.
            _al.Clear();
            _al.Add("CHECK");
            // The first 12 characters are the receipt key and the remainder is the sequence
            // number. A 15-character input gives a 12-character _recno and a 3-character _sno. An
            // input shorter than 12 characters makes Substring throw.
            string _recno = _recno_sno.Substring(0, 12);
            string _sno = _recno_sno.Substring(12, _recno_sno.Length - 12);

            string pfmt = "";
            // The factor is -1 when bcancel is set and 1 otherwise. It multiplies only the payment
            // amount (payresult), not the header totals.
            double minus = bcancel ? -1 : 1;
            // The numeric format string is read from config code "110". Every amount on the
            // receipt is rendered with it.
            clsConfig.getformat("110", ref pfmt);
            // The receipt width in characters is passed to aligndouble. Header lines printed in
            // the larger font use half of it, which is 21.
            int gw = 42;

            string payresult, creditname, approvalno, idstr, expdate, in_name, companyno, cardcompany_name, appdate;
            DataSet ds = new DataSet();

            string type;


            string empcode;
            // This flag picks which SALE_H column is passed to F_GETEMPNAME. The column name is
            // spliced into the SQL text, so it can only be one of these two fixed names.
            if (clsConfig.codevals("CF124", 7) == "1")
            {
                empcode = "SERVER_EMPCODE";
            }
            else
            {
                empcode = "REG_EMPCODE";
            }
                 
            StringBuilder sb = new StringBuilder();
            // Result set 0 returns the header fields used for the check number, service type,
            // employee name and barcode.
            sb.AppendLine("SELECT dbo.F_GETTABLENAME(TAB_CODE) AS TNAME, BUSI_TYPE ");
            sb.AppendLine(", dbo.F_GETEMPNAME("+ empcode + ") AS EMPNAME, CHECK_LINK, REG_DATE ");
            sb.AppendLine("FROM SALE_H ");
            sb.AppendLine("WHERE HDATE + HNO = @recno");
            
            sb.AppendLine("");

            // Result set 1 returns the sale lines with LNO '0' plus their discount names. QTY is
            // negated here and MPRICE is SPRICE minus PRICE. This set is used only by the item
            // print routines.
            sb.AppendLine("SELECT SD.SNO, SD.LNO, SD.QTY*-1 AS QTY,IT.NAME1, SD.SPRICE as PRICE, SD.DC_AMT, IT.NAME2, IT.WEIGHTCHK ");
            sb.AppendLine(",SDC.DC_AMT,BD.NAME,BD.FILED1,BD.FILED2, SD.SPRICE - SD.PRICE as MPRICE ");
            sb.AppendLine("FROM SALE_D SD ");
            sb.AppendLine("JOIN ITEM IT ON SD.ITEM_SUBMENU = IT.ITEM_CODE ");
            sb.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON SD.HDATE = SDC.HDATE AND SD.HNO = SDC.HNO AND SDC.SALE_DID = SD.SNO ");
            sb.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC,2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC,3) ");
            sb.AppendLine("WHERE SD.HDATE + SD.HNO = @recno AND SD.LNO = '0' ");
            sb.AppendLine("");
            // Result set 2 returns the payment rows for the single sequence number. Only its first
            // row is read later.
            sb.AppendLine("SELECT PAY_TYPE, APPTYPE, APPAMT, IDSTR, APPNO, EXPDATE, IN_NAME, COMPANYNO, CARDCOMPANY_NAME, FIELD12, FIELD4, APPDATE ");
            sb.AppendLine("FROM SALE_AC ");
            sb.AppendLine("WHERE HDATE + HNO = @recno AND SNO = @sno ");
            sb.AppendLine("");
            // Result set 3 returns the totals for the whole receipt. SUBTOTAL is AMT minus DC_AMT,
            // and TAX is the sum of the three tax columns plus the delivery and surcharge taxes.
            sb.AppendLine("SELECT dbo.F_GETEMPNAME(" + empcode + ") as EMPNAME, HDATE, HNO ");
            sb.AppendLine(", dbo.F_GETTABLENAME(TAB_CODE) AS TABLENAME ");
            sb.AppendLine(", SH.BUSI_TYPE, DEL_CHARGE, SURCHARGE, TIP_AMT ");
            sb.AppendLine(",(AMT-DC_AMT) AS SUBTOTAL, DC_AMT ");
            sb.AppendLine(",(TAX1 + TAX2 + TAX3 + DEL_CHARGE_TAX + SURCHARGE_TAX) AS TAX ");
            sb.AppendLine(", TAMT AS TOTALDUE, CHECK_LINK, REG_DATE  ");
            sb.AppendLine("FROM SALE_H SH ");
            sb.AppendLine("WHERE HDATE + HNO = @recno ");
            sb.AppendLine("");
            // Result set 4 is grouped by PAY_TYPE, so it has one row per tender type, and each row
            // has only its own column nonzero. For example, 10 paid in cash and 20 by card give
            // two rows, (10,0,...) and (0,20,...). Recalled payments and amounts of zero or less
            // are left out.
            sb.AppendLine("SELECT ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY100' THEN SAC.APPAMT END),0) AS CASH ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY101' THEN SAC.APPAMT END),0) AS CARD ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY102' THEN SAC.APPAMT END),0) AS CHK ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY103' THEN SAC.APPAMT END),0) AS GIFT ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY104' THEN SAC.APPAMT END),0) AS INHOUSE ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY105' THEN SAC.APPAMT END),0) AS POINT ");
            sb.AppendLine("FROM SALE_H SH ");
            sb.AppendLine("JOIN SALE_AC SAC ON SH.HDATE = SAC.HDATE AND SH.HNO = SAC.HNO ");
            sb.AppendLine("WHERE SH.HDATE + SH.HNO = @recno and SAC.RECALL_END IS NULL AND SAC.APPAMT > 0 ");
            sb.AppendLine("GROUP BY SAC.PAY_TYPE ");
            
            // Both parameters are set to string values. The key is matched against the
            // concatenation HDATE + HNO.
            SqlCommand sqlcmd = new SqlCommand();
            //mssql
            sqlcmd.Parameters.AddWithValue("@recno", System.Data.SqlDbType.Char).Value = _recno;
            sqlcmd.Parameters.AddWithValue("@sno", System.Data.SqlDbType.Char).Value = _sno;

            sqlcmd.CommandText = sb.ToString();

            // The result sets fill ds.Tables in the order the SELECTs appear, 0 through 4. The
            // code below depends on that order.
            clsDBProcess.DBSelect(sqlcmd, ds, true);

            // These reads assume result set 3 has at least one row. If it has none, Rows[0]
            // throws.
            string TDC_AMT = clsUtil.str2float (ds.Tables[3].Rows[0]["DC_AMT"].ToString()).ToString(pfmt);
            string TGST = clsUtil.str2float(ds.Tables[3].Rows[0]["TAX"].ToString()).ToString(pfmt);
            string TDUE = clsUtil.str2float(ds.Tables[3].Rows[0]["TOTALDUE"].ToString()).ToString(pfmt);
            string TFAMT = clsUtil.str2float(ds.Tables[3].Rows[0]["SUBTOTAL"].ToString()).ToString(pfmt);
            string TSURAMT = clsUtil.str2float(ds.Tables[3].Rows[0]["SURCHARGE"].ToString()).ToString(pfmt);
            string TDELCHARGE = clsUtil.str2float(ds.Tables[3].Rows[0]["DEL_CHARGE"].ToString()).ToString(pfmt);
            string TTIPAMT= clsUtil.str2float(ds.Tables[3].Rows[0]["TIP_AMT"].ToString()).ToString(pfmt);

            // A void shows every total as negative. A minus sign is added only when the formatted
            // string lacks one, so "12.50" becomes "-12.50" while "-3.00" is left as it is.
            if (_enmPrintType == PrintTypeEnum.VOID)
            {
                    if (!TDC_AMT.StartsWith("-"))
                        TDC_AMT = "-" + TDC_AMT;

                    if (!TGST.StartsWith("-"))
                        TGST = "-" + TGST;

                    if (!TDUE.StartsWith("-"))
                        TDUE = "-" + TDUE;

                if (!TFAMT.StartsWith("-"))
                        TFAMT = "-" + TFAMT;

                    if (!TTIPAMT.StartsWith("-"))
                        TTIPAMT = "-" + TTIPAMT;

                    if (!TDELCHARGE.StartsWith("-"))
                        TDELCHARGE = "-" + TDELCHARGE;

                    if (!TSURAMT.StartsWith("-"))
                        TSURAMT = "-" + TSURAMT;
            }

            // These reads assume result set 2 has at least one row. When several payments share
            // the sequence number, only the first row returned is printed.
            type = ds.Tables[2].Rows[0]["PAY_TYPE"].ToString();
            payresult = ds.Tables[2].Rows[0]["APPAMT"].ToString();
            idstr = ds.Tables[2].Rows[0]["IDSTR"].ToString();
            approvalno = ds.Tables[2].Rows[0]["APPNO"].ToString();
            expdate = ds.Tables[2].Rows[0]["expdate"].ToString();
            in_name = ds.Tables[2].Rows[0]["in_name"].ToString();
            companyno = ds.Tables[2].Rows[0]["companyno"].ToString();
            cardcompany_name = ds.Tables[2].Rows[0]["cardcompany_name"].ToString();
            appdate = ds.Tables[2].Rows[0]["appdate"].ToString();

            creditname = "";
            string _field12 = ds.Tables[2].Rows[0]["field12"].ToString();
            string _field4 = ds.Tables[2].Rows[0]["field4"].ToString();

            // The match ignores case. Any pay type outside PY100 to PY105 leaves creditname empty,
            // and the tender line is then printed with a blank label.
            switch (type.ToUpper())
            {
                case "PY100":
                    //cash
                    creditname = "CASH";
                    break;
                case "PY101":
                    //credit
                    creditname = "CARD";
                    break;
                case "PY102":
                    //check
                    creditname = "CHECK";
                    break;
                case "PY103":
                    //gift
                    creditname = "GIFT";
                    break;
                case "PY104":
                    //inhouse
                    creditname = "INHOUSE";
                    break;
                case "PY105":
                    //point
                    creditname = "POINT";
                    break;
                default:
                    break;
            }


            
            // The default number of copies is CF120 field 3, or 1 if that field is empty. A card
            // payment with an account string uses CF120 field 5 instead, or 2 if that field is
            // empty. A non-numeric value makes Convert.ToInt32 throw.
            int maxcount = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) == true ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3));
            if (creditname.ToUpper() == "CARD" && !string.IsNullOrEmpty(idstr))
            {
                if (string.IsNullOrEmpty(clsConfig.codevals("CF120", 5)))
                {
                    maxcount = 2;
                }
                else
                {
                    maxcount = Convert.ToInt32(clsConfig.codevals("CF120", 5));
                }
            }

            // Each pass appends one complete receipt, ending with "Merchant Copy" and a cut. The
            // receipts differ only in the printing time.
            for (int i = 0; i < maxcount; i++)
            {
                _al.Add("PRTF(@)");
                // The centred logo image is printed only when CF120 field 1 is "1".
                if (clsConfig.codevals("CF120", 1) == "1")
                {
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add("PRTF(IMAGE, 0)");
                }

                _al.Add("PRTF(ALIGN,C)");
                _al.Add("PRTF(BOLD1,1)");
                _al.Add("PRTF(FONT,1)");
                // The store header lines come from CF100. Fields 11, 12 and 5 share one line, and
                // that line is printed if any one of them is set.
                _al.Add(clsConfig.codevals("CF100", 1));
                _al.Add("PRTF(FONT,0)");
                if (clsConfig.codevals("CF100", 4).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 4));
                }

                if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5));
                }

                if (clsConfig.codevals("CF100", 6).Length > 0)
                {
                    _al.Add(clsConfig.codevals("CF100", 6));
                }
                _al.Add("");
                // _l_ holds CF143 field 1. The value "VN106" turns on the approval-date line, the
                // MID/TID line, the card-type labels and the refund policy message.
                string _l_ = clsConfig.codevals("CF143", 1);
                // appdate is read as fixed-width digits: year at 0-3, month at 4-5, day at 6-7,
                // hour, minute and second after that. It must be at least 14 characters long, or
                // Substring throws. The date is printed as month/day/year.
                if (_l_ == "VN106" && !string.IsNullOrEmpty(appdate))
                {
                    string str = appdate;
                    string year = str.Substring(0, 4);
                    string month = str.Substring(4, 2);
                    string day = str.Substring(6, 2);
                    string hour = str.Substring(8, 2);
                    string minute = str.Substring(10, 2);
                    string second = str.Substring(12, 2);

                    if (_enmPrintType == PrintTypeEnum.REFUND)
                    {
                        _al.Add("Original Sale: " + month + "/" + day + "/" + year + " " + hour + ":" + minute + ":" + second);
                    }
                    else
                    {
                        _al.Add(month + "/" + day + "/" + year + " " + hour + ":" + minute + ":" + second);
                    }

                    _al.Add("");

                    // The MID comes from CF143 field 5 and the TID from CF143 field 3, and both
                    // share one line of width gw.
                    _al.Add(aligndouble("MID : " + clsConfig.codevals("CF143", 5), "TID : " + clsConfig.codevals("CF143", 3), gw));
                }
                else
                {
                    _al.Add("");
                }

                // A demo registration adds a banner set between "PRTF(REVR,1)" and "PRTF(REVR,0)".
                if(ActiviationHelper.GetInfo().Type == RegType.Demo)
                {
                    string _s_  = "REVR"; 
                    _al.Add("PRTF(" + _s_ + ",1)");
                    _al.Add("PRTF(FONT,5)");
                    _al.Add("PRTF(BOLD1,1)");
                    _al.Add("This is demo version.");
                    _al.Add("");
                    _al.Add("PRTF(" + _s_ + ",0)");
                }

                _al.Add("PRTF(BOLD1,2)");
                _al.Add("PRTF(FONT,2)");
                
                // Only these four print types get a title. Any other value goes straight on to the
                // blank line.
                switch (_enmPrintType)
                {
                    case PrintTypeEnum.CHECK_PRINT:
                        _al.Add("Receipt");
                        break;
                    case PrintTypeEnum.TIP_ADJUST:
                        _al.Add("Tip Adjust");
                        break;
                    case PrintTypeEnum.VOID:
                        _al.Add("Voided");
                        break;
                    case PrintTypeEnum.REFUND:
                        _al.Add("Refund");
                        break;
                }
                _al.Add("PRTF(FONT,0)");
                _al.Add("PRTF(BOLD1,0)");
                _al.Add("");

                _al.Add("PRTF(ALIGN,L)");
                // The masked check number is shown in large centred type unless CF120 field 19 is
                // "1".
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
                // The empty left part leaves the POS ID on the right side of the line.
                _al.Add(aligndouble("", "POS ID : " + clsUtil.getposid(), gw));
                _al.Add("PRTF(FONT,2)");
                _al.Add("PRTF(BOLD1,1)");
                
                // A BUSI_TYPE of "E" or "R" prints a fixed label in place of the table name. Any
                // other type prints the table name from F_GETTABLENAME.
                if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "E")
                {
                    _al.Add(aligndouble("EAT IN", ds.Tables[0].Rows[0]["EMPNAME"].ToString(), (gw / 2)));
                }
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "R")
                {
                    _al.Add(aligndouble("DELIVERY", ds.Tables[0].Rows[0]["EMPNAME"].ToString(), (gw / 2)));
                }
                else
                {
                    _al.Add(aligndouble(ds.Tables[0].Rows[0]["TNAME"].ToString(), ds.Tables[0].Rows[0]["EMPNAME"].ToString(), (gw / 2)));
                }

                _al.Add("PRTF(FONT,0)");
                _al.Add("PRTF(BOLD1,0)");
                

                _al.Add(line);
                _al.Add("PRTF(ALIGN,C)");
                //PRTF SALE PRINT ITEM LAYOUT
                switch (clsConfig.codevals("CF120", 2))
                { 
                    // CF120 field 2 chooses the one-line or two-line item layout, and CF120 field
                    // 10 chooses the second variant of each. Any other value in field 2 prints no
                    // item lines, although the separator lines are still printed.
                    case "F1100":
                        if (clsConfig.codevals("CF120", 10) == "1")
                        {
                            Item_Print2(ds, _al, _enmPrintType, "R");
                        }
                        else
                        {
                            Item_Print(ds, _al, _enmPrintType, "R");
                        }
                        break;
                    case "F1101":
                        if (clsConfig.codevals("CF120", 10) == "1")
                        {
                            Item_2Line_Print2(ds, _al, _enmPrintType);
                        }
                        else
                        {
                            Item_2Line_Print(ds, _al, _enmPrintType);
                        }
                        break;
                    default:
                        break;
                }
                
                _al.Add(line);
                
                _al.Add("PRTF(BOLD1,1)");

                // Discount, surcharge, delivery charge and gratuity are printed only when they are
                // nonzero. Sub Total and TAX are always printed.
                if (clsUtil.str2float(TDC_AMT) != 0)
                {
                    _al.Add(aligndouble("Discount", " : ", TDC_AMT, gw));
                }
                // TFAMT is parsed and formatted again, unlike the other totals, which are printed
                // as strings that are already formatted.
                _al.Add(aligndouble("Sub Total", " : ", clsUtil.str2float(TFAMT).ToString(pfmt), gw));

                if (clsUtil.str2float(TSURAMT) != 0)
                {
                    _al.Add(aligndouble("Surcharge", " : " , TSURAMT, gw));
                }
                if (clsUtil.str2float(TDELCHARGE) != 0)
                {
                    _al.Add(aligndouble("Delivery Charge", " : ", TDELCHARGE, gw));
                }
                if (clsUtil.str2float(TTIPAMT) != 0)
                {
                    _al.Add(aligndouble("Gratuity", " : ", TTIPAMT, gw));
                }
                _al.Add(aligndouble("TAX", " : ", TGST, gw));

                _al.Add(line);
                // Voids and refunds leave out the AMOUNT DUE line.
                if(_enmPrintType != PrintTypeEnum.VOID && _enmPrintType != PrintTypeEnum.REFUND)
                {
                    _al.Add("PRTF(FONT,1)");
                    _al.Add(aligndouble("AMOUNT DUE", " : ", clsUtil.str2float(TDUE).ToString(pfmt), gw));
                    _al.Add("PRTF(FONT,0)");
                }

                // The tender breakdown from result set 4 is left out for voids. Each row prints
                // only the columns that are nonzero, and because of the GROUP BY, each row prints
                // one label.
                if (_enmPrintType != PrintTypeEnum.VOID)
                {
                    foreach (DataRow dr in ds.Tables[4].Rows)
                    {
                        if (clsUtil.str2float(dr["CASH"].ToString()) != 0)
                        {
                            _al.Add(aligndouble("CASH", ":", clsUtil.str2float(dr["CASH"].ToString()).ToString(pfmt), gw));
                            _al.Add(line);
                        }
                        // CARD is the only tender with no separator line after it. The card block
                        // further down supplies one.
                        if (clsUtil.str2float(dr["CARD"].ToString()) != 0)
                        {
                            _al.Add(aligndouble("CARD", ":", clsUtil.str2float(dr["CARD"].ToString()).ToString(pfmt), gw));
                        }
                        if (clsUtil.str2float(dr["CHK"].ToString()) != 0)
                        {
                            _al.Add(aligndouble("CHECK", ":", clsUtil.str2float(dr["CHK"].ToString()).ToString(pfmt), gw));
                            _al.Add(line);
                        }
                        if (clsUtil.str2float(dr["GIFT"].ToString()) != 0)
                        {
                            _al.Add(aligndouble("GIFT", ":", clsUtil.str2float(dr["GIFT"].ToString()).ToString(pfmt), gw));
                            _al.Add(line);
                        }
                        if (clsUtil.str2float(dr["INHOUSE"].ToString()) != 0)
                        {
                            _al.Add(aligndouble("INHOUSE", ":", clsUtil.str2float(dr["INHOUSE"].ToString()).ToString(pfmt), gw));
                            _al.Add(line);
                        }
                        if (clsUtil.str2float(dr["POINT"].ToString()) != 0)
                        {
                            _al.Add(aligndouble("ADDED POINT", ":", clsUtil.str2float(dr["POINT"].ToString()).ToString(pfmt), gw));
                            _al.Add(line);
                        }
                    }
                }

                _al.Add("PRTF(BOLD1,1)");
                // The tender line for the printed payment uses payresult times minus. With bcancel
                // set, a payment of 20 prints as -20.
                if (creditname != "CARD")
                {
                    _al.Add(aligndouble(creditname, " : ", (clsUtil.str2float(payresult) * minus).ToString(pfmt), gw));
                }
                else
                {
                    if (_l_ == "VN106")
                    {
                        _al.Add(aligndouble(_field4 + " " + creditname, " : ", (clsUtil.str2float(payresult) * minus).ToString(pfmt), gw));
                    }
                    else
                    {
                        _al.Add(aligndouble(creditname, " : ", (clsUtil.str2float(payresult) * minus).ToString(pfmt), gw));
                    }
                    bool minmum = false;
                    // The signature threshold is CF120 field 7, and an empty field counts as 0.
                    // With a threshold of 25, a card payment of 20 sets minmum, so the exemption
                    // text is printed instead of a signature area. A threshold of 0 or less never
                    // sets minmum.
                    if ((string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))) > 0)
                    {
                        if (clsUtil.str2float(payresult) < (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))))
                        {
                            minmum = true;
                        }
                    }

                    _al.Add("PRTF(FONT,0)");
                    // Only the last four digits from CreditInfo.creditlast4digit are shown. VN106
                    // uses 8 asterisks and the card brand label, and other modes use 12 asterisks.
                    if (!string.IsNullOrEmpty(idstr))
                    {
                        if (_l_ == "VN106")
                        {
                            _al.Add(aligndouble(_field12 + " " + cardcompany_name, " : ", ("********" + CreditInfo.creditlast4digit(idstr)).ToString(), gw));
                        }
                        else
                        {
                            _al.Add(aligndouble("Account NO", " : ", ("************" + CreditInfo.creditlast4digit(idstr)).ToString(), gw));
                        }
                    }
                    // A stored expiry date is never printed. Only the fixed mask is printed.
                    if (!string.IsNullOrEmpty(expdate))
                    {
                        _al.Add(aligndouble("Expiration Date", " : ", "XX/XX", gw));
                    }
                    if (!string.IsNullOrEmpty(in_name) && clsConfig.codevals("CF120", 17) == "1")
                    {
                        _al.Add(aligndouble("Card Holder", " : ", in_name, gw));
                    }
                    if (!string.IsNullOrEmpty(cardcompany_name) && _l_ != "VN106")
                    {
                        _al.Add(aligndouble("Card Brand", " : ", cardcompany_name, gw));
                    }

                    // Only the last 12 characters of a longer approval number are kept. A
                    // 15-character value prints from its fourth character on.
                    if (!string.IsNullOrEmpty(approvalno))
                    {
                        string appno = approvalno;
                        if (appno.Length > 12)
                        {
                            appno = approvalno.Substring(appno.Length - 12, 12);
                        }

                        if(_l_ == "VN106")
                        {
                            _al.Add(aligndouble("APPROVAL", " : ", appno, gw));
                        }
                        else
                        {
                            _al.Add(aligndouble("TroutD No", " : ", appno, gw));
                        }                        
                    }

                    if (!string.IsNullOrEmpty(idstr))
                    {
                        // For void and refund, Math.Abs followed by -1 forces the amount negative
                        // whatever minus is. The default case keeps payresult times minus.
                        switch (_enmPrintType)
                        {
                            case PrintTypeEnum.VOID:
                                _al.Add("PRTF(FONT,0)");
                                _al.Add(line);
                                _al.Add(aligndouble("VOID AMOUNT", " : ", (Math.Abs(clsUtil.str2float(payresult) * minus) * -1).ToString(pfmt), gw));
                                break;
                            case PrintTypeEnum.REFUND:
                                _al.Add("PRTF(FONT,0)");
                                _al.Add(line);
                                _al.Add(aligndouble("CREDIT AMOUNT", " : ", (Math.Abs(clsUtil.str2float(payresult) * minus) * -1).ToString(pfmt), gw));
                                break;
                            default:
                                _al.Add("PRTF(FONT,0)");
                                _al.Add(line);
                                _al.Add(aligndouble("AUTHORIZED AMOUNT", " : ", (clsUtil.str2float(payresult) * minus).ToString(pfmt), gw));
                                break;
                        }

                        _al.Add(line);
                        _al.Add("");

                        // The agreement text and signature line appear for card payments that are
                        // not voids and are at or above the threshold. Otherwise the sign-exempt
                        // text is printed.
                        if (_enmPrintType != PrintTypeEnum.VOID && !minmum)
                        {
                            _al.Add("PRTF(LINE,0)");
                            _al.Add("PRTF(FONT,0)");
                            _al.Add("PRTF(ALIGN,C)");
                            _al.Add(strAgreementMsg);
                            _al.Add("PRTF(ALIGN,L)");
                            _al.Add("");
                            _al.Add("");

                            _al.Add("PRTF(FONT,2)");

                            _al.Add("PRTF(LINE,2)");
                            _al.Add("SIGN :" + "".PadRight(14));
                            _al.Add("PRTF(LINE,0)");

                            _al.Add("PRTF(FONT,0)");
                            _al.Add("PRTF(ALIGN,C)");

                            if (!string.IsNullOrEmpty(in_name) && clsConfig.codevals("CF120", 17) == "1")
                            {
                                _al.Add(in_name);
                            }
                        
                        _al.Add("PRTF(ALIGN,L)");
                            _al.Add("PRTF(FONT,2)");
                        }
                        else
                        {
                            _al.Add("PRTF(LINE,0)");
                            _al.Add("PRTF(FONT,0)");
                            _al.Add("PRTF(ALIGN,C)");
                            _al.Add(strSignExempt);
                            _al.Add("PRTF(ALIGN,L)");
                            _al.Add("PRTF(FONT,2)");
                        }
                    }
                    else
                    {
                        // When there is no account string, the only detail printed is a second
                        // plain CARD line, and even that is left out for voids.
                        if(_enmPrintType != PrintTypeEnum.VOID)
                        {
                            _al.Add(aligndouble("CARD" , ":" , (clsUtil.str2float(payresult) * minus).ToString(pfmt), gw));
                        }
                        
                    }

                }

                _al.Add("PRTF(FONT,0)");
                _al.Add(line);
                _al.Add("PRTF(BOLD1,0)");
                // The printing time comes from the local clock in the current culture's default
                // format, not from the sale record.
                _al.Add(System.DateTime.Now.ToString());

                _al.Add("");

                // The refund policy message is printed only in VN106 mode for card payments.
                if (_l_ == "VN106" && creditname.StartsWith("CARD"))
                {
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add(strRefundPolicytMsg);
                    _al.Add("PRTF(ALIGN,L)");
                }

                // When CF120 field 13 is "1", raw printer control sequences are sent ahead of the
                // barcode.
                if (clsConfig.codevals("CF120", 13).ToString() == "1")
                {
                    _al.Add("PRTF(ALIGN,C)");
                    _al.Add("\x1dh" + Convert.ToChar(80));
                    _al.Add("\x1dw" + Convert.ToChar(2));
                    // The CODE128 barcode encodes CHECK_LINK from its third character on. The text
                    // under it splits CHECK_LINK after 8 characters with a hyphen, so CHECK_LINK
                    // must be at least 8 characters long.
                    _al.Add(EpsonESCCommand.PrintBarcode1(EpsonESCCommand.BarcodeType1.CODE128, ds.Tables[0].Rows[0]["CHECK_LINK"].ToString().Substring(2)));
                    _al.Add(ds.Tables[0].Rows[0]["CHECK_LINK"].ToString().Substring(0, 8) + "-" + ds.Tables[0].Rows[0]["CHECK_LINK"].ToString().Substring(8));
                    _al.Add("");
                }


                // Every copy carries the same "Merchant Copy" label, followed by a line feed and a
                // cut.
                _al.Add("Merchant Copy");
                _al.Add("PRTF(LINEFEED,6)");
                _al.Add("PRTF(CUT,F)");
            }
            // The DataSet is disposed only after all copies are built, because every pass reads
            // from it.
            ds.Dispose();
        }
    }
}
