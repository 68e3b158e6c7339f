/*
 * Builds and prints one 80-column receipt for a completed sale. It reads the sale header by its
 * date-plus-number key, then appends formatting and text commands to one list of string arrays in
 * receipt order, and finally sends that list to the printer on port R00. Header lines come from
 * store configuration, payment details from the PAYINFO argument, and item lines from the caller's
 * DataTable, which can first be regrouped through a temporary SQL table. Quantities and amounts
 * are printed with their sign flipped, and much of the layout is switched by configuration slots
 * read through clsConfig.codevals and by the payment's vncode.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Data;

using POPs;
using ZENMETOR.Util;

using Models;
using PrintXP.POSPrinter;



using POPsAPI.Helper;
using POPsMiddleEast_Certify.Helper;


namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// orgrecno must equal HDATE concatenated with HNO of a SALE_H row; the first header row is
        /// indexed in several places, so with no matching row those reads throw. _type selects the
        /// tender block (CARD or CARD1, CASH, POINT, GIFT); any other value prints no tender lines.
        /// _dt needs QTY, NAME and PRICE columns, plus SNO, HDATE and HNO when sorting is on.
        /// _enmPrintTarget picks the copy label and the merchant-only block.
        /// </summary>
        public void Direct_MakeSaleBill(string orgrecno, string _type, DataTable _dt, PAYINFO _payinfo,
            double _dcall, double _nettotal, double _taxtotal, OrdCommon.PrintTarget _enmPrintTarget, TABLEINFO _tinfo)
        {
            // strFormat is filled from number format 110 and used for every amount printed with
            // ToString(strFormat).
            string strFormat = string.Empty;
            string strEmpname = string.Empty;
            ArrayList arxSql = new ArrayList();
            DataSet ds = new DataSet();

            string strRegEmpcode = string.Empty;

            // With CF124 slot 7 set to "1" the header query takes the employee from SERVER_EMPCODE
            // instead of REG_EMPCODE; the chosen column name is spliced into the SQL text.
            if (clsConfig.codevals("CF124", 7) == "1")
            {
                strRegEmpcode = "SERVER_EMPCODE";
            }
            else
            {
                strRegEmpcode = "REG_EMPCODE";
            }

            // Columns by position: 0 is the table name, 1 the employee name, 2 BUSI_TYPE;
            // check_link and REG_DATE are read by name later. Single quotes in orgrecno are
            // doubled so the literal stays well formed, and a null key becomes empty, which
            // matches no row.
            arxSql.Add("select dbo.F_GETTABLENAME(tab_code),dbo.F_GETEMPNAME(" + strRegEmpcode + "), SH.BUSI_TYPE, check_link, TAMT as TOTALDUE, SH.REG_DATE from SALE_H SH " + System.Environment.NewLine +
                "where SH.hdate+SH.hno = '" + (orgrecno ?? string.Empty).Replace("'", "''") + "'");

            clsConfig.getformat("110", ref strFormat);

            // ds.Tables[0] is the header result later used for the check number, the header loop,
            // REG_DATE and the barcode.
            clsDBProcess.DBSelect(arxSql, ds);

            List<string[]> content = new List<string[]>();
            content.Clear();

            // tempRecp is created over the same content list; it is used only for AddLine after
            // PrintTIN.
            ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter> tempRecp = new ReceiptBuilder<PrintXP.POSPrinter.DocumentPrinter>(content);
            if (clsConfig.codevals("CF120", 1) == "1")
            {
                // With CF120 slot 1 set to "1" the receipt starts with an IMAGE command ahead of
                // the store name.
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("IMAGE", "", ""));
            }

            // Each entry is a command array from GetContent: FORMAT sets alignment, FONT switches
            // font, STR prints text with an optional style such as ALIGNDOUBLE, LINE1 or MEMO.
            // Commands apply in list order, so a FONT or FORMAT entry affects every following STR
            // until another one changes it.
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "STORENAME", clsConfig.codevals("CF100", 1)));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            if (clsConfig.codevals("CF100", 4).Length > 0)
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));
            }
            // The three slots are joined with single spaces into one line, printed if any of them
            // is non-empty, so a missing slot leaves an extra space.
            if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5)));
            }
            if (clsConfig.codevals("SR102", 1).Length > 0)
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.codevals("SR102", 1)));
            }

            // strappdate is read at fixed positions: year in characters 0-3, month 4-5, day 6-7,
            // then hours, minutes and seconds in pairs up to character 13. It must be at least 14
            // characters or Substring throws; it is reprinted as MM/DD/YYYY hh:mm:ss.
            if (_payinfo.vncode == "VN106" && !string.IsNullOrEmpty(_payinfo.strappdate))
            {
                string date = _payinfo.strappdate;
                string YY = date.Substring(0, 4);
                string MM = date.Substring(4, 2);
                string DD = date.Substring(6, 2);
                string hh2 = date.Substring(8, 2);
                string mm = date.Substring(10, 2);
                string ss = date.Substring(12, 2);

                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6259") + " : " + MM + "/" + DD + "/" + YY + " " + hh2 + ":" + mm + ":" + ss));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));

                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                    Str2Content(clsConfig.getprintmsg("6255") + " : " + _payinfo.MerchantID, clsConfig.getprintmsg("6260") + " : " + _payinfo.TerminalID)));
            }
            else
            {
                // Without the VN106 block only a blank spacer line is added here.
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }

            // When activation reports DEMO, the banner is printed in reversed style with the BOLD5
            // font.
            if (ActiviationHelper.GetInfo().Type == POPsMiddleEast_Certify.Helper.RegType.DEMO)
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "REVR", "This is demo version."
                    + "    "));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }

            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1766")));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));

            // The masked check number is centered in FONT2 unless the payment is VN105 or VN103,
            // which print it inside their own block below, or CF120 slot 19 is "1". This reads the
            // first header row, so it needs the header query to have returned a row.
            if (_payinfo.vncode != "VN105" && _payinfo.vncode != "VN103" && clsConfig.codevals("CF120", 19) != "1")
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", MaskCheckNo(ds.Tables[0].Rows[0]["check_link"].ToString())));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }

            // PrintTIN appends its own lines to content; only when it returns true is a separating
            // line added through tempRecp.
            if (PrintTIN(content))
            {
                tempRecp.AddLine();
            }

            // && binds tighter than ||, so this holds for VN105 or VN103 whenever strappdate is
            // non-empty. This branch prints the current time, not the parsed approval time, next
            // to the POS id.
            if (_payinfo.vncode == "VN105" && !string.IsNullOrEmpty(_payinfo.strappdate) || _payinfo.vncode == "VN103" && !string.IsNullOrEmpty(_payinfo.strappdate))
            {
                string date = _payinfo.strappdate;
                string YY = date.Substring(0, 4);
                string MM = date.Substring(4, 2);
                string DD = date.Substring(6, 2);
                string hh2 = date.Substring(8, 2);
                string mm = date.Substring(10, 2);
                string ss = date.Substring(12, 2);

                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6255") + " : " + _payinfo.MerchantID));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                    Str2Content(DateTime.Now.ToString(), clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));

                // VN105 pairs the batch number with the masked check number; VN103 pairs
                // strTroutID with the invoice number.
                if (_payinfo.vncode == "VN105")
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                    Str2Content(clsConfig.getprintmsg("6261") + " : " + _payinfo.BatchNum, clsConfig.getprintmsg("6257") + " # : " + MaskCheckNo(ds.Tables[0].Rows[0]["check_link"].ToString()))));
                }

                if (_payinfo.vncode == "VN103")
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                    Str2Content(clsConfig.getprintmsg("6225") + " #: " + _payinfo.strTroutID, clsConfig.getprintmsg("6257") + " # : " + _payinfo.InvoiceNum)));
                }
            }
            else
            {
                // Other payments print only the POS id on the right, with an empty left side.
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                Str2Content("", clsConfig.getprintmsg("6256") + " : " + clsUtil.getposid())));
            }

            // Several rows appear only if several SALE_H rows share the key; each one produces a
            // line. BUSI_TYPE chooses the left text: "E" uses message 5451, "T" the table name,
            // "R" message 1137, and anything else the table name; the right side is always the
            // employee name. Trim lets padded codes match.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                //테이블이름
                if (row[2].ToString().Trim() == "E")
                {
                    // With CF124 slot 11 set to "1", E and T rows print six spaces instead of
                    // their left label.
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("5451"), row[1].ToString())));
                    }
                    else
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content("      ", row[1].ToString())));
                    }
                }
                else if (row[2].ToString().Trim() == "T")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(row[0].ToString(), row[1].ToString())));
                    }
                    else
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content("      ", row[1].ToString())));
                    }
                }
                else if (row[2].ToString().Trim() == "R")
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("1137"), row[1].ToString())));
                }
                else
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                    Str2Content(row[0].ToString(), row[1].ToString())));
                }
            }

            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            //굵은라인
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
            // The column heading puts the quantity and item labels through RecpForm on the left
            // and the price label on the right, the same shape as each item line below.
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                Str2Content(RecpForm(clsConfig.getprintmsg("1344"), clsConfig.getprintmsg("6030"), false), clsConfig.getprintmsg("1523"))));
            //굵은 라인
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));

            // With CF120 slot 10 set to "1" the item lines are regrouped in SQL before printing;
            // otherwise the _dt rows print as given.
            if (clsConfig.codevals("CF120", 10) == "1")
            {
                DataSet tempds = new DataSet();
                StringBuilder sortSql = new StringBuilder();
                // The batch drops any leftover TMP_RINFO, recreates it, inserts every item row,
                // selects the regrouped rows and drops the table again, all in one script sent to
                // DBSelect.
                sortSql.AppendLine("IF EXISTS (SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME='TMP_RINFO')");
                sortSql.AppendLine("BEGIN");
                sortSql.AppendLine("DROP TABLE TMP_RINFO");
                sortSql.AppendLine("END");
                sortSql.AppendLine("CREATE TABLE dbo.TMP_RINFO( ");
                sortSql.AppendLine("SNO  int, HDATE char(8), HNO  char(4), ");
                sortSql.AppendLine("PRICE numeric(11,3), NAME nvarchar(256), QTY numeric(11,3)) ");

                foreach (DataRow row in _dt.Rows)
                {
                    // Empty SNO, HNO, PRICE or QTY values are written back as 0 into the caller's
                    // rows so the unquoted numbers in the INSERT are never blank. HNO is quoted,
                    // so an empty HNO goes in as '0'.
                    if (row["SNO"] == null || row["SNO"].ToString() == "")
                    {
                        row["SNO"] = 0;
                    }
                    if (row["HNO"] == null || row["HNO"].ToString() == "")
                    {
                        row["HNO"] = 0;
                    }
                    if (row["PRICE"] == null || row["PRICE"].ToString() == "")
                    {
                        row["PRICE"] = 0;
                    }
                    if (row["QTY"] == null || row["QTY"].ToString() == "")
                    {
                        row["QTY"] = 0;
                    }
                    sortSql.AppendLine("INSERT INTO TMP_RINFO(SNO, HDATE, HNO, PRICE, NAME, QTY) ");
                    // Text fields have single quotes doubled; NAME uses an N'' literal so
                    // non-ASCII names keep their characters. Numbers are spliced in their current
                    // string form.
                    sortSql.AppendLine("VALUES (" + row["SNO"] + ",'" + row["HDATE"].ToString().Replace("'", "''") + "','" + row["HNO"].ToString().Replace("'", "''") + "'," + row["PRICE"] + ",N'" + row["NAME"].ToString().Replace("'", "''") + "'," + row["QTY"] + ")");
                }

                // First part: rows whose SALE_D line with LNO 0 is an item with WEIGHTCHK '1' pass
                // through one by one, without grouping.
                sortSql.AppendLine("		SELECT SNO, HDATE, HNO, PRICE, NAME, QTY");
                sortSql.AppendLine("		FROM TMP_RINFO A ");
                sortSql.AppendLine("		WHERE EXISTS (SELECT SNO ");
                sortSql.AppendLine("						FROM SALE_D B ");
                sortSql.AppendLine("						WHERE A.HDATE = B.HDATE ");
                sortSql.AppendLine("						  AND A.HNO = B.HNO ");
                sortSql.AppendLine("						  AND A.SNO =B.SNO ");
                sortSql.AppendLine("						  AND B.LNO = 0 ");
                sortSql.AppendLine("						  AND B.ITEM_CODE IN (SELECT ITEM_CODE FROM ITEM WHERE WEIGHTCHK = '1')) ");
                sortSql.AppendLine("");
                // The second and third parts merge rows of other items (WEIGHTCHK null counts as
                // not '1') that share NAME and PRICE, kept apart by the sign of QTY. Example: Cola
                // at 1.5 with QTY 1 and QTY 2 becomes one row with QTY 3 and the larger SNO, while
                // a Cola row with QTY -1 stays a separate line instead of bringing the sum to 2.
                sortSql.AppendLine("		UNION ALL /* not weighted item and qty >= 0 */ ");
                sortSql.AppendLine("		SELECT MAX(SNO), MAX(HDATE), MAX(HNO), PRICE, NAME, SUM(QTY) ");
                sortSql.AppendLine("		FROM TMP_RINFO A ");
                sortSql.AppendLine("		WHERE EXISTS (SELECT SNO ");
                sortSql.AppendLine("						FROM SALE_D B ");
                sortSql.AppendLine("						WHERE A.HDATE = B.HDATE ");
                sortSql.AppendLine("						  AND A.HNO = B.HNO ");
                sortSql.AppendLine("						  AND A.SNO =B.SNO ");
                sortSql.AppendLine("						  AND B.LNO = 0 ");
                sortSql.AppendLine("						  AND B.ITEM_CODE IN (SELECT ITEM_CODE FROM ITEM WHERE ISNULL(WEIGHTCHK, '') <> '1')) ");
                sortSql.AppendLine("		AND QTY >= 0");
                sortSql.AppendLine("		GROUP BY NAME, PRICE");
                sortSql.AppendLine("");
                sortSql.AppendLine("		UNION ALL /* not weighted item and qty < 0 */ ");
                sortSql.AppendLine("		SELECT MAX(SNO), MAX(HDATE), MAX(HNO), PRICE, NAME, SUM(QTY) ");
                sortSql.AppendLine("		FROM TMP_RINFO A");
                sortSql.AppendLine("		WHERE EXISTS (SELECT SNO ");
                sortSql.AppendLine("						FROM SALE_D B ");
                sortSql.AppendLine("						WHERE A.HDATE = B.HDATE ");
                sortSql.AppendLine("						  AND A.HNO = B.HNO ");
                sortSql.AppendLine("						  AND A.SNO =B.SNO ");
                sortSql.AppendLine("						  AND B.LNO = 0 ");
                sortSql.AppendLine("						  AND B.ITEM_CODE IN (SELECT ITEM_CODE FROM ITEM WHERE ISNULL(WEIGHTCHK, '') <> '1')) ");
                sortSql.AppendLine("		AND QTY < 0");
                sortSql.AppendLine("		GROUP BY NAME, PRICE ");
                // The ORDER BY applies to the whole union, so grouped rows sort by their MAX(SNO),
                // HDATE and HNO.
                sortSql.AppendLine("ORDER BY HDATE, HNO, SNO ");
                sortSql.AppendLine("");
                sortSql.AppendLine("DROP TABLE dbo.TMP_RINFO ");

                // Only a return of 0 switches to the regrouped result. _dt.Clear() empties the
                // caller's DataTable before the parameter is pointed at the query result, so after
                // this call the caller's table has no rows. On any other return the original rows
                // print in their incoming order.
                if (clsDBProcess.DBSelect(sortSql.ToString(), tempds, true) == 0)
                {
                    _dt.Clear();
                    _dt = tempds.Tables[0];
                }

                foreach (DataRow row in _dt.Rows)
                {
                    // Quantity and price are negated before printing: a row with QTY 2 and PRICE
                    // 3.5 prints -2 and -3.5 formatted by strFormat, and a stored negative prints
                    // positive. Quantity uses the default ToString, price uses strFormat.
                    string qty = (clsUtil.str2float(row["QTY"].ToString()) * (-1)).ToString();
                    string name = row["NAME"].ToString();
                    string price = (clsUtil.str2float(row["PRICE"].ToString()) * (-1)).ToString(strFormat);

                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(RecpForm(qty, name, false), price)));
                }
            }
            else
            {
                // Same line layout as the sorted path, taken straight from _dt in its incoming
                // order.
                foreach (DataRow row in _dt.Rows)
                {
                    string qty = (clsUtil.str2float(row["QTY"].ToString()) * (-1)).ToString();
                    string name = row["NAME"].ToString();
                    string price = (clsUtil.str2float(row["PRICE"].ToString()) * (-1)).ToString(strFormat);

                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(RecpForm(qty, name, false), price)));
                }
            }
            // taxvar is the tax label text from BAS_D field FILED1 for code CF/101; it is passed
            // with the formatted tax total to PrintDoubleLineInTwoLanguages.
            string taxvar = clsDBProcess.DBSelect("SELECT FILED1 FROM BAS_D WHERE BASH_CODE = 'CF' AND BASD_CODE = '101'", true);

            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            // The first total adds the discount back: _nettotal 90 with _dcall 10 prints 100.
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                    Str2Content(clsConfig.getprintmsg("1595") + " : ",
                    (clsUtil.str2float(_nettotal) + clsUtil.str2float(_dcall)).ToString(strFormat))));

            // Discount and net lines appear only for a positive _dcall; for zero or negative only
            // the sum above is printed.
            if (_dcall > 0)
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("1612") + " : ", _dcall.ToString(strFormat))));

                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("1645") + " : ", clsUtil.str2float(_nettotal).ToString(strFormat))));
            }

            PrintDoubleLineInTwoLanguages(content, taxvar, _taxtotal.ToString(strFormat));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));

            // CARD and CARD1 share one block: tendered amount, entry method, masked card data,
            // reference, then text that depends on the copy and on IsnotSign.
            if (_type == "CARD" || _type == "CARD1")
            {
                bool IsnotSign = false;
                string strSignLimit = clsConfig.codevals("CF120", 7);
                // The limit comes from CF120 slot 7, and an empty slot counts as 0. IsnotSign is
                // true only when the limit is positive and dpayed is below it: limit 25 with
                // dpayed 20 gives true, dpayed 25 gives false, and a limit of 0 never gives true.
                double dSignLimit = string.IsNullOrEmpty(strSignLimit) ? 0 : clsUtil.str2float(strSignLimit);
                if (dSignLimit > 0 && _payinfo.dpayed < dSignLimit)
                {
                    IsnotSign = true;
                }
                else
                {
                    IsnotSign = false;
                }

                // dpayed is printed negated like the item amounts, after TenderType and message
                // 5198.
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(_payinfo.TenderType + " " + clsConfig.getprintmsg("5198") + " : ", (_payinfo.dpayed * (-1)).ToString(strFormat))));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));

                // The entry-method line is picked in order: VN102 prints EntryMethod as given;
                // else Swiped prints message 6236, except VN103 with "CHIP FALLBACK/SWIPED", which
                // prints that text; else Chip prints 6237; else, with neither flag and the
                // boolTerminal field set, 6238; any remaining case prints 5249. Exactly one line
                // is added.
                if (_payinfo.vncode == "VN102")
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
                }
                else if (_payinfo.Swiped)
                {
                    if (_payinfo.vncode == "VN103" && _payinfo.EntryMethod == "CHIP FALLBACK/SWIPED")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6235") + " : ", _payinfo.EntryMethod)));
                    }
                    else
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6236"))));
                    }
                }
                else if (_payinfo.Chip)
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6237"))));
                }
                else if (!_payinfo.Swiped && !_payinfo.Chip && boolTerminal)
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("6238"))));
                }
                else
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6235") + " : ", clsConfig.getprintmsg("5249"))));
                }

                // Card numbers show only the last four digits behind twelve asterisks; VN106
                // labels the line with TranType and strcpname instead of message 6239.
                if (!string.IsNullOrEmpty(_payinfo.strcardno))
                {
                    if (_payinfo.vncode == "VN106")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content("    " + _payinfo.TranType + " " + _payinfo.strcpname + " : ", "************" + CreditInfo.creditlast4digit(_payinfo.strcardno))));
                    }
                    else
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6239") + " : ", "************" + CreditInfo.creditlast4digit(_payinfo.strcardno))));
                    }
                }

                // The expiry value itself is never printed; a non-empty strcardexpdate only yields
                // the literal XX/XX.
                if (!string.IsNullOrEmpty(_payinfo.strcardexpdate))
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("5537") + " : ", "XX/XX")));
                }

                // The customer name line needs both a non-empty name and CF120 slot 17 set to "1";
                // the same two checks govern the name printed in the merchant block further down.
                if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6240") + " : ", _payinfo.CustomerName)));
                }

                // strcpname gets its own line except for VN106, which already put it in the
                // card-number label.
                if (!string.IsNullOrEmpty(_payinfo.strcpname) && _payinfo.vncode != "VN106")
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6241") + " : ", _payinfo.strcpname)));
                }
                if (!string.IsNullOrEmpty(_payinfo.strTroutID))
                {
                    string strRoutId = _payinfo.strTroutID;

                    // References longer than 12 characters keep their last 12: a 16-character
                    // "1234567890123456" prints as "567890123456". Shorter ones print whole.
                    if (strRoutId.Length > 12)
                    {
                        strRoutId = _payinfo.strTroutID.Substring(strRoutId.Length - 12, 12);
                    }

                    // The label depends on vncode; VN103 prints AuthCode rather than the
                    // reference, and only when strTroutID is non-empty.
                    if (_payinfo.vncode == "VN106")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                            Str2Content(clsConfig.getprintmsg("5896") + " : ", strRoutId)));
                    }
                    else if (_payinfo.vncode == "VN105")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                            Str2Content(clsConfig.getprintmsg("6242") + " : ", strRoutId)));

                    }
                    else if (_payinfo.vncode == "VN103")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                           Str2Content(clsConfig.getprintmsg("6243") + " : ", _payinfo.AuthCode)));

                    }
                    else
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                           Str2Content(clsConfig.getprintmsg("6244") + " : ", strRoutId)));
                    }
                }
                // A FAR alignment with LINE3 as the font command, then back to NEAR and FONT1
                // before the amount lines.
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "FAR", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "LINE3", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                // With a card number present, the amount is repeated under message 6227 and
                // followed by copy-specific text; without one, only message 6272 and the amount
                // are printed.
                if (!string.IsNullOrEmpty(_payinfo.strcardno))
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6227") + " : ", (_payinfo.dpayed * (-1)).ToString(strFormat))));
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));

                    // VN105 and VN103 get message 6248 centered in FONT2; every other vncode gets
                    // the strRefundMsg field as a MEMO. The two conditions are exact complements,
                    // so one of them always applies.
                    if (_payinfo.vncode == "VN105" || _payinfo.vncode == "VN103")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT2", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6248")));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                    }

                    if (_payinfo.vncode != "VN105" && _payinfo.vncode != "VN103")
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                    }
                    // VN103 adds a second memo chosen by CVM: strRefundMsg_NETePay_PIN when CVM is
                    // "PIN VERIFIED", strRefundMsg_NETePay otherwise.
                    if (_payinfo.vncode == "VN103")
                    {
                        if (_payinfo.CVM == "PIN VERIFIED")
                        {
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay_PIN));
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        }
                        else
                        {
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strRefundMsg_NETePay));
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        }
                    }
                    // Only the MERCHANT copy gets anything here: with IsnotSign false, the message
                    // 6246 label with an underscored blank and, optionally, the customer name
                    // centered below it; with IsnotSign true, the strSignExempt memo. CUSTOMER
                    // copies skip both.
                    if (_enmPrintTarget == OrdCommon.PrintTarget.MERCHANT && IsnotSign == false)
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "UNDERLINE3", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6246") + " :", "_________________________")));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));

                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                        if (!string.IsNullOrEmpty(_payinfo.CustomerName) && clsConfig.codevals("CF120", 17) == "1")
                        {
                            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", _payinfo.CustomerName));
                        }
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    }
                    else if (_enmPrintTarget == OrdCommon.PrintTarget.MERCHANT)
                    {
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strSignExempt));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                    }
                }
                else
                {
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("6272") + " : ", (_payinfo.dpayed * (-1)).ToString(strFormat))));
                }
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
            }
            else if (_type == "CASH")
            {
                // CASH prints only the negated dpayed under message 1584.
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                     Str2Content(clsConfig.getprintmsg("1584") + " : ", (_payinfo.dpayed * (-1)).ToString(strFormat))));
            }
            else if (_type == "POINT")
            {
                // The customer code has single quotes doubled before it goes into both queries.
                // The balance is addpoint minus usepoint; the tendered line prints only when that
                // query returns a non-empty value, so an unknown customer prints no point line.
                string strCustomerCode = (_payinfo.strcustomercode ?? string.Empty).Replace("'", "''");
                string sq30_strSql = "select (addpoint - usepoint) from customer where customer_code = '" + strCustomerCode + "'";

                string strPoint = clsDBProcess.DBSelect(sq30_strSql, true);

                string strCustomername = clsDBProcess.DBSelect("SELECT dbo.F_GETCUSTOMERNAME('" + strCustomerCode + "')", true);

                if (!string.IsNullOrEmpty(strPoint))
                {
                    double _point = clsUtil.str2float(strPoint);
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                          Str2Content(clsConfig.getprintmsg("5308") + " : ", (_payinfo.dpayed * (-1)).ToString(strFormat))));
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                }
            }
            else if (_type == "GIFT")
            {
                // GIFT prints the negated amount, the card number unmasked under message 1534, and
                // dchange formatted but not negated.
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("1886") + " : ", (_payinfo.dpayed * (-1)).ToString(strFormat))));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));

                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                    Str2Content(clsConfig.getprintmsg("1534") + " : ", _payinfo.strcardno)));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "ALIGNDOUBLE",
                        Str2Content(clsConfig.getprintmsg("5070")+ " : ", _payinfo.dchange.ToString(strFormat))));
            }

            // The pager block prints only when TablePagerNo is non-null; an empty string still
            // prints the label and separator. The "\n" adds a line break inside the MEMO text.
            if (_tinfo.TablePagerNo != null)
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT3", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", _tinfo.TablePagerLabel + " : " + _tinfo.TablePagerNo + "\n"));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            }

            // VN105 and VN103 skip this block; their time appears in the header line when
            // strappdate is present. CF120 slot 18 chooses the time: "" or "0" prints the current
            // time, "1" prints REG_DATE from the header row, and any other value prints no time
            // line.
            if (_payinfo.vncode != "VN105" && _payinfo.vncode != "VN103")
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                switch (clsConfig.codevals("CF120", 18))
                {
                    case "":
                    case "0":
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", DateTime.Now.ToString()));
                        break;
                    case "1":
                        content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ds.Tables[0].Rows[0]["REG_DATE"].ToString()));
                        break;
                }
            }

            // VN103 chip payments list the chip fields from PAYINFO one per line after the
            // application label, closed by a LINE1 rule.
            if (_payinfo.vncode == "VN103" && _payinfo.Chip)
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FONT", "FONT1", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6250") + " :" + _payinfo.ApplicationLabel));

                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "AID :" + _payinfo.AID));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "TVR :" + _payinfo.TVR));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "IAD :" + _payinfo.IAD));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "TSI :" + _payinfo.TSI));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "ARC :" + _payinfo.ARC));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", "CVM :" + _payinfo.CVM));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "LINE1", ""));
            }

            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            // CF120 slot 20 is printed as a centered MEMO footer, added even when that slot is
            // empty.
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", clsConfig.codevals("CF120", 20)));
            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));

            // VN106 adds the strRefundPolicytMsg field as a centered memo.
            if (_payinfo.vncode == "VN106")
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", strRefundPolicytMsg));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
            }

            // The refund reason prints under message 1777 as two MEMO entries, only when it is
            // non-empty.
            if (!string.IsNullOrEmpty(_payinfo.RefundReason) && _payinfo.RefundReason != string.Empty)
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", clsConfig.getprintmsg("1777") + " : "));
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "MEMO", _payinfo.RefundReason));
            }

            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
            // With CF120 slot 13 set to "1", check_link is added as a CODE39 barcode, centered by
            // the FORMAT entry before it.
            if (clsConfig.codevals("CF120", 13) == "1")
            {
                content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("BARCODE", "CODE39", ds.Tables[0].Rows[0]["check_link"].ToString()));
            }

            // The copy label follows the print target; other PrintTarget values add no label.
            switch (_enmPrintTarget)
            {
                case OrdCommon.PrintTarget.MERCHANT:
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6252")));
                    break;
                case OrdCommon.PrintTarget.CUSTOMER:
                    content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("6251")));
                    break;
            }

            content.Add(PrintXP.POSPrinter.DocumentPrinter.GetContent("STR", "", ""));

            // Nothing reaches the printer until here: the whole list goes in one PrintData call to
            // the R00 port as an 80-column POS printer, then the printer and the header DataSet
            // are disposed.
            DocumentPrinter dp = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("R00")), PRINTHILL.clsPOSPrint.PRINTTYPE.PRT_POS80, "R00");

            dp.PrintData(content);
            dp.Dispose();

            ds.Dispose();
        }
    }
}
