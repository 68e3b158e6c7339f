/*
 * Builds order printouts from database rows keyed by sale date and check number, with single
 * quotes doubled before each key is embedded in the SQL text. Each printing method reads only the
 * first result row and appends print commands to a List<string[]> through ReceiptBuilder,
 * DocumentPrinter.GetContent and the PrintDoubleLine helpers; all of these write to the same list,
 * so call order is print order. DirectPrint_DeliveryAddress prints a standalone delivery slip on
 * the K04 port, and InsertAddress appends a similar address block to a list the caller owns.
 * DirectPrint_OrderBill assembles a full bill and then returns it as a bitmap, prints it or emails
 * it. PrePay_prt counts payment rows for a check.
 */
using System;
using System.Data;
using System.Text;
using POPsAPI.Helper;
using ZENMETOR.Util;
using Models.Enum;
using System.Collections.Generic;
using PrintXP.POSPrinter;
using CALDEFEN;
using System.Drawing;


namespace POPsAPI.Common
{
    public partial class OrdCommon
    {
        /// <summary>
        /// Reads ORDER_AC rows for one check that are not recalled, have APPTYPE '1' or '3' and a
        /// positive AMT. The result depends only on the row count.
        /// </summary>
        private int PrePay_prt(List<string[]> _al, string _strSaleDate, string _strCheck_Num, ref double _dSumPrePay)
        {
            string lsformat = "";
            clsConfig.getformat("110", ref lsformat);
            DataTable _dt = new DataTable();

            var sql = new StringBuilder();
            sql.AppendLine("SELECT TAB_CODE, SALEDATE, CHECK_NO, SNO, POS_ID ");
            sql.AppendLine("      , CASHBOX, PAY_GUBUN, PAY_TYPE, APPAMT, AMT");
            sql.AppendLine("      , VAT, TIP_AMT, REG_EMPCODE, REG_DATE, APPTYPE");
            sql.AppendLine("      , SETTLE_END, CARDCOMPANY_CODE, CARDCOMPANY_NAME");
            sql.AppendLine("      , IDSTR, APPNO, APPDATE, EXPDATE");
            sql.AppendLine("FROM ORDER_AC ");
            sql.AppendLine("WHERE SALEDATE = '" + (_strSaleDate ?? "").Replace("'", "''") + "' ");
            sql.AppendLine("AND CHECK_NO = '" + (_strCheck_Num ?? "").Replace("'", "''") + "' ");
            sql.AppendLine(" AND RECALL_END IS NULL ");
            sql.AppendLine("AND (APPTYPE = '1' OR APPTYPE = '3') ");
            sql.AppendLine("AND AMT > 0 ");
            sql.AppendLine("ORDER BY SNO ");

            // DBSelect returning 0 is treated as success, the same convention the other methods in
            // this class use.
            if (clsDBProcess.DBSelect(sql.ToString(), _dt, true, true) == 0)
            {
                for (int i = 0; i <= _dt.Rows.Count - 2; i++)
                {
                    if (i > 8) break;
                    try
                    {
                        string strPaytype = string.Empty;
                        switch (_dt.Rows[i]["pay_type"].ToString().ToUpper())
                        {
                            case "PY100":
                            case "PY101":
                            case "PY102":
                            case "PY103":
                            case "PY104":
                            case "PY105":
                                break;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
                // Returns one less than the row count: 3 matching rows give 2, and a successful
                // query with no rows gives -1. A failed query falls through to return 0 instead.
                return _dt.Rows.Count - 1;
            }
            else
            {
                // The table is disposed only when the query fails; the success path returns
                // without disposing it.
                _dt.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Prints a delivery slip with address, phone, name and memo for one check straight to the
        /// printer configured for K04. It returns early with nothing printed when the query fails
        /// or finds no row.
        /// </summary>
        public void DirectPrint_DeliveryAddress(string strSaleDate, string strCheckNum)
        {
            // A fresh list is used here, so unlike InsertAddress the slip holds only this method's
            // lines.
            List<string[]> alContext = new List<string[]>();

            string strLSFormat = "";
            DataTable _dt = new DataTable();

            clsConfig.getformat("110", ref strLSFormat);

            var sql = new StringBuilder();

            sql.AppendLine("SELECT OD.CHECK_NO");
            sql.AppendLine("    , CA.Address,CA.City, CA.State, CA.Zip, CA.Street");
            // ISNULL falls back to the customer's MOBILE whenever PHONE is NULL.
            sql.AppendLine("	, ISNULL(CU.PHONE, CU.MOBILE) AS CUSTOMERPHONE");
            sql.AppendLine("	, dbo.F_GETCUSTOMERNAME(CU.CUSTOMER_CODE) AS NAME");
            sql.AppendLine("	, OD.DEL_MEMO");
            sql.AppendLine("FROM ORDER_DEL OD");
            sql.AppendLine("INNER JOIN CUSTOMER_ADDRESS CA");
            sql.AppendLine("ON OD.ADDRESS_CODE = CA.ADDRESS_CODE");
            sql.AppendLine("INNER JOIN CUSTOMER CU ");
            sql.AppendLine("ON CU.CUSTOMER_CODE = CA.CUSTOMER_CODE");
            // Inner joins mean an order whose address or customer row is missing yields no row,
            // and the method then prints nothing.
            sql.AppendLine("WHERE OD.SALEDATE = '" + (strSaleDate ?? "").Replace("'", "''") + "'");
            sql.AppendLine("AND OD.CHECK_NO = '" + (strCheckNum ?? "").Replace("'", "''") + "'");


            if (clsDBProcess.DBSelect(sql.ToString(), _dt, true, true) != 0)
            {
                // Only a generic message is logged for a failed query, with no key values, and
                // nothing is printed.
                clsUtil.writeerrlog("Error");
                return;
            }
            if (_dt.Rows.Count == 0) return;

            // Only row 0 is read; any further matching rows are ignored.
            var location = _dt.Rows[0]["Address"].ToString();
            string zipCode = _dt.Rows[0]["Zip"].ToString();
            string city = _dt.Rows[0]["City"].ToString();
            string state = _dt.Rows[0]["State"].ToString();
            var strPhoneNumber = _dt.Rows[0]["CUSTOMERPHONE"].ToString();
            var strName = _dt.Rows[0]["NAME"].ToString();
            var strMemo = _dt.Rows[0]["DEL_MEMO"].ToString();
            var street = _dt.Rows[0]["Street"].ToString();

            // The builder wraps alContext, so its Add calls and the PrintDoubleLine helper calls
            // all append to the same list in the order they run.
            ReceiptBuilder<DocumentPrinter> _sb = new ReceiptBuilder<DocumentPrinter>(alContext);
            // The heading uses message 1550 on the left and the raw check number on the right,
            // with 4 passed for both size arguments.
            PrintDoubleLineInPrimaryLanguage(alContext, clsConfig.getprintmsg("1550"), strCheckNum, 4, 4);
            _sb.AddLine();
            _sb.AddEmptyLine();
            PrintDoubleLineInPrimaryLanguage(alContext, clsConfig.getprintmsg("1263"),
                " : " + location, null, null);
            // Unlike InsertAddress, every address part is printed here even when empty, so a
            // missing city still produces its labelled line.
            _sb.AddDoubleAlignmentRichString("   - " + clsConfig.getprintmsg("5442"), street);
            _sb.AddDoubleAlignmentRichString("   - " + clsConfig.getprintmsg("1264"), city);
            _sb.AddDoubleAlignmentRichString("   - " + clsConfig.getprintmsg("1265"), state);
            _sb.AddDoubleAlignmentRichString("   - " + clsConfig.getprintmsg("5441"), zipCode);
            PrintDoubleLineInPrimaryLanguage(alContext, clsConfig.getprintmsg("6053"),
               " : " + strPhoneNumber, null, null);
            PrintDoubleLineInPrimaryLanguage(alContext, clsConfig.getprintmsg("5163"),
               " : " + strName, null, null);
            _sb.AddEmptyLine();
            PrintDoubleLineInPrimaryLanguage(alContext, "MEMO",
                " : " + strMemo, null, null);
            _sb.AddEmptyLine();
            _sb.AddLine();
            // Prints the local time at printing, not the order time.
            _sb.AddRichString(DateTime.Now.ToString());
            // The three blank lines and the trailing "-" add space after the timestamp before the
            // slip ends.
            _sb.AddEmptyLine(3);
            _sb.AddRichString("-");
            // Port lookup, copy-count parsing and printing share one try block, so any exception,
            // including a non-numeric CF120 value, is logged and no slip is printed.
            try
            {
                DocumentPrinter _debPrinter = new DocumentPrinter(string.Format("{0}", clsConfig.GetPORT("K04")), clsPOSPrint.PRINTTYPE.SLIP, "K04");
                // An empty config value means one copy; otherwise the value is parsed, so "2"
                // prints two copies.
                int count = string.IsNullOrEmpty(clsConfig.codevals("CF120", 3)) ? 1 : Convert.ToInt32(clsConfig.codevals("CF120", 3)); //Print Count
                _debPrinter.PrintData(alContext, count);
                _debPrinter.Dispose();
            }
            catch (Exception ex)
            {
                clsUtil.writeerrlog("[DELIVERY ADDres PRINT ERROR] : " + ex.ToString());
            }
        }

        /// <summary>
        /// Appends an address block for one check to the caller's list rather than printing it; arr
        /// is the same list object, so the caller sees the added lines. Nothing is appended when
        /// the query fails or returns no row.
        /// </summary>
        private void InsertAddress(List<string[]> arr, string strSaleDate, string strCheckNum)
        {
            List<string[]> alContext = arr;

            string strLSFormat = "";
            DataTable _dt = new DataTable();

            clsConfig.getformat("110", ref strLSFormat);

            var sql = new StringBuilder();

            sql.AppendLine("SELECT OH.CHECK_NO");
            sql.AppendLine("    , CA.Address,CA.City, CA.State, CA.Zip, CA.Street");
            // Phone comes from CUSTOMER_CRM.DELPHONE, not from the CUSTOMER table used by
            // DirectPrint_DeliveryAddress.
            sql.AppendLine("    , CC.DELPHONE AS CUSTOMERPHONE");
            sql.AppendLine("    , dbo.F_GETCUSTOMERNAME(CT.CUSTOMER_CODE) AS NAME");
            sql.AppendLine("    , OD.DEL_MEMO, CC.DELAREA");
            sql.AppendLine("FROM ORDER_H OH");
            sql.AppendLine("INNER JOIN ORDER_DEL OD");
            sql.AppendLine("ON OH.CHECK_NO = OD.CHECK_NO AND OH.SALEDATE = OD.SALEDATE");
            sql.AppendLine("INNER JOIN CUSTOMER CT");
            sql.AppendLine("ON OH.CUSTOMER_CODE = CT.CUSTOMER_CODE");
            sql.AppendLine("INNER JOIN CUSTOMER_ADDRESS CA");
            sql.AppendLine("ON OD.ADDRESS_CODE = CA.ADDRESS_CODE");
            // Five tables are inner-joined, so a check with no ORDER_DEL, CUSTOMER,
            // CUSTOMER_ADDRESS or CUSTOMER_CRM match produces no row and the list is left
            // unchanged.
            sql.AppendLine("INNER JOIN CUSTOMER_CRM CC");
            sql.AppendLine("ON OH.CUSTOMER_CODE = CC.CUSTOMER_CODE");
            sql.AppendLine("WHERE OH.SALEDATE = '" + (strSaleDate ?? "").Replace("'", "''") + "'");
            sql.AppendLine("AND OH.CHECK_NO = '" + (strCheckNum ?? "").Replace("'", "''") + "'");


            if (clsDBProcess.DBSelect(sql.ToString(), _dt, true, true) != 0)
            {
                clsUtil.writeerrlog("Error");
                return;
            }
            if (_dt.Rows.Count == 0) return;

            var location = _dt.Rows[0]["Address"].ToString();
            string zipCode = _dt.Rows[0]["Zip"].ToString();
            string city = _dt.Rows[0]["City"].ToString();
            string state = _dt.Rows[0]["State"].ToString();
            var strPhoneNumber = _dt.Rows[0]["CUSTOMERPHONE"].ToString();
            var strName = _dt.Rows[0]["NAME"].ToString();
            var strMemo = _dt.Rows[0]["DEL_MEMO"].ToString();
            var street = _dt.Rows[0]["Street"].ToString();

            ReceiptBuilder<DocumentPrinter> _sb = new ReceiptBuilder<DocumentPrinter>(alContext);
            // The separator and blank line are added before the address so the block stands apart
            // from whatever the caller put in the list first.
            _sb.AddLine();
            _sb.AddEmptyLine();
            // Each address part is skipped when null or empty, while the phone and name lines
            // below are always added, even with an empty value after " : ".
            if (!string.IsNullOrEmpty(location))
                PrintDoubleLineInPrimaryLanguage(alContext, "Address",
                " : " + location, null, null);
            if (!string.IsNullOrEmpty(city))
                _sb.AddDoubleAlignmentRichString("   - " + clsConfig.getprintmsg("1264"), city);
            if (!string.IsNullOrEmpty(street))
                _sb.AddDoubleAlignmentRichString("   - " + clsConfig.getprintmsg("5442"), street);
            if (!string.IsNullOrEmpty(state))
                _sb.AddDoubleAlignmentRichString("   - " + clsConfig.getprintmsg("1265"), state);
            if (!string.IsNullOrEmpty(zipCode))
                _sb.AddDoubleAlignmentRichString("   - " + clsConfig.getprintmsg("5441"), zipCode);
            PrintDoubleLineInPrimaryLanguage(alContext, clsConfig.getprintmsg("6053"),
                  " : " + strPhoneNumber, null, null);
            PrintDoubleLineInPrimaryLanguage(alContext, clsConfig.getprintmsg("5163"),
                   " : " + strName, null, null);
        }

        /// <summary>
        /// Builds the whole order bill into one command list: header, ticket line, item lines
        /// chosen by layout config, then totals via PrintCalcInfo. With getBillImage true it
        /// returns the rendered Bitmap; otherwise it prints cnt copies if the port has a driver, or
        /// emails the bill when the B00 port is set to "email", and returns null. Any exception is
        /// logged and null is returned.
        /// </summary>
        public Bitmap DirectPrint_OrderBill(POPs.TABLEINFO _table, DataSet da, string _portname, int cnt, bool getBillImage)
        {
            string lsformat = "";
            clsConfig.getformat("110", ref lsformat);
            try
            {
                DocumentPrinter _Printer = new DocumentPrinter(string.Format("{0}", _portname), clsPOSPrint.PRINTTYPE.SLIP, "B00");
                // These totals are read from _table before any lines are built and passed to
                // PrintCalcInfo; totcall is passed by ref, so PrintCalcInfo may change it.
                double totcall = _table.dcall;
                double totcprice = _table.dcprice;
                string totratebase = _table.dc_ratebas;
                string v_tax = _table.Tax.ToString(lsformat);
                string v_totamt = _table.TotalAmount.ToString(lsformat);
                string v_subtotal = _table.SubTotal.ToString(lsformat);
                string v_surcharge = _table.dSurcharge.ToString(lsformat);
                string v_delcharge = _table.dDelCharge.ToString(lsformat);
                string v_empname = _table.EmpName;

                List<string[]> alContext = new List<string[]>();

                // The list is new, so Clear has no effect here.
                alContext.Clear();
                ReceiptBuilder<DocumentPrinter> _sb = new ReceiptBuilder<DocumentPrinter>(alContext);

                // When CF121 field 1 is "1", an IMAGE command goes first so it prints above the
                // store name.
                if (clsConfig.codevals("CF121", 1) == "1")
                {
                    alContext.Add(DocumentPrinter.GetContent("IMAGE", "", ""));
                }

                alContext.Add(DocumentPrinter.GetContent("FORMAT", "CENTER", ""));
                alContext.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));
                alContext.Add(DocumentPrinter.GetContent("STR", "STORENAME", clsConfig.codevals("CF100", 1)));

                if (!string.IsNullOrEmpty(clsConfig.codevals("CF100", 15)))
                {
                    alContext.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 15)));
                }

                alContext.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));
                alContext.Add(DocumentPrinter.GetContent("STR", "", ""));

