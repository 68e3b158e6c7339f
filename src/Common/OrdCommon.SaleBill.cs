/*
 * Builds and prints a sale receipt for one sale and one of its payment records, repeated for a
 * configured number of copies. Direct_MakeSaleBill splits its key into a header key and a payment
 * sequence number. It runs one five-query batch into a DataSet and formats the header totals with
 * a shared number format. For each copy it fills a list of printer commands from store settings,
 * header data, item lines, totals, payment sums and card details, then sends that list to a new
 * DocumentPrinter on the R00 port. The layout depends on the client code in CF143 slot 1, the
 * print type and the cancel flag.
 */
using Models;
using Models.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using POPsMiddleEast_Certify.Helper;
using System.Data.SqlClient;
using System.Text;
using ZENMETOR.Util;
using PrintXP.POSPrinter;
using POPsAPI.Helper;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Prints the receipt for the sale whose HDATE + HNO equals the first 12 characters of
        /// _recno_sno, using the SALE_AC row whose SNO is the rest. bcancel negates the printed
        /// payment amounts, and _enmPrintType selects the title and which totals, payment and
        /// signature sections appear. _payinfo is read only on the VN103, VN105 and VN102 paths, so
        /// it must be non-null when those client codes are configured.
        /// </summary>
        public void Direct_MakeSaleBill(string _recno_sno, bool bcancel, PrintTypeEnum _enmPrintType, PAYINFO _payinfo)
        {
            // _recno_sno must have at least 12 characters, or Substring throws. For example, a
            // 15-character key gives a 12-character header key and a 3-character payment sequence
            // number.
            string strHDate = _recno_sno.Substring(0, 12);
            // Everything after the 12th character becomes the SNO for the SALE_AC lookup, and a
            // key of exactly 12 characters gives an empty string here.
            string strSno = _recno_sno.Substring(12, _recno_sno.Length - 12);
            string cardnum;
            string cardtype;
            string authnum_ref;
            string refnum;
            string expdate;
            string cardname;
            string appdate;
            string pay_type = "";
            string prefix = "";
            // Sign multiplier for payment amounts: -1 when the sale is cancelled and +1 otherwise.
            // For example, a payment amount of 40 prints as -40 on a cancel.
            double fs = bcancel ? -1 : 1;

            // Fills prefix with the numeric format string used for every amount printed below, so
            // all amounts share one format.
            clsConfig.getformat("110", ref prefix);

            DataSet ds = new DataSet();
            string empcode = string.Empty;

            // CF124 slot 7 chooses which SALE_H column is passed to F_GETEMPNAME. The column name
            // is one of two literals and is pasted into the SELECTs that produce Tables[0] and
            // Tables[3].
            if (clsConfig.codevals("CF124", 7) == "1")
                empcode = "SERVER_EMPCODE";
            else
                empcode = "REG_EMPCODE";

            StringBuilder sbSql = new StringBuilder();
            // Result set 1, Tables[0]: table name, business type, employee name, check link and
            // registration date of the sale header. The title, check number and barcode sections
            // read it.
            sbSql.AppendLine("SELECT dbo.F_GETTABLENAME(TAB_CODE) AS TNAME, BUSI_TYPE ");
            sbSql.AppendLine(", dbo.F_GETEMPNAME(" + empcode + ") AS EMPNAME, CHECK_LINK, REG_DATE ");
            sbSql.AppendLine("FROM SALE_H ");
            sbSql.AppendLine("WHERE HDATE + HNO = @recno");
            sbSql.AppendLine("");
            // Result set 2, Tables[1]: only item lines with LNO '0', with quantity negated and
            // MPRICE as SPRICE minus PRICE. The ds goes whole to the Item_Print methods.
            sbSql.AppendLine("SELECT SD.SNO, SD.LNO, SD.QTY*-1 AS QTY,IT.NAME1, SD.SPRICE as PRICE, SD.DC_AMT, IT.NAME2, IT.WEIGHTCHK ");
            sbSql.AppendLine(",SDC.DC_AMT,BD.NAME,BD.FILED1,BD.FILED2, SD.SPRICE - SD.PRICE as MPRICE ");
            sbSql.AppendLine("FROM SALE_D SD ");
            sbSql.AppendLine("JOIN ITEM IT ON SD.ITEM_SUBMENU = IT.ITEM_CODE ");
            // Left joins keep item lines that have no discount. BAS_DC is split into its first two
            // and last three characters to match the BAS_D code pair.
            sbSql.AppendLine("LEFT OUTER JOIN SALE_DC SDC ON SD.HDATE = SDC.HDATE AND SD.HNO = SDC.HNO AND SDC.SALE_DID = SD.SNO ");
            sbSql.AppendLine("LEFT OUTER JOIN BAS_D BD ON BD.BASH_CODE = LEFT(SDC.BAS_DC,2) AND BD.BASD_CODE = RIGHT(SDC.BAS_DC,3) ");
            sbSql.AppendLine("WHERE SD.HDATE + SD.HNO = @recno AND SD.LNO = '0' ");
            sbSql.AppendLine("");
            // Result set 3, Tables[2]: payment records for this sale and the given SNO. Only its
            // first row is read below.
            sbSql.AppendLine("SELECT PAY_TYPE, APPTYPE, APPAMT, IDSTR, APPNO, EXPDATE, IN_NAME, COMPANYNO, CARDCOMPANY_NAME, FIELD12, FIELD4, APPDATE ");
            sbSql.AppendLine("FROM SALE_AC ");
            sbSql.AppendLine("WHERE HDATE + HNO = @recno AND SNO = @sno ");
            sbSql.AppendLine("");
            // Result set 4, Tables[3]: the header totals. SUBTOTAL is AMT minus DC_AMT, and TAX
            // adds the three tax columns to the delivery and surcharge taxes.
            sbSql.AppendLine("SELECT dbo.F_GETEMPNAME(" + empcode + ") as EMPNAME, HDATE, HNO ");
            sbSql.AppendLine(", dbo.F_GETTABLENAME(TAB_CODE) AS TABLENAME ");
            sbSql.AppendLine(", SH.BUSI_TYPE, DEL_CHARGE, SURCHARGE, TIP_AMT ");
            sbSql.AppendLine(",(AMT-DC_AMT) AS SUBTOTAL, DC_AMT ");
            sbSql.AppendLine(",(TAX1 + TAX2 + TAX3 + DEL_CHARGE_TAX + SURCHARGE_TAX) AS TAX ");
            sbSql.AppendLine(", TAMT AS TOTALDUE, CHECK_LINK, REG_DATE  ");
            sbSql.AppendLine("FROM SALE_H SH ");
            sbSql.AppendLine("WHERE HDATE + HNO = @recno ");
            sbSql.AppendLine("");
            // Result set 5, Tables[4]: the paid amount per payment code. Because of GROUP BY
            // PAY_TYPE it holds one row per code present, and each row has at most one nonzero
            // column. Recalled records and amounts that are not positive are excluded.
            sbSql.AppendLine("SELECT ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY100' THEN SAC.APPAMT END),0) AS CASH ");
            sbSql.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY101' THEN SAC.APPAMT END),0) AS CARD ");
            sbSql.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY102' THEN SAC.APPAMT END),0) AS CHK ");
            sbSql.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY103' THEN SAC.APPAMT END),0) AS GIFT ");
            sbSql.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY104' THEN SAC.APPAMT END),0) AS INHOUSE ");
            sbSql.AppendLine(", ISNULL(SUM(CASE WHEN SAC.PAY_TYPE = 'PY105' THEN SAC.APPAMT END),0) AS POINT ");
            sbSql.AppendLine("FROM SALE_H SH ");
            sbSql.AppendLine("JOIN SALE_AC SAC ON SH.HDATE = SAC.HDATE AND SH.HNO = SAC.HNO ");
            sbSql.AppendLine("WHERE SH.HDATE + SH.HNO = @recno and SAC.RECALL_END IS NULL AND SAC.APPAMT > 0 ");
            sbSql.AppendLine("GROUP BY SAC.PAY_TYPE ");

            SqlCommand cmd = new SqlCommand();
            // Only the 12-character header key is bound to @recno, which every query compares with
            // HDATE + HNO. @sno is used only by the SALE_AC query.
            cmd.Parameters.AddWithValue("@recno", SqlDbType.Char).Value = strHDate;
            cmd.Parameters.AddWithValue("@sno", SqlDbType.Char).Value = strSno;
            cmd.CommandText = sbSql.ToString();

            // The code below reads the batch's result sets as Tables[0] to Tables[4] in the order
            // the SELECTs appear, so reordering or inserting a query shifts every index.
            clsDBProcess.DBSelect(cmd, ds, true);

            string dc_amt, s_tax, total, subtotal, surcharge, delCharge, tipAmt;

            // Rows[0] on Tables[3] needs the sale header to exist. With no matching sale the row
            // access throws before anything is printed.
            dc_amt = clsUtil.str2float(ds.Tables[3].Rows[0]["DC_AMT"].ToString()).ToString(prefix);
            // Separate query for the tax label. The label is passed with s_tax to
            // PrintDoubleLineInTwoLanguages inside the copy loop.
            string taxName = clsDBProcess.DBSelect("SELECT FILED1 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '101'", true);
            s_tax = clsUtil.str2float(ds.Tables[3].Rows[0]["TAX"].ToString()).ToString(prefix);


            // Each total is parsed and reformatted with prefix. The strings are kept rather than
            // numbers because the refund step below edits their text, and later checks parse them
            // again with str2float.
            total = clsUtil.str2float(ds.Tables[3].Rows[0]["TOTALDUE"].ToString()).ToString(prefix);
            subtotal = clsUtil.str2float(ds.Tables[3].Rows[0]["SUBTOTAL"].ToString()).ToString(prefix);
            surcharge = clsUtil.str2float(ds.Tables[3].Rows[0]["SURCHARGE"].ToString()).ToString(prefix);
            delCharge = clsUtil.str2float(ds.Tables[3].Rows[0]["DEL_CHARGE"].ToString()).ToString(prefix);
            tipAmt = clsUtil.str2float(ds.Tables[3].Rows[0]["TIP_AMT"].ToString()).ToString(prefix);

            // On refund every total is forced to read as negative by adding a leading minus sign.
            // A value such as 12.50 becomes -12.50, and one that is already negative stays
            // unchanged. A zero becomes -0 text, which still parses to 0 and so skips the nonzero
            // checks later.
            if (_enmPrintType == PrintTypeEnum.REFUND)
            {
                if (!(dc_amt.StartsWith("-")))
                    dc_amt = "-" + dc_amt;

                if (!(s_tax.StartsWith("-")))
                    s_tax = "-" + s_tax;

                if (!(total.StartsWith("-")))
                    total = "-" + total;

                if (!(subtotal.StartsWith("-")))
                    subtotal = "-" + subtotal;

                if (!(tipAmt.StartsWith("-")))
                    tipAmt = "-" + tipAmt;
                if (!(delCharge.StartsWith("-")))
                    delCharge = "-" + delCharge;
                if (!(surcharge.StartsWith("-")))
                    surcharge = "-" + surcharge;

            }

            /**********************************
             * 결제방법별 금액 DataSet => 4 번 Table 저장위치 표시
             **********************************/

            string paytype = ds.Tables[2].Rows[0]["PAY_TYPE"].ToString();
            // Only the first payment record for the SNO is used, and Tables[2] must have at least
            // one row. cardnum takes the APPAMT column and is used below as the payment amount.
            // refnum takes the EXPDATE column and expdate takes IN_NAME, and the printing below
            // uses them under those variable names.
            string apptype = ds.Tables[2].Rows[0]["APPTYPE"].ToString();
            cardnum = ds.Tables[2].Rows[0]["APPAMT"].ToString();
            cardtype = ds.Tables[2].Rows[0]["IDSTR"].ToString();
            authnum_ref = ds.Tables[2].Rows[0]["APPNO"].ToString();
            refnum = ds.Tables[2].Rows[0]["expdate"].ToString();
            expdate = ds.Tables[2].Rows[0]["in_name"].ToString();
            string companyno = ds.Tables[2].Rows[0]["companyno"].ToString();
            cardname = ds.Tables[2].Rows[0]["cardcompany_name"].ToString();
            appdate = ds.Tables[2].Rows[0]["appdate"].ToString();
            string vn106CardName = ds.Tables[2].Rows[0]["field12"].ToString();
            string vn106CardNumber = ds.Tables[2].Rows[0]["field4"].ToString();

            // Maps the payment code to the label printed on the payment line. Any other code
            // leaves pay_type empty, so the line at 509 prints with an empty label.
            switch (paytype.ToUpper())
            {
                case "PY100":
                    pay_type = "CASH";
                    break;
                case "PY101":
                    pay_type = "CARD";
                    break;
                case "PY102":
                    pay_type = "CHECK";
                    break;
                case "PY103":
                    pay_type = "GIFT";
                    break;
                case "PY104":
                    pay_type = "INHOUSE";
                    break;
                case "PY105":
                    pay_type = "POINT";
                    break;

                default:
                    break;
            }

            // The number of copies comes from CF120 slot 3 and defaults to 1. A non-numeric
            // setting makes Convert.ToInt32 throw, and zero or a negative value prints no receipt.
            int iPrint = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3));

            // Card payments with a card number use CF120 slot 5 as the copy count instead,
            // defaulting to 2.
            if (pay_type.ToUpper() == "CARD" && !string.IsNullOrEmpty(cardtype))
            {
                if (string.IsNullOrEmpty(clsConfig.codevals("CF120", 5)))
                    iPrint = 2;
                else
                    iPrint = Convert.ToInt32(clsConfig.codevals("CF120", 5));

            }

            List<string[]> formatList = new List<string[]>();
            formatList.Clear();
            // receiptBuilder is given this same list instance, so the loop below clears the list
            // in place rather than replacing it.
            var receiptBuilder = new ReceiptBuilder<DocumentPrinter>(formatList);

            // Each pass rebuilds the whole command list and prints it once, so every copy carries
            // the same content.
            for (int PrintCount = 0; PrintCount < iPrint; PrintCount++)
            {
                formatList.Clear();
                // CF120 slot 1 set to "1" puts an image entry at the very top of the receipt.
                if (clsConfig.codevals("CF120", 1) == "1")
                    formatList.Add(DocumentPrinter.GetContent("IMAGE", "", ""));

                /********************************
                 * 매장명
                 ********************************/
                formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                // Entries run in order, so the CENTER format and FONT2 entries just before apply
                // to the store name. FONT1 follows to return to the body font.
                formatList.Add(DocumentPrinter.GetContent("STR", "STORENAME", clsConfig.codevals("CF100", 1)));  //store name
                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                /********************************
                 * 대표자명
                 ********************************/
                if (clsConfig.codevals("CF100", 4).Length > 0)
                    formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));

                /********************************
                 * 사업자번호, 전화번호
                 ********************************/
                if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
                    formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) +
                                                                            " " + clsConfig.codevals("CF100", 5)));
                /********************************
                 * 주소
                 ********************************/
                if (clsConfig.codevals("SR102", 1).Length > 0)
                    formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("SR102", 1)));


                /********************************
                 * VN106 양식이면 날짜 시간 표시
                 ********************************/
                string clientInfo = clsConfig.codevals("CF143", 1);
                // VN106 prints the payment record's appdate as date and time. appdate needs at
                // least 14 characters or Substring throws. Characters 0-3, 4-5, 6-7, 8-9, 10-11
                // and 12-13 are printed as mm/dd/yyyy hh:ss:ff using the variable names above.
                if (clientInfo == "VN106" && !string.IsNullOrEmpty(appdate))
                {
                    string yyyymmdd = appdate;
                    string yyyy = yyyymmdd.Substring(0, 4);
                    string mm = yyyymmdd.Substring(4, 2);
                    string dd = yyyymmdd.Substring(6, 2);
                    string hh = yyyymmdd.Substring(8, 2);
                    string ss = yyyymmdd.Substring(10, 2);
                    string ff = yyyymmdd.Substring(12, 2);


                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                    // A reprint puts message 6259 in front of the same timestamp.
                    if (_enmPrintType == PrintTypeEnum.REPRINT)
                        formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6259") + " : " + mm + " /" + dd + "/" + yyyy + " " + hh + ":" + ss + ":" + ff));
                    else
                        formatList.Add(DocumentPrinter.GetContent("STR", "", mm + "/" + dd + "/" + yyyy + " " + hh + ":" + ss + ":" + ff));

                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                    // The second VN106 header line pairs two labelled CF143 values, slots 5 and 3,
                    // on one line.
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6255") + " : " + clsConfig.codevals("CF143", 5), clsConfig.getprintmsg("6260") + " : " + clsConfig.codevals("CF143", 3))));
                }
                else
                {
                    // Without the VN106 timestamp only a blank spacer line is added.
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                }

                /**********************
                 * DEMO 안내
                 **********************/
                if (ActiviationHelper.GetInfo().Type == POPsMiddleEast_Certify.Helper.RegType.Demo)
                {
                    formatList.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                    // Demo registrations get a reversed-video banner in BOLD5, and the font is
                    // reset to FONT1 after it.
                    formatList.Add(DocumentPrinter.GetContent("STR", "REVR", "This is demo version.    "));
                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));

                }


                /**********************************
                 * 영수증 타입에 따른 타이틀
                 **********************************/
                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                if (clientInfo == "VN105" || clientInfo == "VN103")
                {
                    // The title message depends on the print type. Print types other than these
                    // four add no title line.
                    switch (_enmPrintType)
                    {
                        case PrintTypeEnum.PAYONLY:        // 1 : 일반영수증
                            formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1443")));
                            break;
                        case PrintTypeEnum.CUSTOMER:       // 2 : 고객용 영수증
                            formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6047")));
                            break;
                        case PrintTypeEnum.REFUND:        // 3 : 환불 영수증
                            formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5373")));
                            break;
                        case PrintTypeEnum.REPRINT:       // 4 : 재발행
                            formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1766")));
                            break;
                    }
                }
                else
                {
                    switch (_enmPrintType)
                    {
                        case PrintTypeEnum.PAYONLY:        // 1 : 일반영수증
                            formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1443")));
                            break;
                        case PrintTypeEnum.CUSTOMER:       // 2 : 고객용 영수증
                            formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6047")));
                            break;
                        case PrintTypeEnum.REFUND:        // 3 : 환불 영수증
                            formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5373")));
                            break;
                        case PrintTypeEnum.REPRINT:       // 4 : 재발행
                            formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1766")));
                            break;
                    }
                }



                /********************************
                 * 테이블명 & EMP 명
                 ********************************/
                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                formatList.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                // The masked check number prints centered in FONT2 unless the client is VN105 or
                // VN103 or CF120 slot 19 is "1". The format is reset to NEAR afterwards so the
                // following lines align left.
                if (clientInfo != "VN105" && clientInfo != "VN103" && clsConfig.codevals("CF120", 19) != "1")
                {
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "", MaskCheckNo(ds.Tables[0].Rows[0]["CHECK_LINK"].ToString())));
                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    formatList.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                }

                // VN105 and VN103 print a merchant, time, POS id and invoice block instead. VN105
                // takes the merchant from CF143 slot 4, while VN103 takes it and the approval
                // number from _payinfo.
                if (clientInfo == "VN105" || clientInfo == "VN103")
                {
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    if (clientInfo == "VN105")
                        formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6255") + " : " + clsConfig.codevals("CF143", 4)));
                    if (clientInfo == "VN103")
                        formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6255") + " : " + _payinfo.MerchantID));

                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(DateTime.Now.ToString(), clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));
                    if (clientInfo == "VN105")
                        formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6257") + " # : " + _payinfo.InvoiceNum));
                    if (clientInfo == "VN103")
                    {
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6225") + " #: " + _payinfo.strappno, clsConfig.getprintmsg("6257") + " #: " + _payinfo.InvoiceNum)));
                    }
                }
                else
                {
                    // Other clients get only the POS id, right-paired with an empty left side.
                    // Their current time is printed near the bottom of the receipt instead.
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("", clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));
                }

                /*******************
                 * TORDER 경우
                 ********************/

                if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "E")
                {
                    // BUSI_TYPE selects the left side of the employee line: message 5451 for E,
                    // the table name for T, message 1137 for R, and the table name otherwise.
                    // CF124 slot 11 set to "1" blanks the left side for E and T.
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5451"), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                    }
                    else
                    {
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                    }
                }
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "T")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(ds.Tables[0].Rows[0]["TNAME"].ToString(), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));

                    }

                    else
                    {
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                    }
                }
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "R")
                {
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1137"), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));

                }
                else
                {
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(ds.Tables[0].Rows[0]["TNAME"].ToString(), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                }
                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                //공급자 TIN
                if (PrintTIN(formatList))
                    receiptBuilder.AddLine(1);

                /********************************
                 * Item Title
                 ********************************/
                switch (clsConfig.codevals("CF120", 2))
                {
                    case "F1100":     //Tip Receipt
                        if (clsConfig.codevals("CF120", 10) == "1")
                        {
                            Item_Print2(ds,

                            formatList, _enmPrintType, "R");
                        }
                        else
                        {
                            Item_Print(ds, formatList, _enmPrintType, "R");
                        }
                        break;

                    case "F1101":       //two line
                        if (clsConfig.codevals("CF120", 10) == "1")
                        {
                            Item_2Line_Print2(ds, formatList, _enmPrintType);
                        }
                        else
                        {
                            Item_2Line_Print(ds, formatList, _enmPrintType);
                        }
                        break;
                    default:
                        break;
                }

                formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                // The first total adds the discount back to the net subtotal, giving the amount
                // before discount. For example, AMT 30 and DC_AMT 5 give SUBTOTAL 25, and 25 + 5
                // prints as 30.00 under prefix. On refund both strings are negative, so the sum is
                // -30.
                formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1595") + " : ", (clsUtil.str2float(subtotal) + clsUtil.str2float(dc_amt)).ToString(prefix))));

                //할인금액
                if (clsUtil.str2float(dc_amt) != 0)
                {
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1612") + " : ", dc_amt)));
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1645") + " : ", subtotal)));
                }

                //서차지
                if (clsUtil.str2float(surcharge) != 0)
                {
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1376") + " : ", surcharge)));
                }

                //배달비
                if (clsUtil.str2float(delCharge) != 0)
                {
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1517") + " : ", delCharge)));
                }

                //팁
                if (clsUtil.str2float(tipAmt) != 0)
                {
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5257") + " : ", tipAmt)));
                }

                //부가세 2줄 찍기
                PrintDoubleLineInTwoLanguages(formatList, taxName, s_tax);

                //합계
                formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                // The grand total line is left out of refund and reprint receipts.
                if (_enmPrintType != PrintTypeEnum.REFUND && _enmPrintType != PrintTypeEnum.REPRINT)
                {
                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1594") + " : ", clsUtil.str2float(total).ToString(prefix))));
                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                }

                //pay type

                if (_enmPrintType != PrintTypeEnum.REFUND)
                {
                    foreach (DataRow r in ds.Tables[4].Rows)
                    {
                        if (clsUtil.str2float(r["CASH"].ToString()) != 0)
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1584") + " : ", clsUtil.str2float(r["CASH"].ToString()).ToString(prefix))));
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        }

                        if (clsUtil.str2float(r["CARD"].ToString()) != 0)
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5198") + " : ", clsUtil.str2float(r["CARD"].ToString()).ToString(prefix))));
                        }

                        if (clsUtil.str2float(r["CHK"].ToString()) != 0)
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1586") + " : ", clsUtil.str2float(r["CHK"].ToString()).ToString(prefix))));
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        }

                        if (clsUtil.str2float(r["GIFT"].ToString()) != 0)
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1886") + " : ", clsUtil.str2float(r["GIFT"].ToString()).ToString(prefix))));
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        }

                        if (clsUtil.str2float(r["INHOUSE"].ToString()) != 0)
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1644") + " : ", clsUtil.str2float(r["INHOUSE"].ToString()).ToString(prefix))));
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        }

                        if (clsUtil.str2float(r["POINT"].ToString()) != 0)
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("2100"), clsUtil.str2float(r["POINT"].ToString()).ToString(prefix))));
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        }

                    }
                }

                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                /********************************
                 * 지불카드
                 ********************************/


                if (pay_type != "CARD")
                {

                    // Non-card payments print the record's amount with the cancel sign applied.
                    // For example, APPAMT 40 with bcancel prints -40 under prefix.
                    formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(pay_type + " : ", (clsUtil.str2float(cardnum) * fs).ToString(prefix))));
                }
                else
                {
                    /**********************
                        * VN106 양식일 경우
                        **********************/
                    if (clientInfo == "VN106" || clientInfo == "VN105" || clientInfo == "VN103")
                    {
                        // VN106, VN105 and VN103 put field4 of the payment record in front of the
                        // CARD label.
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(vn106CardNumber + " " + pay_type + " : ", (clsUtil.str2float(cardnum) * fs).ToString(prefix))));
                    }
                    else
                    {
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(pay_type + " : ", (clsUtil.str2float(cardnum) * fs).ToString(prefix))));
                    }

                    /*****************************
                        * 카드정보 표시
                        *****************************/
                    bool lowPrice = false;

                    //VN106 간이영수증 한계금액
                    if (clsUtil.str2float(clsConfig.codevals("CF120", 7) == "" ? "0" : clsConfig.codevals("CF120", 7)) > 0)
                    {
                        if (clsUtil.str2float(cardnum) < clsUtil.str2float(clsConfig.codevals("CF120", 7) == "" ? "0" : clsConfig.codevals("CF120", 7)))
                        {
                            lowPrice = true;
                        }
                    }
                    else
                    {
                        lowPrice = false;
                    }

                    //카드정보표기
                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    // Only the last four digits returned by creditlast4digit follow twelve
                    // asterisks. VN106 labels the line with field12 and the card company name, and
                    // other clients use message 6239.
                    if (!string.IsNullOrEmpty(cardtype))
                    {
                        //VN106 전용
                        if (clientInfo == "VN106") formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(vn106CardName + " " + cardname + " : ", "************" + CreditInfo.creditlast4digit(cardtype))));
                        else formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6239") + " : ", "************" + CreditInfo.creditlast4digit(cardtype))));
                    }

                    // When refnum has a value, a fixed XX/XX mask is printed in its place rather
                    // than the value itself.
                    if (!string.IsNullOrEmpty(refnum))
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5537") + " : ", "XX/XX")));

                    // expdate prints only when CF120 slot 17 is "1". The same flag controls the
                    // repeat of expdate under the signature line.
                    if (!string.IsNullOrEmpty(expdate) && clsConfig.codevals("CF120", 17) == "1")
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6240") + " : ", expdate)));

                    /**********************
                    * VN106 양식일 경우에는 서명란에 표시했기때문에 중복 표시 금지.
                    **********************/
                    if (!string.IsNullOrEmpty(cardname) && clientInfo != "VN106")
                    {
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6241") + " : ", cardname)));
                    }


                    // The authorization reference is cut to its last 12 characters. For example, a
                    // 15-character value keeps characters 3 to 14. VN103 and VN102 print
                    // _payinfo.AuthCode instead, and each client code has its own label message.
                    if (!string.IsNullOrEmpty(authnum_ref))
                    {
                        string tmpAuthNumRef = authnum_ref;

                        if (tmpAuthNumRef.Length > 12)
                        {
                            tmpAuthNumRef = authnum_ref.Substring(tmpAuthNumRef.Length - 12, 12);
                        }

                        if (clientInfo == "VN106") formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5896") + " : ", tmpAuthNumRef)));
                        else if (clientInfo == "VN105") formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6242") + " : ", tmpAuthNumRef)));
                        else if (clientInfo == "VN103") formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6243") + " : ", _payinfo.AuthCode)));
                        else if (clientInfo == "VN102") formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6243") + " : ", _payinfo.AuthCode)));
                        else formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6244") + " : ", tmpAuthNumRef)));
                    }

                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));

                    /**********************
                    * 전자서명일 경우 
                    **********************/
                    if (!string.IsNullOrEmpty(cardtype))
                    {
                        //환불영수증 찍기
                        if (_enmPrintType == PrintTypeEnum.REFUND)
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            // Refund and reprint amounts are forced negative by Math.Abs(...) *
                            // -1, whatever fs is. For example, 40 prints as -40 even when bcancel
                            // is false.
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6270") + " : ", (Math.Abs(clsUtil.str2float(cardnum) * fs) * (-1)).ToString(prefix))));
                            if (clientInfo == "VN105" || clientInfo == "VN103")
                            {
                                formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                                formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6248")));
                                formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                            }
                        }
                        else if (_enmPrintType == PrintTypeEnum.REPRINT)
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6227") + " : ", (Math.Abs(clsUtil.str2float(cardnum) * fs) * (-1)).ToString(prefix))));
                        }
                        else
                        {
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            // Normal receipts show the amount with the cancel sign applied. VN105
                            // and VN103 add message 6248 centered below it, as on the refund path.
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6270") + " : ", (clsUtil.str2float(cardnum) * fs).ToString(prefix))));
                            if (clientInfo == "VN105" || clientInfo == "VN103")
                            {
                                formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                formatList.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                                formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6248")));
                                formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                            }
                        }

                        /**********************
                        * 서명란 노관 양식일 경우
                        **********************/
                        formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                        // Non-refund receipts at or above the threshold get the agreement memo, a
                        // signature rule and, if enabled, expdate. Below the threshold they get
                        // the strSignExempt memo instead. Refunds get neither.
                        if (_enmPrintType != PrintTypeEnum.REFUND && lowPrice == false)
                        {
                            formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            formatList.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg));
                            formatList.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                            formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                            formatList.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                            formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6246") + " :", "_________________________")));
                            formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                            formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            if (!string.IsNullOrEmpty(expdate) && clsConfig.codevals("CF120", 17) == "1")
                                formatList.Add(DocumentPrinter.GetContent("STR", "", expdate));
                            formatList.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                        }
                        else if (_enmPrintType != PrintTypeEnum.REFUND)
                        {
                            formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            formatList.Add(DocumentPrinter.GetContent("STR", "MEMO", strSignExempt));
                            formatList.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        }

                    }
                    else
                    {
                        // Card payments without a card number print the plain amount under the
                        // card label.
                        formatList.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5198") + " : ", (clsUtil.str2float(cardnum) * fs).ToString(prefix))));
                        formatList.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                    }
                }


                // The current time goes here for clients that did not print it in the VN105/VN103
                // header block.
                if (clientInfo != "VN105" && clientInfo != "VN103")
                {
                    formatList.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "", DateTime.Now.ToString()));
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                }

                /**********************
                 * VN106 양식일 경우 하단 환불정책을 표시해줌 CARD 타입일 경우
                 **********************/

                if (clientInfo == "VN106" && pay_type.StartsWith("CARD"))
                {
                    formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundPolicytMsg));
                    formatList.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                }
                /**********************
                * VN103 양식일 경우 하단 환불정책을 표시해줌
                **********************/

                if (clientInfo == "VN103")
                {
                    formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                    formatList.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay));
                    formatList.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                }


                /********************************
                 * 체크 바코드
                 ********************************/
                if (clsConfig.codevals("CF120", 13) == "1")
                    formatList.Add(DocumentPrinter.GetContent("BARCODE", "CODE39", ds.Tables[0].Rows[0]["CHECK_LINK"].ToString()));
                formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                /********************************
                * FOOTER
                ********************************/
                formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                // The two centered footer messages are added to every copy.
                formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6271")));
                formatList.Add(DocumentPrinter.GetContent("STR", "", ""));
                formatList.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                formatList.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6252")));
                formatList.Add(DocumentPrinter.GetContent("STR", "", ""));

                // A new printer is opened for each copy on the port configured for R00. It prints
                // the list once and is disposed before the next copy rebuilds the list.
                DocumentPrinter dp = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), default(PRINTHILL.clsPOSPrint.PRINTTYPE), "R00");
                dp.PrintData(formatList, 1);

                dp.Dispose();
            }

            // The DataSet is disposed once, after all copies have been printed, because every copy
            // reads from it.
            ds.Dispose();
        }
    }
}
