/*
 * Builds the lines of a customer receipt for one check in the caller's ArrayList, as plain text
 * lines mixed with PRTF(...) formatting directives. One batched query fills a DataSet with four
 * tables: the SALE_H header, the SALE_D items, payment sums per type and the SALE_AC payment rows.
 * The method itself reads tables 0 and 3. Configuration fields read through clsConfig.codevals
 * switch whole sections on and off, and the processor code from CF143 field 1 changes the card,
 * gift and footer text. Item lines come from Item_Print, Item_Print2, Item_2Line_Print or
 * Item_2Line_Print2, which are handed the same DataSet and list.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.Data.SqlClient;

using ZENMETOR.Util;

using Models.Enum;
using POPsMiddleEast_Certify.Helper;

namespace POPsAPI.Common
{    
    public partial class OrdCommon
    {
        /// <summary>
        /// Fills _al with the receipt for the check identified by _hdate and _hno. _enmPrintType
        /// picks the title and the void, refund or authorized wording, and remBalance is printed as
        /// the gift balance unless the processor code is VN200. When _sno is non-empty, item
        /// quantities are negated and only that SNO's payment rows are read.
        /// </summary>
        public void MakeSaleBill(string _hdate, string _hno, string _sno, ArrayList _al, PrintTypeEnum _enmPrintType, double remBalance, string vncode)
        {
            #region
            string fm = "";
            // fm receives the numeric format string for config code 110, and every money amount
            // below is rendered with it through ToString(fm).
            ZENMETOR.Util.clsConfig.getformat("110", ref fm);
            // Receipt width in characters passed to aligndouble; the table line uses len / 2,
            // which is 21, while FONT,2 is active.
            int len = 42;
            System.Data.DataSet ds = new System.Data.DataSet();
            string checkprint = string.Empty;

            // CF124 field 7 decides whose name heads the table line, the server's employee code or
            // the register's. checkprint is spliced into the SQL text rather than bound, and it
            // can only be one of these two column names.
            if (clsConfig.codevals("CF124", 7) == "1")
            {
                checkprint = "SERVER_EMPCODE";
            }
            else
            {
                checkprint = "REG_EMPCODE";
            }

            StringBuilder sb = new StringBuilder();
            SqlCommand s = new SqlCommand();

            // First result set, table 0, is one SALE_H row with the money totals. TAX sums all
            // five tax columns and SUBTOTAL is AMT minus DC_AMT, so an AMT of 50 with a 5 discount
            // gives 45.
            sb.AppendLine("SELECT dbo.F_GETEMPNAME(" + checkprint + ") AS EMPNAME, HDATE, HNO ");
            sb.AppendLine(", dbo.F_GETTABLENAME(TAB_CODE) AS TABLENAME, SH.BUSI_TYPE, DEL_CHARGE ");
            sb.AppendLine(", SURCHARGE, TIP_AMT,(AMT-DC_AMT) AS SUBTOTAL, DC_AMT ");
            sb.AppendLine(",(TAX1 + TAX2 + TAX3 + DEL_CHARGE_TAX + SURCHARGE_TAX) AS TAX ");
            sb.AppendLine(",(TAMT) AS TOTALDUE, CHECK_LINK, REG_DATE ");
            sb.AppendLine("FROM SALE_H SH ");
            sb.AppendLine("WHERE HDATE = @hdate AND HNO = @hno ");
            sb.AppendLine("");

            // Second result set, table 1, holds the items with LNO = 0 and any line discount. With
            // an SNO the quantity is negated and IsEntertainer is added, while the filter stays on
            // hdate and hno in both branches.
            if (_sno != null && _sno != "")
            {
                sb.AppendLine("SELECT OD.QTY * -1 qty, NAME1, IT.NAME2, OD.SPRICE AS PRICE, LNO ");
                sb.AppendLine(", SDC.DC_AMT, BD.NAME, BD.FILED1, BD.FILED2, OD.SNO, IT.WEIGHTCHK, OD.SPRICE - OD.PRICE AS MPRICE,OD.IsEntertainer ");
                sb.AppendLine("FROM SALE_D OD ");
                sb.AppendLine("JOIN ITEM IT ON OD.ITEM_SUBMENU = IT.ITEM_CODE ");
                sb.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON OD.HDATE = SDC.HDATE AND OD.HNO = SDC.HNO AND SDC.SALE_DID = OD.SNO ");
                sb.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC, 2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC, 3) ");
                sb.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno AND LNO = 0 ");
                sb.AppendLine("");
            }
            else
            {
                sb.AppendLine("SELECT OD.QTY, NAME1, IT.NAME2, OD.SPRICE AS PRICE, LNO ");
                sb.AppendLine(", SDC.DC_AMT, BD.NAME, BD.FILED1, BD.FILED2, OD.SNO, IT.WEIGHTCHK, OD.SPRICE - OD.PRICE AS MPRICE ");
                sb.AppendLine("FROM SALE_D OD ");
                sb.AppendLine("JOIN ITEM IT ON OD.ITEM_SUBMENU = IT.ITEM_CODE ");
                sb.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON OD.HDATE = SDC.HDATE AND OD.HNO = SDC.HNO AND SDC.SALE_DID = OD.SNO ");
                sb.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC, 2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC, 3) ");
                sb.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno AND LNO = 0 ");
                sb.AppendLine("");
            }

            // Third result set, table 2, sums approved amounts above zero by PAY_TYPE and skips
            // recalled rows. Because of GROUP BY there is one row per pay type present, with the
            // amount in that type's column and 0 in the others.
            sb.AppendLine("SELECT ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY100' THEN SAC.APPAMT END),0) AS CASH ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY101' THEN SAC.APPAMT END),0) AS CARD ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY102' THEN SAC.APPAMT END),0) AS CHK ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY103' THEN SAC.APPAMT END),0) AS GIFT ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY104' THEN SAC.APPAMT END),0) AS INHOUSE ");
            sb.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY105' THEN SAC.APPAMT END),0) AS POINT ");
            sb.AppendLine("FROM SALE_H SH JOIN ");
            sb.AppendLine("SALE_AC SAC ON SH.HDATE = SAC.HDATE AND SH.HNO = SAC.HNO ");
            sb.AppendLine("WHERE SH.HDATE = @hdate AND SH.HNO = @hno AND SAC.recall_end IS NULL AND SAC.APPAMT > 0 ");
            sb.AppendLine("GROUP by SAC.PAY_TYPE ");
            sb.AppendLine("");

            // Fourth result set, table 3, joins every SALE_AC row to its BAS_D name, and that name
            // drives the payment section. RE_AMT is filled only for rows named GIFT that have a
            // matching CREDIT row.
            if (_sno != null && _sno != "")
            {
                sb.AppendLine("SELECT BD.NAME, APPAMT, APPTYPE, IDSTR, APPNO, CARDCOMPANY_NAME ");
                sb.AppendLine(", (CR.IS_AMT - CR.US_AMT) AS RE_AMT, COMPANYNO, IN_NAME, EXPDATE, CARDSWIP, CARDCOMPANY_CODE, FIELD4, FIELD12, APPDATE ");
                sb.AppendLine("FROM SALE_AC OA ");
                sb.AppendLine("JOIN BAS_D BD ON OA.pay_TYPE = BASH_CODE + CONVERT(VARCHAR(4),BASD_CODE) ");
                sb.AppendLine("LEFT OUTER JOIN CREDIT CR ON CR.CREDIT_NO = OA.IDSTR AND BD.NAME = 'GIFT' ");
                sb.AppendLine("WHERE OA.HDATE = @hdate AND OA.HNO = @hno AND OA.SNO = @sno ");
                // @sno is bound only in this branch, because only this query text refers to it.
                s.Parameters.AddWithValue("@sno", System.Data.SqlDbType.Char).Value = (_sno == null ? string.Empty : _sno);
            }
            else
            {
                sb.AppendLine("SELECT BD.NAME,BD.FILED20,APPAMT,APPTYPE,IDSTR,APPNO,CARDCOMPANY_NAME");
                sb.AppendLine(", (CR.IS_AMT - CR.US_AMT) AS RE_AMT, COMPANYNO, IN_NAME, EXPDATE, CARDSWIP, CARDCOMPANY_CODE,field4, FIELD4, FIELD12, APPDATE ");
                sb.AppendLine("FROM SALE_AC OA");
                sb.AppendLine("JOIN BAS_D BD ON OA.pay_TYPE = BASH_CODE + CONVERT(VARCHAR(4),BASD_CODE)");
                sb.AppendLine("LEFT OUTER JOIN CREDIT CR ON CR.CREDIT_NO = OA.IDSTR AND BD.NAME = 'GIFT' ");
                sb.AppendLine("WHERE OA.HDATE = @hdate AND OA.HNO = @hno ");
            }

            // The date and check number parameters are shared by all four statements in the batch.
            s.Parameters.AddWithValue("@hdate", System.Data.SqlDbType.Char).Value = _hdate;
            s.Parameters.AddWithValue("@hno", System.Data.SqlDbType.Char).Value = _hno;
            s.CommandText = sb.ToString();
            // A nonzero return from DBSelect is treated as failure. The error is logged and the
            // method returns before _al is cleared, so the caller's list keeps its earlier
            // contents.
            if (clsDBProcess.DBSelect(s, ds, true) != 0)
            {
                clsUtil.writeerrlog("Error");
                return;
            }
            #endregion

            string dc_amt, tax, totaldue, subtotal, tip_amt, delivery_charge, surcharge;

            // Row 0 of table 0 is read without a check, so a missing SALE_H row throws here. Each
            // amount goes from string to number to formatted string, so the later sign and zero
            // checks work on formatted text.
            dc_amt = clsUtil.str2float(ds.Tables[0].Rows[0]["DC_AMT"].ToString()).ToString(fm);
            tax = clsUtil.str2float(ds.Tables[0].Rows[0]["TAX"].ToString()).ToString(fm);
            totaldue = clsUtil.str2float(ds.Tables[0].Rows[0]["TOTALDUE"].ToString()).ToString(fm);
            subtotal = clsUtil.str2float(ds.Tables[0].Rows[0]["SUBTOTAL"].ToString()).ToString(fm);
            tip_amt = clsUtil.str2float(ds.Tables[0].Rows[0]["TIP_AMT"].ToString()).ToString(fm);
            delivery_charge = clsUtil.str2float(ds.Tables[0].Rows[0]["DEL_CHARGE"].ToString()).ToString(fm);
            surcharge = clsUtil.str2float(ds.Tables[0].Rows[0]["SURCHARGE"].ToString()).ToString(fm);

            // For a void every total must print negative. A minus is prefixed only when the
            // formatted text lacks one, so 12.50 becomes -12.50 and -3.00 stays as it is.
            if (_enmPrintType == PrintTypeEnum.Void)
            {
                if (!dc_amt.StartsWith("-")) dc_amt = "-" + dc_amt;
                if (!tax.StartsWith("-")) tax = "-" + tax;
                if (!totaldue.StartsWith("-")) totaldue = "-" + totaldue;
                if (!subtotal.StartsWith("-")) subtotal = "-" + subtotal;
                if (!tip_amt.StartsWith("-")) tip_amt = "-" + tip_amt;
                if (!delivery_charge.StartsWith("-")) delivery_charge = "-" + delivery_charge;
                if (!surcharge.StartsWith("-")) surcharge = "-" + surcharge;
            }

            #region HEADER
            // The caller's list is emptied first. From here on each entry is either a printable
            // line or a PRTF(...) directive, and the order of entries is the order on paper.
            _al.Clear();
            _al.Add("CHECK");
            _al.Add("PRTF(@)");

            // Setting CF120 field 1 to 1 adds the logo image, centered, at the top.
            if (clsConfig.codevals("CF120", 1) == "1")
            {
                _al.Add("PRTF(ALIGN,C)");
                _al.Add("PRTF(IMAGE, 0)");
            }

            _al.Add("PRTF(ALIGN,C)");
            _al.Add("PRTF(BOLD1,1)");
            _al.Add("PRTF(FONT,1)");
            // CF100 field 1 is printed in FONT,1 as the store title. Field 4, field 6 and the
            // combined line of fields 11, 12 and 5 follow only when they are non-empty.
            _al.Add(clsConfig.codevals("CF100", 1));
            _al.Add("PRTF(FONT,0)");

            if (clsConfig.codevals("CF100", 4).Length > 0)
                _al.Add(clsConfig.codevals("CF100", 4));

            // Fields 11, 12 and 5 are joined with single spaces into one line if any of them is
            // filled, so an empty field leaves a doubled space.
            if (clsConfig.codevals("CF100", 11).Length > 0 ||
                clsConfig.codevals("CF100", 12).Length > 0 ||
                clsConfig.codevals("CF100", 5).Length > 0)
            {
                _al.Add(clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5));
            }


            if (clsConfig.codevals("CF100", 6).Length > 0)
                _al.Add(clsConfig.codevals("CF100", 6));
            _al.Add("PRTF(BOLD1,0)");
            _al.Add("");

            // vncode is set from CF143 field 1 here, before it is first read, and is compared
            // against VN106 and VN200 for the rest of the receipt.
            vncode = ZENMETOR.Util.clsConfig.codevals("CF143", 1);

            if (vncode == "VN106")
            {
                // For VN106, each payment row that has an APPDATE adds a timestamp line. The MID
                // and TID line, built from CF143 fields 5 and 3, follows these lines.
                foreach (DataRow gr in ds.Tables[3].Rows)
                {
                    if (gr["APPDATE"].ToString() != string.Empty)
                    {
                        // APPDATE is cut at fixed offsets as a 14-character year, month, day,
                        // hour, minute and second string, then reprinted as month/day/year and
                        // time. A shorter value makes Substring throw.
                        string appDate = gr["APPDATE"].ToString();

                        string year = appDate.Substring(0, 4);
                        string month = appDate.Substring(4, 2);
                        string day = appDate.Substring(6, 2);
                        string hour = appDate.Substring(8, 2);
                        string minute = appDate.Substring(10, 2);
                        string second = appDate.Substring(12, 2);

                        // Refund receipts label the payment time as the original sale.
                        if (_enmPrintType == PrintTypeEnum.Refund)
                        {
                            _al.Add("Original Sale: " + month + "/" + day + "/" + year + " " + hour + ":" + minute + ":" + second);
                        }
                        else
                        {
                            _al.Add(month + "/" + day + "/" + year + " " + hour + ":" + minute + ":" + second);
                        }


                    }
                }

                _al.Add("");
                _al.Add((aligndouble("MID : " + ZENMETOR.Util.clsConfig.codevals("CF143", 5),
                                                "TID : " + ZENMETOR.Util.clsConfig.codevals("CF143", 3),
                                                len)));
            }

            //Demo Version Log
            if (ActiviationHelper.GetInfo().Type == RegType.Demo)
            {
                // Demo registrations get a banner between PRTF(REVR,1) and PRTF(REVR,0), so the
                // reverse setting is turned off again before the receipt title.
                string banner_add1_pos = "REVR";
                _al.Add("PRTF(" + banner_add1_pos + ",1)");
                _al.Add("PRTF(FONT,5)");
                _al.Add("PRTF(BOLD1,1)");
                _al.Add("This is demo version.");
                _al.Add("");
                _al.Add("PRTF(" + banner_add1_pos + ",0)");
            }

            _al.Add("PRTF(BOLD1,2)");
            _al.Add("PRTF(FONT,2)");

            // Only Receipt, TipAdjust, Void and Refund print a title, and any other print type
            // leaves no title line.
            switch (_enmPrintType)
            {
                case PrintTypeEnum.Receipt:
                    _al.Add("Receipt");
                    break;
                case PrintTypeEnum.TipAdjust:
                    _al.Add("Tip Adjust");
                    break;
                case PrintTypeEnum.Void:
                    _al.Add("Voided");
                    break;
                case PrintTypeEnum.Refund:
                    _al.Add("Refund");
                    break;
            }

            _al.Add("PRTF(FONT,0)");
            _al.Add("PRTF(BOLD1,0)");

            _al.Add("");
            _al.Add("PRTF(ALIGN,L)");

            /* CHECK NO */
            if (clsConfig.codevals("CF120", 19) != "1")
            {
                // Unless CF120 field 19 is 1, the check number from CHECK_LINK is passed through
                // MaskCheckNo and printed centered and large. The style then returns to normal
                // with left alignment.
                _al.Add("PRTF(BOLD1,2)");
                _al.Add("PRTF(FONT,2)");
                _al.Add("PRTF(ALIGN,C)");

                _al.Add(MaskCheckNo(ds.Tables[0].Rows[0]["CHECK_LINK"].ToString()));

                _al.Add("PRTF(FONT,0)");
                _al.Add("PRTF(BOLD1,0)");
                _al.Add("PRTF(ALIGN,L)");
                _al.Add("");
            }

            _al.Add(aligndouble("", "POS ID : " + clsUtil.getposid(), len));

            /* Table No */
            _al.Add("PRTF(FONT,2)");
            _al.Add("PRTF(BOLD1,1)");

            // BUSI_TYPE E prints EAT IN and R prints DELIVERY in place of the table name, and any
            // other value prints TABLENAME. The employee name sits on the same line, aligned to
            // len / 2.
            if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "E")
            {
                _al.Add(aligndouble("EAT IN", ds.Tables[0].Rows[0]["EMPNAME"].ToString(), len / 2));
            }
            else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "R")
            {
                _al.Add(aligndouble("DELIVERY", ds.Tables[0].Rows[0]["EMPNAME"].ToString(), len / 2));
            }
            else
            {
                _al.Add(aligndouble(ds.Tables[0].Rows[0]["TABLENAME"].ToString(), ds.Tables[0].Rows[0]["EMPNAME"].ToString(), len / 2));
            }
            #endregion
            _al.Add("PRTF(FONT,0)");
            _al.Add("PRTF(BOLD1,0)");
            _al.Add(line);

            _al.Add("PRTF(ALIGN,C)");

            // CF120 field 2 chooses the item layout, F1100 or F1101, and CF120 field 10 set to 1
            // chooses the second variant of each. Any other field 2 value prints no item lines
            // between the two rule lines.
            switch (clsConfig.codevals("CF120", 2))
            {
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
            }

            _al.Add(line);
            // Discount, surcharge, delivery charge and gratuity print only when non-zero, while
            // Sub Total and TAX always print. On a void they carry the minus added earlier.
            _al.Add("PRTF(BOLD1,1)");

            /* DC */
            if (clsUtil.str2float(dc_amt) != 0)
                _al.Add(aligndouble("Discount", " : ", dc_amt, len));

            /* SUBTOTAL */
            _al.Add(aligndouble("Sub Total", " : ", clsUtil.str2float(subtotal).ToString(fm), len));

            /* SURCHARGE */
            if (clsUtil.str2float(surcharge) != 0)
                _al.Add(aligndouble("Surcharge", " : ", surcharge, len));

            /* DELIVERY CHARGE */
            if (clsUtil.str2float(delivery_charge) != 0)
                _al.Add(aligndouble("Delivery Charge", " : ", delivery_charge, len));

            /* TIP AMT */
            if (clsUtil.str2float(tip_amt) != 0)
                _al.Add(aligndouble("Gratuity", " : ", tip_amt, len));

            /* TAX */
            _al.Add(aligndouble("TAX", " : ", tax, len));

            _al.Add(line);

            /* PAY_TYPE */
            double paycash = 0;
            string customer_code;
            string point_remain;
            string customer_name;

            // customer_code comes from a second, string-built query in which single quotes are
            // doubled. The 10000000 code is filtered out, so that customer yields no code, and the
            // value is used only by the POINT case.
            customer_code = clsDBProcess.DBSelect("select customer_code from sale_h " + Environment.NewLine +
                                                "where hdate = '" + (_hdate ?? string.Empty).Replace("'", "''") + "' and hno = '" + (_hno ?? string.Empty).Replace("'", "''") + "'  " + Environment.NewLine +
                                                "and not (customer_code = '10000000')", true);

            // Each payment row of table 3 prints by its BAS_D name in upper case. CARD, GIFT,
            // POINT and CASH have blocks, and any other name prints nothing. Rows print in the
            // order the query returns them.
            if (ds.Tables[3].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[3].Rows)
                {
                    switch ((dr["NAME"].ToString().ToUpper()))
                    {
                        case "CARD":
                            _al.Add("PRTF(FONT,1)");

                            // The headline card amount is always shown as negative, whatever
                            // APPTYPE is, and VN106 prefixes the label with FIELD4.
                            if(vncode == "VN106")
                            {    _al.Add(aligndouble(dr["FIELD4"].ToString() + " CARD", " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString()))*-1).ToString(fm), len));}
                            else
                            {   _al.Add(aligndouble("CARD", " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString())) * -1).ToString(fm), len));}

                            _al.Add("PRTF(FONT,0)");
                            
                            // Only the last four digits from CreditInfo.creditlast4digit are
                            // shown, after fixed asterisks. VN106 labels them with FIELD12 and the
                            // card company, and other codes use Account No.
                            if (!string.IsNullOrEmpty(dr["IDSTR"].ToString()))
                            {
                                if (vncode == "VN106")
                                {
                                    _al.Add(aligndouble("  " + dr["FIELD12"].ToString() + " " + dr["CARDCOMPANY_NAME"].ToString(), " : ", "********" + CreditInfo.creditlast4digit(dr["IDSTR"].ToString()), len));
                                }
                                else
                                {
                                    _al.Add(aligndouble("  Account No", " : ", "************" + CreditInfo.creditlast4digit(dr["IDSTR"].ToString()), len));
                                }
                            }

                            // The stored expiry is never printed; XX/XX stands in its place
                            // whenever one exists.
                            if (!string.IsNullOrEmpty(dr["EXPDATE"].ToString()))
                            {
                                _al.Add(aligndouble("  Expiration Date", " : ", "XX/XX", len));
                            }

                            // The card holder name needs both a stored IN_NAME and CF120 field 17
                            // set to 1.
                            if (!string.IsNullOrEmpty(dr["IN_NAME"].ToString()) && clsConfig.codevals("CF120", 17) == "1")
                            {
                                _al.Add(aligndouble("  Card Holder", " : ", dr["IN_NAME"].ToString(), len));
                            }

                            // VN106 already shows the card company beside the digits, so the
                            // separate brand line is left out for it.
                            if (!string.IsNullOrEmpty(dr["CARDCOMPANY_NAME"].ToString()) && vncode != "VN106")
                            {
                                _al.Add(aligndouble("  Card Brand", " : ", dr["CARDCOMPANY_NAME"].ToString(), len));
                            }

                            // Approval numbers longer than 12 characters keep only their last 12,
                            // so ABCDEFGHIJKLMNO becomes DEFGHIJKLMNO. The label is APPROVAL for
                            // VN106 and TroutD No otherwise.
                            if (!string.IsNullOrEmpty(dr["APPNO"].ToString()))
                            {
                                String appno = dr["APPNO"].ToString();
                                if (appno.Length > 12)
                                {
                                    appno = appno.Substring(appno.Length - 12, 12);
                                }
                                if (vncode == "VN106")
                                {
                                    _al.Add(aligndouble("  APPROVAL", " : ", appno, len));
                                }
                                else
                                {
                                    _al.Add(aligndouble("  TroutD No", " : ", appno, len));
                                }
                                
                            }
                            _al.Add("PRTF(FONT,0)");
                            
                            // tmp is the indented rule that separates the card details from the
                            // closing amount.
                            string tmp = "  ---------------------------------------";

                            // APPTYPE 2 rows print the closing amount as minus its absolute value,
                            // so 25 and -25 both show as negative 25. Other rows print APPAMT with
                            // its stored sign. The label is VOID, CREDIT or AUTHORIZED AMOUNT
                            // depending on the print type.
                            if (dr["APPTYPE"].ToString() == "2")
                            {
                                switch (_enmPrintType)
                                {
                                    case PrintTypeEnum.Void:
                                        _al.Add("PRTF(FONT,0)");
                                        _al.Add(tmp);

                                        _al.Add("PRTF(BOLD1,1)");
                                        _al.Add(aligndouble("  VOID AMOUNT", " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString())) * -1).ToString(fm), len));
                                        break;

                                    case PrintTypeEnum.Refund:
                                        _al.Add("PRTF(FONT,0)");
                                        _al.Add(tmp);

                                        _al.Add("PRTF(BOLD1,1)");
                                        _al.Add(aligndouble("  CREDIT AMOUNT", " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString())) * -1).ToString(fm), len));
                                        break;

                                    default:
                                        _al.Add("PRTF(FONT,0)");
                                        _al.Add(tmp);

                                        _al.Add("PRTF(BOLD1,1)");
                                        _al.Add(aligndouble("  AUTHORIZED AMOUNT", " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString())) * -1).ToString(fm), len));
                                        break;
                                }
                            }

                            else
                            {
                                switch (_enmPrintType)
                                {
                                    case PrintTypeEnum.Void:
                                        _al.Add("PRTF(FONT,0)");
                                        _al.Add(tmp);

                                        _al.Add("PRTF(BOLD1,1)");
                                        _al.Add(aligndouble("  VOID AMOUNT", " : ", clsUtil.str2float(dr["APPAMT"].ToString()).ToString(fm), len));
                                        break;
                                    case PrintTypeEnum.Refund:
                                        _al.Add("PRTF(FONT,0)");
                                        _al.Add(tmp);

                                        _al.Add("PRTF(BOLD1,1)");
                                        _al.Add(aligndouble("  CREDIT AMOUNT", " : ", clsUtil.str2float(dr["APPAMT"].ToString()).ToString(fm), len));
                                        break;
                                    default:
                                        _al.Add("PRTF(FONT,0)");
                                        _al.Add(tmp);

                                        _al.Add("PRTF(BOLD1,1)");
                                        _al.Add(aligndouble("  AUTHORIZED AMOUNT", " : ", clsUtil.str2float(dr["APPAMT"].ToString()).ToString(fm), len));
                                        break;
                                }
                            }
                            _al.Add("PRTF(BOLD1,0)");
                            _al.Add("PRTF(FONT,0)");

                            _al.Add(line);
                            break;

                        #region[GIFT]
                        // Gift rows print the card number in full. With VN200 the balance is
                        // RE_AMT, issued minus used from the CREDIT row, and otherwise it is the
                        // remBalance argument.
                        case "GIFT":

                            _al.Add("PRTF(FONT,1)");
                            _al.Add(aligndouble("GIFT", string.Empty, clsUtil.str2float(dr["APPAMT"].ToString()).ToString(fm), len));
                            _al.Add("PRTF(FONT,0)");

                            _al.Add(aligndouble("  GIFT CARD NO", " : ", dr["IDSTR"].ToString(), len));

                            if (vncode.ToUpper() == "VN200")
                            {
                                _al.Add(aligndouble("  REMAINING BALANCE", string.Empty, clsUtil.str2float(dr["RE_AMT"].ToString()).ToString(fm), len));
                            }
                            else
                            {
                                _al.Add(aligndouble("  REMAINING BALANCE : ", string.Empty, clsUtil.str2float(remBalance).ToString(fm), len));
                            }


                            _al.Add(line);
                            break;
                        #endregion

                        case "POINT":
                            // Remaining points and the customer name are looked up by
                            // customer_code. The POINT amount prints only when the points query
                            // returns a value, while the rule line always prints.
                            point_remain = clsDBProcess.DBSelect("select (addpoint - usepoint) from customer where customer_code = '" + (customer_code ?? string.Empty).Replace("'", "''") + "'", true);
                            customer_name = clsDBProcess.DBSelect("SELECT dbo.F_GETCUSTOMERNAME('" + (customer_code ?? string.Empty).Replace("'", "''") + "') ", true);

                            if (!string.IsNullOrEmpty(point_remain))
                            {
                                double after_sal_point = clsUtil.str2float(point_remain);
                                _al.Add("PRTF(FONT,1)");
                                _al.Add(aligndouble("POINT", string.Empty, clsUtil.str2float(dr["APPAMT"].ToString()).ToString(fm), len));
                                _al.Add("PRTF(FONT,0)");
                            }
                            _al.Add(line);
                            break;

                        case "CASH":
                            paycash += clsUtil.str2float(dr["APPAMT"].ToString());

                            clsUtil.str2float(dr["APPAMT"].ToString());
                            _al.Add("PRTF(FONT,1)");
                            // Cash rows use their BAS_D name as the label and the approved amount
                            // in FONT,1, followed by a rule line.
                            _al.Add(aligndouble(dr["NAME"].ToString(), string.Empty, clsUtil.str2float(dr["APPAMT"].ToString()).ToString(fm), len));
                            _al.Add("PRTF(FONT,0)");
                            _al.Add(line);
                            break;

                        default:
                            break;
                    }
                }
            }

            // When m_tinfo carries a pager number, it is printed centered with its label after the
            // payments.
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
            _al.Add("PRTF(BOLD1,0)");

            // For CF120 field 18, an empty value or 0 prints the current local time and 1 prints
            // the header's REG_DATE. Any other value prints no time.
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

            _al.Add("");
            _al.Add("PRTF(ALIGN,C)");
            #region [Bottom]
            // CF120 field 20 is the centered footer text, and VN106 also prints the refund policy
            // message below it.
            _al.Add(clsConfig.codevals("CF120", 20));

            _al.Add("PRTF(ALIGN,L)");

            if (vncode == "VN106")
                {
                _al.Add("PRTF(ALIGN,C)");
                _al.Add("");
                _al.Add(strRefundPolicytMsg);
                _al.Add("");
            }
            #endregion

            /* BARCODE */
            if (clsConfig.codevals("CF120", 13).ToString() == "1")
            {
                // These raw byte sequences are sent as text through Encoding.Default, ahead of the
                // CODE128 barcode.
                _al.Add(Encoding.Default.GetString(new Byte[] { 29, 104, 80 }));
                _al.Add(Encoding.Default.GetString(new Byte[] { 29, 119, 0x02 }));
                // The barcode encodes CHECK_LINK without its first two characters. The readable
                // line below splits it after eight characters with a dash, so CHECK_LINK needs at
                // least eight characters or Substring throws.
                _al.Add(PrintXP.POSPrinter.EpsonESCCommand.PrintBarcode1(PrintXP.POSPrinter.EpsonESCCommand.BarcodeType1.CODE128, ds.Tables[0].Rows[0]["check_link"].ToString().Substring(2)));
                _al.Add(ds.Tables[0].Rows[0]["check_link"].ToString().Substring(0, 8) + "-" + ds.Tables[0].Rows[0]["check_link"].ToString().Substring(8));
                _al.Add("");
            }

            // Every receipt built here ends with the Customer Copy label, six line feeds and a cut
            // directive.
            _al.Add("Customer Copy");

            _al.Add("PRTF(LINEFEED,6)");
            _al.Add("PRTF(CUT,F)");

            // The DataSet is released once all its tables have been read.
            ds.Dispose();
        }
    }
}