                if (clsConfig.codevals("CF100", 4).Length > 0)
                {
                    alContext.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 4)));
                }

                // The three config parts are joined with single spaces even when some are empty,
                // so a value only in field 5 prints with two leading spaces.
                if (clsConfig.codevals("CF100", 11).Length > 0 || clsConfig.codevals("CF100", 12).Length > 0 || clsConfig.codevals("CF100", 5).Length > 0)
                {
                    alContext.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("CF100", 11) + " " + clsConfig.codevals("CF100", 12) + " " + clsConfig.codevals("CF100", 5)));
                }

                if (clsConfig.codevals("SR102", 1).Length > 0)
                {
                    alContext.Add(DocumentPrinter.GetContent("STR", "", clsConfig.codevals("SR102", 1)));
                }

                alContext.Add(DocumentPrinter.GetContent("STR", "", ""));
                alContext.Add(DocumentPrinter.GetContent("FORMAT", "NEAR", ""));
                // The car-number line is added only when the value has a non-whitespace character.
                if (!string.IsNullOrWhiteSpace(_table.CarNumber))
                {
                    alContext.Add(DocumentPrinter.GetContent("FONT", "BOLD2", ""));
                    alContext.Add(DocumentPrinter.GetContent("STR", "STR", (clsConfig.getprintmsg("6585") + " : " + _table.CarNumber)));
                }
                alContext.Add(DocumentPrinter.GetContent("FONT", "BOLD3", ""));
                // The check number is printed through MaskCheckNo, not as stored.
                alContext.Add(DocumentPrinter.GetContent("STR", "", clsConfig.getprintmsg("1586") + "# " + MaskCheckNo(_table.check_num)));
                alContext.Add(DocumentPrinter.GetContent("FONT", "BOLD5", ""));

                // strprocess picks the ticket line: "E" uses message 5451 with the employee name,
                // "T" and any unmatched value use the table name, and "DELIVERY" and "R" both use
                // message 1137.
                if (_table.strprocess == "E")
                {
                    // When CF124 field 11 is "1", the label is replaced by six spaces, and the
                    // ALIGNDOUBLE text uses "|" between its left and right parts.
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        PrintDoubleLineInPrimaryLanguage(alContext, clsConfig.getprintmsg("5451"), v_empname, null, 3);
                        PrintDoubleLineInSecoundLanguage(alContext, clsConfig.getprintmsg("5451"), "", null, 3);
                    }
                    else
                    {
                        alContext.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", string.Format("{0}|{1}", "      ", v_empname)));
                    }

                }
                else if (_table.strprocess == "T")
                {
                    if (clsConfig.codevals("CF124", 11) != "1")
                    {
                        PrintDoubleLineInTwoLanguages(alContext, _table.tablename, v_empname, null, 2);
                    }
                    else
                    {
                        alContext.Add(DocumentPrinter.GetContent("STR", "ALIGNDOUBLE", string.Format("{0}|{1}", "      ", v_empname)));
                    }
                }
                else if (_table.strprocess == "DELIVERY")
                {
                    PrintDoubleLineInTwoLanguages(alContext, clsConfig.getprintmsg("1137"), v_empname, null, 2);
                }
                else if (_table.strprocess == "R")
                {
                    PrintDoubleLineInTwoLanguages(alContext, clsConfig.getprintmsg("1137"), v_empname, null, 2);
                }
                else
                {
                    PrintDoubleLineInTwoLanguages(alContext, _table.tablename, v_empname, null, 2);
                }

                alContext.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));

                // Tables[1] must exist in the DataSet; if it doesn't, the exception goes to the
                // outer catch and the method returns null.
                if (da.Tables[1].Rows.Count > 0)
                {
                    alContext.Add(DocumentPrinter.GetContent("FONT", "FONT1", ""));

                    foreach (DataRow row in da.Tables[1].Rows)
                    {
                        // Only one footnote is added, at the first item name starting with "* ",
                        // however many such rows exist.
                        if (row["name1"].ToString().StartsWith("* "))
                        {
                            alContext.Add(DocumentPrinter.GetContent("STR", "", "* : " + clsConfig.getprintmsg("6273")));
                            break;
                        }
                    }
                }


                // A separator is added only when PrintTIN reports that it wrote something.
                if (PrintTIN(alContext))
                {
                    _sb.AddLine();
                }

                // Only layouts F2100 and F2101 print item lines; any other CF121 field 2 value
                // leaves the bill without items. For either layout, CF121 field 10 equal to "1"
                // selects the "2" variant.
                switch (clsConfig.codevals("CF121", 2))
                {
                    case "F2100":
                        if (clsConfig.codevals("CF121", 10) == "1")
                        {
                            Item_Print2(da, alContext, Models.Enum.PrintTypeEnum.Orders, "O");
                        }
                        else
                        {
                            Item_Print(da, alContext, PrintTypeEnum.Orders, "O");
                        }
                        break;
                    case "F2101":
                        if (clsConfig.codevals("CF121", 10) == "1")
                        {
                            Item_2Line_Print2(da, alContext, Models.Enum.PrintTypeEnum.Orders);
                        }
                        else
                        {
                            Item_2Line_Print(da, alContext, Models.Enum.PrintTypeEnum.Orders);
                        }
                        break;
                    default:
                        break;
                }

                alContext.Add(DocumentPrinter.GetContent("STR", "LINE1", ""));
                // _table is passed by ref, so PrintCalcInfo may change the table info the caller
                // holds.
                PrintCalcInfo(ref _table, da, alContext, lsformat, ref totcall, totcprice, totratebase, v_tax, v_totamt,
                    v_subtotal, v_surcharge, v_delcharge);

                Bitmap receiptImage = null;

                if (getBillImage)
                {
                    // The finally block disposes the printer even when GetBitmap throws; that
                    // exception then reaches the outer catch and null is returned.
                    try
                    {
                        receiptImage = _Printer.GetBitmap(alContext);
                    }
                    finally
                    {
                        _Printer.Dispose();
                    }
                }
                else if (DocumentPrinter.CheckPrintDriver(_portname))
                {
                    _Printer.PrintData(alContext, cnt);
                    _Printer.Dispose();
                }
                else
                {
                    // The email check uses the configured B00 port, not _portname, and passes the
                    // customer's email with the subject "Order Bill".
                    if (clsConfig.GetPORT("B00").ToLower() == "email")
                    {
                        BillToEmail(alContext, _table.saledate, _table.check_num, _table.CustomerEmail, "Order Bill");
                    }
                }

                // Non-null only on the getBillImage path; printing and emailing both return null.
                return receiptImage;
            }
            catch (Exception ex)
            {
                clsUtil.writeerrlog("[ORDER PRINT ERROR] : " + ex.ToString());
                return null;
            }
        }
    }
}
