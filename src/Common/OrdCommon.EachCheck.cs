/*
 * Builds and prints one receipt for a single tender on a check. It formats the table totals, reads
 * config switches through clsConfig, and may query the database for the customer's point balance
 * and, for INHOUSE tenders, the house-account balance. It then appends printer command rows in
 * print order to one list: a store header, the check and table lines, a body chosen by _type, and
 * a footer. The body is either the cash-like layout for CASH, INHOUSE, CHECK, POINT and GIFT, or
 * the card layout for CARD and CARD1. The finished list goes to the R00 printer in a single
 * PrintData call. Any exception is caught and logged, so the caller gets no failure signal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ZENMETOR.Util;
using Models;
using Models.Enum;
using POPsAPI.Helper;
using PrintXP.POSPrinter;


namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        #region 계산서 출력
        /// <summary>
        /// What each input controls. Tables[0] of da supplies CAR_NUMBER, Coupon and REG_DATE from
        /// its first row, and Tables[1] supplies item rows with DC_AMT, WEIGHTCHK and QTY. _type
        /// selects the body layout. A non-empty _reprint prints a banner. _tipadj switches the card
        /// tip layout. _enmPrintType picks headings and messages, and _enmPrintTarget picks the
        /// copy label and whether the signature parts appear. The method returns nothing, and a
        /// failure shows only in the error log.
        /// </summary>
        public void Direct_MakeEachCheck(POPs.TABLEINFO _table, DataSet da, PAYINFO _payinfo, string _type, string _reprint, bool _tipadj, PrintTypeEnum _enmPrintType, PrintTarget _enmPrintTarget)
        {
            string format = string.Empty;
            // Config key "110" fills the numeric format string. Every amount on the receipt, the
            // tip suggestions included, is rendered with ToString(format), so changing this one
            // value changes how all of them look.
            clsConfig.getformat("110", ref format);

            // Local helper applied to every value concatenated into SQL below. It maps null to an
            // empty string and doubles each single quote, so "it's" becomes "it''s" and the
            // literal stays closed.
            string SqlText(string value) => (value ?? string.Empty).Replace("'", "''");

            try
            {
                // The discount totals are copied into locals because dcall is increased later by
                // per-item discounts, and _table itself is never changed. dcprice is printed on
                // its own line and subtracted from dcall for the rate-base discount line.
                double dcall = _table.dcall;
                double dcprice = _table.dcprice;
                // ratebas names a config code whose items 1 and 2 are read in the discount blocks.
                // An empty value skips the rate-base discount line. The card layout trims it
                // first, and the cash-like layout does not.
                string ratebas = _table.dc_ratebas;
                // The totals are formatted once into strings and parsed back with str2float
                // wherever a comparison or a sum is needed. Those later checks therefore see the
                // values as rounded by format.
                string tax = _table.Tax.ToString(format);
                string total = _table.TotalAmount.ToString(format);
                string subtotal = _table.SubTotal.ToString(format);
                string surch = _table.dSurcharge.ToString(format);
                string delcharge = _table.dDelCharge.ToString(format);
                // 회송차량 차량번호
                string carNumber = da.Tables[0].Rows[0]["CAR_NUMBER"].ToString();

                clsDBProcess.DBSelect("SELECT FILED9 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '109'", true);
                // Reads FILED1 of BAS_D row CF/101. The value becomes the caption of the tax line
                // passed to PrintDoubleLineInTwoLanguages.
                string taxNumber = clsDBProcess.DBSelect("SELECT FILED1 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '101'", true);
                string empname = string.Empty;

                // CF124 7번 항목이 1일경우 POS 로그인된 직원명 표기
                if (clsConfig.codevals("CF124", 7) == "1")
                {
                    empname = clsUtil.getempname(clsUtil.getServerEmpno());
                }
                else
                {
                    // The employee name comes from the table unless CF124 item 7 is "1". Trim on a
                    // null EmpName throws, and the whole receipt falls to the outer catch.
                    empname = _table.EmpName.Trim();
                }
                // tipamt is used both as the printed tip text and, through str2float, for the
                // non-zero and greater-than-zero tests in both layouts.
                string tipamt = _table.TipAmt.ToString(format);
                // tableprocess is compared with "R" to decide whether the delivery charge line
                // appears. In that case the line appears even when the charge is zero.
                string tableprocess = _table.strprocess;

                // These four stay empty unless the point lookup below succeeds. An empty
                // strRewardPoint is what keeps the point-customer blocks off the receipt later.
                string strName = "";
                string strCustomerCard = "";
                string strPoint = "";
                string strRewardPoint = "";

                // Counts order_ac rows for this sale date and check that are not recalled, have
                // apptype 1 or 3 and a positive amount. The result arrives as a string, and both
                // "" and "0" mean the point lookup and the point blocks are skipped.
                string strPriorPoint = clsDBProcess.DBSelect("select count(*) from order_ac where saledate = '" + SqlText(_table.saledate) + "' AND check_no = '" + SqlText(_table.check_num) + "' AND recall_end is null AND (apptype = '1' OR apptype = '3') and amt > 0 ", true);

                // 팁 제안 금액 출력
                void AddTipSuggestion(List<string[]> rows, string labelSuffix)
                {
                    // Local helper that appends a tip suggestion line. It reads up to three rates
                    // from CF150 items 1 to 3, and each rate that parses to a positive integer
                    // contributes "rate% = amount". With rates 15, 18 and 20, a base of 50 and a
                    // two-decimal format, the text is "15% = 7.50    18% = 9.00    20% = 10.00".
                    string tipRate1 = clsConfig.codevals("CF150", 1);
                    string tipRate2 = clsConfig.codevals("CF150", 2);
                    string tipRate3 = clsConfig.codevals("CF150", 3);
                    // The base for the suggestions is the formatted total when CF101 item 9 is
                    // "1", and the formatted subtotal otherwise. Both are parsed back from their
                    // strings, so the base carries the rounding of format.
                    double baseAmount = clsConfig.codevals("CF101", 9) == "1" ? clsUtil.str2float(total) : clsUtil.str2float(subtotal);
                    string tipText = string.Empty;

                    if (clsUtil.str2int32(tipRate1) > 0)
                    {
                        tipText = tipRate1 + "% = " + (baseAmount * (clsUtil.str2float(tipRate1) / 100d)).ToString(format);
                    }
                    if (clsUtil.str2int32(tipRate2) > 0)
                    {
                        // Each later rate is added with a four-space separator in front. If rate 1
                        // is skipped, the text therefore starts with four spaces, which the
                        // ALIGNDOUBLE row keeps.
                        tipText = tipText + "    " + tipRate2 + "% = " + (baseAmount * (clsUtil.str2float(tipRate2) / 100d)).ToString(format);
                    }
                    if (clsUtil.str2int32(tipRate3) > 0)
                    {
                        tipText = tipText + "    " + tipRate3 + "% = " + (baseAmount * (clsUtil.str2float(tipRate3) / 100d)).ToString(format);
                    }

                    // Rows are added only when at least one rate is positive. The caption is
                    // message 5948 plus labelSuffix, where callers pass " : " or " :". The helper
                    // switches to FONT1 for the suggestion and back to FONT0 after it.
                    if (clsUtil.str2int32(tipRate1) > 0 || clsUtil.str2int32(tipRate2) > 0 || clsUtil.str2int32(tipRate3) > 0)
                    {
                        rows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        rows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5948") + labelSuffix));
                        rows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("", tipText)));
                        rows.Add(DocumentPrinter.GetContent("FONT", "FONT0", ""));
                    }
                }

                //_payinfo.dafterbal = 0 인 경우만 포인트 적립 처리
                if (_payinfo.dafterbal == 0 && strPriorPoint != "" && strPriorPoint != "0")
                {
                    // alData receives the result rows as string arrays whose columns follow the
                    // select order: name, card and point balance.
                    ArrayList alData = new ArrayList();
                    bool dbret = false;
                    //_table.PointCustCode: 회원번호와 회원 바코드 둘다 입력되면 회원 바코드만 넘어와서 잘못된 회원번호가 넘어옴
                    if (customerCode != "")
                    {
                        // customerCode is checked before _payinfo.strcustomercode, so a non-empty
                        // customerCode wins even when the payment carries another code. DBSelect
                        // returning 0 counts as success.
                        dbret = clsDBProcess.DBSelect("select dbo.F_GETCUSTOMERNAME('" + SqlText(customerCode) + "'), customer_card, (addpoint - usepoint) as POINT from customer where customer_code = '" + SqlText(customerCode) + "'", alData, true) == 0;
                    }
                    else if (_payinfo.strcustomercode != "")
                    {
                        // This is the fallback to the payment's customer code. When both codes are
                        // empty, dbret stays false and the name, card and point fields remain
                        // empty.
                        dbret = clsDBProcess.DBSelect("select dbo.F_GETCUSTOMERNAME('" + SqlText(_payinfo.strcustomercode) + "'), customer_card, (addpoint - usepoint) as POINT from customer where customer_code = '" + SqlText(_payinfo.strcustomercode) + "'", alData, true) == 0;
                    }

                    // Only the first returned row is read. If the customer is not found, alData is
                    // empty and nothing is filled in.
                    if (dbret == true && alData.Count > 0)
                    {
                        //Search customer point
                        strName = ((string[])alData[0])[0].ToString();
                        strCustomerCard = ((string[])alData[0])[1].ToString();
                        strPoint = ((string[])alData[0])[2].ToString();
                        // F_CALCPOINT computes the reward for this sale date and check with CF130
                        // item 8 as its third argument. A non-empty result is what later lets the
                        // point-customer blocks print.
                        strRewardPoint = clsDBProcess.DBSelect("select dbo.F_CALCPOINT('" + SqlText(_table.saledate) + "','" + SqlText(_table.check_num) + "', '" + SqlText(clsConfig.codevals("CF130", 8)) + "')", true);

                        // point saved = current point + new point
                        double dpoint = clsUtil.str2float(strPoint) + clsUtil.str2float(strRewardPoint);
                        // strPoint becomes the balance after this check. For example, a balance of
                        // 120 plus a reward of 15 gives "135". It is stored with default ToString
                        // and reformatted with format only when printed.
                        strPoint = dpoint.ToString();
                    }
                }

                // dconsum stays 0 unless the tender is INHOUSE and the balance query returns a
                // row. It is printed only in the INHOUSE branch, under message 5275.
                double dconsum = 0.0;

                //Search inhouse customer balance
                if (_type == "INHOUSE")
                {
                    ArrayList alData = new ArrayList();
                    StringBuilder selectInHouseTradeAmountBuilder = new StringBuilder();
                    // The house-account balance for the payment's customer. The first branch sums
                    // SALE_AC amounts paid with PY104 per HDATE for sales whose SALE_H customer
                    // matches, and the second sums CUSTOMER_AC settlements per HDATE. The outer
                    // query subtracts the settlements from the charges: charges of 300 and 80 with
                    // one settlement of 150 give 230.
                    selectInHouseTradeAmountBuilder.AppendLine("SELECT SUM(HOUSEACCOUNT)-SUM(SETTLEMENT) as BALANCE ");
                    selectInHouseTradeAmountBuilder.AppendLine("FROM");
                    selectInHouseTradeAmountBuilder.AppendLine("(");
                    selectInHouseTradeAmountBuilder.AppendLine("\tSELECT SA.HDATE, SUM(SA.APPAMT) AS HOUSEACCOUNT, 0 AS SETTLEMENT");
                    selectInHouseTradeAmountBuilder.AppendLine("\tFROM SALE_H SH");
                    selectInHouseTradeAmountBuilder.AppendLine("\tINNER JOIN SALE_AC SA");
                    selectInHouseTradeAmountBuilder.AppendLine("\tON SH.HDATE = SA.HDATE");
                    selectInHouseTradeAmountBuilder.AppendLine("\tAND SH.HNO = SA.HNO");
                    selectInHouseTradeAmountBuilder.AppendLine($"\tWHERE SH.CUSTOMER_CODE = '{SqlText(_payinfo.strcustomercode)}'");
                    selectInHouseTradeAmountBuilder.AppendLine("\tAND SA.PAY_TYPE = 'PY104'"); //--only inhouse
                    selectInHouseTradeAmountBuilder.AppendLine("\tGROUP BY SA.HDATE");
                    selectInHouseTradeAmountBuilder.AppendLine("\tUNION ALL");
                    selectInHouseTradeAmountBuilder.AppendLine("\tSELECT HDATE, 0, SUM(APPAMT) AS SETTLEMENT");
                    selectInHouseTradeAmountBuilder.AppendLine("\tFROM CUSTOMER_AC");
                    selectInHouseTradeAmountBuilder.AppendLine($"\tWHERE CUSTOMER_CODE = '{SqlText(_payinfo.strcustomercode)}'");
                    selectInHouseTradeAmountBuilder.AppendLine("\tGROUP BY HDATE");
                    selectInHouseTradeAmountBuilder.AppendLine(") A");

                    // The balance is the first column of the first row, added to the amount paid
                    // now. A payment of 40 with a balance of 230 gives 270 for dconsum.
                    if (clsDBProcess.DBSelect(selectInHouseTradeAmountBuilder.ToString(), alData, true) == 0 && alData.Count > 0)
                    {
                        string balamount = ((string[])alData[0])[0].ToString();
                        dconsum = _payinfo.dpayed + clsUtil.str2float(balamount);
                    }
                }


                List<string[]> lstReceiptRows = new List<string[]>();
                // rb wraps the same list as lstReceiptRows. It is used only for the single AddLine
                // call after the TIN block, so its output lands in the same row sequence.
                ReceiptBuilder<DocumentPrinter> rb = new ReceiptBuilder<DocumentPrinter>(lstReceiptRows);

                lstReceiptRows.Clear();


                // When CF120 item 1 is "1", an IMAGE command becomes the first row, ahead of the
                // centered store header.
                if (clsConfig.codevals("CF120", 1) == "1")
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("IMAGE", "", ""));
                }
                // The store header follows a CENTER format entry, and it stays centered until the
                // NEAR entry after the headline and reprint banner.
                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                // store infomation
                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                // The store name from CF100 item 1 prints in FONT2 with the STORENAME option, and
                // the remaining header lines use FONT1.
                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "STORENAME", clsConfig.codevals("CF100", 1)));
                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                if (clsConfig.codevals("CF100", 4).Length > 0)
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));
                }

                // CF100 items 11, 12 and 5 are joined with single spaces into one line if any of
                // them is non-empty. Empty items still leave their separating spaces.
                if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5)));
                }

                if (clsConfig.codevals("CF100", 6).Length > 0)
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 6)));
                }

                #region Approved Credit Card 

                // For VN106 with an approval timestamp, strappdate is cut by fixed positions as
                // year, month, day, hour, minute and second. A string shorter than 14 characters
                // throws here, so nothing prints. The time line is laid out as month/day/year.
                if (_payinfo.vncode == "VN106" && !string.IsNullOrEmpty(_payinfo.strappdate))
                {
                    string YYYY = _payinfo.strappdate.Substring(0, 4);
                    string MM = _payinfo.strappdate.Substring(4, 2);
                    string DD = _payinfo.strappdate.Substring(6, 2);
                    string HH = _payinfo.strappdate.Substring(8, 2);
                    string Mi = _payinfo.strappdate.Substring(10, 2);
                    string SS = _payinfo.strappdate.Substring(12, 2);


                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));

                    // A refund puts message 6259 in front of the timestamp. Note that the refund
                    // variant has a space before the first slash and the sale variant does not.
                    if (_enmPrintType == PrintTypeEnum.PRINT_REFUND)
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6259") + " : " + MM + " /" + DD + "/" + YYYY + " " + HH + ":" + Mi + ":" + SS));
                    }
                    else
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", MM + "/" + DD + "/" + YYYY + " " + HH + ":" + Mi + ":" + SS));
                    }

                    // Merchant ID on the left and terminal ID on the right of one ALIGNDOUBLE row,
                    // built with Str2Content.
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6255") + " : " + _payinfo.MerchantID, clsConfig.getprintmsg("6260") + " : " + _payinfo.TerminalID)));
                }
                #endregion

                // When the activation info reports a DEMO registration, a reverse-printed demo
                // notice is inserted before the headline.
                if (POPsMiddleEast_Certify.Helper.ActiviationHelper.GetInfo().Type == POPsMiddleEast_Certify.Helper.RegType.DEMO)
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "REVR", "This is demo version.   "));
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));

                // The headline depends on the print type. Any PrintTypeEnum value not listed here
                // adds no headline, and the rest of the receipt still prints.
                switch (_enmPrintType)
                {
                    case PrintTypeEnum.PRINT_SALE:
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1443")));
                        break;
                    case PrintTypeEnum.PRINT_CANCEL:
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6047")));
                        break;
                    case PrintTypeEnum.PRINT_NOSHOW:
                        lstReceiptRows.Add((_payinfo.vncode == "VN103") ?
                                           DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5373")) : // 투입거스름돈
                                           DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6048"))); // No show 위약금
                        break;
                    case PrintTypeEnum.PRINT_REFUND:
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1766")));
                        break;
                }

                // Reprint option
                if (!string.IsNullOrEmpty(_reprint))
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", _reprint.ToUpper()));
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));

                // Check number on the receipt top
                if (_payinfo.vncode != "VN105"
                    && _payinfo.vncode != "VN103"
                    && clsConfig.codevals("CF120", 19) != "1")
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", MaskCheckNo(_table.saledate + _table.check_num)));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                }

                // For VN105 or VN103 with an approval date, this prints the merchant ID, the
                // current time with the POS ID, and then either the batch number or the strTroutID
                // next to the check number. The printed time comes from DateTime.Now, yet the
                // substrings are still taken, so strappdate must be at least 14 characters here
                // too.
                if ((_payinfo.vncode == "VN105" && !string.IsNullOrEmpty(_payinfo.strappdate))
                   || (_payinfo.vncode == "VN103" && !string.IsNullOrEmpty(_payinfo.strappdate))
                   )
                {
                    string YYYY = _payinfo.strappdate.Substring(0, 4);
                    string MM = _payinfo.strappdate.Substring(4, 2);
                    string DD = _payinfo.strappdate.Substring(6, 2);
                    string HH = _payinfo.strappdate.Substring(8, 2);
                    string Mi = _payinfo.strappdate.Substring(10, 2);
                    string SS = _payinfo.strappdate.Substring(12, 2);

                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6255") + " : " + _payinfo.MerchantID));

                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(DateTime.Now.ToString(), "POS ID: " + clsUtil.getposid())));

                    // Batch Num 프린팅 
                    if (_payinfo.vncode == "VN105")
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6261") + " : " + _payinfo.BatchNum, clsConfig.getprintmsg("6257") + " #: " + _table.check_num)));
                    }
                    // TranNo 프린팅
                    if (_payinfo.vncode == "VN103")
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6225") + " #: " + _payinfo.strTroutID, clsConfig.getprintmsg("6257") + " #: " + _table.check_num)));
                    }
                }
                else
                {
                    // In every other case, only the POS ID appears on the right side of the row,
                    // and the left side is empty.
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("", clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));
                }

                // 회송차량 출력
                if (!string.IsNullOrWhiteSpace(carNumber))
                {
                    // The car number line is printed in BOLD2 only when CAR_NUMBER holds
                    // non-whitespace text.
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "STR", clsConfig.getprintmsg("6585") + " : " + carNumber));
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                #region TABLE
                //[TABLE]
                if (_table.strprocess == "E")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5451"), empname)));
                    }
                    else
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", empname)));
                    }
                }
                else if (_table.strprocess == "T")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(_table.tablename, empname)));
                    }
                    else
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", empname)));
                    }
                }
                else if (_table.strprocess == "R")
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1137"), empname)));
                }
                else    //S
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(_table.tablename, empname)));
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                #endregion

                // PrintTIN receives the row list. When it returns true, one more line is added
                // through rb before the separator.
                if (PrintTIN(lstReceiptRows))
                {
                    rb.AddLine(1);
                }

                // This separator starts the body. _type then decides the body: the cash-like types
                // share one layout, CARD and CARD1 share another, and any other value adds no
                // body, so only the header and footer print.
                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                switch (_type)
                {
                    case "CASH":
                    case "INHOUSE":
                    case "CHECK":
                    case "POINT":
                    case "GIFT":
                        #region 상품
                        // When CF124 item 6 is "1", the item lines are printed with the layout
                        // selected by CF121 item 2. Otherwise only message 5386 is printed between
                        // font changes.
                        if (clsConfig.codevals("CF124", 6) == "1")
                        {

                            // F2100 calls Item_Print, or Item_Print2 when CF120 item 10 is "1",
                            // both with "R". F2101 calls Item_2Line_Print or Item_2Line_Print2 in
                            // the same way. Any other code prints no items, but the closing
                            // separator is still added.
                            switch (clsConfig.codevals("CF121", 2))
                            {
                                case "F2100":
                                    if (clsConfig.codevals("CF120", 10) == "1")
                                        Item_Print2(da, lstReceiptRows, _enmPrintType, "R");
                                    else
                                        Item_Print(da, lstReceiptRows, _enmPrintType, "R");
                                    break;
                                case "F2101":
                                    if (clsConfig.codevals("CF120", 10) == "1")
                                        Item_2Line_Print2(da, lstReceiptRows, _enmPrintType);
                                    else
                                        Item_2Line_Print(da, lstReceiptRows, _enmPrintType);
                                    break;
                                default:
                                    // 출력할 양식이 정의되지 않은 경우
                                    break;
                            }

                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                        }
                        else
                        {
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5386")));   //General Info is printed...
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }

                        #endregion

                        if (_type != "CARD") //Cash or INHOUSE or CHECK
                        {
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                            // These lines show only the header discount, before item discounts are
                            // added below. The rate-base line shows dcall minus dcprice under the
                            // ratebas description, and the dcprice line follows. For example,
                            // dcall 12 and dcprice 2 print "-10.00" and " -2.00" with a
                            // two-decimal format.
                            if (dcall != 0.0) //할인금액
                            {
                                if (ratebas != "")
                                {

                                    double dval = 0;
                                    string dcrate = clsConfig.codevals(ratebas, 1);
                                    string dcamount = clsConfig.codevals(ratebas, 2);

                                    // sval receives the rate text and is then replaced by the
                                    // amount text when both items are set. Only whether it ends up
                                    // non-empty matters, because the printed amount is computed
                                    // from dcall and dcprice.
                                    string sval = "";
                                    if (dcrate != "")
                                    {
                                        dval = clsUtil.str2float(dcrate);
                                        sval = "(" + dval + "%)";
                                    }
                                    if (dcamount != "")
                                    {
                                        dval = clsUtil.str2float(dcamount);
                                        sval = "(" + dval.ToString(format) + ")";
                                    }

                                    if (sval != "")
                                    {
                                        lstReceiptRows
                                            .Add(DocumentPrinter
                                                 .GetContent(
                                                     "STR", "ALIGNDOUBLE",
                                                     Str2Content(clsConfig.codeval(ratebas), "-" + (dcall - dcprice).ToString(format))));
                                    }
                                }
                                if (dcprice != 0.0)
                                {

                                    lstReceiptRows
                                        .Add(DocumentPrinter
                                             .GetContent(
                                                 "STR", "ALIGNDOUBLE",
                                                 Str2Content(clsConfig.getprintmsg("5254") + " :", " -" + dcprice.ToString(format))));
                                }
                            }

                            // Per-item discounts are added to dcall after the header discount
                            // lines, so the totals below include both. A weighted item (WEIGHTCHK
                            // "1") adds DC_AMT once, and any other item adds DC_AMT times QTY. A
                            // header discount of 5 plus an item with DC_AMT 2.5 and QTY 2 gives
                            // dcall 10.
                            foreach (DataRow dr in da.Tables[1].Rows)
                            {
                                if (clsUtil.str2float(String.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                                {
                                    if (dr["WEIGHTCHK"].ToString() == "1")
                                        dcall = dcall + clsUtil.str2float(dr["DC_AMT"].ToString());
                                    else
                                        dcall = dcall + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"]));
                                }
                            }

                            // The first totals line is the gross amount, subtotal plus all
                            // discounts. With a subtotal of 90 and dcall 10 it shows 100.00, and
                            // then the discount of -10.00 and the net subtotal of 90.00 follow.
                            lstReceiptRows
                                .Add(DocumentPrinter
                                     .GetContent(
                                         "STR", "ALIGNDOUBLE",
                                         Str2Content(clsConfig.getprintmsg("1595") + " : ", (clsUtil.str2float(subtotal) + clsUtil.str2float((object)dcall)).ToString(format))));
                            // The discount and net subtotal lines appear only when the combined
                            // discount is non-zero. Otherwise the gross line above already equals
                            // the subtotal.
                            if (dcall != 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("6046") + " :", " -" + dcall.ToString(format))));
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("1645") + " : ", subtotal)));
                            }
                            // The surcharge is compared after parsing the formatted string, so an
                            // amount that rounds to zero under format is not printed.
                            if (clsUtil.str2float(surch) != 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("1376") + " : ", surch)));
                            }

                            if (tableprocess == "R") //뱃지인 경우만 배달비 표시
                            {
                                // The delivery charge is printed whenever the process is R, even
                                // when it is zero.
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1517") + " : ", delcharge)));
                            }
                            // The tip line appears only for a non-zero tip. A negative tip would
                            // still print.
                            if (clsUtil.str2float(tipamt) != 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("5257") + " : ", tipamt)));
                            }

                            // The tax line uses the BAS_D CF/101 text as its caption and the
                            // formatted tax as its value.
                            PrintDoubleLineInTwoLanguages(lstReceiptRows, taxNumber, tax);

                            // (쿠폰)총 수량
                            if (!String.IsNullOrEmpty(da.Tables[0].Rows[0]["Coupon"]?.ToString()))
                            {
                                // The coupon count comes from the first header row and is passed
                                // with the extra argument 1. A DBNull value converts to an empty
                                // string, so the line is skipped.
                                PrintDoubleLineInTwoLanguages(lstReceiptRows, clsConfig.getprintmsg("5625"), da.Tables[0].Rows[0]["Coupon"]?.ToString(), 1);
                            }
                            // The grand total line is left off for no-show and refund receipts.
                            // Their headline and the card or tender lines carry the amount
                            // instead.
                            if (_enmPrintType != PrintTypeEnum.PRINT_NOSHOW && _enmPrintType != PrintTypeEnum.PRINT_REFUND)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("1594") + " : ", total)));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            }

                            // This point-customer block repeats the lookup conditions and also
                            // needs a non-empty reward result. It is left off for POINT tenders,
                            // which print their own point lines. The reward line needs a reward
                            // above zero, and the balance line always shows strPoint after the
                            // reward was added.
                            if (_payinfo.dafterbal == 0 && strPriorPoint != "" && strPriorPoint != "0" && strRewardPoint != "" && _type != "POINT")
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6090")));// POINT CUSTOMER INFO
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6091") + " : ", strCustomerCard)));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1649") + " : ", strName)));

                                if (clsUtil.str2float(strRewardPoint) > 0)
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("2100") + " : ", clsUtil.str2float(strRewardPoint).ToString(format))));

                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5332") + " : ", clsUtil.str2float(strPoint).ToString(format))));
                            }
                        }//type=CASH
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                        double dtemp_no_show = 0.0;
                        // Display Prepay
                        int iRetVal = PrePay_prt(lstReceiptRows, _table.saledate, _table.check_num, ref dtemp_no_show);

                        if (_type == "CASH")
                        {
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            // A positive dCashPaid is shown as the amount handed over, under
                            // message 6049. Otherwise dpayed is shown under 1584. The change line
                            // follows only when dchange is non-zero.
                            if (_payinfo.dCashPaid > 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("6049") + " : ", _payinfo.dCashPaid.ToString(format))));
                            }
                            else
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("1584") + " : ", _payinfo.dpayed.ToString(format))));
                            }

                            if (_payinfo.dchange != 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("2194") + " : ", _payinfo.dchange.ToString(format))));
                            }
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                        else if (_type == "INHOUSE")
                        {
                            // INHOUSE shows the amount paid now and dconsum, the paid amount plus
                            // the stored house balance computed earlier.
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            lstReceiptRows
                                .Add(DocumentPrinter.GetContent(
                                         "STR", "ALIGNDOUBLE",
                                         Str2Content(clsConfig.getprintmsg("1644") + " : ", _payinfo.dpayed.ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                                                             Str2Content(clsConfig.getprintmsg("5275") + " : ", dconsum.ToString(format))));

                        }
                        else if (_type == "CHECK")
                        {
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1586") + " : ", _payinfo.dpayed.ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                        else if (_type == "POINT")
                        {
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5308") + " : ", _payinfo.dpayed.ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1649") + " : ", _table.PointCustCode)));
                            // POINT shows the customer code from the table, the points before use,
                            // the points used and the points left. RemainPoint 500 with dpayed 120
                            // prints 380.00 as the remainder.
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("2052") + " : ", _table.RemainPoint.ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6262") + " : ", _payinfo.dpayed.ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5332") + " : ", (_table.RemainPoint - _payinfo.dpayed).ToString(format))));
                        }
                        else if (_type == "GIFT")
                        {
                            // GIFT shows the amount paid, the card number when present, and
                            // dchange under message 5070, the same caption the remaining-balance
                            // line uses.
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1886") + " : ", _payinfo.dpayed.ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            if (!string.IsNullOrEmpty(_payinfo.strcardno))
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1534") + " : ", _payinfo.strcardno)));
                            }
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5070") + " : ", _payinfo.dchange.ToString(format))));
                        }

                        // 잔액이 있을 경우
                        if (_payinfo.dafterbal != 0)
                        {
                            // The remaining balance prints for every cash-like tender whenever
                            // dafterbal is non-zero, after the tender-specific lines.
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "LINE1", ""));

                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5070") + " : ", _payinfo.dafterbal.ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }

                        // 잔액이 없고 아직 지불되지 않은 금액이 있을 경우
                        if (_payinfo.dafterbal == 0 && iRetVal > 0)
                        {
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            // The REMAIN PREPAY banner prints only when the check is fully paid
                            // but PrePay_prt reported a positive count.
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "■■■■■■■■" + clsConfig.getprintmsg("6263") + "■■■■■■■■"));   //REMAIN PREPAY
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        }

                        break;
                    case "CARD":
                    case "CARD1":
                        #region 상품

                        if (_type == "CARD" || _type == "CARD1" || _enmPrintTarget == PrintTarget.CUSTOMER)
                        {
                            // The same item section as the cash-like layout, chosen by CF124 item
                            // 6 and the CF121 item 2 layout code.
                            if (clsConfig.codevals("CF124", 6) == "1")
                            {

                                switch (clsConfig.codevals("CF121", 2))
                                {
                                    case "F2100":
                                        if (clsConfig.codevals("CF120", 10) == "1")
                                            Item_Print2(da, lstReceiptRows, _enmPrintType, "R");
                                        else
                                            Item_Print(da, lstReceiptRows, _enmPrintType, "R");
                                        break;
                                    case "F2101":
                                        if (clsConfig.codevals("CF120", 10) == "1")
                                            Item_2Line_Print2(da, lstReceiptRows, _enmPrintType);
                                        else
                                            Item_2Line_Print(da, lstReceiptRows, _enmPrintType);
                                        break;
                                    default:
                                        // 출력할 양식이 정의되지 않은 경우
                                        break;
                                }

                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                            }
                            else
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("5386")));   //General Info is printed...
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            }
                        }

                        #endregion

                        if (_type == "CARD" || _type == "CARD1" || _enmPrintTarget == PrintTarget.CUSTOMER)
                        {
                            // The card totals differ from the cash-like layout. The discount total
                            // comes before the subtotal, the subtotal is printed as formatted
                            // without adding the discount back, and there is no coupon line.
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                            //할인금액
                            if (dcall != 0.0)
                            {
                                // ratebas is trimmed here before the empty test, so a value of
                                // only spaces skips the rate-base line. The amount shown is again
                                // dcall minus dcprice.
                                if (ratebas.Trim() != "")
                                {

                                    double dval = 0;
                                    string dcrate = clsConfig.codevals(ratebas, 1);
                                    string dcamount = clsConfig.codevals(ratebas, 2);

                                    string sval = "";
                                    if (dcrate != "")
                                    {
                                        dval = clsUtil.str2float(dcrate);
                                        sval = "(" + dval + "%)";
                                    }
                                    if (dcamount != "")
                                    {
                                        dval = clsUtil.str2float(dcamount);
                                        sval = "(" + dval.ToString(format) + ")";
                                    }

                                    if (sval != "")
                                    {
                                        lstReceiptRows
                                            .Add(DocumentPrinter
                                                 .GetContent(
                                                     "STR", "ALIGNDOUBLE",
                                                     Str2Content(clsConfig.codeval(ratebas), "-" + (dcall - dcprice).ToString(format))));
                                    }
                                }

                                if (dcprice != 0.0)
                                {
                                    lstReceiptRows
                                        .Add(DocumentPrinter
                                             .GetContent(
                                                 "STR", "ALIGNDOUBLE",
                                                 Str2Content(clsConfig.getprintmsg("5254") + " :", " -" + dcprice.ToString(format))));
                                }
                            }

                            // The same per-item accumulation as the cash-like layout: a weighted
                            // row adds DC_AMT once, and any other row adds DC_AMT times QTY.
                            foreach (DataRow dr in da.Tables[1].Rows)
                            {
                                if (clsUtil.str2float(String.IsNullOrEmpty(dr["DC_AMT"].ToString()) ? "0" : dr["DC_AMT"].ToString()) != 0)
                                {
                                    if (dr["WEIGHTCHK"].ToString() == "1")
                                        dcall = dcall + clsUtil.str2float(dr["DC_AMT"].ToString());
                                    else
                                        dcall = dcall + (clsUtil.str2float(dr["DC_AMT"]) * clsUtil.str2float(dr["QTY"]));
                                }
                            }

                            // The discount total includes both the header and the item discounts.
                            // For example, 5 plus 2.5 times 2 prints " -10.00".
                            if (dcall != 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("6046") + " :", " -" + dcall.ToString(format))));
                            }

                            // The subtotal prints as the formatted string from the table, with
                            // nothing added to it.
                            lstReceiptRows
                                .Add(DocumentPrinter
                                     .GetContent(
                                         "STR", "ALIGNDOUBLE",
                                         Str2Content(clsConfig.getprintmsg("1595") + " : ", subtotal)));

                            if (clsUtil.str2float(surch) != 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("1376") + " : ", surch)));
                            }

                            if (tableprocess == "R") //뱃지인 경우만 배달비 표시
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("1517") + " : ", delcharge)));
                            }


                            if (clsUtil.str2float(tipamt) != 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("5257") + " : ", tipamt)));
                            }


                            // Same tax line as the cash-like layout, using the BAS_D caption.
                            PrintDoubleLineInTwoLanguages(lstReceiptRows, taxNumber, tax);

                            // As in the cash-like layout, no-show and refund receipts leave out
                            // the grand total.
                            if (_enmPrintType != PrintTypeEnum.PRINT_NOSHOW && _enmPrintType != PrintTypeEnum.PRINT_REFUND)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("1594") + " : ", total)));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            }

                            // 직불카드일 경우 CashBack 표시
                            if (_payinfo.vncode == "VN103" && _payinfo.strcpname == "DEBIT" && _payinfo.Cashback != "")
                            {
                                // The Cashback string is printed as given, without formatting, and
                                // only for VN103 DEBIT payments with a non-empty value.
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("6234") + " : ", _payinfo.Cashback)));
                            }

                        }//type=CARD
                        // Within this case, the condition on _type lets the point-customer block
                        // print only for CARD1. Unlike the cash-like block, the heading row passes
                        // message 6090 directly as ALIGNDOUBLE content.
                        if (_payinfo.dafterbal == 0 && strPriorPoint != "" && strPriorPoint != "0" && strRewardPoint != "" && _type != "CARD")
                        {


                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", clsConfig.getprintmsg("6090")));// POINT CUSTOMER INFO
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6091") + " : ", strCustomerCard)));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1649") + " : ", strName)));

                            // The reward line needs a positive reward, and the balance line after
                            // it shows the point balance including this reward.
                            if (clsUtil.str2float(strRewardPoint) > 0)
                            {
                                lstReceiptRows
                                    .Add(DocumentPrinter
                                         .GetContent(
                                             "STR", "ALIGNDOUBLE",
                                             Str2Content(clsConfig.getprintmsg("2100") + " : ", clsUtil.str2float(strRewardPoint).ToString(format))));
                            }

                            lstReceiptRows
                                .Add(DocumentPrinter
                                     .GetContent(
                                         "STR", "ALIGNDOUBLE",
                                         Str2Content(clsConfig.getprintmsg("5332") + " : ", clsUtil.str2float(strPoint).ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));


                        }

                        // A separator before the tender details. Whether strcardno is set decides
                        // between the detailed card section and the compact one further down.
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                        if (!string.IsNullOrEmpty(_payinfo.strcardno))
                        {
                            double dcardPrepay = 0.0;
                            // The prepayment rows are appended here, but the returned count is not
                            // used in this path.
                            PrePay_prt(lstReceiptRows, _table.saledate, _table.check_num, ref dcardPrepay);

                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            // ApprovedAmount is printed as given whenever it is non-null, and
                            // dpayed formatted is the fallback. TenderType is placed directly in
                            // front of message 5198 without a space, while the compact path
                            // inserts one.
                            if (_payinfo.ApprovedAmount != null)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(_payinfo.TenderType + clsConfig.getprintmsg("5198") + " : ", _payinfo.ApprovedAmount)));
                            }
                            else
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(_payinfo.TenderType + clsConfig.getprintmsg("5198") + " : ", _payinfo.dpayed.ToString(format))));
                            }
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                            // 카드 입력 방식
                            if (_enmPrintType == PrintTypeEnum.PRINT_SALE || _enmPrintType == PrintTypeEnum.PRINT_CANCEL || _enmPrintType == PrintTypeEnum.PRINT_REFUND)
                            {
                                if (!(_payinfo.vncode == "VN103" && _enmPrintType == PrintTypeEnum.PRINT_CANCEL)
                                    && !(_payinfo.vncode == "VN105" && _enmPrintType == PrintTypeEnum.PRINT_CANCEL))
                                {
                                    if (_payinfo.vncode == "VN102")
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
                                    }
                                    else if (_payinfo.Swiped)
                                    {
                                        if (_payinfo.vncode == "VN103" && _payinfo.EntryMethod == "CHIP FALLBACK/SWIPED")
                                        {
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
                                        }
                                        else
                                        {
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6236"))));
                                        }
                                    }
                                    else if (_payinfo.Chip)
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6237"))));
                                    }
                                    else if (boolTerminal)
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6238"))));
                                    }
                                    else
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("5249"))));
                                    }
                                }
                            }
                            else if (_payinfo.vncode == "VN102")
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
                            }

                            // VN105 adds the CVV2 and AVS result values side by side.
                            if (_payinfo.vncode == "VN105")
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("CVV2 : " + _payinfo.CVV2, "AVS : " + _payinfo.AVS)));
                            }

                            // The card number is masked as twelve asterisks plus the last four
                            // digits from creditlast4digit. VN106 builds the caption from TranType
                            // and strcpname, and the others use message 6239.
                            if (_payinfo.vncode == "VN106")
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("    " + _payinfo.TranType + " " + _payinfo.strcpname + " : ", "************" + CreditInfo.creditlast4digit(_payinfo.strcardno))));
                            }
                            else
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6239") + " : ", "************" + CreditInfo.creditlast4digit(_payinfo.strcardno))));
                            }

                            if (!string.IsNullOrEmpty(_payinfo.strcardexpdate))
                            {
                                // The expiry date itself is never printed; a set value only makes
                                // XX/XX appear.
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5537") + " : ", "XX/XX")));
                            }
                            if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                            {
                                // The customer name prints only when it is non-empty and CF120
                                // item 17 is "1". The same rule gates the name under the signature
                                // line.
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6240") + " : ", _payinfo.CustomerName)));
                            }
                            // The card brand line is skipped for VN106, whose number caption
                            // already includes strcpname.
                            if (!string.IsNullOrEmpty(_payinfo.strcpname) && _payinfo.vncode != "VN106")
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6241") + " : ", _payinfo.strcpname)));
                            }
                            // A non-empty strcompanyno adds another entry method line: the VN102
                            // EntryMethod text, or message 5249 for the others.
                            if (!string.IsNullOrEmpty(_payinfo.strcompanyno))
                            {
                                if (_payinfo.vncode == "VN102")
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
                                }
                                else
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("5249"))));
                                }
                            }
                            if (!string.IsNullOrEmpty(_payinfo.strTroutID))
                            {
                                // The transaction reference keeps at most its last 12 characters.
                                // A 16-character value "ABCD123456789012" becomes "123456789012",
                                // and a shorter one is kept whole.
                                string readno = _payinfo.strTroutID;
                                if (readno.Length > 12)
                                {
                                    readno = _payinfo.strTroutID.Substring(readno.Length - 12, 12);
                                }
                                // The caption depends on vncode: VN106 uses 5896 and VN105 uses
                                // 6242. VN103 prints AuthCode instead of the reference, and only
                                // when the card is not DEBIT. Any other vncode uses 6244.
                                if (_payinfo.vncode == "VN106")
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5896") + " : ", readno)));
                                }
                                else if (_payinfo.vncode == "VN105")
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6242") + " : ", readno)));
                                }
                                else if (_payinfo.vncode == "VN103")
                                {
                                    if (_payinfo.strcpname != "DEBIT")
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6243") + " : ", _payinfo.AuthCode)));
                                    }
                                }
                                else
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6244") + " : ", readno)));
                                }
                            }

                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                            // PIN verification counts only for VN103 with CVM exactly "PIN
                            // VERIFIED". It changes the amount line, the tip lines and the
                            // signature section below.
                            bool bPinVerified = _payinfo.vncode == "VN103" && _payinfo.CVM == "PIN VERIFIED";

                            // The 6245 amount line shows dpayed in tip-adjust mode. For
                            // PIN-verified payments with a non-empty Gratuity it shows
                            // ApprovedAmount as given, and dpayed formatted in all other cases.
                            if (_tipadj)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", Convert.ToDouble(_payinfo.dpayed).ToString(format))));
                            }
                            else if (bPinVerified)
                            {
                                if (_payinfo.Gratuity != "" && _payinfo.Gratuity != null)
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", _payinfo.ApprovedAmount)));
                                }
                                else
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", _payinfo.dpayed.ToString(format))));
                                }
                            }
                            else
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " : ", _payinfo.dpayed.ToString(format))));
                            }

                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));

                            // dCashback is a numeric field separate from the Cashback string shown
                            // earlier, and it is printed only when positive.
                            if (_payinfo.dCashback > 0)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6234") + " : ", _payinfo.dCashback.ToString(format))));
                            }
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                            if (_payinfo.vncode == "VN105" || _payinfo.vncode == "VN103")
                            {
                                // VN105 and VN103 receipts add message 6248, centered in FONT2,
                                // after a blank line.
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT2", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6248")));
                            }

                            if (_type == "CARD")
                            {
                                // 서명 생략 한도 미만 결제 여부
                                double dNoSignLimit = string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7));
                                // Signing is skipped when a positive limit is set and the paid
                                // amount is below it. With a limit of 25, a payment of 20 needs no
                                // signature and a payment of 25 does. An empty or zero setting
                                // never skips.
                                bool bNoSignature = dNoSignLimit > 0 && _payinfo.dpayed < dNoSignLimit;

                                // When CF120 item 8 is "1", all the tip and total write-in lines
                                // below are left off, and only the signature section is decided.
                                if (clsConfig.codevals("CF120", 8) != "1")
                                {
                                    if (_tipadj)
                                    {
                                        // In tip-adjust mode, a receipt that is not PIN-verified
                                        // shows the tip line with dpayedsvr and the total with
                                        // dpayed. The VN103 customer copy of a cancel leaves out
                                        // both lines.
                                        if (!bPinVerified)
                                        {
                                            if (!(_payinfo.vncode == "VN103" && _enmPrintType == PrintTypeEnum.PRINT_CANCEL && _enmPrintTarget == PrintTarget.CUSTOMER))
                                            {
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1836") + "   ", new string('_', 16) + _payinfo.dpayedsvr.ToString(format))));
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1585") + " ", new string('_', 13) + _payinfo.dpayed.ToString(format))));
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            }

                                            if (clsConfig.codevals("CF120", 4) == "1")
                                            {
                                                // The tip suggestions follow when CF120 item 4 is
                                                // "1", after the tip and total lines or in their
                                                // place for that VN103 cancel copy.
                                                AddTipSuggestion(lstReceiptRows, " : ");
                                            }
                                        }

                                        if (_enmPrintTarget != PrintTarget.CUSTOMER)
                                        {
                                            // In tip-adjust mode, the agreement memo and signature
                                            // line print on every copy except the customer copy.
                                            // VN103 uses the NETePay refund or agreement text, and
                                            // the others use strRefundMsg or strAgreementMsg.
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                            if (_payinfo.vncode == "VN103")
                                            {
                                                if (_enmPrintType == PrintTypeEnum.PRINT_REFUND)
                                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay));
                                                else
                                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg_NETePay));
                                            }
                                            else if (_enmPrintType == PrintTypeEnum.PRINT_REFUND)
                                            {
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg));
                                            }
                                            else
                                            {
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg));
                                            }
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6246") + " :", "_________________________")));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                            if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                                            {
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", _payinfo.CustomerName));
                                            }
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                        }
                                    }
                                    else if (_enmPrintType != PrintTypeEnum.PRINT_REFUND && _enmPrintType != PrintTypeEnum.PRINT_NOSHOW)
                                    {
                                        // Without tip adjust and outside refund and no-show, an
                                        // existing tip is shown filled in. A first print of a
                                        // PIN-verified payment shows ApprovedAmount as the total,
                                        // and a reprint or non-PIN payment shows dpayed.
                                        if (clsUtil.str2float(tipamt) > 0)
                                        {
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("TIP   ", new string('_', 16) + clsUtil.str2float(tipamt).ToString(format))));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            if (bPinVerified && string.IsNullOrEmpty(_reprint))
                                            {
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1585") + " ", new string('_', 17) + _payinfo.ApprovedAmount)));
                                            }
                                            else
                                            {
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1585") + " ", new string('_', 17) + _payinfo.dpayed.ToString(format))));
                                            }
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                        }
                                        else if (!bPinVerified)
                                        {
                                            // With no tip and no PIN verification, blank tip and
                                            // total lines of 23 and 20 underscores are printed for
                                            // writing, followed by the suggestions when CF120 item
                                            // 4 is "1". A PIN-verified payment with no tip gets
                                            // neither.
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1836") + "  ", new string('_', 23))));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1585") + "  ", new string('_', 20))));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));

                                            if (clsConfig.codevals("CF120", 4) == "1")
                                            {
                                                AddTipSuggestion(lstReceiptRows, " :");
                                            }
                                        }
                                    }
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                }

                                if (!_tipadj && !bNoSignature)
                                {
                                    // The agreement and signature section applies only outside
                                    // tip-adjust mode and when the amount is not below the
                                    // no-signature limit. In tip-adjust mode the block above has
                                    // already handled them.
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                    if (_payinfo.vncode == "VN103")
                                    {
                                        // For VN103, a PIN-verified payment takes the _PIN message
                                        // variants and a no-show gets no memo. A non-PIN VN103
                                        // no-show still gets the agreement memo.
                                        if (_payinfo.CVM == "PIN VERIFIED")
                                        {
                                            if (_enmPrintType == PrintTypeEnum.PRINT_REFUND)
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay_PIN));
                                            else if (_enmPrintType != PrintTypeEnum.PRINT_NOSHOW)
                                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg_NETePay_PIN));
                                        }
                                        else if (_enmPrintType == PrintTypeEnum.PRINT_REFUND)
                                        {
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay));
                                        }
                                        else
                                        {
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg_NETePay));
                                        }
                                    }
                                    else if (_enmPrintType == PrintTypeEnum.PRINT_REFUND)
                                    {
                                        // For vncodes other than VN103, a refund gets the refund
                                        // memo and a no-show gets none.
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg));
                                    }
                                    else if (_enmPrintType != PrintTypeEnum.PRINT_NOSHOW)
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg));
                                    }

                                    // 서명란
                                    if (!bPinVerified && !(_payinfo.vncode == "VN103" && _enmPrintType == PrintTypeEnum.PRINT_NOSHOW))
                                    {
                                        // The signature line is left off for PIN-verified payments
                                        // and for VN103 no-shows.
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6246") + " :", "_________________________")));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                    }

                                    if (_payinfo.vncode == "VN103" && _payinfo.Chip)
                                    {
                                        // A VN103 chip payment prints the application label and
                                        // the AID, TVR, IAD, TSI, ARC and CVM values, one per
                                        // line. Any other payment may print the customer name
                                        // centered instead, under the same CF120 item 17 rule.
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6250") + " :" + _payinfo.ApplicationLabel));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "AID :" + _payinfo.AID));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "TVR :" + _payinfo.TVR));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "IAD :" + _payinfo.IAD));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "TSI :" + _payinfo.TSI));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "ARC :" + _payinfo.ARC));
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "CVM :" + _payinfo.CVM));
                                    }
                                    else
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                        if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                                        {
                                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", _payinfo.CustomerName));
                                        }
                                    }
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                }
                                else if (!_tipadj)
                                {
                                    // When the amount is below the no-signature limit and there is
                                    // no tip adjust, only the memo prints centered, without a
                                    // signature line. A no-show gets no memo here.
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                    if (_enmPrintType == PrintTypeEnum.PRINT_REFUND)
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg));
                                    }
                                    else if (_enmPrintType != PrintTypeEnum.PRINT_NOSHOW)
                                    {
                                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg));
                                    }
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                }
                            }
                            else if (_type == "CARD1")
                            {
                                // CARD1 prints a shorter tender summary with no signature section.
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));

                                // 미지불 Prepay 건수만 확인
                                List<string[]> lstPrepayRows = new List<string[]>();
                                // A separate throwaway list receives the prepayment rows, so they
                                // stay off the receipt. Only the returned count is used, for the
                                // banner below.
                                double dprepayAmount = 0.0;
                                int iPrepayCount = PrePay_prt(lstPrepayRows, _table.saledate, _table.check_num, ref dprepayAmount);

                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                                // The amount paid prints under message 6264, followed by the
                                // remaining balance when dafterbal is non-zero.
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6264") + " : ", _payinfo.dpayed.ToString(format))));

                                if (_payinfo.dafterbal != 0)
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5070") + " : ", _payinfo.dafterbal.ToString(format))));
                                }

                                // Blank tip and total lines of 20 and 17 underscores print unless
                                // CF120 item 8 is "1", or the receipt is a refund or a no-show.
                                if (clsConfig.codevals("CF120", 8) != "1" && _enmPrintType != PrintTypeEnum.PRINT_REFUND && _enmPrintType != PrintTypeEnum.PRINT_NOSHOW)
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1836") + "   ", new string('_', 20))));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1585") + " ", new string('_', 17))));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));

                                    if (clsConfig.codevals("CF120", 4) == "1" && (_enmPrintTarget == PrintTarget.MERCHANT || _type == "CARD"))
                                    {
                                        // The tip suggestions are added for the MERCHANT copy when
                                        // CF120 item 4 is "1".
                                        AddTipSuggestion(lstReceiptRows, " :");
                                    }
                                }

                                // The same REMAIN PREPAY banner rule as the cash-like layout: the
                                // check is fully paid, but prepayments are still counted.
                                if (_payinfo.dafterbal == 0 && iPrepayCount > 0)
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "■■■■■■■■" + clsConfig.getprintmsg("6263") + "■■■■■■■■"));   //REMAIN PREPAY
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                                }
                            }
                        }
                        else
                        {
                            // The compact card section, used when no card number is known. It
                            // prints the prepayment rows, the amount and entry method, and
                            // reference details without a masked number.
                            double dcardPrepay = 0.0;
                            PrePay_prt(lstReceiptRows, _table.saledate, _table.check_num, ref dcardPrepay);

                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(_payinfo.TenderType + " " + clsConfig.getprintmsg("5198") + " : ", _payinfo.dpayed.ToString(format))));
                            lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                            // Unlike the detailed section, there is no Chip branch here. A chip
                            // payment that is neither swiped nor marked as a terminal payment
                            // falls through to message 5249.
                            if (_payinfo.vncode == "VN102")
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
                            }
                            else if (_payinfo.Swiped)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6236"))));
                            }
                            else if (boolTerminal)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6238"))));
                            }
                            else
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("5249"))));
                            }

                            if (!string.IsNullOrEmpty(_payinfo.strcardexpdate))
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5537") + " : ", "XX/XX")));
                            }
                            if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6240") + " : ", _payinfo.CustomerName)));
                            }
                            if (!string.IsNullOrEmpty(_payinfo.strcpname) && _payinfo.vncode != "VN106")
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6241") + " : ", _payinfo.strcpname)));
                            }
                            if (!string.IsNullOrEmpty(_payinfo.strTroutID))
                            {
                                // The same 12-character cut of the reference as the detailed
                                // section. VN106 uses caption 5896, and every other vncode uses
                                // 6244 without the VN105 or VN103 special cases.
                                string readno = _payinfo.strTroutID;
                                if (readno.Length > 12)
                                {
                                    readno = _payinfo.strTroutID.Substring(readno.Length - 12, 12);
                                }
                                if (_payinfo.vncode == "VN106")
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5896") + " : ", readno)));
                                }
                                else
                                {
                                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6244") + " : ", readno)));
                                }
                            }

                            // 미지불 Prepay 건수만 확인
                            List<string[]> lstPrepayRows = new List<string[]>();
                            double dprepayAmount = 0.0;
                            // Again a throwaway list, so that only the unpaid prepayment count
                            // comes back.
                            int iPrepayCount = PrePay_prt(lstPrepayRows, _table.saledate, _table.check_num, ref dprepayAmount);

                            // A non-zero remaining balance prints in FONT3 after a separator.
                            if (_payinfo.dafterbal != 0)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5070") + " : ", _payinfo.dafterbal.ToString(format))));
                            }

                            if (_payinfo.dafterbal == 0 && iPrepayCount > 0)
                            {
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "■■■■■■■■" + clsConfig.getprintmsg("6263") + "■■■■■■■■"));   //REMAIN PREPAY
                                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            }
                        }
                        break;
                    default:
                        break;
                }//switch End

                // The footer starts here, and it is shared by every _type, including values that
                // got no body.
                lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));

                // A gift card number on the table adds its own block: the number, the reload
                // amount when GiftSaletype is true, and the card balance under message 5070.
                if (!String.IsNullOrEmpty(_table.GiftCardNo))
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("1534") + " : ", _table.GiftCardNo)));

                    if (_table.GiftSaletype)
                    {
                        lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6247") + " : ", _table.GiftReAMT.ToString(format))));
                    }

                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5070") + " : ", _table.GiftBalance.ToString(format))));
                }

                // pager 정보 출력
                if (_table.TablePagerNo != null)
                {
                    // The pager block prints whenever TablePagerNo is not null, an empty string
                    // included. It is large and centered, with the label taken from
                    // TablePagerLabel.
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT3", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", _table.TablePagerLabel + " : " + _table.TablePagerNo + "\n"));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));

                if (_payinfo.vncode != "VN105" && _payinfo.vncode != "VN103")
                {
                    // The date line is skipped for VN105 and VN103, which already printed the
                    // current time near the top, but only when strappdate was set. Empty or "0" in
                    // CF120 item 18 prints the current time, "1" prints REG_DATE from the header
                    // row, and any other value prints no date.
                    switch (clsConfig.codevals("CF120", 18))
                    {
                        case "":
                        case "0":
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", DateTime.Now.ToString()));
                            break;
                        case "1":
                            lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", da.Tables[0].Rows[0]["REG_DATE"].ToString()));
                            break;
                        default:
                            break;
                    }
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));

                if (!String.IsNullOrEmpty(_table.PagerNo) && _table.PagerNo != "0")
                {
                    // The pager number line needs a value that is neither empty nor "0".
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6249") + " : " + _table.PagerNo));
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                // The closing memo from CF120 item 20 is always added centered, even when the
                // setting is empty.
                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", clsConfig.codevals("CF120", 20)));
                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));

                if (_payinfo.vncode == "VN106" && _type.StartsWith("CARD"))
                {
                    // Any VN106 receipt whose _type starts with CARD, so both CARD and CARD1, gets
                    // the refund policy memo.
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "MEMO", strRefundPolicytMsg));
                    lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                }

                // barcode print
                if (clsConfig.codevals("CF120", 13) == "1")
                {
                    // When CF120 item 13 is "1", a CODE39 barcode of the unmasked sale date and
                    // check number is added.
                    lstReceiptRows.Add(DocumentPrinter.GetContent("BARCODE", "CODE39", _table.saledate + _table.check_num));
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));


                // The copy label follows the print target first: MERCHANT and CUSTOMER get fixed
                // English text. Any other target gets message 6252 for CARD and 6251 for
                // everything else, CARD1 included.
                if (_enmPrintTarget == PrintTarget.MERCHANT)
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "Merchant Copy"));
                }
                else if (_enmPrintTarget == PrintTarget.CUSTOMER)
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", "Customer Copy"));
                }
                else if (_type == "CARD")
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6252")));
                }
                else
                {
                    lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6251")));
                }

                lstReceiptRows.Add(DocumentPrinter.GetContent("STR", "", ""));

                // The port comes from the R00 printer setting, and string.Format turns a null
                // result into an empty string. The same R00 name is passed to the DocumentPrinter.
                string strport = string.Format("{0}", clsConfig.GetPORT("R00"));
                DocumentPrinter print = new DocumentPrinter(strport, PRINTHILL.clsPOSPrint.PRINTTYPE.DEFAULT, "R00");

                int copys = 1; // 부수는 호출하는 쪽(ReGenCheck, MakeCheckBill)이 CF120/3, CF120/5 만큼 반복한다
                // The whole row list is sent in one call, in the order the rows were added.
                print.PrintData(lstReceiptRows, copys);

                print.Dispose();

            }
            catch (Exception e)
            {
                // Any exception from the lookups, the substring cuts or the printer ends here. It
                // is written to the error log with its full text and not rethrown. If it happens
                // before PrintData, the half-built list is dropped and nothing prints.
                clsUtil.writeerrlog("[Each Tenderllllll PRINT ERROR] : " + e.ToString() + Environment.NewLine);
            }
        }
        #endregion
    }
}
