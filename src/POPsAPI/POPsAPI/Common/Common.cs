/*
 * Prints one or more receipt copies for a stored sale on the printer configured for "R00". It
 * loads the sale header and its item lines from `sale_h` and `sale_d`. For each copy it rebuilds a
 * list of print commands from `PrintXP.POSPrinter.DocumentPrinter.GetContent`. The header and item
 * parts of the receipt come from config values read through `clsConfig.codevals`. The payment part
 * depends on the `_type` string and the `PAYINFO` fields. Both queries run before the loop, and
 * both tables are read by every copy and disposed only after the last copy prints.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZENMETOR.Util;
using Models;

namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Takes the sale key `orgrecno`, which is matched against `hdate+hno` in both tables, a
        /// tender type such as "CARD", "CARD1" or "GIFT", and the payment details. Everything goes
        /// straight to the printer; nothing is returned.
        /// </summary>
        public void Direct_MakeSaleBill(string orgrecno, string _type, PAYINFO _payinfo, double _balance)
        {
            // Filled by `clsConfig.getformat("110")` and used as the numeric format string for
            // every money amount on the receipt. Quantities are not formatted with it.
            string strformat                 = string.Empty;

            DataTable dt_hill_pay = new DataTable();
            DataTable dt_hill_item = new DataTable();

            // Names the employee-code column of `sale_h` passed to `F_GETEMPNAME`. It is
            // "SERVER_EMPCODE" when `CF124` position 7 is "1", otherwise "REG_EMPCODE". The choice
            // is spliced into the SQL text as a column name, not as a value.
            string kiosktemp = string.Empty;
            if (ZENMETOR.Util.clsConfig.codevals("CF124", 7) == "1") kiosktemp = "SERVER_EMPCODE";
            else kiosktemp = "REG_EMPCODE";

            // A null key becomes empty text, and each apostrophe is doubled so that the key stays
            // inside the quoted SQL string literal. For example, `12'3` becomes `12''3`.
            string safeRecNo = (orgrecno ?? string.Empty).Replace("'", "''");

            // The header query yields columns in a fixed order: table name at index 0, employee
            // name at index 1 and `BUSI_TYPE` at index 2. The pay-row loop below reads them by
            // these positions. `REG_DATE` and `CHECK_LINK` are read by name.
            string s1264_hill_pay = "select dbo.F_GETTABLENAME(tab_code),dbo.F_GETEMPNAME(" + kiosktemp + ")" + Environment.NewLine +
                ", SH.BUSI_TYPE, SH.REG_DATE, SH.CHECK_LINK from sale_h SH " + Environment.NewLine +
                "where SH.hdate+SH.hno = '" + safeRecNo + "'";

            // Reads only the sale lines whose `lno` is '0'. Each line gets its item name by
            // joining `sale_d.item_submenu` to `item.item_code`.
            string s1264_hill_item = "select SD.qty,ITEM.name1 as name,SD.sprice as price , item.weightchk " + Environment.NewLine +
              "from sale_d SD join item on SD.item_submenu = item.item_code" + Environment.NewLine +
              "where hdate+hno = '" + safeRecNo + "' and lno = '0'";

            clsConfig.getformat("110", ref strformat);      //소수점
            // Both tables are filled before any receipt content is built. Later code reads
            // `dt_hill_pay.Rows[0]`, so at least one matching header row must exist when the
            // check-number line, the `REG_DATE` line or the barcode line is enabled.
            clsDBProcess.DBSelect(s1264_hill_pay, dt_hill_pay, true, true);
            clsDBProcess.DBSelect(s1264_hill_item, dt_hill_item, true, true);

            // The default copy count is the integer at `CF120` position 3, or 1 when that value is
            // empty. A non-numeric value makes `Convert.ToInt32` throw before anything prints.
            int wtcopy = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3));      //2014-04-30

            // Matches "CARD" or "CARD1" in any letter case. A null `_type` throws here.
            if (_type.ToUpper().Equals("CARD") || _type.ToUpper().Equals("CARD1"))
            {
                // Card payments that carry a card number override the copy count with `CF120`
                // position 5, or 2 when it is empty. For example, with both config values empty, a
                // card sale with a number prints 2 copies and a cash sale prints 1.
                if (!string.IsNullOrEmpty(_payinfo.strcardno))
                {
                    if (string.IsNullOrEmpty(clsConfig.codevals("CF120", 5))) wtcopy = 2;
                    else                                                      wtcopy = Convert.ToInt32(clsConfig.codevals("CF120", 5));
                }
            }

            // Each pass builds a fresh command list and opens its own printer object, so copies
            // share only the two data tables and the format string.
            for (int cp = 0; cp < wtcopy; cp++)                                     //2014-04-30
            {
                List<string[]> arrhilltoppay1 = new List<string[]>();
                arrhilltoppay1.Clear();
                // The image command is placed before the centered store-name block only when
                // `CF120` position 1 is "1".
                if (clsConfig.codevals("CF120", 1) == "1")
                {
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("IMAGE", "", ""));
                }
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "STORENAME", clsConfig.codevals("CF100", 1)));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                // The optional header lines from `CF100` position 4 and `SR102` position 1 are
                // added only when non-empty. Positions 11, 12 and 5 of `CF100` are joined with
                // single spaces into one line, which prints if any of the three is non-empty.
                if (clsConfig.codevals("CF100", 4).Length > 0)
                {
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));
                }
                if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
                {
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5)));
                }
                if (clsConfig.codevals("SR102", 1).Length > 0)
                {
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("SR102", 1)));
                }
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1443")));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                // Unless `CF120` position 19 is "1", prints the header's `CHECK_LINK` in bold and
                // centered after passing it through `MaskCheckNo`. Left alignment is restored
                // afterwards.
                if (clsConfig.codevals("CF120", 19) != "1")
                {
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", MaskCheckNo(dt_hill_pay.Rows[0]["CHECK_LINK"].ToString())));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                }
                // Prints print message 6256 followed by the value from `clsUtil.getposid()`,
                // passed as the second argument of `Str2Content` with an empty first argument.
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("", clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));
                // Each header row adds one bold two-column line keyed on `BUSI_TYPE` (index 2).
                // For "E" the left side is print message 5451. For "T" and any other value it is
                // the table name at index 0. The right side is always the employee name at index
                // 1.
                foreach (DataRow rows_d in dt_hill_pay.Rows)
                {
                    if (rows_d[2].ToString().Trim() == "E")
                    {
                        // When `CF124` position 11 is "1", the left label of an "E" row is
                        // replaced by six spaces, so only the employee name shows.
                        if (clsConfig.codevals("CF124", 11) != "1")
                        {
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5451"), rows_d[1].ToString())));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                        else
                        {
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", rows_d[1].ToString())));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                    }
                    else if (rows_d[2].ToString().Trim() == "T")
                    {
                        // Same rule as for "E" rows: `CF124` position 11 equal to "1" blanks the
                        // table-name label of a "T" row.
                        if (clsConfig.codevals("CF124", 11) != "1")
                        {
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(rows_d[0].ToString(), rows_d[1].ToString())));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                        else
                        {
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("      ", rows_d[1].ToString())));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                    }
                    else
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(rows_d[0].ToString(), rows_d[1].ToString())));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    }
                }
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                // Each item line is built from three columns: the quantity parsed by `str2float`
                // and printed with default formatting, the item name, and the price formatted with
                // `strformat`.
                foreach (DataRow row_i in dt_hill_item.Rows)
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNTRIPLE", POPsAPI.Helper.Util.Str3Content(clsUtil.str2float(row_i["QTY"].ToString()).ToString(), row_i["NAME"].ToString(), clsUtil.str2float(row_i["PRICE"].ToString()).ToString(strformat))));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                // This comparison is exact and case-sensitive, unlike the earlier copy-count
                // check.
                if (_type == "CARD" || _type == "CARD1")
                {
                    // When true, the signature area is replaced by the `strSignExempt` memo.
                    bool bsign = false;

                    // Becomes true only when `CF120` position 7 parses to a positive limit and the
                    // paid amount is below it. For example, with a limit of "25" and `dpayed` of
                    // 18.5, `bsign` is true. With an empty or zero limit, `bsign` stays false.
                    if ((string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))) > 0.0)
                    {
                        if (_payinfo.dpayed < (string.IsNullOrEmpty(clsConfig.codevals("CF120", 7)) ? 0 : clsUtil.str2float(clsConfig.codevals("CF120", 7))))
                        {
                            bsign = true;
                        }
                    }
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(_payinfo.TenderType + " " + clsConfig.getprintmsg("5198") + " :", _payinfo.dpayed.ToString(strformat))));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    // Picks the entry-method text in priority order. "VN102" uses the
                    // processor-supplied `EntryMethod`. Otherwise a swiped card uses message 6236,
                    // "CARD1" uses 6238, and anything else uses 5249.
                    if (_payinfo.vncode == "VN102")
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));   //EntryMethod = 카드거래 입력방식
                    }
                    else if(_payinfo.Swiped)
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6236"))));   //스와이프
                    }
                    else if (_type.Equals("CARD1")) arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6238"))));         //차지
                    else                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("5249"))));         //매뉴얼

                    // Only the last four digits from `creditlast4digit` are shown, each preceded
                    // by twelve asterisks.
                    if (!string.IsNullOrEmpty(_payinfo.strcardno))
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6239") + " : ", "************" + CreditInfo.creditlast4digit(_payinfo.strcardno))));
                    }
                    // The presence of an expiry date only triggers the line; the printed value is
                    // always the fixed text "XX/XX", never the date itself.
                    if (!string.IsNullOrEmpty(_payinfo.strcardexpdate))
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5537") + " : ", "XX/XX")));
                    }
                    // The customer name is printed here only when `CF120` position 17 is "1". The
                    // signature block below prints it regardless of that setting.
                    if (!string.IsNullOrEmpty(_payinfo.CustomerName)  && clsConfig.codevals("CF120", 17) == "1")
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6240") + " : ", _payinfo.CustomerName)));
    
                    }
                    if (!string.IsNullOrEmpty(_payinfo.strcardname) && _payinfo.vncode != "VN106")
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6241") + " : ", _payinfo.strcardname)));
                    }
                    // IDs longer than 12 characters are cut to their last 12. For example, a
                    // 16-character ID keeps `Substring(4, 12)`. "VN106" uses label 5896 and other
                    // processors use 6244.
                    if (!string.IsNullOrEmpty(_payinfo.strTroutID))
                    {
                        string payTroutID = _payinfo.strTroutID;
                        if (payTroutID.Length > 12)
                        {
                            payTroutID = _payinfo.strTroutID.Substring(payTroutID.Length - 12, 12);
                        }

                        if (_payinfo.vncode == "VN106")
                        {
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("5896") + " : ", payTroutID)));
                        }
                        else arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6244") + " :", payTroutID)));
                    }
                    // Right-aligns a separator and the total paid, then prints cashback only when
                    // it is positive. Left alignment and `FONT1` are restored afterwards.
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "FAR", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE3", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD1", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6245") + " :", _payinfo.dpayed.ToString(strformat))));
                    if( _payinfo.dCashback > 0 )
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6234") + " :", _payinfo.dCashback.ToString( strformat))));
                    }
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    // The underlined blank lines for messages 1836 and 1585 are printed only when
                    // a card number is present.
                    if (!string.IsNullOrEmpty(_payinfo.strcardno))
                    {
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "FAR", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1836") + "  " + new string('_', 17)));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1585") + "  " + new string('_', 17)));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        // Below the limit, the receipt prints the `strSignExempt` memo with no
                        // signature line. Otherwise it prints the agreement memo
                        // `strAgreementMsg`, an underlined line labeled 6246, and the customer
                        // name centered underneath when known.
                        if (!bsign)
                        {
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strAgreementMsg));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(clsConfig.getprintmsg("6246") + " :", "_________________________")));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            if (!string.IsNullOrEmpty(_payinfo.CustomerName))
                            {
                                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", _payinfo.CustomerName));
                            }
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                    
                    
                        }
                        else
                        {
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strSignExempt));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                            arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        }
                    }
                }
                else if (_type == "GIFT")
                {
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT3", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", _type));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("    " + _type + " " + clsConfig.getprintmsg("5438") + " :", _payinfo.strcardno)));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("    " + _type + " :", _payinfo.dpayed.ToString(strformat))));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content("    " + _type + clsConfig.getprintmsg("5275") + " :", _payinfo.dchange.ToString(strformat))));
                }
                else
                {
                    // Any other tender prints a single line with `_type` as the label and the paid
                    // amount.
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", Str2Content(_type + " :", _payinfo.dpayed.ToString(strformat))));
                }
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                // When `CF120` position 18 is empty or "0", the date line shows the current local
                // time. When it is "1", the line shows the sale's stored `REG_DATE`. Any other
                // value prints no date line.
                switch (clsConfig.codevals("CF120", 18))                    //날짜출력항목
                {
                    case "":
                    case "0":
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", DateTime.Now.ToString()));
                        break;
                    case "1":
                        arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", dt_hill_pay.Rows[0]["REG_DATE"].ToString()));
                        break;
                }

                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                // The centered memo text comes straight from `CF120` position 20.
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", clsConfig.codevals("CF120", 20)));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));

                // Only "VN106" payments add the `strRefundPolicytMsg` memo, centered with a blank
                // line before it.
                if (_payinfo.vncode == "VN106")
                {
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strRefundPolicytMsg));
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                }

                // When `CF120` position 13 is "1", the header's `CHECK_LINK` is encoded as a
                // CODE39 barcode.
                if (clsConfig.codevals("CF120", 13) == "1")
                {
                    arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("BARCODE", "CODE39", dt_hill_pay.Rows[0]["CHECK_LINK"].ToString()));
                }

                
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6251")));
                arrhilltoppay1.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                // The printer port comes from `clsConfig.GetPORT("R00")` and uses the `NOVIEW`
                // print type. The object prints the list with a second argument of 1 and is
                // disposed before the next copy is built.
                PrintXP.POSPrinter.DocumentPrinter hilltopprint1 = new PrintXP.POSPrinter.DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), PRINTHILL.clsPOSPrint.PRINTTYPE.NOVIEW, "R00");
                hilltopprint1.PrintData(arrhilltoppay1, 1);
                hilltopprint1.Dispose();
            }
            // The tables are disposed only after the loop, since every copy reads them.
            dt_hill_pay.Dispose();
            dt_hill_item.Dispose();
        }
    }
}
