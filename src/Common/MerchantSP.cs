/*
 * Builds a receipt for one stored bill and sends it to the receipt printer. Direct_MakeSaleBill
 * runs one batched query that returns the bill header, its item lines, payment sums per type and
 * the individual payment rows. It then appends layout and text entries to a list of string arrays,
 * in the order they are printed, and reads switches from clsConfig along the way. Item lines and a
 * few shared rows come from other OrdCommon helpers that get the same DataSet and list.
 * SelectFirstValue is the small helper used for single-value lookups such as the customer code and
 * the point balance.
 */
using ZENMETOR.Util;
using System;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        #region MakeBill with RootBill
        /// <summary>
        /// Prints the receipt for the bill keyed by _hdate and _hno. A non-empty _sno limits the
        /// payment rows to that SNO and negates item quantities. The vncode argument is overwritten
        /// by the first payment loop whenever a PY101 or PY100 row exists, so the caller's value
        /// only lasts on bills with neither. remBalance is printed as the gift balance unless
        /// vncode is VN200. _payinfo supplies merchant, invoice and authorization values for the
        /// VN103/VN105 layouts.
        /// </summary>
        public void Direct_MakeSaleBill(string _hdate, string _hno, string _sno, Models.Enum.PrintTypeEnum _enmPrintType, double remBalance, string vncode, POPs.TABLEINFO m_tinfo, Models.PAYINFO _payinfo)
        {
            var formatstring = string.Empty;
            // Fills formatstring with the numeric format used for every amount printed below; each
            // amount is formatted once and then handled as text.
            clsConfig.getformat("110", ref formatstring);

            var empcode = string.Empty;
            // Picks which header column is passed to F_GETEMPNAME. The value is always one of two
            // fixed column names, so it is spliced into the SQL text rather than bound as a
            // parameter.
            if (clsConfig.codevals("CF124", 7) == "1")
            {
                empcode = "SERVER_EMPCODE";
            }
            else
            {
                empcode = "REG_EMPCODE";
            }

            // Four SELECT statements share one command. DBSelect returns them as Tables[0]
            // (header), Tables[1] (items), Tables[2] (sums per type) and Tables[3] (payment rows),
            // and later code reads tables by index, so the statement order must stay fixed.
            var sb = new System.Text.StringBuilder();
            var sqlCmd = new System.Data.SqlClient.SqlCommand();

            // Result set 0 is the single header row. SUBTOTAL is AMT minus DC_AMT, and TAX adds
            // the three tax columns to the delivery and surcharge tax. Later code reads Rows[0]
            // directly, so the header row must exist.
            sb.AppendLine($"SELECT dbo.F_GETEMPNAME({empcode}) AS EMPNAME, HDATE, HNO ");
            sb.AppendLine(", dbo.F_GETTABLENAME(TAB_CODE) AS TABLENAME, SH.BUSI_TYPE, DEL_CHARGE ");
            sb.AppendLine(", SURCHARGE, TIP_AMT,(AMT-DC_AMT) AS SUBTOTAL, DC_AMT ");
            sb.AppendLine(",(TAX1 + TAX2 + TAX3 + DEL_CHARGE_TAX + SURCHARGE_TAX) AS TAX ");
            sb.AppendLine(",(TAMT) AS TOTALDUE, CHECK_LINK, REG_DATE ");
            sb.AppendLine("FROM SALE_H SH ");
            sb.AppendLine("WHERE HDATE = @hdate AND HNO = @hno ");
            sb.AppendLine("");
            // Result set 1 holds item lines with LNO = 0. The two branches differ only in the
            // quantity column, which is negated when _sno is given, so a quantity of 2 is listed
            // as -2.
            if (_sno != null && _sno != "")
            {
                sb.AppendLine("SELECT OD.QTY * -1 qty, NAME1, IT.NAME2, OD.SPRICE AS PRICE, LNO ");
                sb.AppendLine(", SDC.DC_AMT, BD.NAME, BD.FILED1, BD.FILED2, OD.SNO, IT.WEIGHTCHK, OD.SPRICE - OD.PRICE AS MPRICE, IsEntertainer ");
                sb.AppendLine("FROM SALE_D OD ");
                sb.AppendLine("JOIN ITEM IT ON OD.ITEM_SUBMENU = IT.ITEM_CODE ");
                sb.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON OD.HDATE = SDC.HDATE AND OD.HNO = SDC.HNO AND SDC.SALE_DID = OD.SNO ");
                // Splits the discount's BAS_DC code into its first two and last three characters
                // to find its BAS_D row; "AB123" looks up BASH_CODE "AB" and BASD_CODE "123".
                sb.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC, 2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC, 3) ");
                sb.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno AND LNO = 0 ");
                sb.AppendLine("");
            }
            else
            {
                sb.AppendLine("SELECT OD.QTY, NAME1, IT.NAME2, OD.SPRICE AS PRICE, LNO ");
                sb.AppendLine(", SDC.DC_AMT, BD.NAME, BD.FILED1, BD.FILED2, OD.SNO, IT.WEIGHTCHK, OD.SPRICE - OD.PRICE AS MPRICE, IsEntertainer ");
                sb.AppendLine("FROM SALE_D OD ");
                sb.AppendLine("JOIN ITEM IT ON OD.ITEM_SUBMENU = IT.ITEM_CODE ");
                sb.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON OD.HDATE = SDC.HDATE AND OD.HNO = SDC.HNO AND SDC.SALE_DID = OD.SNO ");
                sb.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC, 2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC, 3) ");
                sb.AppendLine("WHERE OD.HDATE = @hdate AND OD.HNO = @hno AND LNO = 0 ");
                sb.AppendLine("");
            }
            // Result set 2 holds payment totals per type, with PY100 to PY105 mapped to CASH,
            // CARD, CHK, GIFT, INHOUSE and POINT. Recalled payments (recall_end set) and amounts
            // of zero or less are left out. Grouping by PAY_TYPE gives one row per type, with the
            // other columns forced to 0 by ISNULL.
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
            // Result set 3 holds the individual payment rows that both loops over Tables[3] read.
            // With _sno, only payments carrying that SNO are listed; @sno is bound only here
            // because no other statement uses it.
            if (_sno != null && _sno != "")
            {
                sb.AppendLine("SELECT BD.NAME, APPAMT, APPTYPE, IDSTR, APPNO, CARDCOMPANY_NAME ");
                sb.AppendLine(", (CR.IS_AMT - CR.US_AMT) AS RE_AMT, COMPANYNO, IN_NAME, EXPDATE, CARDSWIP, CARDCOMPANY_CODE, FIELD4, FIELD12, APPDATE, PAY_TYPE ");
                sb.AppendLine("FROM SALE_AC OA ");
                // Each payment is joined to the BAS_D row whose BASH_CODE and BASD_CODE together
                // equal its PAY_TYPE. That row's NAME drives the CARD/GIFT/POINT/CASH switch
                // further down.
                sb.AppendLine("JOIN BAS_D BD ON OA.pay_TYPE = BASH_CODE + CONVERT(VARCHAR(4),BASD_CODE) ");
                // The CREDIT join applies only when the BAS_D name is GIFT, so RE_AMT (IS_AMT
                // minus US_AMT) is null for every other payment type.
                sb.AppendLine("LEFT OUTER JOIN CREDIT CR ON CR.CREDIT_NO = OA.IDSTR AND BD.NAME = 'GIFT' ");
                sb.AppendLine("WHERE OA.HDATE = @hdate AND OA.HNO = @hno AND OA.SNO = @sno ");
                sqlCmd.Parameters.AddWithValue("@sno", System.Data.SqlDbType.Char).Value = _sno == null ? string.Empty : _sno;
            }
            else
            {
                sb.AppendLine("SELECT BD.NAME,BD.FILED20,APPAMT,APPTYPE,IDSTR,APPNO,CARDCOMPANY_NAME");
                sb.AppendLine(", (CR.IS_AMT - CR.US_AMT) AS RE_AMT, COMPANYNO, IN_NAME, EXPDATE, CARDSWIP, CARDCOMPANY_CODE,field4, FIELD4, FIELD12, APPDATE, PAY_TYPE ");
                sb.AppendLine("FROM SALE_AC OA");
                sb.AppendLine("JOIN BAS_D BD ON OA.pay_TYPE = BASH_CODE + CONVERT(VARCHAR(4),BASD_CODE)");
                sb.AppendLine("LEFT OUTER JOIN CREDIT CR ON CR.CREDIT_NO = OA.IDSTR AND BD.NAME = 'GIFT' ");
                sb.AppendLine("WHERE OA.HDATE = @hdate AND OA.HNO = @hno ");
            }

            // @hdate and @hno are used by all four statements and are bound once here.
            sqlCmd.Parameters.AddWithValue("@hdate", System.Data.SqlDbType.Char).Value = _hdate;
            sqlCmd.Parameters.AddWithValue("@hno", System.Data.SqlDbType.Char).Value = _hno;

            sqlCmd.CommandText = sb.ToString();

            var ds = new System.Data.DataSet();
            // DBSelect returns non-zero on failure. The method then logs and returns, so nothing
            // is printed.
            if (clsDBProcess.DBSelect(sqlCmd, ds, true) != 0)
            {
                clsUtil.writeerrlog("Error");
                return;
            }


            // Each header amount is parsed from the row text and reformatted with formatstring.
            // These strings are what the receipt prints, and the totals section parses them back
            // to numbers.
            double decDc = clsUtil.str2float(ds.Tables[0].Rows[0]["DC_AMT"].ToString());
            var dc_amt = decDc.ToString(formatstring); //할인 금액
            // Phone lookup run as a separate query on the CF/101 row of BAS_D. Its result is used
            // only as an argument to PrintDoubleLineInTwoLanguages near the totals.
            var tel_nb = clsDBProcess.DBSelect("SELECT FILED1 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '101'",true); //전화번호

            decDc = clsUtil.str2float(ds.Tables[0].Rows[0]["TAX"].ToString());
            var tax_amt = decDc.ToString(formatstring); //세금

            decDc = clsUtil.str2float(ds.Tables[0].Rows[0]["TOTALDUE"].ToString());
            var tot_amt = decDc.ToString(formatstring); //토탈금액(총액)

            decDc = clsUtil.str2float(ds.Tables[0].Rows[0]["SUBTOTAL"].ToString());
            var sub_amt = decDc.ToString(formatstring); //서브 금액(할인 제외)

            decDc = clsUtil.str2float(ds.Tables[0].Rows[0]["TIP_AMT"].ToString());
            var tip_amt = decDc.ToString(formatstring); //팁 금액

            decDc = clsUtil.str2float(ds.Tables[0].Rows[0]["DEL_CHARGE"].ToString());
            var dch_amt = decDc.ToString(formatstring); //배달비

            decDc = clsUtil.str2float(ds.Tables[0].Rows[0]["SURCHARGE"].ToString());
            var sch_amt = decDc.ToString(formatstring); //서차지



            // On refund reprints, every header amount is made negative by adding a text prefix. A
            // string that already starts with "-" is left alone, so "12.50" becomes "-12.50" while
            // "-3.00" stays "-3.00".
            if (_enmPrintType == Models.Enum.PrintTypeEnum.RePrint_Refund)
            { //환불시
                if (!dc_amt.StartsWith("-")) dc_amt = "-" + dc_amt;
                if (!tax_amt.StartsWith("-")) tax_amt = "-" + tax_amt;
                if (!tot_amt.StartsWith("-")) tot_amt = "-" + tot_amt;
                if (!sub_amt.StartsWith("-")) sub_amt = "-" + sub_amt;
                if (!tip_amt.StartsWith("-")) tip_amt = "-" + tip_amt;
                if (!dch_amt.StartsWith("-")) dch_amt = "-" + dch_amt;
                if (!sch_amt.StartsWith("-")) sch_amt = "-" + sch_amt;
            }

            // Each entry comes from GetContent(kind, option, text) and is passed to PrintData in
            // the order built. The position of each Add therefore decides where the line lands on
            // paper, including which FONT and FORMAT entries come before it.
            var contents = new System.Collections.Generic.List<string[]>();

            contents.Clear();

            // FS is built over this same contents list and is used once, after PrintTIN.
            var FS = new Helper.ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter>(contents);

            // An optional logo image comes first when field 0 of CF121 is "1".
            if (clsConfig.codevals("CF121", 0) == "1")
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("IMAGE", "", ""));
            }
            // Centered store block: the name in FONT2, then the non-empty CF100 text fields in
            // FONT1.
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "STORENAME", clsConfig.codevals("CF100", 1)));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));

            if (clsConfig.codevals("CF100", 4).Length > 0)
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));

            // Fields 11, 12 and 5 of CF100 are joined with single spaces on one line whenever any
            // of them is non-empty, so an empty field still leaves its separating space.
            if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " "
                                                                                                  + clsConfig.codevals("CF100", 12) + " "
                                                                                                  + clsConfig.codevals("CF100", 5)));


            if (clsConfig.codevals("SR102", 1).Length > 0)
            {
                //사업자 번호
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("SR102", 1)));
            }


            // The first pass over payment rows only decides vncode. A PY101 row loads vncode from
            // CF143 field 1 and a PY100 row clears it, so the last such row wins. A card row
            // followed by a cash row leaves vncode empty, and the vendor-specific layouts below
            // are skipped.
            foreach (System.Data.DataRow dr in ds.Tables[3].Rows)
            {
                switch (dr["PAY_TYPE"].ToString())
                {
                    case "PY101":
                        vncode = clsConfig.codevals("CF143", 1);
                        // For VN106 card rows with an APPDATE, the stamp is cut at fixed offsets
                        // and needs at least 14 characters. Characters 0-3 move to the end: the
                        // line shows 4-5/6-7/0-3 followed by 8-9:10-11:12-13. Only receipt
                        // reprints put message 6259 before it.
                        if (vncode == "VN106" && dr["APPDATE"].ToString() != string.Empty)
                        {
                            string appdate = dr["APPDATE"].ToString();
                            string strappdate = appdate.Substring(0, 4);
                            string strappdate2 = appdate.Substring(4, 2);
                            string strappdate3 = appdate.Substring(6, 2);
                            string strappdate4 = appdate.Substring(8, 2);
                            string strappdate5 = appdate.Substring(10, 2);
                            string strappdate6 = appdate.Substring(12, 2);
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                            if (_enmPrintType == Models.Enum.PrintTypeEnum.RePrint_Receipt)
                                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6259") + " : " + strappdate2 + " /" + strappdate3 + "/" + strappdate + " " + strappdate4 + ":" + strappdate5 + ":" + strappdate6));
                            else
                                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", strappdate2 + "/" + strappdate3 + "/" + strappdate + " " + strappdate4 + ":" + strappdate5 + ":" + strappdate6));
                        }
                        break;
                    case "PY100":
                        vncode = "";
                        break;
                }
            }

            //파티게이트
            if (vncode == "VN106")
            {
                // VN106 gets a blank line and a two-column line built from CF143 fields 5 and 3.
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6255") + " : " + clsConfig.codevals("CF143", 5), clsConfig.getprintmsg("6260") + " : " + clsConfig.codevals("CF143", 3))));
            }
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));

            // Demo activations print a reversed banner in BOLD5 before the title, then switch back
            // to FONT1.
            if (POPsMiddleEast_Certify.Helper.ActiviationHelper.GetInfo().Type == POPsMiddleEast_Certify.Helper.RegType.Demo)
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "REVR", "This is demo version.    "));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }
            //인쇄 타입 위치 변경
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
            // Title line in FONT2 chosen by print type. Any print type other than these four adds
            // no title.
            if (vncode == "VN105" || vncode == "VN103")
            {
                switch (_enmPrintType)
                {
                    case Models.Enum.PrintTypeEnum.Exchange:
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1443")));
                        break;
                    case Models.Enum.PrintTypeEnum.NoSaleCredit:
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6047")));
                        break;
                    case Models.Enum.PrintTypeEnum.RePrint_Refund:
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5373")));
                        break;
                    case Models.Enum.PrintTypeEnum.RePrint_Receipt:
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1766")));
                        break;
                }
            }
            else
            {
                switch (_enmPrintType)
                {
                    case Models.Enum.PrintTypeEnum.Exchange:
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1443")));
                        break;
                    case Models.Enum.PrintTypeEnum.NoSaleCredit:
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6047")));//NO SALE CREDIT
                        break;
                    case Models.Enum.PrintTypeEnum.RePrint_Refund:
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5373")));
                        break;
                    case Models.Enum.PrintTypeEnum.RePrint_Receipt:
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1766")));//Reprint Receipt
                        break;
                }
            }

            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));

            //checkno
            if (vncode != "VN105" && vncode != "VN103" && clsConfig.codevals("CF120", 19) != "1")
            {
                // The check number, after MaskCheckNo, is printed centered unless the vendor is
                // VN105/VN103 or CF120 field 19 is "1". DataTable column lookup ignores case here,
                // so "check_link" finds the CHECK_LINK column.
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", MaskCheckNo(ds.Tables[0].Rows[0]["check_link"].ToString())));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }

            //현금등 결재에는 없다.
            if (vncode == "VN105" || vncode == "VN103")
            { //네셔널포스
                // Vendor header for VN105/VN103: the merchant ID (CF143 field 4 for VN105,
                // _payinfo.MerchantID for VN103), then the current time beside the POS id, then
                // the invoice number. VN103 also shows the approval number, taken from
                // _payinfo.strappno.
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                if (vncode == "VN105")
                {
                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6255") + " : " + clsConfig.codevals("CF143", 4)));
                }
                if (vncode == "VN103")
                {
                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6255") + " : " + _payinfo.MerchantID));
                }
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(System.DateTime.Now.ToString(), clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));//입력 시간: 2019-10-21 12:15 , 터미널 : 1

                if (vncode == "VN105")
                {
                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "Inv # : " + _payinfo.InvoiceNum));	//Inv #: 0999998
                }

                if (vncode == "VN103")
                { //승인 번호: , 재표번호
                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6225") + " #: " + _payinfo.strappno, clsConfig.getprintmsg("6257") + " #: " + _payinfo.InvoiceNum)));	//승인 번호: 000239, 재표번호  3282
                }
            }
            else
            {
                // Other vendors print only the POS id on the right, with the left column empty.
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("", clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));//입력 시간: 2019-10-21 12:15 , 터미널 : 1
            }


            // The second header line depends on BUSI_TYPE. "E" shows message 5451 and "T" shows
            // the table name on the left, unless CF124 field 11 is "1", which blanks the left side
            // with six spaces. "R" always shows message 1137, and any other type shows the table
            // name. The employee name is always on the right.
            if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "E")
            {
                if (clsConfig.codevals("CF124", 11) != "1")
                {
                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5451"), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                }
                else
                {
                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                }
            }
            else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "T")
            {
                if (clsConfig.codevals("CF124", 11) != "1")
                {
                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(ds.Tables[0].Rows[0]["TABLENAME"].ToString(), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                }
                else
                {
                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                }
            }
            else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "R")
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1137"), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));	
            }
            else
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(ds.Tables[0].Rows[0]["TABLENAME"].ToString(), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
            }
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));

            // PrintTIN gets the list, and when it returns true, one extra line is added through
            // FS.
            if (PrintTIN(contents))
            {
                FS.AddLine(1);
            }


            //THSに関し，オプション付の項目として表示するかどうか
            switch (clsConfig.codevals("CF120", 2))
            {
                // CF120 field 2 picks the item layout: F1100 uses Item_Print or Item_Print2 with
                // "R", and F1101 uses the 2Line variants. Field 10 equal to "1" selects the
                // variant ending in 2. Any other field 2 value prints no item lines.
                case "F1100":
                    if (clsConfig.codevals("CF120", 10) == "1")
                    {
                        Item_Print2(ds, contents, _enmPrintType, "R");
                    }
                    else
                    {
                        Item_Print(ds, contents, _enmPrintType, "R");
                    }
                    break;
                case "F1101":
                    if (clsConfig.codevals("CF120", 10) == "1")
                        Item_2Line_Print2(ds, contents, _enmPrintType);
                    else
                        Item_2Line_Print(ds, contents, _enmPrintType);
                    break;
            }

            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            // The first totals line adds sub_amt and dc_amt back together. Because SUBTOTAL is AMT
            // minus DC_AMT, an AMT of 50 with a discount of 5 gives 45 + 5 = 50. On refund
            // reprints both strings are negative, so the line shows -50.
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1595") + " : ", clsUtil.str2float((clsUtil.str2float(sub_amt) + clsUtil.str2float(dc_amt))).ToString(formatstring))));
            //할인이 있는 경우
            if (clsUtil.str2float(dc_amt) != 0)
            {
                // The discount and the discounted subtotal appear only when the discount is
                // non-zero. Surcharge, delivery and tip below follow the same non-zero rule.
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1612") + " : ", dc_amt)));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1645") + " : ", sub_amt)));
            }
            //서차지
            if (clsUtil.str2float(sch_amt) != 0)
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1376") + " : ", sch_amt)));
            }
            //배달비
            if (clsUtil.str2float(dch_amt) != 0)
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1517") + " : ", dch_amt)));
            }
            //팁이 있다면
            if (clsUtil.str2float(tip_amt) != 0)
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5257") + " : ", tip_amt)));
            }
            // Tax and the lines near it come from PrintDoubleLineInTwoLanguages, which gets the
            // phone lookup result and the formatted tax string.
            PrintDoubleLineInTwoLanguages(contents, tel_nb, tax_amt, null, null);

            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));

            // Adds up the cash row amounts in the loop below.
            double nChange = 0;

            // Looks up the bill's customer code, leaving out the code '10000000'. SelectFirstValue
            // returns an empty string when the row is missing or excluded, and the point lookups
            // then run with that empty code.
            var selectCodeCmd = new System.Data.SqlClient.SqlCommand(@"select customer_code from sale_h 
where hdate = @hdate and hno = @hno  
and not (customer_code = '10000000')");
            selectCodeCmd.Parameters.AddWithValue("@hdate", (object)_hdate ?? string.Empty);
            selectCodeCmd.Parameters.AddWithValue("@hno", (object)_hno ?? string.Empty);

            var customer_Code = SelectFirstValue(selectCodeCmd);

            // The second pass prints one block per payment row, chosen by the BAS_D name in upper
            // case. The vncode fixed by the first pass selects the vendor-specific labels.
            foreach (System.Data.DataRow dr in ds.Tables[3].Rows)
            {
                switch (dr["NAME"].ToString().ToUpper())
                {
                    case "CARD":
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        // Card amounts are always printed negative: a stored 20 or -20 both appear
                        // as -20 after formatting. VN106 puts the FIELD4 value before the label.
                        if (vncode == "VN106")
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(dr["FIELD4"].ToString()+" "+clsConfig.getprintmsg("5198") + " : " , (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString()))*-1).ToString(formatstring))));
                        }
                        else
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5198") + " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString()))*-1).ToString(formatstring))));
                        }

                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));

                        // The card number is shown as twelve asterisks followed by what
                        // CreditInfo.creditlast4digit returns. VN106 labels it with FIELD12 and
                        // the card company name instead of message 6239.
                        if (!string.IsNullOrEmpty(dr["IDSTR"].ToString()))
                        {
                            if (vncode == "VN106")
                            {
                                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("    " + dr["FIELD12"].ToString() + " " + dr["CARDCOMPANY_NAME"].ToString() + " : ", "************" + CreditInfo.creditlast4digit(dr["IDSTR"].ToString()))));
                            }
                            else
                            {
                                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6239") + " : ", "************" + CreditInfo.creditlast4digit(dr["IDSTR"].ToString()))));
                            }
                        }

                        // Any stored expiry date is printed as the literal "XX/XX"; the row value
                        // itself is never shown.
                        if (!string.IsNullOrEmpty(dr["EXPDATE"].ToString()))
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5537") + " : ", "XX/XX")));
                        }

                        // The cardholder name is printed only when CF120 field 17 is "1".
                        if (!string.IsNullOrEmpty(dr["IN_NAME"].ToString()) && clsConfig.codevals("CF120", 17) == "1")
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6240") + " : ", dr["IN_NAME"].ToString())));
                        }

                        // VN106 skips the separate company line because its card number line
                        // already includes the company name.
                        if (!string.IsNullOrEmpty(dr["CARDCOMPANY_NAME"].ToString()) && vncode != "VN106")
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6241") + " : ", dr["CARDCOMPANY_NAME"].ToString())));
                        }

                        // Approval numbers longer than 12 characters keep their last 12, so
                        // "ABCDEFGHIJKLMNO" prints as "DEFGHIJKLMNO". The label depends on vncode,
                        // and VN103 prints _payinfo.AuthCode instead of the row value.
                        if (!string.IsNullOrEmpty(dr["APPNO"].ToString()))
                        {
                            var strNo = dr["APPNO"].ToString();
                            if (strNo.Length > 12)
                            {
                                strNo = strNo.Substring(strNo.Length - 12, 12);
                            }
                            if (vncode == "VN106")
                                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5896") + " : ", strNo)));
                            else if (vncode == "VN105")
                                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6242") + " : ", strNo)));
                            else if (vncode == "VN103")
                                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6243") + " : ", _payinfo.AuthCode)));
                            else
                                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6244") + " : ", strNo)));
                        }


                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));

                        // With APPTYPE "2", the amount is printed as a negative absolute value;
                        // other types print it as stored. The label follows the print type: 6270
                        // for refund reprints, 6227 for receipt reprints, 6245 otherwise.
                        if (dr["APPTYPE"].ToString() == "2")
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "FAR", ""));
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));


                            switch (_enmPrintType)
                            {
                                case Models.Enum.PrintTypeEnum.RePrint_Refund:
                                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6270") + " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString())) * (-1)).ToString(formatstring))));	//받은 금액
                                    break;
                                case Models.Enum.PrintTypeEnum.RePrint_Receipt:
                                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6227") + " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString())) * (-1)).ToString(formatstring))));	//받은 금액
                                    break;
                                default:
                                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", (Math.Abs(clsUtil.str2float(dr["APPAMT"].ToString())) * (-1)).ToString(formatstring))));	//받은 금액
                                    break;
                            }
                        }
                        else
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "FAR", ""));
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));


                            switch (_enmPrintType)
                            {
                                case Models.Enum.PrintTypeEnum.RePrint_Refund:
                                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6270") + " : ", clsUtil.str2float(dr["APPAMT"].ToString()).ToString(formatstring))));	//받은 금액
                                    break;
                                case Models.Enum.PrintTypeEnum.RePrint_Receipt:
                                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6227") + " : ", clsUtil.str2float(dr["APPAMT"].ToString()).ToString(formatstring))));	//받은 금액
                                    break;
                                default:
                                    contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", clsUtil.str2float(dr["APPAMT"].ToString()).ToString(formatstring))));	//받은 금액
                                    break;
                            }
                        }

                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));

                        break;

                    // Gift rows print the amount used and the IDSTR card number exactly as stored.
                    case "GIFT":
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT3", ""));
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1886"), clsUtil.str2float(dr["APPAMT"].ToString()).ToString(formatstring))));//1886 : '사용 금액 : '
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1534") + " : ", dr["IDSTR"].ToString())));//1534 : '카드번호 : '

                        // VN200 prints RE_AMT from the CREDIT join; every other vendor prints the
                        // remBalance argument.
                        if (vncode.ToUpper() == "VN200")
                        {//잔액이 없는경우 Reprint로 인한 잔액 출력 오류 수정

                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5070") + " : ", clsUtil.str2float(dr["RE_AMT"].ToString()).ToString(formatstring))));//5070 : '잔액 : '
                        }
                        else
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5070") + " : ", clsUtil.str2float(remBalance).ToString(formatstring))));//5070 : '잔액 : '
                        }

                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));

                        break;
                    // Point rows run two lookups per row with the customer code found above. If
                    // the balance lookup returns nothing, the amount line is skipped but the
                    // separator is still printed.
                    case "POINT":
                        var pointCmd = new System.Data.SqlClient.SqlCommand("select (addpoint - usepoint) from customer where customer_code = @customer_code");
                        pointCmd.Parameters.AddWithValue("@customer_code", customer_Code);
                        var addpnt = SelectFirstValue(pointCmd);
                        var nameCmd = new System.Data.SqlClient.SqlCommand("SELECT dbo.F_GETCUSTOMERNAME(@customer_code)");
                        nameCmd.Parameters.AddWithValue("@customer_code", customer_Code);
                        var cusName = SelectFirstValue(nameCmd);

                        if (!string.IsNullOrEmpty(addpnt))
                        {
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT3", ""));
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5308"), clsUtil.str2float(dr["APPAMT"].ToString()).ToString(formatstring))));
                            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }

                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));


                        break;
                    // Cash rows add to nChange and print the BAS_D name with the amount.
                    case "CASH":
                        nChange += clsUtil.str2float(dr["APPAMT"].ToString());
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT3", ""));
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(dr["NAME"].ToString(), clsUtil.str2float(dr["APPAMT"].ToString()).ToString(formatstring))));
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                        break;
                    default:

                        // Any other payment name prints the BAS_D name and its amount in FONT3,
                        // followed by a separator.
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT3", ""));
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(dr["NAME"].ToString(), clsUtil.str2float(dr["APPAMT"].ToString()).ToString(formatstring))));
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                        break;
                }
            }


            //테이블 페이져의 타이틀 표시
            if (m_tinfo.TablePagerNo != null)
            {
                // The pager block is printed whenever TablePagerNo is not null. Its label and
                // number go out centered in FONT3 as a MEMO entry.
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT3", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO",
                    m_tinfo.TablePagerLabel + " : " + m_tinfo.TablePagerNo + "\n"));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            // Footer date for vendors other than VN105/VN103. CF120 field 18 empty or "0" prints
            // the current time, "1" prints the bill's REG_DATE, and any other value prints no
            // date.
            if (vncode != "VN105" && vncode != "VN103")
            {
                switch (clsConfig.codevals("CF120", 18))
                {
                    case "":
                    case "0":
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", System.DateTime.Now.ToString()));
                        break;
                    case "1":
                        contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ds.Tables[0].Rows[0]["REG_DATE"].ToString()));
                        break;
                }
            }

            // VN105/VN103 print message 6248 centered; all other vendors print the configured memo
            // from CF120 field 20.
            if (vncode == "VN105" || vncode == "VN103")
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6248")));//refund policy 무제
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }
            else
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                //메시지
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", clsConfig.codevals("CF120", 20)));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            }

            // VN106 and VN103 each add their own refund memo, from strRefundPolicytMsg and
            // strRefundMsg_NETePay.
            if (vncode == "VN106")
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strRefundPolicytMsg));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            }
            if (vncode == "VN103")
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            }


            //bill barcode
            if (clsConfig.codevals("CF120", 13) == "1")
            {
                // An optional CODE39 barcode of the same CHECK_LINK value is printed when CF120
                // field 13 is "1".
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("BARCODE", "CODE39", ds.Tables[0].Rows[0]["check_link"].ToString()));
            }

            // VN105/VN103 add message 6271 centered before the common closing lines.
            if (vncode == "VN105" || vncode == "VN103")
            {
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6271")));//THANK YOU FOR DINING WITH US
                contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }

            // Closing lines printed for every vendor.
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6251")));//고객님 감사합니다
            contents.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));

           // Opens the printer on the port configured for R00 in raw mode and prints one copy. The
           // printer and the DataSet are then disposed.
           var document = new PrintXP.POSPrinter.DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), PRINTHILL.clsPOSPrint.PRINTTYPE.RawData, "R00");
            document.PrintData(contents, 1);
            document.Dispose();

            ds.Dispose();
        }

        /// <summary>
        /// Runs a command through DBSelect and returns the first column of the first row as text.
        /// It returns an empty string when the query fails or gives no table or no rows. A DBNull
        /// value also becomes an empty string through ToString, so callers cannot tell a NULL apart
        /// from a missing row.
        /// </summary>
        private static string SelectFirstValue(System.Data.SqlClient.SqlCommand selectCmd)
        {
            using (var result = new System.Data.DataSet())
            {
                if (clsDBProcess.DBSelect(selectCmd, result, true) != 0 || result.Tables.Count == 0 || result.Tables[0].Rows.Count == 0)
                {
                    return string.Empty;
                }
                return result.Tables[0].Rows[0][0].ToString();
            }
        }
    }
    #endregion RootBill
}
