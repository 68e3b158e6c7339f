/*
 * Builds receipt content for point-of-sale printers and prints it. The content is a list of string
 * arrays made by DocumentPrinter.GetContent, where each entry is a FORMAT, FONT, STR or IMAGE
 * command. The receipt methods build the whole list first, then create a DocumentPrinter, call
 * PrintData once and dispose it. Receipts go to the port clsConfig.GetPORT returns for "R00",
 * except table-move notices, which go to a kitchen port. Most printed text and options come from
 * clsConfig print messages and code values. Smaller helpers pad quantity and price text, join two
 * columns with "|", quote values for SQL literals, and write labels in one or two languages
 * through ReceiptBuilder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ZENMETOR.Util;
using Models;
using PrintXP.POSPrinter;
using PRINTHILL;
using POPsAPI.Helper;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {

        #region - REPORTS - 

        #region ㆍDirect Make Bill - 재인쇄  
        /********************************************************************************
         * Direct Make Bill
         ********************************************************************************/
        public void Direct_MakeCardVoidBill(string _strhdate, string _hno, PAYINFO _payinfo)
        {
            // Prints a short card void slip with an optional logo, two centered bold message
            // lines, and three two-column rows. The receipt number row joins the date and number
            // with no separator, so "A1" and "17" give "A117". The card row shows a space and
            // twelve asterisks before the result of creditlast4digit. The amount row shows dorgbal
            // in the amount format.
            string sFormat = string.Empty;
            // getformat("110") fills sFormat, which is the numeric format for every amount below.
            // If sFormat stays empty, double.ToString("") falls back to the general format.
            clsConfig.getformat("110", ref sFormat);
            List<string[]> list = new List<string[]>();
            list.Clear();

            // The logo image is added only when CF120 slot 1 is exactly "1"; any other value,
            // including empty, skips it.
            if (clsConfig.codevals("CF120", 1) == "1")
            {
                list.Add(DocumentPrinter.GetContent("IMAGE", "", ""));
            }
            list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            list.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6253")));
            list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6254")));
            list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            // ALIGNDOUBLE entries carry their two columns as one string, joined by "|" through
            // Str2Content.
            list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("RECNO :", _strhdate + _hno)));
            list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6239") + " : ", " ************" + CreditInfo.creditlast4digit(_payinfo.strcardno))));
            list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1523") + " :", _payinfo.dorgbal.ToString(sFormat))));
            list.Add(DocumentPrinter.GetContent("STR", "", ""));

            // A printer object is made for this one slip, given the finished list in a single
            // PrintData call and disposed right after.
            DocumentPrinter dp = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), clsPOSPrint.PRINTTYPE.RECEIPT, "R00");
            dp.PrintData(list);
            dp.Dispose();
        }
        /// <summary>
        /// Prints a cancel receipt for one payment of a check. One DBSelect batch loads the order
        /// header, the top-level order lines and the payment row for sno. The receipt is then
        /// rebuilt and printed tabUseNum times from the same DataSet.
        /// </summary>
        public void Direct_MakeFirstSaleCancelBill(string _saledate, string _checkno, string sno)
        {
            List<string[]> list = new List<string[]>();
            list.Clear();
            string sgstr, sApptype, sApppaytype, sCardAmt, sIDStr, sApprno, sExpDate, sInName, sCardVan, sCardName;
            string sFormat = string.Empty;
            double dSignAmount = -1;
            ArrayList al = new ArrayList();
            clsConfig.getformat("110", ref sFormat);

            DataSet ds = new DataSet();
            string _empField = "";
            // The printed employee comes from SERVER_EMPCODE when CF124 slot 7 is "1", otherwise
            // from REG_EMPCODE. The column name is put straight into the SQL text, so it has to
            // remain one of these fixed names.
            if (clsConfig.codevals("CF124", 7) == "1")
            {
                _empField = "SERVER_EMPCODE";
            }
            else
            {
                _empField = "REG_EMPCODE";
            }
            // The code below reads the three queries as ds.Tables[0], [1] and [2], in the order
            // they are added. Table 0 holds the table name, business type and employee name. Table
            // 1 holds the order lines with LNO '0'. Table 2 holds the payment row. Each argument
            // goes through EscapeSql so a quote inside it stays inside the SQL string literal.
            al.Add(" SELECT dbo.F_GETTABLENAME(tab_code) as TNAME, BUSI_TYPE, " + Environment.NewLine +
                   "dbo.F_GETEMPNAME(" + _empField + ") as EMPNAME " + Environment.NewLine+
                   "from ORDER_H " + Environment.NewLine +
                   "WHERE SALEDATE = '" + EscapeSql(_saledate) + "' AND CHECK_NO = '" + EscapeSql(_checkno) + "' ");
            al.Add(" SELECT OD.QTY, ITEM.NAME1 AS NAME, OD.PRICE, ITEM.WEIGHTCHK, OD.REG_DATE " + Environment.NewLine +
                "FROM ORDER_D OD JOIN ITEM ON OD.ITEM_SUBMENU = ITEM.ITEM_CODE " + Environment.NewLine +
                "WHERE SALEDATE = '" + EscapeSql(_saledate) + "' AND CHECK_NO = '" + EscapeSql(_checkno) + "' AND LNO = '0'");
            al.Add(" SELECT PAY_TYPE, APPTYPE, APPAMT, IDSTR, APPNO, CARDCOMPANY_NAME, IN_NAME, EXPDATE, COMPANYNO FROM ORDER_AC " + Environment.NewLine +
                            "WHERE SALEDATE = '" + EscapeSql(_saledate) + "' AND CHECK_NO = '" + EscapeSql(_checkno) + "' AND SNO = '" + EscapeSql(sno) + "' ");
            clsDBProcess.DBSelect(al, ds);

            // Only the first payment row is read. If table 2 is empty, Rows[0] throws
            // IndexOutOfRangeException before anything is printed.
            sApppaytype = ds.Tables[2].Rows[0]["PAY_TYPE"].ToString();
            sApptype = ds.Tables[2].Rows[0]["APPTYPE"].ToString();
            sCardAmt = ds.Tables[2].Rows[0]["APPAMT"].ToString();
            sIDStr = ds.Tables[2].Rows[0]["IDSTR"].ToString();
            sApprno = ds.Tables[2].Rows[0]["APPNO"].ToString();
            // DataRow lookups by column name ignore case, so "expdate", "in_name" and "companyno"
            // match the upper-case names in the SELECT.
            sExpDate = ds.Tables[2].Rows[0]["expdate"].ToString();
            sInName = ds.Tables[2].Rows[0]["in_name"].ToString();
            sCardVan = ds.Tables[2].Rows[0]["companyno"].ToString();
            sCardName = ds.Tables[2].Rows[0]["cardcompany_name"].ToString();

            sgstr = "";
            // Turns pay type codes into labels. Any code not listed leaves sgstr empty; that
            // payment then takes the non-card branch and prints " : amount" with no label.
            switch (sApppaytype.ToUpper())
            {
                case "PY100": sgstr = "CASH"; break;
                case "PY101": sgstr = "CARD"; break;
                case "PY102": sgstr = "CHECK"; break;
                case "PY103": sgstr = "GIFT"; break;
                case "PY104": sgstr = "INHOUSE"; break;
                case "PY105": sgstr = "POINT"; break;
                case "PY106": sgstr = "COUPON"; break;
            }

            // The copy count is CF120 slot 3, or 1 when that slot is empty. Card payments that
            // carry an IDSTR use CF120 slot 5 instead, or 2 when it is empty. For example, an
            // empty slot 3, a card with IDSTR and an empty slot 5 give two copies. A non-numeric
            // slot makes Convert.ToInt32 throw FormatException, and a count of 0 or less prints
            // nothing.
            var tabUseNum = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3));
            if (sgstr.ToUpper() == "CARD" && !string.IsNullOrEmpty(sIDStr))
            {
                if (string.IsNullOrEmpty(clsConfig.codevals("CF120", 5)))
                {
                    tabUseNum = 2;
                }
                else
                {
                    tabUseNum = Convert.ToInt32(clsConfig.codevals("CF120", 5));
                }
            }

            for (int i = 0; i < tabUseNum; i++)
            {
                // A fresh list is made on each pass, so every copy is a complete receipt and
                // nothing carries over from the previous one.
                list = new List<string[]>();

                if (clsConfig.codevals("CF120", 1) == "1")
                {
                    list.Add(DocumentPrinter.GetContent("IMAGE", "", ""));
                }
                list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                list.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                list.Add(DocumentPrinter.GetContent("STR", "STORENAME", clsConfig.codevals("CF100", 1)));
                list.Add(DocumentPrinter.GetContent("STR", "", ""));
                list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                if (clsConfig.codevals("CF100", 4).Length > 0)
                {
                    list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));
                }
                // The address line is printed when any of CF100 slots 11, 12 or 5 has text. The
                // three parts are joined with single spaces, so empty parts leave extra spaces in
                // the line.
                if (clsConfig.codevals("CF100", 11).Length > 0 ||
                    clsConfig.codevals("CF100", 12).Length > 0 ||
                    clsConfig.codevals("CF100", 5).Length > 0)
                {
                    list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5)));
                }
                if (clsConfig.codevals("SR102", 1).Length > 0)
                {
                    list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("SR102", 1)));
                }
                list.Add(DocumentPrinter.GetContent("STR", "", ""));
                list.Add(DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6048")));
                list.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                list.Add(DocumentPrinter.GetContent("STR", "", ""));

                // A bold centered "saledate-checkno" line is printed unless CF120 slot 19 is "1".
                if (clsConfig.codevals("CF120", 19) != "1")
                {
                    list.Add(DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                    list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    list.Add(DocumentPrinter.GetContent("STR", "", _saledate + "-" + _checkno));
                    list.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                    list.Add(DocumentPrinter.GetContent("STR", "", ""));
                }
                list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("", clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));
                list.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));

                // The label/employee row depends on BUSI_TYPE. "E" uses message 5451 and "T" uses
                // the table name as the label; for both, CF124 slot 11 = "1" replaces the label
                // with six spaces. "R" uses message 1137, and any other type uses the table name.
                // A missing header row makes Rows[0] throw.
                if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "E")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5451"), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                    }
                    else
                    {
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                    }
                }
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "T")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(ds.Tables[0].Rows[0]["TNAME"].ToString(), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                    }
                    else
                    {
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                    }
                }
                else if (ds.Tables[0].Rows[0]["BUSI_TYPE"].ToString() == "R")
                {
                    list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1137"), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                }
                else
                {
                    list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(ds.Tables[0].Rows[0]["TNAME"].ToString(), ds.Tables[0].Rows[0]["EMPNAME"].ToString())));
                }

                list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                list.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                // Non-card payments get one line with the label and the amount as stored. Card
                // payments get the card detail block below.
                if (sgstr != "CARD")
                {
                    list.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                    list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(sgstr + " : ", clsUtil.str2float(sCardAmt).ToString(sFormat))));
                }
                else
                {
                    bool bSignCheck = false;
                    // bSignCheck is true only when CF120 slot 7 is a positive threshold and the
                    // amount is strictly below it. With threshold "50", an amount of "30" gives
                    // true, so the exempt memo replaces the signature line. An amount of "50"
                    // gives false. An empty slot counts as 0 and never exempts.
                    bSignCheck = (
                            (
                                (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))) > 0
                            ) //일정 금액 이하는 서명을 직접 받는 옵션
                            &&
                            (
                                clsUtil.str2float(sCardAmt) < (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7)))
                            ) //일정 금액 이하임
                    );//서명 받지 체크

                    list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    //결제매체 출력
                    if (!string.IsNullOrEmpty(sIDStr))
                    {
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6239") + " : ", "************" + CreditInfo.creditlast4digit(sIDStr))));
                    }
                    //유효기간 출력
                    if (!string.IsNullOrEmpty(sExpDate))
                    {
                        // The stored expiry date is never printed; when one exists, the fixed text
                        // "XX/XX" is shown in its place.
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5537") + " : ", "XX/XX")));
                    }
                    //CN명 출력 (IN NAME)
                    if (!string.IsNullOrEmpty(sInName) && clsConfig.codevals("CF120", 17) == "1")
                    {
                        // The in-name line needs both a value and CF120 slot 17 = "1". The same
                        // test guards the name under the signature line further down.
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6240") + " : ", sInName)));
                    }
                    //카드사 표기
                    var hideCardCompanyOnRecieptForCZ = clsConfig.codevals("CF143", 1);
                    // The card company row is left out when CF143 slot 1 equals "VN106", even if a
                    // company name is stored.
                    if (!string.IsNullOrEmpty(sCardName) && hideCardCompanyOnRecieptForCZ != "VN106")
                    {
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6241") + " : ", sCardName)));
                    }
                    if (!string.IsNullOrEmpty(sApprno))
                    {
                        // Approval numbers longer than 12 characters keep only their last 12. A
                        // 15-character value loses its first 3 characters; shorter values print
                        // whole.
                        string shortApprno = sApprno;
                        if (shortApprno.Length > 12)
                        { shortApprno = sApprno.Substring(shortApprno.Length - 12, 12); }
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6244") + " : ", shortApprno)));
                    }

                    //신용거래일 경우 결제금액 표기
                    if (!string.IsNullOrEmpty(sIDStr))
                    {
                        list.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        list.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                        // dSignAmount is -1, so the card amount prints negated on this cancel
                        // receipt; for example "25.5" prints as -25.5 in sFormat. Only this IDSTR
                        // branch negates the amount. The non-card line and the no-IDSTR card line
                        // print it as stored.
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", (clsUtil.str2float(sCardAmt) * dSignAmount).ToString(sFormat))));
                        list.Add(DocumentPrinter.GetContent("STR", "", ""));
                        list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                        // Without an exemption, the output is strAgreementMsg, then an underlined
                        // signature row, then the centered in-name when enabled. With an
                        // exemption, only strSignExempt is printed.
                        if (!bSignCheck)
                        {
                            list.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg));
                            list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            list.Add(DocumentPrinter.GetContent("STR", "", ""));
                            list.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                            list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6246") + " :", "_________________________")));
                            list.Add(DocumentPrinter.GetContent("STR", "", ""));
                            list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            if (!string.IsNullOrEmpty(sInName) && clsConfig.codevals("CF120", 17) == "1")
                            {
                                list.Add(DocumentPrinter.GetContent("STR", "", sInName));
                            }
                        }
                        else
                        {
                            list.Add(DocumentPrinter.GetContent("STR", "MEMO", strSignExempt));
                        }
                        list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    }
                    else
                    {
                        // Card payments without an IDSTR skip the signature block and print
                        // message 5198 with the amount in BOLD2.
                        list.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        list.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                        list.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5198") + " : ", clsUtil.str2float(sCardAmt).ToString(sFormat))));
                    }
                }
                list.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                // The time line depends on CF120 slot 18. An empty slot or "0" prints the current
                // local time, and "1" prints REG_DATE from the first order line. Any other value
                // prints no time line. With "1" and no order lines, Rows[0] throws.
                switch (clsConfig.codevals("CF120", 18))
                {
                    case "":
                    case "0":
                        list.Add(DocumentPrinter.GetContent("STR", "", System.DateTime.Now.ToString()));
                        break;
                    case "1":
                        list.Add(DocumentPrinter.GetContent("STR", "", ds.Tables[1].Rows[0]["REG_DATE"].ToString()));
                        break;
                }
                list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                list.Add(DocumentPrinter.GetContent("STR", "", ""));
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6252")));
                list.Add(DocumentPrinter.GetContent("STR", "", ""));
                list.Add(DocumentPrinter.GetContent("STR", "", ""));

                DocumentPrinter dp = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), clsPOSPrint.PRINTTYPE.RECEIPT, "R00");
                dp.PrintData(list);
                dp.Dispose();
            }
            // The DataSet is disposed only after the loop, because every copy reads from it.
            ds.Dispose();
        }
        /// <summary>
        /// Prints split amounts under a header that shows the check number through MaskCheckNo.
        /// Each element of alSplit goes on its own centered line through ToString, between two
        /// LINE1 rules. An empty list prints only the header and the rules. A null element throws
        /// NullReferenceException.
        /// </summary>
        public void Direct_Print_SplitAmt(string check_num, ArrayList alSplit)
        {
            List<string[]> list = new List<string[]>();
            list.Clear();
            list.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
            list.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1586") + "# " + MaskCheckNo(check_num)));
            list.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            foreach (object str in alSplit)
            {
                list.Add(DocumentPrinter.GetContent("STR", "", str.ToString() ));
            }
            list.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", ""));

            DocumentPrinter dp = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), clsPOSPrint.PRINTTYPE.RECEIPT, "R00");
            dp.PrintData(list);
            dp.Dispose();
        }
        #endregion

        #region ㆍDirect Make Souce, Target Bill - 인쇄

        /********************************************************************************
         * Direct Make Bill
         ********************************************************************************/
        public void Direct_MakeMoveTabBill(string _srctabname, string _tgttabname, bool bmove, DataRow _curow)
        {
            // Prints a table move or merge notice. When bmove is true the title is message 6265,
            // otherwise 6266. The notice then shows the current time, the source and target table
            // names, and the employee number from clsUtil.getempno.
            List<string[]> list = new List<string[]>();
            list.Clear();
            list.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            list.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));
            if (bmove)
            {
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6265")));
            }
            else
            {
                list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6266")));
            }
            list.Add(DocumentPrinter.GetContent("STR", "", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", ""));

            list.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", "DATE:" + System.DateTime.Now.ToString()));
            list.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

            list.Add(DocumentPrinter.GetContent("FONT", "BOLD3", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6267") + " : " + _srctabname));
            list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6268") + " : " + _tgttabname));


            list.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
            list.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
            list.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6269") + " : " + clsUtil.getempno()));
            list.Add(DocumentPrinter.GetContent("STR", "", ""));



            // The port is looked up from the BAS_PT column of _curow, and the printer id is "K00"
            // rather than "R00". _curow needs a BAS_PT column, or the indexer throws
            // ArgumentException.
            DocumentPrinter dp = new DocumentPrinter(string.Format("{0}", DocumentPrinter.GetKitchenPrintPort(_curow["BAS_PT"].ToString())), clsPOSPrint.PRINTTYPE.RECEIPT, "K00");
            dp.PrintData(list);
            dp.Dispose();
        }

        #endregion

        #endregion END OF REPORT

        #region ㆍFunc 함수 

        #region RecpForm - 일반 리스트 폼 
        /// <summary>
        /// Builds an item's second line: five spaces, the quantity padded to 10 characters, then
        /// the price. A price of at most 11 characters is padded on the left to 11 by byte length
        /// and gets "@ " and a unit. For example "1,500" gets 6 spaces and becomes "      @ 1,500 /
        /// pc". Longer prices are used as they are, with no "@" or unit.
        /// </summary>
        public string RecpForm_2Line(double _qty, string _sprice, bool Weight)
        {
            int pad_right = 11; //금액
            // Weighted items take their unit text from codeval of CF118 slot 5; other items always
            // use "pc".
            var curr_unit = clsConfig.codeval(clsConfig.codevals("CF118", 5));
            var sQty = _qty.ToString();
            var spec = "#,##0 pc";
            if (_sprice.Length <= pad_right)
            {
                var tmppad = "";
                for (int i = ZENMETOR.Util.clsUtil.GetByteLen(_sprice); i < pad_right; i++)
                {
                    tmppad += " ";
                }
                if (Weight)
                {
                    _sprice = tmppad + "@ " + _sprice + " / " + curr_unit;
                }
                else
                {
                    _sprice = tmppad + "@ " + _sprice + " / pc";
                }
            }
            if (Weight)
            {
                // Weighted quantities are formatted by str2qty. Other quantities use "#,##0 pc",
                // so 3 becomes "3 pc" and 1200 becomes "1,200 pc", each then padded to 10.
                return "     " + clsUtil.str2qty(_qty.ToString()).PadRight(10) + _sprice;
            }
            else
            {
                return "     " + _qty.ToString(spec).PadRight(10) + _sprice;
            }
        }

        /// <summary>
        /// Puts the quantity text in a padded column and appends the menu name. The width starts at
        /// 7, or 4 when _left is set. It drops by 2 for names starting with "*" and grows by 3 when
        /// the quantity is a single space. For a quantity of length n greater than 1, it also drops
        /// by 0+1+…+(n-1).
        /// </summary>
        private string RecpForm (string _qty, string _menuname, bool _left)
        {
            var pad_right = 7;
            if (_left)
            {
                pad_right = 4;
            }
            if (_menuname.StartsWith("*"))
            {
                pad_right -= 2;
            }
            if (_qty.Equals(" "))
            {
                pad_right += 3;
            }
            // For example, with _left false and a name that does not start with "*", quantity "12"
            // cuts the width from 7 to 6. The result is "12" followed by 4 spaces, then the name.
            // Quantity "123" cuts the width by 3, to 4.
            if (_qty.Length > 1)
            {
                for (var i = 0; i < _qty.Length; i++)
                {
                    pad_right -= i;
                }
            }
            // A quantity longer than the width is returned unpadded, so the name starts right
            // after it.
            if (_qty.Length <= pad_right)
            {
                var tmppad = "";
                for (var i = _qty.Length; i < pad_right; i++)
                {
                    tmppad += " ";
                }
                _qty = _qty + tmppad;
            }
            return _qty + _menuname;
        }

        /// <summary>
        /// Trims str, then right-aligns it in a field of padding characters and adds "|". For
        /// example "  7 " with 4 gives "   7|". A negative padding left-aligns instead, and longer
        /// text is never cut.
        /// </summary>
        private string RecpForm2 (string str, int padding)
        {
            return string.Format("{0, " + padding.ToString() + "}", str.Trim()) + "|";
        }

        /// <summary>
        /// Str2Content("RECNO :", "A1") gives "RECNO :|A1", the two-column form used by ALIGNDOUBLE
        /// entries.
        /// </summary>
        private string Str2Content (string _str1, string _str2)
        {
            return string.Format("{0}|{1}", _str1, _str2);
        }

        /// <summary>
        /// Doubles each single quote, so it's becomes it''s and reads back as one quote inside a
        /// quoted SQL literal. Null comes back as null, which string concatenation then writes as
        /// empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the entries whose third element equals ordername, keeping their order and any
        /// duplicates. Every element of array must be a string[], or the foreach cast throws
        /// InvalidCastException.
        /// </summary>
        private List<string[]> OrderDistinctByName (ArrayList array, string ordername, string indexInMenu)
        {
            List<string[]> reArray = new List<string[]>();

            foreach (string[] _item in array)
            {
                if (_item[2] == ordername )
                {
                    reArray.Add(_item);
                }
            }

            return reArray;
        }
        #endregion

        #region PrintOrderHeader
        /// <summary>
        /// Adds the column header for item, quantity and price to arr, then a rule line. When a
        /// second language is enabled, its header comes first. For Arabic ("ARA"), the item label
        /// fills a 14-wide left column followed by quantity. For other languages, quantity fills a
        /// 10-wide column followed by item. The price label is the right-hand part in both layouts.
        /// </summary>
        private void PrintOrderHeader(List<string[]> arr, string priceColName = "Amount")
        {
            var builder = new ReceiptBuilder<DocumentPrinter>(arr);

            var item = clsConfig.getprintmsg("6030");
            var qty = clsConfig.getprintmsg("1344");
            // priceColName defaults to "Amount" and is passed through translation like the
            // message-based labels.
            var price = priceColName;
            
            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddEmptyLine(1);
                if (PrintTranslation.Current2ndPOSLanguage == "ARA")
                {
                    builder.AddDoubleAlignmentRichString(String.Format("{0, -14}{1}", PrintTranslation.GetWordBySecondaryLanguage(item),
                  PrintTranslation.GetWordBySecondaryLanguage(qty)), PrintTranslation.GetWordBySecondaryLanguage(price), 1, 1);
                }
                else
                {
                    builder.AddDoubleAlignmentRichString(String.Format("{0, -10}{1}", PrintTranslation.GetWordBySecondaryLanguage(qty),
                    PrintTranslation.GetWordBySecondaryLanguage(item)), PrintTranslation.GetWordBySecondaryLanguage(price), 1, 1);

                }
            }

            if (PrintTranslation.CurrentPOSLanguage == "ARA")
            {
                builder.AddDoubleAlignmentRichString(String.Format("{0, -14}{1}", PrintTranslation.GetWordByPrimaryLanguage(item),
                PrintTranslation.GetWordByPrimaryLanguage(qty)), PrintTranslation.GetWordByPrimaryLanguage(price), 1, 1);
            }
            else
            {
                builder.AddDoubleAlignmentRichString(String.Format("{0, -10}{1}", PrintTranslation.GetWordByPrimaryLanguage(qty),
                PrintTranslation.GetWordByPrimaryLanguage(item)), PrintTranslation.GetWordByPrimaryLanguage(price), 1, 1);
            }
            builder.AddLine(1);
        }
        #endregion

        #region GetPrintPrice
        /// <summary>
        /// Returns an empty string when qty is null or empty, without looking up a price. Otherwise
        /// it returns Util.GetItemPrice for the sale date, check, sno and lno.
        /// </summary>
        private string GetPrintPrice( string qty, string _tablename, string menuItem, string saleDate, string check_no, string sno, string lno)
        {
            var price = string.Empty;
            if (!string.IsNullOrEmpty(qty))
            {
                price = Util.GetItemPrice(saleDate, check_no, sno, lno);
            }

            return price;
        }
        #endregion

        #region PrintLineInTwoLanguages

        /// <summary>
        /// Writes the translated word on one line, with the same font, bold and alignment in both
        /// languages. The second-language line, when enabled, comes before the primary one.
        /// </summary>
        public void PrintLineInTwoLanguages(List<string[]> arr, string word, int? font = null, int? bold = null, Alignment ailgnmet = Alignment.Left)
        {
            var builder = new ReceiptBuilder<DocumentPrinter>(arr);

            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                builder.AddRichString(PrintTranslation.GetWordBySecondaryLanguage(word), font, bold, ailgnmet);
            }

            builder.AddRichString(PrintTranslation.GetWordByPrimaryLanguage(word), font, bold, ailgnmet);
        }

        /// <summary>
        /// The primary line is the translated word followed by value. The second-language line
        /// drops value when it parses as a double under the current culture. So "12.50" shows only
        /// the label there, while "Table 5" shows on both lines.
        /// </summary>
        public void PrintLineInTwoLanguages(List<string[]> arr, string word, string value, int? font = null, int? bold = null, Alignment ailgnmet = Alignment.Left)
        {
            var builder = new ReceiptBuilder<DocumentPrinter>(arr);

            if (PrintTranslation.CanPrintInSecondLanguage)
            {
                var val = value;
                double number = 0;
                if (Double.TryParse(value, out number)) 
                {
                    val = "";
                }
                builder.AddRichString(PrintTranslation.GetWordBySecondaryLanguage(word) + val, font, bold, ailgnmet);
            }

            builder.AddRichString(PrintTranslation.GetWordByPrimaryLanguage(word) + value, font, bold, ailgnmet);
        }

        #endregion

        #endregion
    }
}
